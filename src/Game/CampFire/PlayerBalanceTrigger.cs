/*
 * Switches the player into the balancing movement state shortly after they enter this trigger, and
 * back to first-person when they leave while balancing. Entering starts WaitForMove. If the player
 * is not in FPS when the half-second ends, _setState hands the switch to Update, which makes it as
 * soon as FPS resumes.
 */
using System.Collections;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using UnityEngine;

namespace Game.CampFire
{
	public class PlayerBalanceTrigger : MonoBehaviour
	{
		private PlayerCamera _playerCamera;
		private bool _setState;
		private const float _waitBeforeMove = 0.5f;

		private void Update()
		{
			if (_setState && _playerCamera.CurrentMovementState == PlayerMovementState.MovementState.FPS)
			{
				_playerCamera.SetMovementState(PlayerMovementState.MovementState.Balancing, gameObject);
				_setState = false;
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				_playerCamera = other.GetComponent<PlayerMovement>()._playerCamera;
				// Started by name so that OnTriggerExit can stop it by the same name.
				StartCoroutine("WaitForMove");
			}
		}

		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				if (_playerCamera.CurrentMovementState == PlayerMovementState.MovementState.Balancing)
				{
					other.GetComponent<PlayerMovement>()._playerCamera.SetMovementState(PlayerMovementState.MovementState.FPS, gameObject);
				}

				// Cancels a pending switch, whether the delay is still running or has set _setState.
				StopCoroutine("WaitForMove");
				_setState = false;
			}
		}

		private IEnumerator WaitForMove()
		{
			yield return new WaitForSeconds(_waitBeforeMove);
			if (_playerCamera.CurrentMovementState == PlayerMovementState.MovementState.FPS)
			{
				_playerCamera.SetMovementState(PlayerMovementState.MovementState.Balancing, gameObject);
			}
			else
			{
				_setState = true;
			}
		}
	}
}
