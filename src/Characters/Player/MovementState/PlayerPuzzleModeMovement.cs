/*
 * Shared base for puzzle states. StartPuzzleState makes the rigidbody kinematic without gravity,
 * remembers the position and camera rotation, and shows a free puzzle cursor. It also arms a 0.5 s
 * leave delay and a 6 s centring deadline. Each frame UpdatePuzzleMode first glides the player to
 * the puzzle's target, then moves the cursor and handles clicks. Once leaving, it glides back and
 * asks PlayerCamera for the FPS state. EndPuzzleState restores physics, cursor, position and
 * rotation. Subclasses call these three from StartState, Update and EndState.
 */
using UnityEngine;

namespace Characters.Player.MovementState
{
    public abstract class PlayerPuzzleModeMovement : PlayerMovementState
    {
        public override abstract MovementState State { get; }
        /// <summary>
        /// Captured at start; both are the goal of the return glide and are restored in
        /// EndPuzzleState.
        /// </summary>
        protected Vector3 _playerOriginalPosition;
        protected Vector3 _playerOriginalRotation;
        protected PlayerCrosshair _crosshair;
        /// <summary>
        /// Protected so subclasses can re-arm the delay. Back and Cancel are ignored until
        /// _leaveTimer counts down to 0.01 or below.
        /// </summary>
        protected bool _canLeave;
        protected float _leaveTimer;

        /// <summary>
        /// Stays false until the target is reached or the deadline passes. Until then there is no
        /// cursor movement or interaction.
        /// </summary>
        private bool _centeredPlayer;
        private bool _isLeaving;

        /// <summary>
        /// An absolute time in timeSinceLevelLoad, not a duration.
        /// </summary>
        private float _stuckTime;
        private const float MaxCenterTime = 6;

        public override abstract void StartState();
        public override abstract void EndState();
        public override abstract void Update(float deltaTime);
        public override abstract void FixedUpdate(float fixedDeltaTime);

        /// <summary>
        /// Does nothing unless a pickupable candle is held.
        /// </summary>
        protected void SetPauseCandleUpdate(bool pause)
        {
            if (PlayerCamera.Instance.HasPickupableCandle)
            {
                PlayerCamera.Instance.PickupableCandle.SetIsInPuzzleMode(pause);
            }
        }

        public void StartPuzzleState()
        {
            PlayerCamera.Instance.TirednessModifier = -PlayerCamera.Instance.TirednessDecrease;

            // With zero velocity and a kinematic body, setting Transform.position for the glides
            // is not fought by physics.
            Rigidbody.velocity = Vector3.zero;
            Rigidbody.drag = PlayerCamera.Instance.NormalDrag;
            Rigidbody.isKinematic = true;
            Rigidbody.useGravity = false;
            _leaveTimer = 0.5f;
            _canLeave = false;
            _isLeaving = false;

            _crosshair = PlayerCamera.Instance.Crosshair;
            _crosshair.CanMoveMouseFreely = true;
            _crosshair.ShowPuzzleCursor = true;

            _centeredPlayer = false;
            _playerOriginalPosition = Transform.position;
            _playerOriginalRotation = CameraRotator.Rotation.eulerAngles;
            _stuckTime = Time.timeSinceLevelLoad + MaxCenterTime;
        }
        /// <summary>
        /// Snaps the position and rotation to the saved values, even if the return glide had not
        /// finished.
        /// </summary>
        public void EndPuzzleState()
        {
            SetCameraRotationToPlayerRotation();

            ((Collider)Capsule).enabled = true;
            Rigidbody.useGravity = true;
            Rigidbody.isKinematic = false;

            _crosshair.CanMoveMouseFreely = false;
            _crosshair.ShowPuzzleCursor = false;

            Transform.position = _playerOriginalPosition;
            CameraRotator.SetRotation(Quaternion.Euler(_playerOriginalRotation));
        }

