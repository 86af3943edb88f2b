/*
 * Puzzle state for the lake's RotatingBox. Like the other puzzle states it wraps puzzle mode with
 * the box's start and exit calls, candle pausing and the puzzle help text. The box decides each
 * frame whether to leave and whether the cursor and clicks are active.
 */
using Game.Lake;
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerRotatingBoxMovement : PlayerPuzzleModeMovement
    {
        public RotatingBox RotatingBox { get; set; }
        /// <summary>
        /// Reset to true on each start. While false, a centred player gets no cursor movement or
        /// interaction.
        /// </summary>
        public bool CanRotateCamera { get; set; }
        public override MovementState State
        {
            get { return MovementState.RotatingBox; }
        }

        public override void StartState()
        {
            Debug.Log("Enter Movement State: Rotating Box");

            RotatingBox.OnPuzzleStart();

            StartPuzzleState();
            CanRotateCamera = true;
            SetPauseCandleUpdate(true);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
        }

        public override void EndState()
        {
            EndPuzzleState();

            RotatingBox.OnPuzzleExit();

            SetPauseCandleUpdate(false);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
        }

        public override void Update(float deltaTime)
        {
            UpdatePuzzleMode(
                deltaTime,
                RotatingBox.ShouldLeave(),
                RotatingBox.PlayerTarget,
                CanRotateCamera);
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
