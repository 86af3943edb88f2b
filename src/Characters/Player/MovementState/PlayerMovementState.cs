/*
 * Base class for player movement states: each subclass names its enum member, implements the
 * start, end and per-frame methods, and builds its behaviour from the protected helpers here. Init
 * must run first, because every helper reads the camera, rigidbody, capsule, transform, waist and
 * crosshair references it stores. State shared between movement states lives on
 * PlayerCamera.Instance: GroundCheck writes the grounded flag, ground normal and material there,
 * and the movement, FOV and capsule helpers read them. The camera helpers send mouse movement
 * either into view rotation or into turning a held pickupable. UpdateMouseInput turns the Back and
 * Interact buttons into dropping an item, rotating a pickupable and raycast interactions.
 */
using Characters.Player.Movement;
using Game;
using Game.Options;
using UnityEngine;
using Util;

namespace Characters.Player.MovementState
{

    public abstract class PlayerMovementState
    {
        public enum MovementState
        {
            FPS,
            Balancing,
            Cutscene,
            Crawl,
            Shoot,
            Ladder,
            Screenshot,
            PlacePipe,
            PlaceCog,
            PuzzleBox,
            Safe,
            SpiritBox,
            EndStone,
            RotatingBox,
            Follow,
            Investigate,
            PuzzleDial,
            InMenu,
            LockerDial,
            MusicBox,
            None
        }
        /// <summary>
        /// Each subclass returns one fixed member, for example PlayerSafeMovement returns Safe.
        /// </summary>
        public abstract MovementState State { get; }
        public bool JumpedThisFrame { get; set; }

        public GameObject Camera { get; private set; }
        public Rigidbody Rigidbody { get; private set; }
        public CapsuleCollider Capsule { get; private set; }
        public Transform Transform { get; private set; }
        public Transform WaistTransform { get; private set; }
        public Camera PlayerCameraComponent { get; private set; }
        public RotateCamera CameraRotator { get; private set; }
        public PlayerCrosshair PlayerCrosshair { get; private set; }

        // ReSharper disable once AutoPropertyCanBeMadeGetOnly.Local
        public virtual float RotationAmount { get; private set; }
        /// <summary>
        /// Becomes true only at the end of Init.
        /// </summary>
        public bool Initiated { get; private set; }

        /// <summary>
        /// Added to the camera's height in UpdateHeadbobWithTimer, fully when the multiplier is 1
        /// and not at all when it is 0.
        /// </summary>
        public float CameraHeadbobHeightOffset { get; set; }

        public virtual void OnValidate() { }

        public abstract void StartState();
        public abstract void EndState();

        /// <summary>
        /// Must run before any helper. The transform needs a direct child named "Waist", because
        /// the headbob, camera height, waist and rotation helpers all read WaistTransform.
        /// </summary>
        public virtual void Init(
            Camera camera,
            Rigidbody rigidbody,
            CapsuleCollider capsule,
            Transform transform,
            RotateCamera cameraRotator,
            PlayerCrosshair crosshair)
        {
            PlayerCameraComponent = camera;
            Camera = camera.gameObject;
            Rigidbody = rigidbody;
            Capsule = capsule;
            Transform = transform;
            WaistTransform = transform.Find("Waist");
            CameraRotator = cameraRotator;
            PlayerCrosshair = crosshair;
            Initiated = true;
        }

        public abstract void Update(float deltaTime);
        public abstract void FixedUpdate(float fixedDeltaTime);
        /// <summary>
        /// Grows by deltaTime * headbobSpeed in UpdateHeadbob. It also caps the upward bob at timer
        /// * 0.5, so the vertical bob ramps in while the timer is small.
        /// </summary>
        protected float _headbobTimer;
        protected Vector3 _headbobStartPosition;

        private const int playerInteractLayer = 8;
        private const int playerTriggerLayer = 11;
        private const int ignoreRaycastLayer = 2;
        private const int nonPlayerPhysicsLayer = 15;
        private const int nonPlayerTriggerLayer = 16;
        private const int pickedUpCandlelayer = 18;
        private const int pickupableLayer = 13;
        /// <summary>
        /// Every layer except the seven listed. CanResetHeight uses it, so only other geometry
        /// above the player can block standing up.
        /// </summary>
        private const int mask = ~((1 << ignoreRaycastLayer) |
                                   (1 << playerTriggerLayer) |
                                   (1 << playerInteractLayer) |
                                   (1 << nonPlayerTriggerLayer) |
                                   (1 << pickedUpCandlelayer) |
                                   (1 << pickupableLayer) |
                                   (1 << nonPlayerPhysicsLayer));
        /// <summary>
        /// Excludes only four layers, so the non-player physics, non-player trigger and picked-up
        /// candle layers still count as ground. Trigger colliders are skipped separately by
        /// QueryTriggerInteraction.Ignore.
        /// </summary>
        private const int groundMask = ~((1 << ignoreRaycastLayer) |
                                         (1 << playerTriggerLayer) |
                                         (1 << playerInteractLayer) |
                                         (1 << pickupableLayer));

