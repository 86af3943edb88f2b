/*
 * Puzzle state for placing cogs in a CogPuzzle. It enters and leaves puzzle mode around the
 * puzzle's enter and exit calls. It leaves on its own once PuzzleIsDone, and it restarts the leave
 * delay whenever a held cog stops being held.
 */
using Game.RootCellar;
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerPlaceCogMovement : PlayerPuzzleModeMovement
    {
        public CogPuzzle CogPuzzle { get; set; }
        public override MovementState State
        {
            get { return MovementState.PlaceCog; }
        }
        /// <summary>
        /// Tracks whether a cog was held on the previous frame, so a release can be detected.
        /// </summary>
        private bool _hadCogLastFrame;

        public override void StartState()
        {
            Debug.Log("Enter Movement State: Place cog");
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.CogPuzzle, true);

            CogPuzzle.OnEnterPuzzle();

            StartPuzzleState();
            SetPauseCandleUpdate(true);
        }

        public override void EndState()
        {
            EndPuzzleState();
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.CogPuzzle, false);

            CogPuzzle.OnExitPuzzle();

            SetPauseCandleUpdate(false);
        }
        public override void Update(float deltaTime)
        {
            UpdateCanLeave();
            UpdatePuzzleMode(deltaTime, CogPuzzle.PuzzleIsDone, CogPuzzle.PlayerTarget);
        }

        /// <summary>
        /// Runs before UpdatePuzzleMode, so the re-armed timer counts down in the same frame.
        /// Example: a cog was held last frame and PickedUpCog is null now, so leaving stays blocked
        /// for 0.5 s.
        /// </summary>
        private void UpdateCanLeave()
        {
            if (_hadCogLastFrame && PlayerCamera.Instance.PickedUpCog == null)
            {
                _leaveTimer = 0.5f;
                _canLeave = false;
            }
            _hadCogLastFrame = PlayerCamera.Instance.PickedUpCog != null;
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
