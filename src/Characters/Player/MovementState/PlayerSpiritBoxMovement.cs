/*
 * Runs the spirit trap box puzzle through the shared puzzle-mode base. StartState tells the box
 * the puzzle has started, starts the puzzle state, pauses candle updates and shows help text.
 * EndState undoes each step, ending the puzzle state before telling the box.
 */
using Game.House;
using UnityEngine;

namespace Characters.Player.MovementState
{
	public class PlayerSpiritBoxMovement : PlayerPuzzleModeMovement
    {
        public override MovementState State => MovementState.SpiritBox;

        /// <summary>
        /// Must be assigned before StartState, which calls it right away.
        /// </summary>
        public SpiritTrapBox SpiritTrapBox { get; set; }

        public override void StartState()
        {
            Debug.Log("Enter Movement State: Spirit box");
            SpiritTrapBox.OnPuzzleStart();
            StartPuzzleState();
            SetPauseCandleUpdate(true);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);

        }

        public override void EndState()
        {
            EndPuzzleState();
            SpiritTrapBox.OnPuzzleExit();
            SetPauseCandleUpdate(false);
            UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);

		}

        public override void Update(float deltaTime)
        {
			// Each frame hands the box's completion flag and player target to the shared puzzle
			// update.
			UpdatePuzzleMode(deltaTime, SpiritTrapBox.IsDone, SpiritTrapBox.PlayerTarget);
		}

		public override void FixedUpdate(float fixedDeltaTime)
		{
		}
	}
}
