using Build;
using Characters.Player.Movement;
using Rendering;
using UnityEngine;
using UnityEngine.UI;

namespace Characters.Player.MovementState
{
	/// <summary>
	/// Movement state for walking, sprinting, crouching and jumping; Update reads input and picks
	/// the state, FixedUpdate applies speed and forces for it.
	/// </summary>
	[System.Serializable]
	public class PlayerFPSMovement:PlayerMovementState
	{
		#region Variables
		public PlayerSprint Sprint;
		public PlayerCrouch Crouch;
		
		#region FSM
		// The current state of the player.
		public FPSMovementState CurrentState { get; private set; }
		// Checks to see if the player can currently jump.
		public bool AllowJump { get; set; }
		public bool ForceCrouch { get; set; }
		public bool DisableSprint { get; set; }
		public float MovementMultiplier { get; set; }
		public bool CanRotateCamera { get; set; }
		// Checks to see if the player wants to jump.
		private bool _wantToJump;
		// Checks to see if the player wants to sprint.
		private bool _wantToSprint;
		// Checks to see if player wants to crouch.
		private bool _wantToCrouch;
		// Checks to see if player is currently jumping.
		private bool _isJumping;
		// Checks to see if player can stand up while crouching.
		private bool _canStandUp;
		// Check to see if the player can currently jump.
		private bool _canJump;
		// How much allowed similarity between the player's upward direction and the direction of the surface he touches, to be able to initiate the jump.
		public float JumpNormalSimilarity = 0.7f;
		// The strength of the player's jump.
		public float JumpForce = 300f;
		// The cooldown time between jumps
		public float JumpInterval = 0.6f;
		// The speed at which the player moves.
		public float MoveSpeed = 30;
		// Sleep at this movement
		public float SleepAtMovement = 0.1f;
		// Don't let the player rest this frame
		private bool _dontRestThisFrame;
		// Player jump time
		private float _jumpTime = -10;

		// FSM if player is running, crouching, sprinting or jumping
		public enum FPSMovementState
		{
			Running,
			Crouching,
			Sprinting,
			Jumping,
			None
		}

		/// <summary>
		/// Keeps the body awake for one physics step, so UpdateRest does not zero velocity or put
		/// the rigidbody to sleep right after a state change.
		/// </summary>
		public void ForceUpdateFrame()
		{
			_dontRestThisFrame = true;
			PlayerCamera.Instance.Rigidbody.WakeUp();
		}
		#endregion

		#region Crouching

		public float CrawlForwardRotationSpeed = 40;

		#endregion

		#region Current states

		// The modifier that all states should change speed at
		// Direct override, for instance in puzzle mode
		private float _currentSpeedModifier = 1f;
		// How long the player is sprinting
		private float _sprintTimer;
		#endregion

		public float ResetCameraHeightSpeed = 1f;
		// Current height reset speed
		private float _currentResetHeightSpeed;
		#endregion

		#region Behaviour methods
		public override PlayerMovementState.MovementState State
		{
			get { return MovementState.FPS; }
		}

		public override void StartState()
		{
			ForceUpdateFrame();
			AllowJump = true;
			_canStandUp = CanResetHeight();
			// A capsule still below sprint height (crouched) grows back at the crouch speed,
			// otherwise at the sprint reset speed.
			_currentResetHeightSpeed = (Capsule.height < Sprint.SprintHeight ? Crouch.ResetHeightSpeed : Sprint.ResetHeightSpeed);

			CameraHeadbobHeightOffset = 0f;
			_headbobStartPosition = PlayerCameraComponent.transform.localPosition;

			CanRotateCamera = true;

			Debug.Log("Enter Movement State: FPS");
		}

		public override void EndState()
		{
			CurrentState = FPSMovementState.None;
			if (PlayerCamera.Instance.HasPickupable)
				PlayerCamera.Instance.Pickupable.Drop(false);
		}