        public virtual bool ShowCrosshair => true;

        #region Camera
        /// <summary>
        /// Chooses between turning the view and turning a held pickupable, never both in one call.
        /// </summary>
        protected void UpdateCamera(float rotationMultiplier, bool isRotatingPickupable = false)
        {
            // Cleared first, so RotationAmount reads 0 on any frame that does not rotate the view:
            // outside FPS mode, or while rotating a pickupable.
            RotationAmount = 0;

            if (!isRotatingPickupable)
            {
                if (InputManager.Instance.InFPSMode)
                {
                    UpdateCameraRotation(rotationMultiplier);
                }
            }
            else
            {
                UpdatePickupableRotation();
            }
        }

        /// <summary>
        /// Movement under 0.0001 on both axes counts as none, and the body's rotation is then
        /// frozen so it keeps its orientation. Otherwise it turns in world space about the camera's
        /// up axis by x and its right axis by y. Example: mouse (2, 0), RotationSpeed 3,
        /// sensitivity 1 gives 6 degrees about camera up.
        /// </summary>
        private void UpdatePickupableRotation()
        {
            Vector2 mouseMovement = PlayerCamera.Instance.MouseMovement();

            if (Mathf.Abs(mouseMovement.x) > 0.0001f || Mathf.Abs(mouseMovement.y) > 0.0001f)
            {
                PlayerCamera.Instance.Pickupable.FreezeBodyRotation(false);
                Transform pickupableTransform = PlayerCamera.Instance.Pickupable.Transform;
                var rotate = mouseMovement * PlayerCamera.Instance.PickupableData.RotationSpeed * PlayerCamera.Instance.MouseSensitivity;
                pickupableTransform.Rotate(Camera.transform.up, rotate.x, Space.World);
                pickupableTransform.Rotate(Camera.transform.right, rotate.y, Space.World);
            }
            else
            {
                PlayerCamera.Instance.Pickupable.FreezeBodyRotation(true);
            }
        }

        /// <summary>
        /// Pressing Back first drops a held inventory item. Only when no item is held does it start
        /// rotating a pickupable that is not being thrown. Releasing Back stops the rotation.
        /// Interact is handled only when no pickupable is held.
        /// </summary>
        public void UpdateMouseInput()
        {
            if (LRInput.GetButtonDown("Back"))
            {
                if (PlayerCrosshair.PickedUpItem != null)
                {
                    PlayerCrosshair.PickedUpItem = null;
                    PlayerCamera.Instance.HasItem = false;
                }
                else if (PlayerCamera.Instance.HasPickupable && !PlayerCamera.Instance.Pickupable.IsThrowing())
                {
                    PlayerCamera.Instance.IsRotatingPickupable = true;
                }
            }
            else if (PlayerCamera.Instance.HasPickupable && LRInput.GetButtonUp("Back"))
            {
                PlayerCamera.Instance.IsRotatingPickupable = false;
            }

            if (IsPlayerInteracting && !PlayerCamera.Instance.HasPickupable)
            {
                InteractIfHoveringInteractable();
            }
        }

        protected void InteractIfHoveringInteractable()
        {
            RaycastHit hit;
            Vector3 rayStart;
            IInteractable interactable;
            GameObject gameObject;
            PlayerCrosshair.CrosshairType icon;
            bool didHit = PlayerCamera.HoverInteractable(
                              PlayerCameraComponent,
                              PlayerCrosshair.PickedUpItem,
                              out hit,
                              out rayStart,
                              out interactable,
                              out gameObject,
                              out icon);

            // Interactions fire only in FPS mode, on a usable interactable or on an object of the
            // interact layers without one (it gets "MouseClicked"). A miss while holding an item
            // with an interactable found plays the refusal animation instead.
            if (InputManager.Instance.InFPSMode && (didHit || (interactable == null && gameObject != null)))
            {
                // Carries the hit and the ray origin to UseItem or to the "MouseClicked" receiver.
                var interactData = new PlayerCamera.PlayerInteractData { hit = hit, rayStart = rayStart };
                Interact(hit, interactable, gameObject, icon, interactData);
            }
            else if (!didHit && PlayerCrosshair.PickedUpItem != null && interactable != null)
            {
                PlayerCrosshair.StartNoInteractAnimation();
            }
        }

