/*
 * Puzzle state for the attic safe. It wraps puzzle mode with the safe's start and exit calls,
 * candle pausing and the puzzle help text. It leaves on its own once the safe reports IsDone.
 */
using Game.House;
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerSafeMovement : PlayerPuzzleModeMovement
    {
        public AtticSafe AtticSafe { get; set; }
        public override MovementState State
        {
            get { return MovementState.Safe; }
        }

        public override void StartState()
        {
            Debug.Log("Enter Movement State: Safe");

            AtticSafe.OnPuzzleStart();

            StartPuzzleState();
            SetPauseCandleUpdate(true);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
        }

        public override void EndState()
        {
            EndPuzzleState();

            AtticSafe.OnPuzzleExit();

            SetPauseCandleUpdate(false);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
        }

        public override void Update(float deltaTime)
        {
            // The player leaves either when IsDone becomes true or through Back or Cancel after
            // the delay.
            UpdatePuzzleMode(deltaTime, AtticSafe.IsDone, AtticSafe.PlayerTarget);
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
