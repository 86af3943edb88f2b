/*
 * Lets the player turn one disc of a rotating box puzzle by holding Interact and moving the mouse
 * sideways. UseItem starts the UpdateRotation coroutine, and _isRotating keeps a second one from
 * starting while it runs. The coroutine locks camera rotation and turns the disc every frame. It
 * also pauses or resumes the disc sound as the movement crosses a threshold. On release it unlocks
 * the camera, asks the owning RotatingBox to check completion, and stops the sound.
 */
namespace Game.Lake
{
	using UnityEngine;
	using Sirenix.Utilities;
	using Fabric;
	using Sound;
	using Characters.Player;
	using Director.Inventory;
	using System.Collections;

	public class RotatingBoxDisc : MonoBehaviour, IInteractable
	{
		
		/// <summary>
		/// Assigned from outside; CanInteract and UpdateRotation dereference it, so it must be set
		/// before the player can interact.
		/// </summary>
		public RotatingBox RotatingBox { get; set; }

		/// <summary>
		/// Per-axis weight on horizontal mouse movement; (0,1,0) turns the disc only around its
		/// local Y axis.
		/// </summary>
		public Vector3 RotationMultiplier;
		public Vector3 CorrectRotation;

		/// <summary>
		/// Largest angle in degrees between the current and the correct local rotation that still
		/// counts as solved.
		/// </summary>
		private const float AllowedAngleDifference = 7.0f;

		private Quaternion _correctRotation;
		private bool _isRotating;

		private void Start()
		{
			_correctRotation = Quaternion.Euler(this.CorrectRotation);
		}

		#region IInteractable

		public bool CanInteract(ItemData item)
		{
			return item == null && !this.RotatingBox.IsDone;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (this.CanInteract(pickedUpItem))
			{
				// A second coroutine would apply the same mouse movement twice per frame.
				if (!this._isRotating)
				{
					this._isRotating = true;
					this.StartCoroutine(this.UpdateRotation());
				}
			}

			// Reports the interaction as handled whenever the hand is empty, even when the box is
			// done and nothing starts.
			return pickedUpItem == null;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return _isRotating ? PlayerCrosshair.InteractSymbol.Rotation : PlayerCrosshair.InteractSymbol.Hand;
		}

		#endregion

		#region Rotating

		private IEnumerator UpdateRotation()
		{
			PlayerCamera.Instance.PlayerRotatingBoxMovement.CanRotateCamera = false;

			// The sound starts playing at once, so isPlayingSound starts true and the first still
			// frame pauses it.
			AudioManager.QueueEvent(this.RotatingBox.RotateDiscSound, EventAction.PlaySound, this.gameObject);

			var isPlayingSound = true;
			while (LRInput.GetButton("Interact"))
			{
				var newSpeed = PlayerCamera.Instance.MouseMovement().x;
				// Mouse x of 2, RotatingSpeed 3 and multiplier (0,1,0) subtract 6 degrees from
				// local Y this frame; positive mouse x lowers the angles.
				this.transform.localEulerAngles = new Vector3(transform.localEulerAngles.x - newSpeed * this.RotatingBox.RotatingSpeed * this.RotationMultiplier.x,
					transform.localEulerAngles.y - newSpeed * this.RotatingBox.RotatingSpeed * this.RotationMultiplier.y,
					transform.localEulerAngles.z - newSpeed * this.RotatingBox.RotatingSpeed * this.RotationMultiplier.z);

				// Movement exactly equal to MinSoundMovement matches neither branch and leaves the
				// sound as it is.
				if (!isPlayingSound && Mathf.Abs(newSpeed) > this.RotatingBox.MinSoundMovement)
				{
					isPlayingSound = true;
					AudioManager.QueueEvent(this.RotatingBox.RotateDiscSound, EventAction.UnpauseSound, this.gameObject);
				}
				else if (isPlayingSound && Mathf.Abs(newSpeed) < this.RotatingBox.MinSoundMovement)
				{
					isPlayingSound = false;
					AudioManager.QueueEvent(this.RotatingBox.RotateDiscSound, EventAction.PauseSound, this.gameObject);
				}

				yield return null;
			}

			PlayerCamera.Instance.PlayerRotatingBoxMovement.CanRotateCamera = true;
			// Runs after the button is released, while _isRotating is still true.
			this.RotatingBox.CheckIfDone();
			this._isRotating = false;
			AudioManager.QueueEvent(this.RotatingBox.RotateDiscSound, EventAction.StopSound, this.gameObject);
		}

		private static Vector3 GetAngleBetweenpoints(Vector3 point1, Vector3 point2)
		{
			var deltaY = point2.y - point1.y;
			var deltaX = point2.x - point1.x;
			var aOrigin = Mathf.Atan2(deltaY, deltaX) * 180 / Mathf.PI;
			var returnVector3 = new Vector3(0, aOrigin, 0);
			return returnVector3;
		}

		public bool InCorrectRotation()
		{
			// Quaternion.Angle compares orientations, so Euler values such as 360 and 0 on an axis
			// still match.
			return Quaternion.Angle(this._correctRotation, this.transform.localRotation) <= AllowedAngleDifference;
		}

		#endregion

		

	}
}
