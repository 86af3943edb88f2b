/*
 * Lets the player fly the camera freely, apart from the body. StartState records the camera's
 * local position and rotation and creates a RotateCamera from the current rotation; EndState
 * writes that pose back and re-enables the capsule and gravity. Each Update turns the camera with
 * the mouse when input is in FPS mode, moves it along the rotator's axes, and runs the delayed
 * remote interaction. SetRotation, the ICameraRotator member, adds a roll driven by the Z, X and C
 * keys. The crouch and sprint buttons scale both movement and roll speed.
 */
using System;
using Characters.Player.Movement;
using Game;
using UnityEngine;
using Util;

namespace Characters.Player.MovementState
{
	[Serializable]
	public class PlayerScreenshotMovement : PlayerMovementState, ICameraRotator
	{
		public override MovementState State => MovementState.Screenshot;
	 
		public override bool ShowCrosshair => false;

		public bool CanRemoteInteract = true;
		public float RemoteActionDistance = 500f;
		/// <summary>
		/// Layer mask for the interact raycast; InteractWithObject then also checks the hit
		/// object's layer.
		/// </summary>
		public LayerMask Masks;

		public float NormalSpeedMultiplier = 0.5f;
		public float SprintSpeedMultiplier = 2f;
		public float SlowSpeedMultiplier = 0.1f;
		Vector3 _startCameraLocalPosition;
		Quaternion _startCameraLocalRotation;
		RotateCamera _cameraRotator;
		/// <summary>
		/// Roll in degrees, kept across frames. StartState does not reset it, so it keeps its value
		/// between visits to this state.
		/// </summary>
		float _currentRoll;
		/// <summary>
		/// Set to 0.5 seconds on entry and counted down by UpdateRemoteAction; _canInteract stays
		/// false until it runs out.
		/// </summary>
		float _startTimer;
		bool _canInteract;
		const int playerInteractLayer = 8;
		const int playerInteractPhysicsLayer = 9;
        public MovementState LastMovement { get; set; }

        public override void StartState()
		{
			Debug.Log("Enter Movement State: Screenshot");
			_startCameraLocalRotation = Camera.transform.localRotation;
			_startCameraLocalPosition = Camera.transform.localPosition;
			// Starting the rotator from the current local rotation keeps the view from jumping on
			// entry.
			_cameraRotator = new RotateCamera(this, Camera.transform.localRotation);

			PlayerCamera.Instance.CanMoveUpAndDown = true;
			_startTimer = 0.5f;
			_canInteract = false;
		}

        public override void EndState()
        {
			Capsule.enabled = true;
			Rigidbody.useGravity = true;
			Camera.transform.localRotation = _startCameraLocalRotation;
			Camera.transform.localPosition = _startCameraLocalPosition;

			PlayerCamera.Instance.CanMoveUpAndDown = false;
		}

		public override void Update(float deltaTime)
		{
			// Mouse look runs only while InputManager reports FPS mode; movement and interaction
			// still run otherwise.
			if (Util.InputManager.Instance.InFPSMode)
			{
				_cameraRotator.CameraRotate(PlayerCamera.Instance.MouseMovement(), false, PlayerCamera.Instance.MouseSensitivity);
			}
			UpdateMovement();
			UpdateRemoteAction(deltaTime);
		}

		void UpdateRemoteAction(float deltaTime)
		{
			if (CanRemoteInteract)
			{
				if (_canInteract)
				{
					if (LRInput.GetButtonDown(LRInput.Player.Interact.Name))
					{
						var transform = Camera.transform;
						Ray ray = new Ray(transform.position, transform.forward);
						if (Physics.Raycast(ray, out var hit, RemoteActionDistance, Masks, QueryTriggerInteraction.Ignore))
						{
							InteractWithObject(ray, hit);
						}
					}
				}
				else
				{
					// The countdown sits in the else branch, so Interact is first read on the
					// frame after _canInteract turns true. At 0.016 s per frame, the 0.5 s delay
					// ends on frame 32, when the timer reaches -0.012.
					_startTimer -= deltaTime;
					_canInteract = _startTimer <= 0.001f;
				}
			}
		}

		static void InteractWithObject(Ray ray, RaycastHit hit)
		{
			var gObject = hit.transform.gameObject;
			int layer = gObject.layer;
			// Only layers 8 and 9 are handled. Any other collider in Masks still stops the ray,
			// and then nothing happens.
			if (layer == playerInteractLayer || layer == playerInteractPhysicsLayer)
			{
				var receiver = gObject.GetComponent<IInteractable>();
				if (receiver != null && receiver.CanInteract())
				{
					var data = new PlayerCamera.PlayerInteractData()
					{
						hit = hit,
						rayStart = ray.origin
					};
					receiver.UseItem(data, null, Player.PlayerCrosshair.CrosshairType.Interact);
				}
			}
		}

        private void UpdateMovement()
        {
			Vector3 direction = PlayerCamera.Instance.GetMovementDirection();
			// Components under 0.001 count as zero. The step is applied per frame and is not
			// scaled by deltaTime: full input at the normal multiplier moves 0.5 × 3 = 1.5 units
			// each frame.
			if (Math.Abs(direction.z) > 0.001f)
            {
				this.Camera.transform.localPosition += _cameraRotator.Forward * (SpeedMutliplier() * direction.z * 3f);
			}
			if (Math.Abs(direction.x) > 0.001f)
			{
				this.Camera.transform.localPosition += _cameraRotator.Right * (SpeedMutliplier() * direction.x * 3f);
			}
			if (Math.Abs(direction.y) > 0.001f)
			{
				this.Camera.transform.localPosition += _cameraRotator.Up * (SpeedMutliplier() * direction.y * 3f);
			}
		}

        public override void FixedUpdate(float fixedDeltaTime)
		{

		}

		public void SetRotation(Quaternion rotation)
		{
			// The roll is multiplied on the right, so it turns about the camera's own forward axis
			// after yaw and pitch.
			this.Camera.transform.localRotation = rotation * GetCurrentRoll();
		}

		Quaternion GetCurrentRoll()
		{
			if (Input.GetKey(KeyCode.Z))
			{
				_currentRoll += Time.deltaTime * 60f * SpeedMutliplier();
			}
			if (Input.GetKey(KeyCode.X))
			{
				_currentRoll -= Time.deltaTime * 60f * SpeedMutliplier();
			}
			// C is checked last, so it wins over Z or X held in the same frame. With sprint held,
			// Z rolls at 60 × 2 = 120 degrees per second.
			if (Input.GetKey(KeyCode.C))
			{
				_currentRoll = 0f;
			}

			return Quaternion.Euler(0f, 0f, _currentRoll);
		}

		float SpeedMutliplier()
        {
			// Crouch is checked before sprint, so holding both gives the slow multiplier.
			if (Input.GetButton(LRInput.Player.Crouch.Name))
			{
				return SlowSpeedMultiplier;
			}
			else if (Input.GetButton(LRInput.Player.Sprint.Name))
			{
				return SprintSpeedMultiplier;
			}
			return NormalSpeedMultiplier;
		}
	}
}
