/*
 * A code lock on a gate. Using it opens a code-entry window, and once told the code is right it
 * runs an event, waits for the gate's animation and then removes itself. UseItem asks the window
 * handler on the "UI/" object to show code entry for this lock's CodeLockType, and OnCorrectNumber
 * then runs EventOnOpen and WaitForAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director;
using Director.Inventory;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.CampFire
{
	public class NewGateLock : MonoBehaviour, IInteractable
	{
		public enum CodeLock
		{
			CampfireCodeLock,
			GardenCodeLock
		}
		
		public CodeLock CodeLockType;

		public string EventOnOpen = "OpenModernGate";
		public GameObject GateObject;
		public List<GameObject> OtherLODs;

		private bool _isFinished;

		public bool CanInteract(ItemData item)
		{
			return item == null && !_isFinished;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (pickedUpItem == null && !_isFinished)
			{
				GameObject guiObject = GameObject.Find("UI/");
				GUIWindowHandler windowHandler = guiObject.GetComponent<GUIWindowHandler>();
				if (!windowHandler.HasWindowOpen)
				{
					windowHandler.ShowEnterLockCode(gameObject, CodeLockType);
				}
				// Reports the use as handled even when another open window blocked the code entry.
				return true;
			}

			return false;
		}

		public void OnCorrectNumber()
		{
			Manuscriptor.RunEvent(EventOnOpen);
			StartCoroutine(WaitForAnimation());
		}
		
		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		private IEnumerator WaitForAnimation()
		{
			// Set first so the lock refuses any further use during the wait.
			_isFinished = true;
			MeshRenderer rendererComp = GetComponent<MeshRenderer>();
			if (rendererComp != null)
			{
				rendererComp.enabled = false;
			}

			if (GateObject != null)
			{
				Animation animationComp = GateObject.GetComponent<Animation>();

				// The half-second delay comes before isPlaying is polled; the loop then waits
				// until the gate animation stops.
				yield return new WaitForSeconds(0.5f);

				if (animationComp != null)
				{
					while (animationComp.isPlaying)
					{
						yield return null;	
					}
				}

				foreach (GameObject lod in OtherLODs)
				{
					for (int i = 0; i < lod.transform.childCount; i++)
					{
						// Copies the finished pose child by child, matched by index, so each LOD
						// must order its parts like GateObject and have no more children than it.
						lod.transform.GetChild(i).transform.localRotation = GateObject.transform.GetChild(i).transform.localRotation;
					}
				}
			}

			gameObject.SetActive(false);
		}
	}
}
