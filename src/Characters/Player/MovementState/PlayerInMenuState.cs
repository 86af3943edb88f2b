/*
 * A state that applies no movement or camera input. Entering it only logs, and EndState, Update
 * and FixedUpdate are empty, so the player's rigidbody and camera keep whatever they had when the
 * state began.
 */
using Characters.Player.Movement;
using UnityEngine;
using UnityEngine.UI;

namespace Characters.Player.MovementState
{
	[System.Serializable]
	public class PlayerInMenuState:PlayerMovementState
	{
		#region Variables
		// The speed in which capsule should reset after using jumping to another state
		public float ResetCapsuleHeightSpeed = 5f;
		#endregion
		#region Behaviour methods
		public override PlayerMovementState.MovementState State
		{
			get { return MovementState.InMenu; }
		}
			
		public override void StartState()
		{
			Debug.Log ("Enter Movement State: In Menu");
		}
			
		public override void EndState()
		{
		}

		public override void Update(float deltaTime)
		{
		}

		public override void FixedUpdate(float fixedDeltaTime)
		{
		}
		#endregion
	}
}
