/*
 * Pins the player's camera to a followed transform: each Update copies Parent's world position and
 * rotation onto the camera, and FixedUpdate does nothing. StartState records the camera's local
 * pose so that EndState can put it back, and EndState also enables the capsule and gravity and
 * turns off up-and-down movement.
 */
using UnityEngine;
using Fabric;
using Characters.Player.Movement;

namespace Characters.Player.MovementState
{	
	[System.Serializable]
	public class PlayerFollowGameObjectMovement:PlayerMovementState
	{
		#region Variables
		// Start camera local position and rotation
		private Vector3 _startCameraLocalPosition;
		private Quaternion _startCameraLocalRotation;

		// Used to rotate the camera
		private RotateCamera _cameraRotator;
		#endregion

		#region Properties
		/// <summary>
		/// Parent can only be set from outside. While it is null, Update leaves the camera where it
		/// is.
		/// </summary>
		public Transform Parent { private get; set; }

		public override bool ShowCrosshair
		{
			get { return false; }
		}
		#endregion

		#region Behaviour methods

		public override PlayerMovementState.MovementState State
		{
			get { return MovementState.Follow; }
		}

		public MovementState LastMovement { get; set; }

		public override void StartState()
		{
			Debug.LogFormat ("Enter Movement State: Follow ({0})", Parent != null ? Parent.name : "null");

			// Save start local camera rotation
			_startCameraLocalRotation = Camera.transform.localRotation;
			_startCameraLocalPosition = Camera.transform.localPosition;
		}

		public override void EndState()
		{
			// Enable colliders again
			Capsule.enabled = true;
			Rigidbody.useGravity = true;

			// Reset local camera rotation
			Camera.transform.localRotation = _startCameraLocalRotation;
			Camera.transform.localPosition = _startCameraLocalPosition;

			PlayerCamera.Instance.CanMoveUpAndDown = false;
		}


		public override void Update(float deltaTime)
		{
			if (Parent != null)
			{
				Camera.transform.rotation = Parent.rotation;
				Camera.transform.position = Parent.position;
			}
		}

		public override void FixedUpdate(float fixedDeltaTime)
		{
		}
		#endregion
	}
}