		public override void Update(float deltaTime)
		{
			bool continueCurrentState = false;
			float rotationMult = 1f;
			float tiredness = 0;
			// The plank and movable overrides below replace this multiplier rather than scaling
			// it, and a movable wins over a plank when both are held.
			_currentSpeedModifier = MovementMultiplier;
			// Tiredness recovers by default; only the sprinting branch of UpdateCurrentState turns
			// it into an increase.
			tiredness = -PlayerCamera.Instance.TirednessDecrease;

			// If the player is carrying something heavy, make the player slower
			if (PlayerCamera.Instance.HasPickupablePlank)
			{
				rotationMult = PlayerCamera.Instance.PickupablePlankData.CameraRotationMultiplier;
				_currentSpeedModifier = PlayerCamera.Instance.PickupablePlankData.MovementMultiplier;
			}
			if (PlayerCamera.Instance.HasMovable)
			{
				rotationMult = PlayerCamera.Instance.MovableData.CameraRotationMultiplier;
				_currentSpeedModifier = PlayerCamera.Instance.MovableData.MovementMultiplier;
			}

			ResetSprintFOV(deltaTime);

			// Get player intention
			UpdateIntentions ();
			// Update Current state
			UpdateCurrentState (deltaTime, ref continueCurrentState, ref tiredness);
			// Runs after UpdateCurrentState because it reads the continue flag that the current
			// state just computed.
			ChangeCurrentStateCheck(continueCurrentState);
			ResetForwardRotation(deltaTime);



			// Update player tiredness
			PlayerCamera.Instance.TirednessModifier = tiredness;
			UpdateInAirTime(deltaTime);

			// Rotate camera
			if (CanRotateCamera)
				UpdateCamera(rotationMult, PlayerCamera.Instance.IsRotatingPickupable);
			UpdateMouseInput ();

			// Reset height if needed
			if (CurrentState != FPSMovementState.Sprinting && CurrentState != FPSMovementState.Crouching)
				ResetCameraHeight(_currentResetHeightSpeed);


			if (Developer.IsDeveloper && Input.GetKeyDown(KeyCode.F7))
			{
				Rendering.InsideLightZone.ResetLightZones();
				Rigidbody.useGravity = !Rigidbody.useGravity;

				// Looked up by name each time the key is pressed, so an object named "Player" with
				// a Collider must exist.
				Collider playerCollider = GameObject.Find ("Player").GetComponent<Collider> ();
				playerCollider.enabled = !playerCollider.enabled;
				if (!playerCollider.enabled)
				{
					PlayerCamera.Instance.NumberOfLightableArea = 10;
				}
			}


		}

		private void UpdateCurrentState(float deltaTime, ref bool continueCurrentState, ref float tiredness)
		{
			// Depending of our current state, update our player position...
			switch (CurrentState) 
			{
			case FPSMovementState.Running:
				ResetCapsuleHeight (deltaTime, _currentResetHeightSpeed);
				break;			
			case FPSMovementState.Crouching:
				// Releasing crouch does not leave the state while something overhead blocks
				// standing up.
				continueCurrentState = _wantToCrouch;
				// No jump can be queued while crouched.
				_wantToJump = false;
				if (!continueCurrentState)
				{
					_canStandUp = CanResetHeight ();
					continueCurrentState = !_canStandUp;
					_currentResetHeightSpeed = Crouch.ResetHeightSpeed;
				}
				break;
			case FPSMovementState.Sprinting:
				tiredness = PlayerCamera.Instance.TirednessIncrease;
				// Jump or crouch intent ends the sprint so that ChangeCurrentStateCheck can switch
				// to them.
				continueCurrentState = !_wantToJump && !_wantToCrouch && _wantToSprint && CanSprint ();
				UpdateSprint (deltaTime, continueCurrentState);
				break;
			case FPSMovementState.Jumping:
					_canJump = CanJump();
					if (!_canJump)
						_wantToJump = false;
					// Jumping lasts until UpdateJump clears _isJumping on landing, not just while
					// the button is held.
					continueCurrentState = _wantToJump || _isJumping;
				break;
			}
		}

