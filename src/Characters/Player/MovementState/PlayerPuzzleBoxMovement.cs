/*
 * Puzzle state for the puzzle box. Each frame Update checks whether a note is being read through
 * the UI's GUIWindowHandler. Closing a note starts the exit, because that flag is passed to
 * UpdatePuzzleMode as isDone. Releasing RotateReset resets the puzzle. Back or Cancel still exits
 * as in any puzzle mode.
 */
using Game.PuzzleBox;
using UI;
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerPuzzleBoxMovement : PlayerPuzzleModeMovement
    {
        public PuzzleBox PuzzleBox { get; set; }
        public bool CanExit { get; set; }
        public override MovementState State
        {
            get { return MovementState.PuzzleBox; }
        }

        /// <summary>
        /// Looked up once at "/UI" and cached for later sessions.
        /// </summary>
        private GUIWindowHandler _windowHandler;

        private bool _readNoteLastFrame;
        /// <summary>
        /// Separate from the base class's private flag of the same name; this value reaches the
        /// base only as isDone.
        /// </summary>
        private bool _isLeaving;
        public override void StartState()
        {
            Debug.Log("Enter Movement State: Puzzle Box");
            CanExit = true;
            PuzzleBox.OnPuzzleStart();

            StartPuzzleState();
            SetPauseCandleUpdate(true);

            if (_windowHandler == null)
            {
                _windowHandler = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
            }

            _isLeaving = false;
            _readNoteLastFrame = false;
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleBox, true);
        }

        public override void EndState()
        {
            EndPuzzleState();
            PuzzleBox.OnPuzzleExit();

            SetPauseCandleUpdate(false);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleBox, false);
        }

        public override void Update(float deltaTime)
        {
            bool isReadingNote = _windowHandler.IsReadingNote();
            // Fires only on the frame reading stops. A note still open keeps the player in the
            // puzzle.
            if (!_isLeaving && !isReadingNote && _readNoteLastFrame)
            {
                _isLeaving = true;
            }
            _readNoteLastFrame = isReadingNote;
            
            if (Game.LRInput.GetButtonUp("RotateReset"))
            {
                PuzzleBox.ResetPuzzle();
            }

            UpdatePuzzleMode(deltaTime, _isLeaving, PuzzleBox.PlayerTarget);
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
