/*
 * A puzzle-mode state for examining an investigate point. Entering starts puzzle mode, pauses
 * candle updates, hides the point's object and shows the puzzle help text, and leaving reverses
 * each of these.
 */
using Characters.Player.Movement;
using UnityEngine;
using Game.House;

namespace Characters.Player.MovementState
{
	public class PlayerInvestigateMovement:PlayerPuzzleModeMovement
	{
		#region Properties
		public InvestigatePoint InvestigatePoint;

		#endregion

		public override PlayerMovementState.MovementState State
		{
			get { return MovementState.Investigate; }
		}
			
		public override void StartState()
		{
			Debug.Log ("Enter Movement State: Investigate");

			StartPuzzleState ();
			SetPauseCandleUpdate (true);
			// The point's object stays hidden until EndState reactivates it.
			InvestigatePoint.gameObject.SetActive (false);

			UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
		}
			
		public override void EndState()
		{
			EndPuzzleState ();
			SetPauseCandleUpdate (false);

			InvestigatePoint.gameObject.SetActive (true);

			UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);

		}

		public override void Update(float deltaTime)
		{
			// Drives the shared puzzle logic toward the point's player transform. Camera rotation
			// is allowed, and false is passed where the dial state passes its done flag.
			UpdatePuzzleMode (deltaTime, false, InvestigatePoint.PlayerTransform, true);
		}
		public override void FixedUpdate(float fixedDeltaTime)
		{
		}
	}
}
