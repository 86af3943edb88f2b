/*
 * Puzzle state for the music box. StartState tells MusicBox the puzzle has begun, enters puzzle
 * mode, pauses a held candle and shows the puzzle help text, and EndState undoes each step. Update
 * passes false for isDone, so only Back or Cancel ends it.
 */
using UnityEngine;

namespace Characters.Player.MovementState
{
    public class PlayerMusicBoxMovement : PlayerPuzzleModeMovement
    {
        /// <summary>
        /// Must be assigned before the state starts; every method dereferences it.
        /// </summary>
        public Game.CampFire.MusicBox MusicBox { get; set; }
        public override MovementState State
        {
            get { return MovementState.MusicBox; }
        }
        public override void StartState()
        {
            Debug.Log("Enter Movement State: Music Box");

            MusicBox.OnPuzzleStart();

            StartPuzzleState();
            SetPauseCandleUpdate(true);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
        }
        public override void EndState()
        {
            EndPuzzleState();

            MusicBox.OnPuzzleExit();

            SetPauseCandleUpdate(false);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
        }

        public override void Update(float deltaTime)
        {
            UpdatePuzzleMode(deltaTime, false, MusicBox.PlayerTarget);
        }

        public override void FixedUpdate(float fixedDeltaTime) { }
    }
}
