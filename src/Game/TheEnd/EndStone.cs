/*
 * Runs one line-drawing puzzle on a stone. The player enters the stone's view through UseItem,
 * then touches child EndStonePoint objects. Each touch records that point's index in _currentOrder
 * and moves a particle to the point. A sequence matching CorrectOrder marks the stone done after a
 * short wait, unless the stone is locked or unsolvable, and then tells LastEndStonePuzzle.
 * Otherwise, five seconds without a touch wipes the attempt. IsChanging is shared with the points
 * and blocks touches while the particle moves.
 */
namespace Game.TheEnd
{
  using System.Collections.Generic;
  using System.Linq;
  using Characters.Player;
  using Characters.Player.MovementState;
  using static Characters.Player.PlayerCamera;
  using static Characters.Player.PlayerCrosshair;
  using Director;
  using Director.Inventory;
  using SaveGame;
  using Sound;
  using UnityEngine;

  public class EndStone : MonoBehaviour, IInteractable, ISaveble
  {
    public Transform LanternPosition;

    public Transform PlayerTarget;

    public GameObject Points;

    public GameObject Particle;

    public GameObject DoneParticle;

    public string OnCompletionEvent;

    public bool HideAtStart;

    /// <summary>
    /// Point indices, in child order under Points, that must be touched in this sequence; only the
    /// first CorrectOrder.Count touches are compared.
    /// </summary>
    public List<int> CorrectOrder;

    public List<EndStone> NotifyOnDone;

    public SoundEvent DrawLineSound;

    public SoundEvent CompleteSound;

    /// <summary>
    /// When false, touches still draw lines but never complete the stone.
    /// </summary>
    public bool IsSolvable = true;

    private const float ParticleSpeed = 0.8f;

    private const float TimeBeforeFading = 5f;

    private const float TimeBeforeFinished = 0.3f;

    private Collider _collider;

    private List<EndStonePoint> _points;

    /// <summary>
    /// Index of the point chosen at each step of the current attempt; sized to the number of points
    /// and zero-filled, so unused slots read as index 0.
    /// </summary>
    private List<int> _currentOrder;

    /// <summary>
    /// Keeps the UpdateRevealedColor loop running; HideStone clears it to end that loop.
    /// </summary>
    private bool _updateRevealColor;

    /// <summary>
    /// Touches in the current attempt, which is also the next slot to fill in _currentOrder.
    /// </summary>
    private int _pointsDrawn;

    private RevealStoneArea _revealStoneArea;

    public bool IsDone { get; private set; }

    /// <summary>
    /// When true, a correct sequence is not accepted; LastEndStonePuzzle keeps every stone except
    /// the current target locked.
    /// </summary>
    public bool Locked { get; set; }

    public LastEndStonePuzzle EndStonePuzzle { get; set; }

    #region Hide

    public bool Hidden { get; private set; }
    #endregion

    /// <summary>
    /// True from a touch until the particle reaches that point; EndStonePoint.CanInteract refuses
    /// touches meanwhile.
    /// </summary>
    public bool IsChanging { get; private set; }

    public bool IsViewing { get; private set; }

    // Use this for initialization
    private void Start()
    {
      _collider = this.GetComponent<Collider>();
      // Points are collected once here, and their list order defines the indices used in
      // CorrectOrder.
      _points = Points.GetComponentsInChildren<EndStonePoint>().ToList();
      foreach (EndStonePoint point in _points)
      {
        point.EndStone = this;
        point.SetStartScale(HideAtStart);
      }

      Particle.SetActive(false);
      this._currentOrder = new List<int>();

      foreach (EndStonePoint point in _points)
      {
        this._currentOrder.Add(0);
      }

      if (this.DoneParticle != null)
      {
        this.DoneParticle.SetActive(false);
      }

      if (this.HideAtStart)
      {
        // SetStartScale above has already shrunk the points to their minimum size for this case.
        StartCoroutine(this.HideAfter(0.1f));
      }
    }

    public void OnPuzzleStart()
    {
      // A disabled collider is ignored by raycasts, so the stone body cannot be hit while its
      // points are in use.
      _collider.enabled = false;
      IsChanging = false;
    }

    public void OnPuzzleExit()
    {
      _collider.enabled = true;

      IsViewing = false;

      if (this.HideAtStart)
      {
        // Touching a point stops all coroutines on this component, so point scaling toward the
        // reveal area is restarted here for stones that start hidden.
        StartCoroutine(this.UpdateRevealedColor());
      }
    }

    public bool CanInteract(ItemData item)
    {
      return false;
    }

    public bool CanInvestigate(ItemData item)
    {
      // A stone can be entered only with an empty hand while it is unfinished and visible.
      return item == null && !IsDone && !this.Hidden;
    }

    public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
    {
      IsViewing = true;

      PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.EndStone, this);

      if (this.EndStonePuzzle != null)
      {
        this.EndStonePuzzle.StoneEntered(this);
      }

      return true;
    }

    public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
    {
      return InteractSymbol.Hand;
    }

    public void PointActivated(EndStonePoint endStonePoint)
    {
      if (!IsChanging)
      {
        // Cancels the pending fade timer from the previous touch, so each touch gets a fresh five
        // seconds; it also stops any other coroutine here, such as UpdateRevealedColor.
        StopAllCoroutines();
        IsChanging = true;
        // _pointsDrawn is advanced only at the end, so CheckIfFinished already sees this touch.
        // Example: with CorrectOrder {2,0,1}, touching points 2, 0 and 1 fills slots 0, 1 and 2,
        // and the third touch finishes.
        _currentOrder[_pointsDrawn] = _points.FindIndex(p => p == endStonePoint);

        var isFinished = false;

        if (this.IsSolvable)
        {
          // Locked is checked first, so a locked stone never runs the comparison.
          isFinished = !Locked && CheckIfFinished();
        }

        MoveParticle(endStonePoint);

        if (!isFinished)
        {
          StartCoroutine(StartParticleFade());
        }
        else
        {
          StartCoroutine(WaitBeforeFinished());
        }

        _pointsDrawn++;
      }
    }

