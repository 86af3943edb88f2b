/*
 * Swings a door about its Y axis between the rotation it has at Start and that rotation turned by
 * OpenRotationAmount, moving one step per frame in Update. UseItem starts a swing only while no
 * object tagged "Movable" is touching the door, which the collision callbacks count. If such an
 * object is hit while the door is opening and it is still more than MinAngleDifference from fully
 * open, the swing reverses into closing at BlockedSpeed. The other LOD objects receive the final
 * rotation only when a swing ends.
 */
using UnityEngine;
using System.Collections.Generic;
using Fabric;
using Sound;

namespace MireVia
{
	/// <summary>
	/// This door differs from the regular doors, in the way that it will not close when a movable obstacle is in the way. This door will instead recognize if
	/// an obstacle is in the way and rather stay open. It will also close faster than the regular doors, if it is obstrucued.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class BlockableDoor : MonoBehaviour, Game.IInteractable
	{
		public float OpenRotationAmount = 90f;
		public float MinAngleDifference = 20f;
		public float RotationSpeed = 50f;
		public float BlockedSpeed = 80f;

		public SoundEvent OpenSound;
		public SoundEvent CloseSound;

		public List<GameObject> OtherLODs;

		private bool _isOpening = false;
		private bool _isClosing = false;
		private bool _isOpen = false;
		/// <summary>
		/// Degrees per second used by Update. UseItem resets it to RotationSpeed, and a blocked
		/// swing sets it to BlockedSpeed.
		/// </summary>
		private float _currentSpeed;

		/// <summary>
		/// Number of "Movable" objects currently in contact; raised on enter and lowered on exit.
		/// </summary>
		private int _collisions = 0;

		private Quaternion _closeRotation;
		private Quaternion _openRotation;


		private void Start()
		{
			_closeRotation = transform.rotation;
			_openRotation = transform.rotation * Quaternion.Euler(0f, OpenRotationAmount, 0f);
			_currentSpeed = RotationSpeed;
		}

		private void Update()
		{
			if(_isOpening)
			{
				// RotateTowards moves at most speed × deltaTime degrees and lands exactly on the
				// target once the remaining angle is smaller than that step. For example, 50
				// degrees per second with 0.02 s frames moves 1 degree per frame, so a 90 degree
				// swing takes about 1.8 s.
				transform.rotation = Quaternion.RotateTowards(transform.rotation, _openRotation, _currentSpeed * Time.deltaTime);
				if(transform.rotation == _openRotation)
				{
					_isOpening = false;
					_isOpen = true;
					foreach(GameObject g in OtherLODs) g.transform.rotation = _openRotation;
				}
			}
			else if(_isClosing)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, _closeRotation, _currentSpeed * Time.deltaTime);
				if(transform.rotation == _closeRotation)
				{
					_isClosing = false;
					_isOpen = false;
					foreach(GameObject g in OtherLODs) g.transform.rotation = _closeRotation;

					AudioManager.QueueEvent(CloseSound, EventAction.StopSound, gameObject);
				}
			}
		}

		
		private void OnCollisionEnter(Collision collision)
		{
			if(collision.gameObject.tag.Equals("Movable"))
			{
				_collisions++;
				// Example with MinAngleDifference 20: a hit 50 degrees short of open reverses the
				// door, while a hit 10 degrees short lets it finish opening.
				if(_isOpening && ShouldClose())
				{
					AudioManager.QueueEvent(OpenSound, EventAction.StopSound, gameObject);  // Stop sound immediately

					AudioManager.QueueEvent(CloseSound, gameObject: gameObject);

					_isOpening = false;
					_isClosing = true;
					_currentSpeed = BlockedSpeed;
				}
			}
		}

		private bool ShouldClose()
		{
			float currentAngle = Quaternion.Angle(transform.rotation, _openRotation);
			return currentAngle > MinAngleDifference;
		}

		private void OnCollisionExit(Collision collision)
		{
			if(collision.gameObject.tag.Equals("Movable"))
			{
				_collisions--;
			}
		}


		public bool CanInteract(Director.Inventory.ItemData item)
		{
			return item == null && !_isOpening && !_isClosing;
		}

		public bool CanInvestigate(Director.Inventory.ItemData item)
		{
			return false;
		}

		public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
		{
			if(pickedUpItem == null)	// No item
			{
                // While any movable object is touching, the use changes nothing but is still
                // reported as handled by the true return.
                if (_collisions <= 0)
				{
					if(_isOpen) _isClosing = true;
					else _isOpening = true;

					AudioManager.QueueEvent(OpenSound, gameObject: gameObject);
					
					_currentSpeed = RotationSpeed;
				}

				return true;
			}

			return false;
		}

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
			return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
