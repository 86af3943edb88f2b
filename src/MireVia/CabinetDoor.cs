/*
 * Toggles a cabinet door between a closed and an open local rotation, animating each swing in a
 * coroutine and copying every step to the other LOD objects. UseItem and Open start the
 * coroutines. _isChanging blocks new uses until a swing finishes and sets _isOpen. When the player
 * is within 2 units as a swing starts, the linked CabinetDoorTrigger is enabled and moves its
 * colliders to another physics layer. Save and Load keep only the open flag.
 */
using SaveGame;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sound;

namespace MireVia
{
	[PrefabSaveable(Saveable.RegisterEvent.Start)]
	public class CabinetDoor : MonoBehaviour, Game.IInteractable, ISaveble
	{
		public float RotationAmount = 80;
		public float StartRotation;
		public float RotationSpeed = 50;

		public SoundEvent OpenSoundEvent;
		public SoundEvent CloseSoundEvent;

		public List<GameObject> OtherLods;

		public CabinetDoorTrigger DoorTrigger;

		private bool _isOpen;

		private bool _isChanging;

		private const float MinDoorTriggerDistance = 2f;

		private Quaternion _openRotation;
		private Quaternion _closedRotation;

		/// <summary>
		/// Start is called before the first frame update.
		/// </summary>
		private void Start()
		{
			_closedRotation = transform.localRotation;
			_openRotation = transform.localRotation * Quaternion.Euler(new Vector3(0, RotationAmount, 0));

			// StartRotation is applied after both targets are taken, so the door can begin partly
			// turned while _isOpen is still false. The first use then swings it the rest of the
			// way to open.
			transform.localRotation *= Quaternion.Euler(new Vector3(0, StartRotation, 0));

			foreach(GameObject g in OtherLods) g.transform.localRotation = transform.localRotation;

			_isOpen = false;
			_isChanging = false;
		}

		public bool CanInteract(Director.Inventory.ItemData item)
		{
			return item == null && !_isChanging;
		}

		public bool CanInvestigate(Director.Inventory.ItemData item)
		{
			return false;
		}

		public void Save(SaveData saveData)
		{
			saveData.Put("CabinetDoor_IsOpen", this._isOpen);
		}

		public void Load(SaveData saveData)
		{
			this._isOpen = saveData.GetBool("CabinetDoor_IsOpen", this._isOpen);
			// Uses the _openRotation computed in Start. A saved closed state leaves the current
			// rotation as it is, including any StartRotation offset.
			if(_isOpen) transform.localRotation = _openRotation;

			foreach (GameObject g in OtherLods) g.transform.localRotation = transform.localRotation;
		}

		public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
		{
			if(CanInteract(pickedUpItem))
			{
				_isChanging = true;
				
				if(_isOpen)
				{
					StartCoroutine(CloseDoor());
				}
				else
				{
					StartCoroutine(OpenDoor());
				}
			}

			// Returns true for any empty-handed use, even when a swing in progress made that use
			// do nothing.
			return pickedUpItem == null;
		}

		private IEnumerator OpenDoor()
		{
			// An event whose EventID is 0 or below is not queued.
			if(OpenSoundEvent.EventID > 0)
			{
				AudioManager.QueueEvent(OpenSoundEvent, gameObject: gameObject);
			}

			// Measured from the door's pivot to the player's rigidbody through
			// PlayerCamera.Instance, so a player instance must exist when a swing starts.
			if (DoorTrigger != null && Vector3.Distance(transform.position, Characters.Player.PlayerCamera.Instance.Rigidbody.position) < MinDoorTriggerDistance)
			{
				DoorTrigger.gameObject.SetActive(true);
				DoorTrigger.ActivateDoor();
			}

			// Runs once per frame until the local rotation equals the target. RotateTowards
			// reaches it exactly when the remaining angle is less than one step of Time.deltaTime
			// × RotationSpeed degrees.
			while(transform.localRotation != _openRotation)
			{
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, _openRotation, Time.deltaTime * RotationSpeed);
				foreach(GameObject g in OtherLods) g.transform.localRotation = transform.localRotation;

				yield return null;
			}

			_isOpen = true;
			_isChanging = false;
		}

		private IEnumerator CloseDoor()
		{
			if (CloseSoundEvent.EventID > 0)
			{
				AudioManager.QueueEvent(CloseSoundEvent, gameObject: gameObject);
			}

			if (DoorTrigger != null && Vector3.Distance(transform.position, Characters.Player.PlayerCamera.Instance.Rigidbody.position) < MinDoorTriggerDistance)
			{
				DoorTrigger.gameObject.SetActive(true);
				DoorTrigger.ActivateDoor();
			}

			while (transform.localRotation != _closedRotation)
			{
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, _closedRotation, Time.deltaTime * RotationSpeed);
				foreach(GameObject g in OtherLods) g.transform.localRotation = transform.localRotation;

				yield return null;
			}

			_isOpen = false;
			_isChanging = false;
		}

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
			return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
		}

		public void Open()
		{
			// Unlike UseItem this skips the _isChanging check; any swing already running is stopped
			// so the door turns toward open.
			StopAllCoroutines();
			_isChanging = true;
			StartCoroutine(OpenDoor());
		}
	}
}