        /// <summary>
        /// If the interactable accepts UseItem, a held item is consumed through the Inventory on
        /// "/Director" and cleared, and a refusal plays the no-interact animation. With no
        /// interactable and no held item, "MouseClicked" goes to the hit object, and a missing
        /// receiver is not an error. With a held item and no interactable, nothing happens.
        /// </summary>
        private void Interact(RaycastHit hit, IInteractable interactable, GameObject gameObject, PlayerCrosshair.CrosshairType icon, PlayerCamera.PlayerInteractData interactData)
        {
            if (interactable != null)
            {
                if (interactable.UseItem(interactData, PlayerCrosshair.PickedUpItem, icon))
                {
                    if (PlayerCrosshair.PickedUpItem != null)
                    {
                        var inv = GameObject.Find("/Director").GetComponent<Director.Inventory.Inventory>();
                        inv.UseItem(PlayerCrosshair.PickedUpItem);
                        PlayerCrosshair.PickedUpItem = null;
                        PlayerCamera.Instance.HasItem = false;
                    }
                }
                else
                {
                    PlayerCrosshair.StartNoInteractAnimation();
                }
            }
            else if (!PlayerCrosshair.PickedUpItem)
            {
                gameObject.SendMessage("MouseClicked", interactData, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static bool IsPlayerInteracting
        {
            get { return LRInput.GetButtonDown("Interact"); }
        }

        /// <summary>
        /// Passes the invert option and the sensitivity scaled by rotationMultiplier to the
        /// rotator, then records the horizontal mouse delta for RotationAmount.
        /// </summary>
        protected void UpdateCameraRotation(float rotationMultiplier)
        {
            var mouseMovement = PlayerCamera.Instance.MouseMovement();
            CameraRotator.CameraRotate(
                mouseMovement,
                OptionsManager.InvertMouse.Value,
                PlayerCamera.Instance.MouseSensitivity * rotationMultiplier);
            RotationAmount = mouseMovement.x;
        }
        #endregion
        #region Headbob

        /// <summary>
        /// The timer advances only while the headbob option is on, and the full sine range -1..1 is
        /// allowed.
        /// </summary>
        protected void UpdateHeadbob(float deltaTime,
            float headbobSpeed,
            float headbobSidewaysAmount,
            float headbobUpwardsAmount,
            float multiplier)
        {
            if (OptionsManager.UseHeadbob.Value)
            {
                _headbobTimer += deltaTime * headbobSpeed;
                UpdateHeadbobWithTimer(_headbobTimer, headbobSidewaysAmount, headbobUpwardsAmount, -1, 1, multiplier);
            }
        }

        /// <summary>
        /// Sideways offset is osc * sidewaysAmount, with osc = clamp(sin(timer), sinMin, sinMax).
        /// Vertical offset is (|osc| - 0.5) * min(upwardsAmount, timer * 0.5). Example: timer 1
        /// gives osc ≈ 0.841, and with upwardsAmount 0.1 the vertical offset is ≈ 0.034. With
        /// capsule height 2 and waist y 0.5 the base height is 1.5, so multiplier 1 puts y at 1.5 +
        /// offset + 0.034 and multiplier 0 keeps it at 1.5.
        /// </summary>
        protected void UpdateHeadbobWithTimer(
            float timer,
            float headbobSidewaysAmount,
            float headbobUpwardsAmount,
            float sinMin,
            float sinMax,
            float multiplier)
        {
            if (OptionsManager.UseHeadbob.Value)
            {
                float distanceFromCenter = Capsule.height - WaistTransform.localPosition.y;
                float evenOscillation = Mathf.Clamp(Mathf.Sin(timer), sinMin, sinMax);
                // Set when the sine is within 3% of either peak.
                PlayerCamera.Instance.HeadbobAtMax = Mathf.Abs(evenOscillation) >= 0.97f;
                float headbobSideways = evenOscillation * headbobSidewaysAmount;
                float headbobUpwards = (Mathf.Abs(evenOscillation) - 0.5f) * Mathf.Min(headbobUpwardsAmount, timer * 0.5f);
                // This sets x and z from the sideways vector along the body's right axis; the next
                // line then replaces only y.
                Camera.transform.localPosition = headbobSideways * Transform.right;
                float desiredPosition = Mathf.Lerp(distanceFromCenter, distanceFromCenter + CameraHeadbobHeightOffset + headbobUpwards, multiplier);
                Camera.transform.localPosition = new Vector3(Camera.transform.localPosition.x, desiredPosition, Camera.transform.localPosition.z);
            }
        }

        /// <summary>
        /// Moves the camera toward (0, capsule height - 0.05 - waist y, 0), which also removes the
        /// sideways bob. The step uses Time.deltaTime, not a parameter, so resetSpeed is in units
        /// per second.
        /// </summary>
        protected void ResetCameraHeight(float resetSpeed)
        {
            Camera.transform.localPosition = Vector3.MoveTowards(
                Camera.transform.localPosition,
                new Vector3(0, Capsule.height - 0.05f - WaistTransform.localPosition.y, 0),
                Time.deltaTime * resetSpeed);
        }

        /// <summary>
        /// The FOV eases back only while grounded, so a sprint FOV holds in the air.
        /// </summary>
        protected virtual void ResetSprintFOV(float deltaTime)
        {
            if (PlayerCamera.Instance.IsGrounded)
            {
                PlayerCameraComponent.fieldOfView =
                    Mathf.MoveTowards(
                        PlayerCameraComponent.fieldOfView,
                        PlayerCamera.Instance.NormalFOV,
                        deltaTime * PlayerCamera.Instance.FOVResetSpeed);
            }
        }

        #endregion

        #region Movement

        /// <summary>
        /// Pushes only when grounded with non-zero input. The heading is flattened onto the
        /// horizontal plane and is not normalised, so input magnitude scales it. Example:
        /// CurrentSpeed 0.05 and moveDir (0, 0, 1) give an impulse of 3 * multiplier, applied only
        /// while speed is below 0.05.
        /// </summary>
        protected void MoveRigidBody(Vector3 moveDir, Vector3 forward, Vector3 right, float multiplier = 1)
        {
            if (PlayerCamera.Instance.IsGrounded && WantToMove(moveDir))
            {
                Vector3 heading = forward * moveDir.z + right * moveDir.x;
                heading = Vector3.ProjectOnPlane(heading, Vector3.up);
                heading = heading * PlayerCamera.Instance.CurrentSpeed * 60f;
                // Compares squared magnitudes, so no square root is needed. The vertical velocity
                // counts toward the limit too.
                if ((Rigidbody.velocity.sqrMagnitude < (PlayerCamera.Instance.CurrentSpeed * PlayerCamera.Instance.CurrentSpeed)) && IsAllowedWalkAngle())
                {
                    Rigidbody.AddForce(heading * multiplier, ForceMode.Impulse);
                }
            }
        }

        /// <summary>
        /// Has a side effect: when the player is rising on ground steeper than MinAllowedWalkAngle,
        /// the whole velocity is zeroed before returning false. Example: a 50° normal with a
        /// minimum of 40 and velocity y 0.2 stops the player.
        /// </summary>
        protected bool IsAllowedWalkAngle()
        {
            float angle = Vector3.Angle(PlayerCamera.Instance.GroundContactNormal, Vector3.up);
            if (Rigidbody.velocity.y > 0.01f && angle > PlayerCamera.Instance.MinAllowedWalkAngle)
            {
                Rigidbody.velocity = Vector3.zero;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the previous flag before overwriting it, so states can detect landing. The sphere
        /// has the capsule radius and starts radius + 0.1 above the feet. On a miss the normal
        /// resets to up, but GroundMaterial keeps the last hit's value.
        /// </summary>
        protected void GroundCheck()
        {
            PlayerCamera.Instance.PreviouslyGrounded = PlayerCamera.Instance.IsGrounded;

            RaycastHit hitInfo;
            Vector3 capsuleBottom = Transform.position + Vector3.up * Capsule.radius + (Vector3.up * 0.1f);
            float rayLength = PlayerCamera.Instance.GroundCheckDistance;
            if (Physics.SphereCast(capsuleBottom, Capsule.radius, Vector3.down, out hitInfo, rayLength, groundMask, QueryTriggerInteraction.Ignore))
            {
                PlayerCamera.Instance.IsGrounded = true;
                PlayerCamera.Instance.GroundContactNormal = hitInfo.normal;
                PlayerCamera.Instance.GroundMaterial = hitInfo.collider.sharedMaterial;
            }
            else
            {
                PlayerCamera.Instance.IsGrounded = false;
                PlayerCamera.Instance.GroundContactNormal = Vector3.up;
            }
        }

        protected void StickToGroundHelper()
        {
            // On slopes under 45° it removes the velocity component along the ground normal, so
            // the body follows the surface instead of lifting off it.
            if (PlayerCamera.Instance.IsGrounded && Mathf.Abs(Vector3.Angle(PlayerCamera.Instance.GroundContactNormal, Vector3.up)) < 45f)
            {
                Rigidbody.velocity = Vector3.ProjectOnPlane(Rigidbody.velocity, PlayerCamera.Instance.GroundContactNormal);
            }
        }

        #endregion
        #region Waist

        /// <summary>
        /// CurrentForwardRotation lives on PlayerCamera, so the lean persists across states. It
        /// moves toward the target at rotationSpeed degrees per second. The waist takes the
        /// rotator's yaw, and the pitch is then applied in that yawed frame.
        /// Quaternion.identity.eulerAngles is the zero vector.
        /// </summary>
        protected void UpdateWaistForwardRotation(float deltaTime, float targetRotation, float rotationSpeed)
        {
            PlayerCamera.Instance.CurrentForwardRotation = Mathf.MoveTowards(PlayerCamera.Instance.CurrentForwardRotation, targetRotation, deltaTime * rotationSpeed);
            Vector3 rotation = Quaternion.identity.eulerAngles;
            rotation.x = PlayerCamera.Instance.CurrentForwardRotation;
            float waistRotationY = CameraRotator.Rotation.eulerAngles.y;
            WaistTransform.localRotation = Quaternion.Euler(0, waistRotationY, 0) * Quaternion.Euler(rotation);
        }
        #endregion
        #region Rotation

        /// <summary>
        /// Keeps the camera's pitch and the waist's yaw and drops any roll.
        /// </summary>
        protected void SetCameraRotationToPlayerRotation()
        {
            CameraRotator.SetRotation(Quaternion.Euler(Camera.transform.localEulerAngles.x, WaistTransform.localEulerAngles.y, 0));
        }
        #endregion
        #region Capsule

        /// <summary>
        /// When the capsule is already within 0.01 of standing height it returns true without
        /// casting. Otherwise any hit of an upward sphere cast of length StandingHeight blocks
        /// standing up.
        /// </summary>
        protected bool CanResetHeight()
        {
            if (Mathf.Abs(Capsule.height - PlayerCamera.Instance.StandingHeight) > 0.01f)
            {
                RaycastHit hitInfo;
                var hit = Physics.SphereCast(Transform.position, Capsule.radius, Vector3.up, out hitInfo, PlayerCamera.Instance.StandingHeight, mask, QueryTriggerInteraction.Ignore);
                return !hit;
            }
            return true;
        }

        /// <summary>
        /// Only grows the capsule, and only while grounded. The centre follows height / 2, and the
        /// radius returns to its original value at twice the rate. Example: height 1, standing
        /// height 1.8, dt 0.02, speed 2 gives height 1.04.
        /// </summary>
        protected void ResetCapsuleHeight(float deltaTime, float resetSpeed)
        {
            if (Capsule.height < PlayerCamera.Instance.StandingHeight && PlayerCamera.Instance.IsGrounded)
            {
                Capsule.height = Mathf.MoveTowards(Capsule.height, PlayerCamera.Instance.StandingHeight, deltaTime * resetSpeed);
                Capsule.center =
                    Vector3.MoveTowards(Capsule.center, new Vector3(Capsule.center.x, Capsule.height / 2, Capsule.center.z), deltaTime * resetSpeed * 2);
                Capsule.radius =
                    Mathf.MoveTowards(Capsule.radius, PlayerCamera.Instance.OriginalCapsuleRadius, deltaTime * resetSpeed * 2);
            }
        }
        #endregion
        #region Extensions

        /// <summary>
        /// Any input longer than 0.00001 counts as wanting to move.
        /// </summary>
        protected static bool WantToMove(Vector3 moveDir)
        {
            return moveDir.magnitude > 0.00001f;
        }

        #endregion
    }
}