        /// <summary>
        /// isDone starts leaving regardless of the delay. Back or Cancel leaves only after the
        /// delay has run out, on release of the button. With canRotateCamera false, a centred
        /// player gets no cursor movement or clicks.
        /// </summary>
        public void UpdatePuzzleMode(float deltaTime, bool isDone, Transform targetTransform, bool canRotateCamera = true)
        {
            if (!_isLeaving)
            {
                ResetSprintFOV(deltaTime);

                // Standing height is restored only while the FPS movement is not forcing a crouch.
                if (!PlayerCamera.Instance.PlayerFPSMovement.ForceCrouch)
                {
                    ResetCameraHeight(2);
                    ResetCapsuleHeight(deltaTime, 2);
                }
                if (!_canLeave)
                {
                    // Example: 0.5 s at 60 fps means about 30 frames before exit input is
                    // accepted.
                    _leaveTimer -= deltaTime;
                    _canLeave = _leaveTimer <= 0.01f;
                }

                if ((_canLeave && (Game.LRInput.GetButtonUp("Back") || Game.LRInput.GetButtonUp("Cancel"))) || isDone)
                {
                    _isLeaving = true;
                }

                if (_centeredPlayer)
                {
                    if (canRotateCamera)
                    {
                        UpdateCrosshairPosition();
                        UpdateMouseInput();
                    }
                }
                else
                {
                    UpdateCenterPlayer(deltaTime, targetTransform);
                }
            }
            else
            {
                // Position steps use Time.deltaTime, while rotation steps use the deltaTime
                // parameter.
                Transform.position = Vector3.MoveTowards(
                    Transform.position,
                    _playerOriginalPosition,
                    Time.deltaTime * PlayerCamera.Instance.PuzzleModeData.PlayerPositionSpeed);
                Quaternion rotation = Quaternion.RotateTowards(
                    PlayerCamera.Instance.Camera.transform.rotation,
                    Quaternion.Euler(_playerOriginalRotation),
                    deltaTime * PlayerCamera.Instance.PuzzleModeData.PlayerRotationSpeed);
                CameraRotator.SetRotation(rotation);

                // Within 0.01 units and 1 degree of the saved pose, control passes back to the FPS
                // state.
                if (Vector3.Distance(Transform.position, _playerOriginalPosition) <= 0.01f
                    && Quaternion.Angle(PlayerCamera.Instance.Camera.transform.rotation, Quaternion.Euler(_playerOriginalRotation)) <= 1)
                {
                    PlayerCamera.Instance.SetMovementState(MovementState.FPS);
                }
            }
        }

        /// <summary>
        /// The cursor moves by the mouse delta times speed and sensitivity, clamped to half the
        /// screen size, for example ±960 by ±540 on 1920×1080.
        /// </summary>
        private void UpdateCrosshairPosition()
        {
            var mouseMovement = PlayerCamera.Instance.MouseMovement();
            Vector3 desiredPosition = _crosshair.AimIcon.transform.localPosition +
                                 new Vector3(mouseMovement.x, mouseMovement.y) *
                                 (PlayerCamera.Instance.PuzzleModeData.MouseMovementSpeed * PlayerCamera.Instance.MouseSensitivity);

            desiredPosition = new Vector3(Mathf.Clamp(desiredPosition.x, Screen.width * -0.5f, Screen.width * 0.5f),
                Mathf.Clamp(desiredPosition.y, Screen.height * -0.5f, Screen.height * 0.5f));

            _crosshair.AimIcon.transform.localPosition = desiredPosition;
        }

        /// <summary>
        /// Counts as centred within 0.001 units and 0.1 degrees. After the deadline the player
        /// snaps to the target, so the puzzle cannot stall on tolerances.
        /// </summary>
        private void UpdateCenterPlayer(float deltaTime, Transform targetTransform)
        {
            Transform.position = Vector3.MoveTowards(
                Transform.position,
                targetTransform.position,
                deltaTime * PlayerCamera.Instance.PuzzleModeData.PlayerPositionSpeed);
            Quaternion rotation = Quaternion.RotateTowards(
                PlayerCamera.Instance.Camera.transform.rotation,
                targetTransform.rotation,
                deltaTime * PlayerCamera.Instance.PuzzleModeData.PlayerRotationSpeed);
            CameraRotator.SetRotation(rotation);

            _centeredPlayer =
                 Vector3.Distance(Transform.position, targetTransform.position) <= 0.001f &&
                 Quaternion.Angle(PlayerCamera.Instance.Camera.transform.rotation, targetTransform.rotation) <= 0.1f;

            if (Time.timeSinceLevelLoad >= _stuckTime)
            {
                _centeredPlayer = true;
                Transform.position = targetTransform.position;
                CameraRotator.SetRotation(targetTransform.rotation);
            }
        }
    }
}