		private void UpdateInAirTime(float deltaTime)
		{
			if (!PlayerCamera.Instance.IsGrounded)
				PlayerCamera.Instance.InAirTime += deltaTime;
			else
				PlayerCamera.Instance.InAirTime = 0;
		}

		private void ChangeCurrentStateCheck(bool continueCurrentState)
		{
			// If we used up our energy while airborne change to normal movement.
			if (!PlayerCamera.Instance.IsGrounded && CurrentState != FPSMovementState.Jumping)
			{
				bool shouldSprint = ShouldSprint();
				if (!shouldSprint)
				{
					_wantToJump = false;
					CurrentState = FPSMovementState.Running;
					return;
				}
			}

			// If we should pick a new state, check which state we should set next frame
			if (!continueCurrentState)
			{
				// Every state change restarts the head bob cycle.
				_headbobTimer = 0;
				if (_wantToJump)
					CurrentState = FPSMovementState.Jumping;
				else if (_wantToCrouch)
					CurrentState = FPSMovementState.Crouching;
				else if (_wantToSprint && CanSprint ())
				{
					_sprintTimer = 0;
					_headbobStartPosition = PlayerCameraComponent.transform.localPosition;
					CurrentState = FPSMovementState.Sprinting;
				}
				else
					CurrentState = FPSMovementState.Running;
			}
		}
			
		public override void FixedUpdate(float fixedDeltaTime)
		{
			Vector3 moveDir = PlayerCamera.Instance.GetMovementDirection();
			// Cleared each physics step; only the jump branch can set it, and it keeps the ground
			// drag from overriding the jump impulse.
			JumpedThisFrame = false;
		
			GroundCheck ();

			// Depending of our current state, update our player position...
			switch (CurrentState) 
			{
				case FPSMovementState.Running:
					UpdateMoveSpeedRunning();
					break;					
				case FPSMovementState.Crouching:
					UpdateCrouch();					
					break;
				case FPSMovementState.Sprinting:
					UpdateMoveSpeedSprinting(ref moveDir);					
					break;
				case FPSMovementState.Jumping:
					JumpedThisFrame = UpdateJump();		
					break;
			}

			// If we are crouching, check if we can stand up every frame
			if (!_canStandUp)
			{
				_canStandUp = CanResetHeight ();
				UpdateMoveSpeedCrouching();
			}
				
			MoveRigidBody(moveDir, Camera.transform.forward, Camera.transform.right, 1f);

			// Change rigidbody drag depending on our state
			if (PlayerCamera.Instance.IsGrounded)
			{
				if (!JumpedThisFrame)
					Rigidbody.drag = PlayerCamera.Instance.NormalDrag;
			}
			else
				Rigidbody.drag = PlayerCamera.Instance.AirDrag;

			UpdateRest (ref moveDir);
		}
			
		private void UpdateMoveSpeedSprinting(ref Vector3 moveDir)
		{
			// Angle from forward over 90 gives 0 going straight ahead, 1 sideways and 2 going
			// backwards.
			float	strafeMult = Mathf.Abs (Vector3.Angle(Vector3.forward, moveDir.normalized))/90f;
			float[] speeds = new float[3] {Sprint.SprintSpeed, Sprint.SprintSpeed * Sprint.StrafeSprintSpeedMultiplyer, MoveSpeed};
			// Picks the segment to blend. At a 45° angle, strafeMult is 0.5 and the speed sits
			// halfway between sprint and strafe-sprint; at 135°, it sits halfway between
			// strafe-sprint and MoveSpeed.
			int indexTowards = strafeMult < 1f ? 0 : 1;
			float targetSpeed = Mathf.Lerp (speeds[indexTowards], speeds[indexTowards+1], strafeMult - indexTowards);
			PlayerCamera.Instance.CurrentSpeed = Mathf.MoveTowards(PlayerCamera.Instance.CurrentSpeed, targetSpeed * _currentSpeedModifier, Time.fixedDeltaTime * Sprint.RunSprintSpeedChangeSpeed);
		}
			
