/*
 * Lets the player mount a ladder through the interaction system. UseItem switches the shared
 * PlayerCamera into the Ladder movement state, passing this object, and marks the ladder as
 * climbed so CanInteract refuses another use. When a collider tagged Player leaves this trigger,
 * the camera is put back into FPS state and the flag is cleared. DisableLadder and EnableLadder
 * toggle a flag that CanInteract also checks.
 */
using Sirenix.OdinInspector;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using Game;
using Sound;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Well
{
	public class Ladder : MonoBehaviour, IInteractable
	{
		public GameObject TopBlocker;
		public float AutoClimbDownTime;
		public float ClimbSpeed = 3;
		public float TopForwardSpeed = 2;
		public float TopDownwardSpeed = .5f;
		public float TopUpwardSpeed = .5f;
		public float BottomBackwardSpeed = 5;
		public float DistanceToLadder = 0.05f;
		public bool Disabled;
		public bool RightIsForward = true;
		public bool IsWoodLadder = true;

		/// <summary>
		/// Set only by UseItem and cleared only by OnTriggerExit. While it is true, the ladder
		/// state cannot be entered a second time.
		/// </summary>
		private bool _isClimbing;

		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.FPS, null);
				_isClimbing = false;
			}
		}

		#region Interact Functions

		public bool CanInteract(ItemData item)
		{
			// Climbing requires empty hands, and the ladder must be neither in use nor disabled.
			return item == null && !_isClimbing && !Disabled;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.Ladder, gameObject);
			_isClimbing = true;
			return true;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Footsteps;
		}

		#endregion

		public void DisableLadder()
		{
			Disabled = true;
		}

		public void EnableLadder()
		{
			Disabled = false;
		}
	}
}
