using Characters.Player.Movement;
using UnityEngine;
using Fabric;
using Sound;

namespace Characters.Player.MovementState
{
	/// <summary>
	/// Ladder climbing: gravity is off, the body is moved directly along the ladder, and a step
	/// sound plays every StepSoundHeightDifference of height.
	/// </summary>
	[System.Serializable]
	public class PlayerLadderMovement:PlayerMovementState
	{
		#region Events
		// The event to play on player step
		public SoundEvent WoodStepSound;
		public SoundEvent MetallStepSound;
		#endregion

		#region Control variables
		// If player can move up
		private bool _moveUp;
		// If player can move down
		private bool _moveDown;
		// If player can stand up
		private bool _canStandUp;
		// Player wants to crouch
		private bool _wantToCrouch;
		// If player is centered on ladder
		private bool _isCentered;
		// If player should climb down
		private bool _autoClimbDown;
		//Last y position to play a step from
		private float _lastStepSoundPosY;
		#endregion
		#region Properties
		// If player is at top of ladder
		public bool IsAtTop { get; set; }
		// If player is at bottom of ladder
		public bool IsAtBottom { get; set; }
		#endregion
		// Stop at ladder X seconds
		private float _autoClimdDownTime;

		#region Variables
		// The speed at which the player should move towards the ladder
		public float UpdatePlayerSpeed = 2f;
		// How much the look should fade
		public float FadeAtLookAmount = 0.5f;
		// How much we should be looking at ladder
		public float LookAmountMin = 0.1f;
		// How much to change the forward look at the top of the ladder
		public float AtTopLookForwardLook = -0.2f;
		// Move speed while ducking
		public float CrouchSpeedMultiplier = 0.8f;
		// The speed in which we are able to move up again after being crouched
		public float CrouchResetHeightSpeed = 0.5f;
		// The multiplier to start the climbing down faster with when we are at top and start climbing down
		public float StartDownClimbSpeedMultiplier = 3f;
		// How higher in height we should be to play sound again
		public float StepSoundHeightDifference = 0.5f;
		// The angle we should be limited at while on ladder
		public float CameraLimitAngle = 40;

		// Ladder
		private Game.Well.Ladder _ladder;
		// The offset the player should move by this frame
		private Vector3 _targetPosition;
		#endregion

		#region Behaviour methods
		public override PlayerMovementState.MovementState State
		{
			get { return MovementState.Ladder; }
		}

		public override void StartState()
		{
			Debug.Log ("Enter Movement State: Ladder");

			// Position is set directly, so gravity and leftover velocity would pull the player off
			// the ladder.
			Rigidbody.useGravity = false;
			Rigidbody.velocity = Vector3.zero;

			PlayerCamera.Instance.TirednessModifier = -PlayerCamera.Instance.TirednessDecrease;
			Rigidbody.drag = PlayerCamera.Instance.NormalDrag;

			_wantToCrouch = false;
			_canStandUp = true;
			_isCentered = false;
			_lastStepSoundPosY = Transform.position.y;

			CameraRotator.Limit = true;
			CameraRotator.LimitForward = GetLadderForward();
			CameraRotator.LimitAngle = CameraLimitAngle;

			// SetLadder must be called before this, or _ladder is null here.
			if (_ladder.TopBlocker != null)
				_ladder.TopBlocker.SetActive (false);

			// Check if ladder with auto climb or not
			if (IsAtTop && _ladder.AutoClimbDownTime > 0f)
			{
				_autoClimbDown = true;
				// Unscaled time, so the delay still runs when the time scale is changed.
				_autoClimdDownTime = Time.unscaledTime + _ladder.AutoClimbDownTime;
			}
			else
				_autoClimbDown = false;
			
		}
		
		public override void EndState()
		{
			CameraRotator.Limit = false;
			SetCameraRotationToPlayerRotation ();
			Rigidbody.useGravity = true;

			if (_ladder.TopBlocker != null)
				_ladder.TopBlocker.SetActive (true);
		}

		public override void Update(float deltaTime)
		{
			//Reset FOV 
			ResetSprintFOV (deltaTime);

			// Update Camera
			UpdateCamera(1f, false);

			// If not centered
			if (!_isCentered)
				CenterPlayerOnLadder (deltaTime); 
			// Otherwise move up and down
			else
			{
				_moveUp = false;
				_moveDown = false;

				// Check if we are autoclimbing down or not
				if (_autoClimbDown)
				{
					_moveDown = true;
					// Climbs down until the delay has passed, then hands control to the input.
					_autoClimbDown = _autoClimdDownTime > Time.unscaledTime;
				}
				else
					UpdateInput();

				// Move player
				MovePlayer(deltaTime);
			}

			// Check if we should crouch
			_wantToCrouch = (Game.LRInput.GetButton ("Crouch") || PlayerCamera.Instance.PlayerFPSMovement.ForceCrouch);

			// Move by top if we are able to stand up, otherwise reset to default height
			if ((!_canStandUp || _wantToCrouch))
			{
				// Crouch snaps to full height at once, while standing up eases back.
				Capsule.height = PlayerCamera.Instance.PlayerFPSMovement.Crouch.CrouchHeight;
				Capsule.center = new Vector3(Capsule.center.x, Capsule.height/2f, Capsule.center.z);
				_canStandUp = CanResetHeight();					
			}
			else
				ResetCapsuleHeight (deltaTime, CrouchResetHeightSpeed);

			// Reset crouching camera offset
			ResetCameraHeight(PlayerCamera.Instance.PlayerFPSMovement.ResetCameraHeightSpeed);
		}