    private void MoveParticle(EndStonePoint endStonePoint)
    {
      // The first touch only places the particle, so IsChanging is released at once; later touches
      // move the particle and play the line sound.
      if (_pointsDrawn == 0)
      {
        Particle.transform.position = endStonePoint.transform.position;
        Particle.SetActive(true);
        IsChanging = false;
      }
      else
      {
        StartCoroutine(MoveParticle(endStonePoint.transform.position));

        AudioManager.QueueEvent(DrawLineSound, Fabric.EventAction.PlaySound, this.gameObject);
      }
    }

    private bool CheckIfFinished()
    {
      // Nothing is compared until at least CorrectOrder.Count touches, counting the current one,
      // have been recorded.
      if (_pointsDrawn >= CorrectOrder.Count - 1)
      {
        for (int i = 0; i < CorrectOrder.Count; i++)
        {
          if (CorrectOrder[i] != _currentOrder[i])
          {
            return false;
          }
        }
      }
      else
      {
        return false;
      }

      return true;
    }

    private IEnumerator<YieldInstruction> MoveParticle(Vector3 position)
    {
      // MoveTowards never overshoots, so the position ends equal to the target and the loop exits;
      // the particle travels 0.8 units per second.
      while (Particle.transform.position != position)
      {
        Particle.transform.position = Vector3.MoveTowards(Particle.transform.position, position, Time.deltaTime * ParticleSpeed);
        yield return null;
      }

      IsChanging = false;
    }

    private IEnumerator<YieldInstruction> StartParticleFade()
    {
      var time = TimeBeforeFading;

      while (time > 0f)
      {
        time -= Time.deltaTime;
        yield return null;
      }

      ResetPuzzle();
    }

    private IEnumerator<YieldInstruction> WaitBeforeFinished()
    {
      // IsDone and every completion effect wait 0.3 seconds after the winning touch.
      yield return new WaitForSeconds(TimeBeforeFinished);
      IsDone = true;

      if (this.NotifyOnDone != null)
      {
        foreach (EndStone notifyMe in this.NotifyOnDone)
        {
          // Linked stones are only flagged done; none of their own effects or events run.
          notifyMe.IsDone = true;
        }
      }

      AudioManager.QueueEvent(this.CompleteSound, Fabric.EventAction.PlaySound, this.gameObject);

      // An empty event name skips the script event.
      if (OnCompletionEvent.Length > 0)
      {
        Manuscriptor.RunEvent(OnCompletionEvent);
      }
      
      if (this.DoneParticle != null)
      {
        this.DoneParticle.SetActive(true);
      }

      if (this.EndStonePuzzle != null)
      {
        this.EndStonePuzzle.OnSolved(this);
      }
    }

    /// <summary>
    /// Points are only unflagged here; each shrinks back through its own Update.
    /// </summary>
    public void ResetPuzzle()
    {
      IsDone = false;
      Particle.SetActive(false);
      _pointsDrawn = 0;
      foreach (EndStonePoint point in _points)
      {
        point.ResetPuzzle();
      }

      for (int i = 0; i < _currentOrder.Count; i++)
      {
        _currentOrder[i] = 0;
      }
      
      IsChanging = false;
      
      if (this.DoneParticle != null)
      {
        this.DoneParticle.SetActive(false);
      }
    }

    public void RevealStone(RevealStoneArea revealStoneArea)
    {
      _revealStoneArea = revealStoneArea;
      this.Hidden = false;
      this._updateRevealColor = true;
      // Points are reactivated, and their size then follows this stone's distance to the area's
      // centre.
      this.Points.SetActive(true);
      StartCoroutine(this.UpdateRevealedColor());
    }

    public void HideStone()
    {
      this.Hidden = true;
      this._updateRevealColor = false;
      this.Points.SetActive(false);
    }

    private IEnumerator<YieldInstruction> UpdateRevealedColor()
    {
      yield return new WaitForSeconds(0.1f);

      while (this._updateRevealColor)
      {
        var distance = Vector3.Distance(_revealStoneArea.gameObject.transform.position, this.transform.position);
        // Scale falls linearly with distance: with Radius 10 and distance 4 the value is 0.6, and
        // at or beyond the radius it drops to zero or below, which SetScale clamps to 0.01.
        float newScale = 1f - distance / this._revealStoneArea.Radius;
        
        foreach (EndStonePoint point in _points)
        {
          point.SetScale(newScale);
        }

        yield return null;
      }
    }

    public void SetTimer(float time)
    {
      StartCoroutine(this.HideAfter(time));
    }

    private IEnumerator<YieldInstruction> HideAfter(float time)
    {
      yield return new WaitForSeconds(time);

      this.HideStone();
    }
    #region ISaveble

    public void Save(SaveData saveData)
    {
      saveData.Put("EndStone_IsDone", IsDone);
      saveData.Put("EndStone_Locked", Locked);
      saveData.Put("EndStone_Hidden", Hidden);
    }
    
    public void Load(SaveData saveData)
    {
      // Current values serve as defaults when a key is missing.
      IsDone = saveData.GetBool("EndStone_IsDone", IsDone);
      Locked = saveData.GetBool("EndStone_Locked", Locked);
      Hidden = saveData.GetBool("EndStone_Hidden", Hidden);

      // HideStone also deactivates the points and stops reveal scaling, which setting Hidden alone
      // would not do.
      if (Hidden)
      {
        this.HideStone();
      }
    }
    #endregion
  }
}
