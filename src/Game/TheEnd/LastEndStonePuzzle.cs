/*
 * Drives the final stone round. It picks a random unsolved stone, unlocks only that one and
 * signals its index to SolvingSpirit. It counts each solve reported through OnSolved and runs
 * CompletionEvent once RequiredStones are solved. When the cloud reaches the middle,
 * RolfCloudInMiddle undoes the latest solve, or runs the given reset event if nothing is solved.
 * Stone indices move between _remainingIndeces and _solvedIndeces as solves are made and undone.
 */
namespace Game.TheEnd
{
  using System.Collections.Generic;
  using Director;
  using UnityEngine;

  public class LastEndStonePuzzle : MonoBehaviour
  {
    public SpiritLantern SpiritLantern;

    public List<EndStone> EndStones;
    
    public float StoneShinesFor = 5f;

    public string CompletionEvent;

    public int RequiredStones = 3;

    public SolvingSpirit SolvingSpirit;

    private List<int> _remainingIndeces;
    private int _currentStoneIndex;

    private int _previousStoneIndex;

    private readonly List<int> _solvedIndeces = new List<int>();

    private int _solvedStones;

    private void Start()
    {
      foreach (EndStone endStone in this.EndStones)
      {
        endStone.EndStonePuzzle = this;
      }

      this._remainingIndeces = new List<int>(this.EndStones.Count);

      for (int i = 0; i < this.EndStones.Count; i++)
      {
        this._remainingIndeces.Add(i);
      }
    }

    public void ResetPuzzle()
    {
      foreach (EndStone endStone in this.EndStones)
      {
        endStone.ResetPuzzle();
      }

      this._solvedStones = 0;
      this._currentStoneIndex = 0;
      this._previousStoneIndex = 0;
      this._solvedIndeces.Clear();
      this._remainingIndeces.Clear();

      for (int i = 0; i < EndStones.Count; i++)
      {
        this._remainingIndeces.Add(i);
      }
    }

    private void OnEnable()
    {
      // Each enable waits two seconds, picks a target stone and then hides every stone, so stones
      // must be revealed again before use.
      StartCoroutine(WaitToSetStone());
    }

    private IEnumerator<YieldInstruction> WaitToSetStone()
    {
      yield return new WaitForSeconds(2f);

      this.SetNewStone();
      
      foreach (EndStone endStone in this.EndStones)
      {
        endStone.HideStone();
      }
    }

    private void SetNewStone()
    {
      this._previousStoneIndex = this._currentStoneIndex;

      foreach (EndStone endStone in this.EndStones)
      {
        // Every stone is locked first, so only the newly chosen one can complete.
        endStone.Locked = true;
      }

      this._currentStoneIndex = this.GetNewStoneIndex();
      
      this.SolvingSpirit.SetAnimationTrigger(this._currentStoneIndex);

      this.EndStones[_currentStoneIndex].Locked = false;
    }

    private int GetNewStoneIndex()
    {
      // Random.Range with ints excludes the upper bound, so any remaining index can be chosen;
      // this needs at least one remaining index.
      return this._remainingIndeces[Random.Range(0, this._remainingIndeces.Count)];
    }

    public void OnSolved(EndStone endStone)
    {
      // Solves are kept in order, so ResetLastStone undoes the latest one first.
      this._solvedIndeces.Add(this._currentStoneIndex);
      // Uses _currentStoneIndex rather than the endStone argument, since SetNewStone leaves only
      // that stone unlocked.
      this._remainingIndeces.Remove(this._currentStoneIndex);
      this._solvedStones++;

      // Example: with RequiredStones 3, the third solve runs CompletionEvent instead of choosing
      // another stone.
      if (this._solvedStones >= this.RequiredStones)
      {
        this.OnFinish();
      }
      else
      {
        this.SetNewStone();
      }
    }

    private void OnFinish()
    {
      Manuscriptor.RunEvent(this.CompletionEvent);
    }

    public void StoneEntered(EndStone endStone)
    {

    }

    public bool RolfCloudInMiddle(string resetEvent)
    {
      // Returns false after undoing one solve, or true after running resetEvent when nothing was
      // solved.
      if (this._solvedStones > 0)
      {
        this.ResetLastStone();

        return false;
      }

      Debug.Log("Player lost!");
      Manuscriptor.RunEvent(resetEvent);

      return true;
    }

    private void ResetLastStone()
    {
      // Example: a solved list {4, 1} pops 1, so stone 1 is reset, locked, hidden and returned to
      // the pool, and the count drops from 2 to 1. The current target is left unchanged.
      this._previousStoneIndex = this._solvedIndeces[this._solvedIndeces.Count - 1];
      this._solvedIndeces.RemoveAt(this._solvedIndeces.Count - 1);
      this.EndStones[this._previousStoneIndex].ResetPuzzle();
      this.EndStones[this._previousStoneIndex].Locked = true;
      this.EndStones[this._previousStoneIndex].HideStone();

      this._remainingIndeces.Add(this._previousStoneIndex);
      this._solvedStones--;
    }
  }
}
