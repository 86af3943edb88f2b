/*
 * Puzzle state for the puzzle dial. It wraps puzzle mode with the dial's start and exit calls,
 * candle pausing and the puzzle help text. Update passes false for isDone, so the player leaves
 * only via Back or Cancel.
 */
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerPuzzleDialMovement : PlayerPuzzleModeMovement
    {
        /// <summary>
        /// Must be set before the state starts; every method uses it.
        /// </summary>
        public Game.House.PuzzleDial PuzzleDial { get; set; }
        public override MovementState State
        {
            get { return MovementState.PuzzleDial; }
        }
        public override void StartState()
        {
            Debug.Log("Enter Movement State: Puzzle dial");

            PuzzleDial.OnPuzzleStart();

            StartPuzzleState();
            SetPauseCandleUpdate(true);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
        }
        public override void EndState()
        {
            EndPuzzleState();

            PuzzleDial.OnPuzzleExit();

            SetPauseCandleUpdate(false);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
        }
        public override void Update(float deltaTime)
        {
            UpdatePuzzleMode(deltaTime, false, PuzzleDial.PlayerTarget);
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
