/*
 * A generic clickable that runs one scripted event on investigate and another on interact, chosen
 * by the crosshair type passed to UseItem. Each action can be limited to one use, can deactivate
 * the object, or can be throttled by a cooldown. The used-up flags are saved and restored.
 */
using System.Collections;
using Characters.Player;
using Director;
using Director.Inventory;
using UnityEngine;
using SaveGame;

namespace Game
{
	public class ClickableEvent : MonoBehaviour, IInteractable, ISaveble
	{
		public string InvestigateEventName;
		public string InteractEventName;
		public bool InvestigateOneTime = true;
		public bool InteractOneTime;

		public PlayerCrosshair.InteractSymbol InteractSymbol;

		public bool DisableAfterUse;
		public float MinIntervalBetweenClicks;

		private bool _hasInteracted;
		private bool _hasInvestigated;

		private bool _canClick = true;

		public bool CanInteract(ItemData item)
		{
			// An empty event name hides that action, and after a one-time use the flag keeps it
			// hidden.
			return item == null && InteractEventName.Length > 0 && !_hasInteracted;
		}

		public bool CanInvestigate(ItemData item)
		{
			return item == null && InvestigateEventName.Length > 0 && !_hasInvestigated;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			switch (icon)
			{
				case PlayerCrosshair.CrosshairType.Investigate:
				{
					if (_canClick)
					{
						Manuscriptor.RunEvent(InvestigateEventName);
						// The flag only sticks when the action is one-time, so repeatable actions
						// stay available.
						_hasInvestigated = InvestigateOneTime;
						gameObject.SetActive(!DisableAfterUse);

						// A cooldown starts only if the object stays active and the interval is
						// above 0.001 s; otherwise repeat clicks are limited only by the one-time
						// flags.
						if (!DisableAfterUse && MinIntervalBetweenClicks > 0.001f)
						{
							StartCoroutine(WaitForClick());
						}
					}
					break;
				}

				case PlayerCrosshair.CrosshairType.Interact:
				{
					if (_canClick)
					{
						Manuscriptor.RunEvent(InteractEventName);
						_hasInteracted = InteractOneTime;
						gameObject.SetActive(!DisableAfterUse);

						if (!DisableAfterUse && MinIntervalBetweenClicks > 0.001f)
						{
							StartCoroutine(WaitForClick());
						}
					}

					break;
				}

				default:
				{
					return false;
				}	
			}
			
			// Investigate and interact are reported as handled even during the cooldown; other
			// crosshair types are not.
			return true;
		}
		
		public void OnDrawGizmosSelected()
		{
			BoxCollider[] colliders = GetComponents<BoxCollider>();
			if (colliders != null)
			{
				foreach (BoxCollider col in colliders)
				{
					// Drawn in the object's local space so that center and size line up with the
					// collider; the previous matrix is restored afterwards.
					Matrix4x4 tempMat = Gizmos.matrix;
					Gizmos.matrix = transform.localToWorldMatrix;
					Gizmos.color = new Color(0.2f, 0.5f, 0.1f, 0.5f);
					Gizmos.DrawCube(col.center, col.size);
					Gizmos.matrix = tempMat;
				}
			}
		}
		
		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return InteractSymbol;
		}

		private IEnumerator WaitForClick()
		{
			_canClick = false;
			yield return new WaitForSeconds(MinIntervalBetweenClicks);
			_canClick = true;
		}

		public void Save(SaveData saveData)
		{
			// The keys are fixed strings, and Load keeps the current value when a key is missing.
			saveData.Put("ClickableEvent_HasInteracted", _hasInteracted);
			saveData.Put("ClickableEvent_HasInvestigated", _hasInvestigated);
		}

		public void Load(SaveData saveData)
		{
			_hasInteracted = saveData.GetBool("ClickableEvent_HasInteracted", _hasInteracted);
			_hasInvestigated = saveData.GetBool("ClickableEvent_HasInvestigated", _hasInvestigated);
		}
	}
}
