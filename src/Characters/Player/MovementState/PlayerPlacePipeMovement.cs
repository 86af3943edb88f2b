/*
 * Puzzle state for placing pipes in a PipePuzzle. It enters and leaves puzzle mode around the
 * puzzle's enter and exit calls, and it leaves on its own once PuzzleIsDone. Each frame
 * UpdateCanLeave delays exit input after a pipe is released and while a held pipe cannot be
 * dropped. EndState drops any pipe still held.
 */
using Game.Well;
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerPlacePipeMovement : PlayerPuzzleModeMovement
    {
        public PipePuzzle PipePuzzle { get; set; }

        public override MovementState State
        {
            get { return MovementState.PlacePipe; }
        }

        private bool _hadPipeLastFrame;
        public override void StartState()
        {
            Debug.Log("Enter Movement State: Place pipe");
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PipePuzzle, true);

            // Cleared on each start, so a pipe from an earlier session cannot trigger a false
            // release.
            _hadPipeLastFrame = false;
            PipePuzzle.OnEnterPuzzle();

            StartPuzzleState();
            SetPauseCandleUpdate(true);
        }

        public override void EndState()
        {
            EndPuzzleState();
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PipePuzzle, false);

            PipePuzzle.OnExitPuzzle();

            SetPauseCandleUpdate(false);

            // Is null if it's already placed
            if (PlayerCamera.Instance.PickedUpPipe != null)
            {
                PlayerCamera.Instance.PickedUpPipe.Drop();
            }
        }

        public override void Update(float deltaTime)
        {
            UpdateCanLeave();
            UpdatePuzzleMode(deltaTime, PipePuzzle.PuzzleIsDone, PipePuzzle.PlayerTarget);
        }

        /// <summary>
        /// Releasing a pipe re-arms a 0.5 s delay. Holding a pipe that cannot be dropped resets the
        /// delay to 0.2 s every frame, so exit stays blocked until the pipe can drop, plus 0.2 s.
        /// </summary>
        private void UpdateCanLeave()
        {
            if (_hadPipeLastFrame && PlayerCamera.Instance.PickedUpPipe == null)
            {
                _leaveTimer = 0.5f;
                _canLeave = false;
            }

            if (PlayerCamera.Instance.PickedUpPipe != null && !PlayerCamera.Instance.PickedUpPipe.CanDrop)
            {
                _leaveTimer = 0.2f;
                _canLeave = false;
            }

            _hadPipeLastFrame = PlayerCamera.Instance.PickedUpPipe != null;
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
