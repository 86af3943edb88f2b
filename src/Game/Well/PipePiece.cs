/*
 * A movable pipe tile for the pipe puzzle. Interacting picks it up: it becomes
 * PlayerCamera.PickedUpPipe, loses its collider, and each frame follows the crosshair ray's hit on
 * PipePuzzle.PipeBackground. While it is held, Back drops it, and RotateReset turns it a quarter
 * turn and rewrites Directions to match. On a drop, a piece that a PipePuzzleGrid marked
 * IsConnected plays the place sound. Any other piece slides back to its resting height and depth.
 * CanDrop blocks input for 0.2 s after pickup and during a rotation.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director.Inventory;
using Rewired;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Well
{
	public class PipePiece : MonoBehaviour, IInteractable
	{
		/// <summary>
		/// The piece's open sides in grid terms. PipePuzzle treats Up as a lower Y index and Down
		/// as a higher one.
		/// </summary>
		public enum PipeDirections
		{
			Left,
			Right,
			Up,
			Down
		}

		public SoundEvent FallSound;
		public PipePuzzle PipePuzzle;
		public List<PipeDirections> Directions;

		public bool IsPickepUp { get; private set; }
		/// <summary>
		/// PipePuzzleGrid sets this before asking the puzzle whether the piece fits. Pickup clears
		/// it, and Drop reads it to choose between staying put and falling.
		/// </summary>
		public bool IsConnected { get; set; }
		public bool CanDrop { get; private set; }

		public float MinFallDistance = 0.1f;

		private Vector3 _originalPosition;
		private Collider _collider;

		private const float PipeDistance = 0.05f;
		private const float DropSpeed = 2;
		private const float RotationSpeed = 200;
		private const int ignoreRaycastLayer = 2;
		private const int playerInteractLayer = 8;
		private const int playerInteractPhysicsLayer = 9;
		private const int playerTriggerLayer = 11;
		private const int nonPlayerPhysicsLayer = 15;
		private const int nonPlayerTriggerLayer = 16;

		/// <summary>
		/// The raycast ignores the six layers named above.
		/// </summary>
		private const int mask = ~(1 << ignoreRaycastLayer)
		                         & ~(1 << playerInteractLayer)
		                         & ~(1 << playerInteractPhysicsLayer)
		                         & ~(1 << playerTriggerLayer)
		                         & ~(1 << nonPlayerPhysicsLayer)
		                         & ~(1 << nonPlayerTriggerLayer);

		private void Start()
		{
			IsPickepUp = false;
			// The rest point. DropToGround returns to its Y and Z but keeps whatever X the piece
			// was dropped at.
			_originalPosition = transform.localPosition;
			_collider = GetComponent<Collider>();
		}

		#region Interface functions

		public bool CanInteract(ItemData item)
		{
			return item == null && PlayerCamera.Instance.PickedUpPipe == null;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem))
			{
				StartPickup();
				return true;
			}

			return pickedUpItem == null;
		}

		#endregion
		
		public void StartPickup()
		{
			// Stops any running fall or earlier hold loop first, so two UpdatePosition loops never
			// run at once.
			StopAllCoroutines();
			CanDrop = false;

			IsPickepUp = true;
			StartCoroutine(WaitToDrop());
			StartCoroutine(UpdatePosition());
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		private IEnumerator UpdatePosition()
		{
			Pickup();
			while (true)
			{
				// If the ray misses, or hits something other than the background, the piece stays
				// where it was this frame.
				if (RaycastPosition(out var hit))
				{
					// The piece is pushed 0.05 units off the surface along the hit normal so it
					// sits in front of the background.
					transform.position = hit.point + hit.normal * PipeDistance;
				}
				// Breaking out of the loop falls through to Drop below.
				if (CanDrop && LRInput.GetButtonDown("Back"))
				{
					break;
				}
				if (CanDrop && LRInput.GetKeyDown("RotateReset"))
				{
					// Clearing CanDrop blocks Back and a second rotation until RotatePipe finishes
					// and sets it again.
					CanDrop = false;
					StartCoroutine(RotatePipe());
				}
				yield return null;
			}
			Drop();
		}

		private IEnumerator RotatePipe()
		{
			// The target is a quarter turn about local Z from the current rotation. At 200 degrees
			// per second this takes about 0.45 s.
			var targetRotation = transform.rotation * Quaternion.Euler(0, 0, 90);
			while (true)
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * RotationSpeed);
				if(transform.rotation == targetRotation)
					break;
				yield return null;
			}
			RotateDirections();
			CanDrop = true;
		}

		/// <summary>
		/// Shifts each opening one quarter turn to match the new rotation: Up→Left, Left→Down,
		/// Down→Right, Right→Up. For example, [Left, Right] becomes [Down, Up].
		/// </summary>
		private void RotateDirections()
		{
			for (int i = 0; i < Directions.Count; i++)
			{
				switch (Directions[i])
				{
					case PipeDirections.Up:
						Directions[i] = PipeDirections.Left;
						break;
					case PipeDirections.Down:
						Directions[i] = PipeDirections.Right;
						break;
					case PipeDirections.Right:
						Directions[i] = PipeDirections.Up;
						break;
					case PipeDirections.Left:
						Directions[i] = PipeDirections.Down;
						break;
					default:
						break;
				}
			}
		}

		private bool RaycastPosition(out RaycastHit hit)
		{
			var ray = PlayerCamera.Instance.Camera.GetComponent<Camera>().ScreenPointToRay(PlayerCamera.Instance.Crosshair.RaycastPosition);
			var hasHit = Physics.Raycast(ray, out hit, PlayerCamera.Instance.MovableData.MaxDistance, mask);

			// A hit on anything other than the background counts as a miss, so the held piece only
			// slides across the background.
			if (hasHit && hit.collider.gameObject != PipePuzzle.PipeBackground)
				return false;
			return hasHit;
		}

		private void Pickup()
		{
			PlayerCamera.Instance.PickedUpPipe = this;
			HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PipePuzzle, false);
			HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PipePlace, true);
			_collider.enabled = false;
			IsConnected = false;
		}

		/// <summary>
		/// PipePuzzleGrid also calls this after accepting a placement, with IsConnected already
		/// set. StopAllCoroutines ends the UpdatePosition loop in that case.
		/// </summary>
		public void Drop()
		{
			StopAllCoroutines();
			IsPickepUp = false;
			PlayerCamera.Instance.PickedUpPipe = null;
			HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PipePlace, false);
			HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PipePuzzle, true);
			if (!IsConnected)
			{
				StartCoroutine(DropToGround());
				// The collider comes back only when the piece falls free. A placed piece stays
				// without it.
				_collider.enabled = true;
			}
			else
			{
				Sound.AudioManager.QueueEvent(PipePuzzle.PlacePieceSound, Fabric.EventAction.PlaySound, gameObject, null);
			}
		}

		private IEnumerator DropToGround()
		{
			var targetPosition = new Vector3(transform.localPosition.x, _originalPosition.y, _originalPosition.z);

			// For example, held at local y 0.4 with rest y 0.1, the fall is 0.3, which is above
			// MinFallDistance 0.1, so the fall sound plays. A fall at or below the threshold, or
			// any upward move, plays nothing.
			var yDistance = transform.localPosition.y - targetPosition.y;
			while (transform.localPosition != targetPosition)
			{
				// Moves in local space at DropSpeed, 2 units per second.
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetPosition, Time.deltaTime * DropSpeed);
				yield return null;
			}

			transform.localPosition = targetPosition;
			if (yDistance > MinFallDistance)
			{
				Sound.AudioManager.QueueEvent(FallSound, Fabric.EventAction.PlaySound, gameObject, null);
			}
		}

		private IEnumerator WaitToDrop()
		{
			CanDrop = false;
			yield return new WaitForSeconds(0.2f);
			CanDrop = true;
		}

		public bool HasDirection(PipeDirections direction)
		{
			foreach (var dir in Directions)
			{
				if (dir == direction)
				{
					return true;
				}
			}

			return false;
		}
	}
}
