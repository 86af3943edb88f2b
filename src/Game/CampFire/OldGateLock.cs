/*
 * A fence lock that can only be investigated by hand and is opened by hitting it hard enough with
 * a thrown pickupable. Investigating runs a monologue event, with a cooldown between uses. A
 * collision that is hard enough runs the open event and deactivates the lock.
 */
using System.Collections;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using UnityEngine;

namespace Game.CampFire
{
	public class OldGateLock : MonoBehaviour, IInteractable
	{
		public float MinIntervalBetweenClicks;
		public float MinForceToOpen = 1f;

		public string OnOpenEventName = "MonologueOldFence";
		public string InvestigateEventName = "MonologueOldFenceInvestigate";

		private bool _canClick = true;

		public bool CanInteract(ItemData item)
		{
			return false;
		}

		public bool CanInvestigate(ItemData item)
		{
			return enabled && item == null;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			// Investigate uses count as handled even during the cooldown; only the event is
			// skipped.
			if (enabled && icon == PlayerCrosshair.CrosshairType.Investigate)
			{
				if (_canClick)
				{
					Manuscriptor.RunEvent(InvestigateEventName);
					StartCoroutine(WaitForClick());
				}
				return true;
			}

			return false;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		private void OnCollisionEnter(Collision other)
		{
			// Only objects tagged Pickupable count, and only while the player is not holding one;
			// the object must carry a Rigidbody.
			if (!PlayerCamera.Instance.HasPickupable && other.gameObject.tag.Equals("Pickupable"))
			{
				Rigidbody rigidbody = other.gameObject.GetComponent<Rigidbody>();
				Vector3 velocity = other.relativeVelocity;
				float mass = rigidbody.mass;

				// This is the momentum magnitude: a 2 kg object at a relative speed of 0.6 gives
				// 1.2, which reaches the default MinForceToOpen of 1 and opens the lock.
				float force = (velocity * mass).magnitude;

				if (force >= MinForceToOpen)
				{
					Manuscriptor.RunEvent(OnOpenEventName);
					gameObject.SetActive(false);
				}
			}
		}
		
		private IEnumerator WaitForClick()
		{
			_canClick = false;
			yield return new WaitForSeconds(MinIntervalBetweenClicks);
			_canClick = true;
		}
	}
}