		private void UpdateMoveSpeedRunning()
		{
			PlayerCamera.Instance.CurrentSpeed = Mathf.MoveTowards(PlayerCamera.Instance.CurrentSpeed, MoveSpeed * _currentSpeedModifier, Time.fixedDeltaTime * Sprint.SprintRunSpeedChangeSpeed);
		}
			
		// Update sprint
		private void UpdateSprint(float deltaTime, bool continueSprinting)
		{
			_sprintTimer += deltaTime;

			// Update height
			float heightChangeSpeed = Capsule.height < Sprint.SprintHeight ? Crouch.ResetHeightSpeed : Sprint.SprintHeightChangeSpeed;
			Capsule.height = Mathf.MoveTowards(Capsule.height, Sprint.SprintHeight, deltaTime * heightChangeSpeed);
			// Centre at half the height keeps the capsule bottom at the pivot as it shrinks or
			// grows.
			Capsule.center = new Vector3(Capsule.center.x, Capsule.height / 2f, Capsule.center.z);

			// Update FOV
			PlayerCameraComponent.fieldOfView = Mathf.MoveTowards(PlayerCameraComponent.fieldOfView, Sprint.SprintFOV, deltaTime * Sprint.SprintFovChangeSpeed);

			// Update headbob
			UpdateHeadbob (deltaTime, Sprint.SprintHeadbobSpeed, Sprint.SprintHeadbobSidewaysAmount, Sprint.SprintHeadbobUpwardsAmount, Mathf.Clamp(_sprintTimer/Sprint.HeadbobFadeInTime, 0f, 1f));

			// If sprint state should end
			if (!continueSprinting)
			{
				// Check when we should start to be able to stand up again
				_canStandUp = CanResetHeight ();
				// Stop by moving a little backwards
				if (Sprint.StopBackwardsForce > 0.001f)
					MoveRigidBody (new Vector3(0, 0, -Sprint.StopBackwardsForce), CameraRotator.Forward, CameraRotator.Right, 1f);
				PlayerCamera.Instance.HeadbobAtMax = false;
				_currentResetHeightSpeed = (Capsule.height < Sprint.SprintHeight ? Crouch.ResetHeightSpeed : Sprint.ResetHeightSpeed);
			}
		}
			
		// Rest our body on ground if not moving
		private void UpdateRest(ref Vector3 moveDir)
		{
			// Allow resting
			if (moveDir.magnitude < SleepAtMovement && PlayerCamera.Instance.IsGrounded && !_dontRestThisFrame && !_isJumping)
			{
				Rigidbody.velocity = Vector3.zero;
				Rigidbody.Sleep();
			}
			// Only holds for one physics step.
			_dontRestThisFrame = false;
		}
			
		// Update jump
		private bool UpdateJump()
		{
			// Only jump if we can
			_canJump = CanJump();
			if (!_canJump && !_isJumping)
				return false;

			// Add upward force
			if (PlayerCamera.Instance.IsGrounded && _wantToJump && Time.time > _jumpTime + JumpInterval)
			{
				Vector3 jumpForce = Vector3.up * JumpForce;
				Rigidbody.AddForce (jumpForce, ForceMode.Impulse);
				_isJumping = true;
				_dontRestThisFrame = true;
				_wantToJump = false;
				_jumpTime = Time.time;
				return true;
			}
			// Or stop
			else if (_isJumping && ShouldStopJump())
				_isJumping = false;
			
			// A press that could not start a jump is dropped instead of being kept until the next
			// landing.
			_wantToJump = false;
			return false;
		}

		// Check if we can stop jumping
		private bool ShouldStopJump()
		{
			// Ends on the frame the player touches down, or once grounded 0.2 s after the impulse,
			// so the jump does not stop while the ground check still reports the starting ground.
			return ((!PlayerCamera.Instance.PreviouslyGrounded && PlayerCamera.Instance.IsGrounded) ||
					(PlayerCamera.Instance.IsGrounded && _jumpTime + 0.2f < Time.time));
		}
		#endregion