		private void MovePlayer(float deltaTime)	
		{				
			_targetPosition = Vector3.zero;
			if (_moveUp)
			{
				if (IsAtTop)
				{ 
					_targetPosition += GetLadderForward() * _ladder.TopForwardSpeed;
					_targetPosition += _ladder.transform.up * _ladder.TopUpwardSpeed; 					
				}
				else
					_targetPosition += _ladder.transform.up * _ladder.ClimbSpeed;
			}
			else if (_moveDown)
			{
				if (IsAtBottom)
				{ 
					_targetPosition -= GetLadderForward() * _ladder.BottomBackwardSpeed;
					_targetPosition -= _ladder.transform.up * _ladder.ClimbSpeed; 					
				}
				else if (IsAtTop)
					_targetPosition -= _ladder.transform.up * _ladder.TopDownwardSpeed;		
				else
					_targetPosition -= _ladder.transform.up * _ladder.ClimbSpeed;		
			}
			// MoveTowards caps each frame's step at deltaTime times UpdatePlayerSpeed, whatever
			// the length of the target offset.
			Rigidbody.position = Vector3.MoveTowards (Rigidbody.position, Rigidbody.position + _targetPosition, deltaTime * UpdatePlayerSpeed);
			UpdateMoveStep ();
		}
			
		// Check for player move step
		private void UpdateMoveStep()
		{			
			// Measured in both directions, so climbing up and down both make steps.
			if (Mathf.Abs(Rigidbody.position.y - _lastStepSoundPosY) > StepSoundHeightDifference)
			{
				PlayFootstepSound ();
				_lastStepSoundPosY = Rigidbody.position.y;
			}			
		}

		private void PlayFootstepSound()
		{
			_lastStepSoundPosY = Rigidbody.position.y;
			AudioManager.QueueEvent (_ladder.IsWoodLadder ? WoodStepSound : MetallStepSound, EventAction.PlaySound, Transform.gameObject, null);
		}

		// Retrieve the forward from ladder
		private Vector3 GetLadderForward()
		{
			return (_ladder.RightIsForward ? _ladder.transform.right : _ladder.transform.forward);
		}


		// Center player on ladder
		private void CenterPlayerOnLadder(float deltaTime)
		{	
			// Get center player position
			Vector3 centerPos = (_ladder.transform.position - GetLadderForward() * _ladder.DistanceToLadder);
			// Keeps the current height so centring only moves the player sideways.
			centerPos.y = Rigidbody.position.y;

			// If player is at top, start climbing down using height speed
			if (IsAtTop)
				centerPos -= _ladder.transform.up * _ladder.TopDownwardSpeed * deltaTime * StartDownClimbSpeedMultiplier;

			// Center player at ladder
			Rigidbody.position = Vector3.MoveTowards (Rigidbody.position, centerPos, deltaTime * UpdatePlayerSpeed);

			// Center player's view at ladder
			Quaternion targetCameraRotation = Quaternion.RotateTowards (PlayerCamera.Instance.Camera.transform.rotation, Quaternion.LookRotation (GetLadderForward ()), deltaTime * PlayerCamera.Instance.PuzzleModeData.PlayerRotationSpeed);
			CameraRotator.SetRotation (targetCameraRotation);

			// Check if should start playing step sounds
			UpdateMoveStep();

			// Play sound if is centered now but not last frame
			bool lastFrameCentered = _isCentered;
			// Counted as centred within 0.01 units; reaching it plays one step sound, and climbing
			// input starts only then.
			_isCentered = Vector3.Distance(centerPos, Rigidbody.position) < 0.01f;
			if (lastFrameCentered != _isCentered)
				PlayFootstepSound ();
		}

		// Update input moving movement 
		private void UpdateInput()
		{
			Vector3 moveInput = PlayerCamera.Instance.GetMovementDirection ();
			// Z of zero keeps the previous direction, but Update clears it first each frame, so
			// the player stops without input.
			if (moveInput.z >0.0001f)
			{
				_moveUp = true;
				_moveDown = false;
			}
			else if (moveInput.z < -0.0001f)
			{
				_moveUp = false;
				_moveDown = true;
			}
		}
		public override void FixedUpdate(float fixedDeltaTime)
		{
		}

		public void SetLadder(GameObject ladder)
		{
			_ladder = ladder.GetComponent<Game.Well.Ladder> ();
		}
		#endregion
	}
}
