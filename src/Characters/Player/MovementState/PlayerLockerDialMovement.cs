/*
 * A puzzle-mode state for a locker dial. On entry the dial is notified before puzzle mode starts,
 * and on exit after puzzle mode ends, and the puzzle help text is toggled to match.
 */
using Characters.Player.Movement;
using UnityEngine;
using Game.CampFire;

namespace Characters.Player.MovementState
{
	public class PlayerLockerDialMovement:PlayerPuzzleModeMovement
	{
		#region Properties
		/// <summary>
		/// Must be set before StartState, because StartState, EndState and Update all read it.
		/// </summary>
		public LockerDial LockerDial { get; set; }
		public bool CanRotateCamera { get; set; }
		#endregion

		public override PlayerMovementState.MovementState State
		{
			get { return MovementState.LockerDial; }
		}

		public override void StartState()
		{
			Debug.Log ("Enter Movement State: Puzzle dial");
			LockerDial.OnPuzzleStart ();

			StartPuzzleState ();
			// Reset on every entry, so a previous session's false does not carry over.
			CanRotateCamera = true;

			UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
		}
			
		public override void EndState()
		{
			EndPuzzleState ();
			LockerDial.OnPuzzleExit ();

			UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
		}
			
		public override void Update(float deltaTime)
		{
			// Passes the dial's done flag and player target to the shared puzzle logic each frame.
			UpdatePuzzleMode (deltaTime, LockerDial.IsDone, LockerDial.PlayerTarget, CanRotateCamera);
		}

		public override void FixedUpdate(float fixedDeltaTime)
		{
		}
	}
}