		#region Crouching
		// Update crouching
		private void UpdateCrouch()
		{
			// Always reset not being able to stand up
			_canStandUp = _wantToCrouch;

			// Move capsule height down
			if (_wantToCrouch)
			{
				Capsule.height  = Mathf.MoveTowards(Capsule.height, Crouch.CrouchHeight, Time.deltaTime * Crouch.SetHeightSpeed);
				Capsule.center = new Vector3(Capsule.center.x, Capsule.height / 2f, Capsule.center.z);
				// Camera sits 0.05 below the capsule top, measured relative to the waist.
				Camera.transform.localPosition = new Vector3(0f, Capsule.height - 0.05f - WaistTransform.localPosition.y, 0f);
				UpdateMoveSpeedCrouching();
			}
		}

		private void UpdateMoveSpeedCrouching()
		{
			PlayerCamera.Instance.CurrentSpeed = Mathf.MoveTowards(PlayerCamera.Instance.CurrentSpeed, Crouch.CrouchSpeed * _currentSpeedModifier, Time.fixedDeltaTime * Sprint.RunSprintSpeedChangeSpeed);				
		}
		#endregion

		#region Resets
		// Reset FOV if we are not sprinting
		protected override void ResetSprintFOV(float deltaTime)
		{
			if (CurrentState != FPSMovementState.Sprinting && PlayerCamera.Instance.IsGrounded)
				PlayerCameraComponent.fieldOfView = Mathf.MoveTowards(PlayerCameraComponent.fieldOfView, PlayerCamera.Instance.NormalFOV, deltaTime * Sprint.ResetFOVSpeed);
		}

		private void ResetForwardRotation(float deltaTime)
		{
			if (PlayerCamera.Instance.CurrentForwardRotation > 0f)
			{
				CameraRotator.SetRotation(Quaternion.Euler(WaistTransform.localRotation.eulerAngles.x, WaistTransform.eulerAngles.y, 0f));
				UpdateWaistForwardRotation(deltaTime, 0f, CrawlForwardRotationSpeed);				
			}
		}
		#endregion

		#region General functions

		#region Player Intention
		// Update player intentions
		private void UpdateIntentions()
		{
			// Get our sprint button
			_wantToSprint = Game.LRInput.GetButton ("Sprint");

			// Get our jump button
			if (!_wantToJump)
				_wantToJump = Game.LRInput.GetButtonDown ("Jump");

			// Get if the player wants to crouch
			_wantToCrouch = (CanCrouch () && ShouldCrouch ());
		}

		private bool ShouldCrouch()
		{
			return (Game.LRInput.GetButton ("Crouch") || ForceCrouch);
		}
			
		private static bool CanCrouch()
		{
			return (!PlayerCamera.Instance.HasMovable && !PlayerCamera.Instance.HasPickupablePlank);
		}
		#endregion

		#region Ability checks
		// Checks to see if the player can sprint
		private bool CanSprint ()
		{
			return PlayerCamera.Instance.IsMoving && !PlayerCamera.Instance.HasPickupable && !PlayerCamera.Instance.HasMovable && !PlayerCamera.Instance.HasPickupablePlank && !DisableSprint;
		}
					
		// Checks to see if the player can jump
		private bool CanJump()
		{
			// Can jump if no pickupable or movable object is held and if the ground is not too steep.
			if (!AllowJump || PlayerCamera.Instance.HasPickupable || PlayerCamera.Instance.HasMovable || PlayerCamera.Instance.HasPickupablePlank)
				return false;

			float normalUpSimilarity = Vector3.Dot(PlayerCamera.Instance.GroundContactNormal, Vector3.up);
			// Dot of the ground normal with up: flat ground gives 1 and a 45° slope about 0.71, so
			// the default 0.7 allows slopes up to about 45°.
			return (normalUpSimilarity > JumpNormalSimilarity);
		}

		// Checks to see if the player should sprint
		private bool ShouldSprint()
		{
			return (PlayerCamera.Instance.IsMoving && _wantToSprint && PlayerCamera.Instance.InAirTime < Sprint.AllowedAirTimeToContinueSprint);
		}
		#endregion
		#endregion
	}
}
