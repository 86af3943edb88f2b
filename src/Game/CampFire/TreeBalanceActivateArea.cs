/*
 * Marks an area where the player cannot jump normally. Pressing Jump here in first-person mode
 * instead runs EventName once and deactivates the area.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Rewired;
using UnityEngine;

namespace Game.CampFire
{
	public class TreeBalanceActivateArea : MonoBehaviour
	{
		public string EventName;
		
		private PlayerCamera _playerCamera;
		private bool _playerIsInside;

		private void Update()
		{
			if (_playerIsInside && _playerCamera.CurrentMovementState == PlayerMovementState.MovementState.FPS && LRInput.GetButtonDown("Jump"))
			{
				_playerIsInside = false;
				// Cleared and deactivated before the event runs, so Update stops checking input.
				gameObject.SetActive(false);
				Manuscriptor.RunEvent(EventName);
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				// The camera is looked up only on the first entry and reused afterwards.
				_playerCamera = _playerCamera == null ? other.GetComponent<PlayerMovement>()._playerCamera : _playerCamera;
				_playerCamera.AllowJump = false;
				_playerIsInside = true;
			}
		}
		
		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				_playerIsInside = false;
				_playerCamera.AllowJump = true;
			}
		}
	}
}
