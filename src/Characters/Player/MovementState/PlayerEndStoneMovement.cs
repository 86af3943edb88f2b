/*
 * A puzzle-mode state for the end stone, which must be assigned to EndStone before StartState. The
 * stone is notified before the puzzle state starts and after it ends. Candle updates are paused
 * and the puzzle help text is shown for the whole state.
 */
using Game.Options;
using Sound;
using UI;
using UnityEngine;

namespace Characters.Player.MovementState
{
  public class PlayerEndStoneMovement : PlayerPuzzleModeMovement
  {
    public Game.TheEnd.EndStone EndStone { get; set; }

    public override MovementState State => MovementState.EndStone;

    public override void StartState()
    {
      Debug.Log("Enter Movement State: End stone");
      EndStone.OnPuzzleStart();
      StartPuzzleState();
      SetPauseCandleUpdate(true);
      HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
    }

    public override void EndState()
    {
      EndPuzzleState();
      EndStone.OnPuzzleExit();
      SetPauseCandleUpdate(false);
      HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
    }

    public override void Update(float deltaTime)
    {
      UpdatePuzzleMode(deltaTime, EndStone.IsDone || EndStone.Hidden, EndStone.PlayerTarget, true);
    }

    /// <summary>
    /// This override is empty, so the state adds no physics-step movement of its own.
    /// </summary>
    public override void FixedUpdate(float fixedDeltaTime)
    {
    }
  }
}
