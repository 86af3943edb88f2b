/*
 * Makes a candle the player carries in front of the body. Picking it up registers it on
 * PlayerCamera and starts a per-frame coroutine that places ParentObject at an offset from the
 * camera and turns it with the camera's yaw. A non-instant pickup first runs MoveCandle, which
 * glides the candle into place and then hands off to UpdateCandle. While it follows, the candle
 * can be lit only in lightable areas outside puzzle mode, goes out when the player leaves one, and
 * after TimeBeforeHide seconds outside slides back and hides. Save and Load turn a carried candle
 * into an instant pickup at Start.
 */
using System.Collections;
using Characters.Player;
using static Characters.Player.PlayerCrosshair;
using Director;
using Director.Inventory;
using Game;
using SaveGame;
using UI;
using UnityEngine;

namespace MireVia {
    public class PickupableCandle : Candle, IPickupable {

        public static PickupableCandle Instance { get; private set; }

        public bool ShouldMoveWhenDropped { get; set; }
        public bool PickUpOnStart { get; set; }

        public Vector3 CandlePosition;
        public GameObject ParentObject;

        private const int ignoreRaycastLayer = 2;
        private const int playerTriggerLayer = 11;
        private const int nonPlayerTriggerLayer = 16;
        /// <summary>
        /// Every layer except 2, 11 and 16: their bits 4, 2048 and 65536 are combined to 67588 and
        /// inverted, so a raycast with this mask skips those three layers.
        /// </summary>
        public static int Mask = ~((1 << ignoreRaycastLayer) | (1 << playerTriggerLayer) | (1 << nonPlayerTriggerLayer));

        private Transform _cameraTransform;
        private Transform _waitTransform;

        private Vector3 _originalRotation;
        private Vector3 _originalCameraRotation;

        private bool _isPickedUp;
        private bool _pauseInteraction;

        private bool _delayToggleUpdate;

        private bool _isHidden;

        private bool _inPuzzleMode;

        /// <summary>
        /// Counts down seconds spent outside lightable areas; it is refilled to TimeBeforeHide only
        /// inside one, so from its default of zero a candle picked up outside starts retracting on
        /// the first frame.
        /// </summary>
        private float _removeCandleTimer;

        /// <summary>
        /// Subtracted from the forward offset in GetCameraPositionWithOffset, pulling the candle
        /// toward the player while hiding or in puzzle mode.
        /// </summary>
        private float _backwardsOffset;

        /// <summary>
        /// Level time after which reappearing shows the help text again.
        /// </summary>
        private float _hiddenTime;

        public float TimeBeforeHide = 5f;
        public float TimeForHelpText = 20f;
        public float HideBackwardsAmount = 0.6f;
        public float HideBackwardsSpeed = 0.3f;
        public float PuzzleBackwardsAmount = 0.2f;

        public float BoxBackwardsAmount = 0.5f;
        public float BoxBackwardsSpeed = 0.7f;

        private void OnEnable() {
            // Instance is whichever candle was enabled last.
            Instance = this;
        }

        private void OnDisable() {
            // Stopping coroutines ends the follow loop; enabling again does not restart it, only
            // another PickUp does.
            StopAllCoroutines();
        }

        public override void Start() {
            base.Start();
            if (PickUpOnStart) {
                // The flag holds ShouldTurnOffLight false for the 4 seconds of WaitForLightUpdate,
                // so a restored carried candle is not put out in its first frames; PickUpOnStart
                // comes from Load, so Load must run before Start for this path.
                _delayToggleUpdate = true;
                StartCoroutine(WaitForLightUpdate());

                PickUp(true);
            }
        }

        public void PickUp(bool instant) {
            // Clearing the pause resumes a follow loop that Drop paused.
            _pauseInteraction = false;

            _cameraTransform = PlayerCamera.Instance.Camera.transform;
            _waitTransform = PlayerCamera.Instance.PlayerFPSMovement.WaistTransform;

            // The parent's rotation and the camera's angles at this moment are the baseline that
            // UpdateCandle adds the camera's later yaw change to.
            _originalRotation = ParentObject.transform.rotation.eulerAngles;
            _originalCameraRotation = _cameraTransform.eulerAngles;

            if (SoftFlame) { SoftFlame.Shadow = SoftPointLight.PointLightShadow.None; }
            // Registering here makes CanInteract refuse another pickup and makes a carried
            // PickupablePlank drop itself.
            PlayerCamera.Instance.HasPickupableCandle = true;
            PlayerCamera.Instance.PickupableCandle = this;
            IsChanging = false;

            _isPickedUp = true;

            _isHidden = false;
            Renderer.gameObject.SetActive(true);
            _backwardsOffset = 0f;

            // An instant pickup goes straight into the follow loop with no help text; otherwise
            // MoveCandle glides it in first.
            if (instant) {
                StartCoroutine(UpdateCandle());
            } else {
                StartCoroutine(MoveCandle());
                CandleHelpTextScreen.ShowText();
            }
        }

        private IEnumerator WaitForLightUpdate() {
            yield return new WaitForSeconds(4f);
            _delayToggleUpdate = false;
        }

        private IEnumerator UpdateCandle() {
            while (true) {
                if (!_pauseInteraction) {
                    ParentObject.transform.position = GetCameraPositionWithOffset();
                    // Only yaw follows the camera: its change since the baseline is added to the
                    // stored rotation. For example, stored yaw 30, camera yaw 10 at pickup and 100
                    // now gives yaw 120, with pitch and roll kept.
                    ParentObject.transform.rotation = Quaternion.Euler(_originalRotation + new Vector3(0, _cameraTransform.rotation.eulerAngles.y - _originalCameraRotation.y, 0));

                    // Puzzle mode skips light input, auto-off and hiding, and only eases the
                    // backwards offset.
                    if (!_inPuzzleMode) {

                        if (LRInput.GetKeyDown("Light")) {
                            if (CanChangeLight()) {
                                ToggleLight();
                            }
                        }

                        // A lit candle goes out on any frame the player is outside a lightable
                        // area, unless a flame change is running or the post-load delay holds.
                        if (IsOn && ShouldTurnOffLight()) {
                            Deactivate();
                        }
                        UpdateHide();
                        
                    } else {
                        // The four box and investigate states pull the candle back by
                        // BoxBackwardsAmount at BoxBackwardsSpeed, 0.5 at 0.7 per second by
                        // default; other puzzle states use PuzzleBackwardsAmount at
                        // HideBackwardsSpeed.
                        if (PlayerCamera.Instance.CurrentMovementState == Characters.Player.MovementState.PlayerMovementState.MovementState.PuzzleBox ||
                            PlayerCamera.Instance.CurrentMovementState == Characters.Player.MovementState.PlayerMovementState.MovementState.MusicBox || 
                            PlayerCamera.Instance.CurrentMovementState == Characters.Player.MovementState.PlayerMovementState.MovementState.Investigate || 
                            PlayerCamera.Instance.CurrentMovementState == Characters.Player.MovementState.PlayerMovementState.MovementState.SpiritBox) 
                        {
                            _backwardsOffset = Mathf.MoveTowards(_backwardsOffset, BoxBackwardsAmount, Time.deltaTime * BoxBackwardsSpeed);
                        } else {
                            _backwardsOffset = Mathf.MoveTowards(_backwardsOffset, PuzzleBackwardsAmount, Time.deltaTime * HideBackwardsSpeed);
                        }
                    }
                }

                yield return null;
            }
        }

        private void UpdateHide() {
            if (!PlayerCamera.Instance.InLightableArea) {
                if (!_isHidden) {
                    _removeCandleTimer -= Time.deltaTime;
                    // Once the timer runs out the candle slides back; with the defaults, 0.6 at
                    // 0.3 per second, it takes 2 seconds before the renderer is hidden.
                    if (_removeCandleTimer <= 0.01f) {
                        _backwardsOffset = Mathf.MoveTowards(_backwardsOffset, HideBackwardsAmount, Time.deltaTime * HideBackwardsSpeed);
                        if (System.Math.Abs(_backwardsOffset - HideBackwardsAmount) < 0.01f) {
                            _isHidden = true;
                            Renderer.gameObject.SetActive(false);
                            _hiddenTime = Time.timeSinceLevelLoad + TimeForHelpText;
                        }
                    }
                }
            } else {
                if (_isHidden) {
                    _isHidden = false;
                    Renderer.gameObject.SetActive(true);
                    // The help text returns only if the candle stayed hidden longer than
                    // TimeForHelpText, 20 seconds by default.
                    if (Time.timeSinceLevelLoad > _hiddenTime) {
                        CandleHelpTextScreen.ShowText();
                    }
                }

                // Inside a lightable area the timer is refilled every frame and the offset eases
                // back to zero, undoing any partial retreat.
                _removeCandleTimer = TimeBeforeHide;
                _backwardsOffset = Mathf.MoveTowards(_backwardsOffset, 0f, Time.deltaTime * HideBackwardsSpeed);
            }
        }

        private IEnumerator MoveCandle() {
            while (true) {
                var newPosition = GetCameraPositionWithOffset();

                // The distance is taken before this frame's move, and the loop hands off to
                // UpdateCandle once it is at most 0.1.
                var distanceToNewPosition = Vector3.Distance(transform.position, newPosition);

                Vector3 movement = Vector3.MoveTowards(ParentObject.transform.position, newPosition, Time.deltaTime * PlayerCamera.Instance.PlayerPickupableCandleData.PositionSpeedStart);
                ParentObject.transform.position = movement;

                Vector3 angles = ParentObject.transform.eulerAngles;
                // Turns toward the current yaw only, levelling pitch and roll.
                ParentObject.transform.rotation = Quaternion.RotateTowards(ParentObject.transform.rotation, Quaternion.Euler(0, angles.y, 0), Time.deltaTime * PlayerCamera.Instance.PlayerPickupableCandleData.RotationSpeed);

                // Refreshing the baseline every frame lets UpdateCandle start from the pose the
                // glide ended in, without a jump.
                _originalRotation = ParentObject.transform.rotation.eulerAngles;
                _originalCameraRotation = _cameraTransform.eulerAngles;

                if (Input.GetKeyUp(KeyCode.F)) {
                    if (CanChangeLight()) {
                        ToggleLight();
                    }
                }

                if (distanceToNewPosition <= 0.1f) {
                    StartCoroutine(UpdateCandle());
                    yield break;
                }

                yield return null;
            }
        }

        private Vector3 GetCameraPositionWithOffset() {
            // The data offset and CandlePosition are added along the right, up and forward axes of
            // _waitTransform, with _backwardsOffset taken off forward; for example offset z 0.5,
            // CandlePosition z 0.1 and backwards 0.6 leave the candle level with the camera along
            // forward.
            return PlayerCamera.GetCameraPosition() + _waitTransform.forward * (PlayerCamera.Instance.PlayerPickupableCandleData.PositionOffset.z - _backwardsOffset) + _waitTransform.forward * CandlePosition.z + _waitTransform.up * PlayerCamera.Instance.PlayerPickupableCandleData.PositionOffset.y + _waitTransform.up * CandlePosition.y + _waitTransform.right * PlayerCamera.Instance.PlayerPickupableCandleData.PositionOffset.x + _waitTransform.right * CandlePosition.x;
        }

        public bool CanChangeLight() {
            // Lighting needs no flame change running, a lightable area, the FPS movement state and
            // no open GUI window.
            return !IsChanging && PlayerCamera.Instance.InLightableArea && PlayerCamera.Instance.CurrentMovementState == Characters.Player.MovementState.PlayerMovementState.MovementState.FPS && !GUIWindowHandler.Instance.HasWindowOpen;
        }

        private bool ShouldTurnOffLight() {
            return !_delayToggleUpdate && (!IsChanging && !PlayerCamera.Instance.InLightableArea);
        }

        public override bool CanInteract(ItemData item) {
            // Pickup needs empty hands and no candle already carried.
            return item == null && !PlayerCamera.Instance.HasPickupableCandle;
        }

        public override bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            CrosshairType icon) {
            if (CanInteract(pickedUpItem)) {

                PickUp(false);
                
                return true;
            }

            // When pickup is refused, empty hands still report handled, so the result is false
            // only when an item is held.
            return pickedUpItem == null;
        }

        public void Drop(bool ignoreRigidBody = false) {
            // Dropping only pauses the follow loop and removes the help text; the candle stays
            // registered on PlayerCamera and _isPickedUp stays true, so Save still records it as
            // carried.
            _pauseInteraction = true;

            CandleHelpTextScreen.RemoveText();
        }

        public bool IsThrowing() {
            return false;
        }

        public void FreezeBodyRotation(bool freeze) {
        }

        public Transform Transform { get { return transform; } }

        public void ActivateRigidBody() {
        }

        public void SetLayer(int layer) {
            this.gameObject.layer = layer;
        }

        public void Throw(float seconds) {
        }

        public void Throw(Vector3 force) {
        }

        public void SkipNextDropSound() {
        }

        public Rigidbody RigidBody { get { return null; } }

        public bool IsPickuped { get { return _isPickedUp; } }

        public void SetIsInPuzzleMode(bool inPuzzleMode) {
            this._inPuzzleMode = inPuzzleMode;
        }

        public override InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition) {
            return InteractSymbol.Hand;
        }

        private IEnumerator WaitForFlame() {
            // Waits for the flame change begun by ToggleLight to finish before putting the candle
            // out.
            while (IsChanging) {
                yield return null;
            }

            Deactivate();
        }

        public void SwitchLight() {
            ToggleLight();
            // Lighting outside a lightable area goes through here, but the flame goes out again
            // once the change completes.
            if (IsOn && !PlayerCamera.Instance.InLightableArea) {
                StartCoroutine(WaitForFlame());
            }
        }

        public override void Save(SaveData saveData) {
            base.Save(saveData);
            // The carried state is saved under PickupOnStart and read back into PickUpOnStart,
            // turning a saved carry into an instant pickup at Start.
            saveData.Put("PickupOnStart", _isPickedUp);
            saveData.Put("PauseInteraction", _pauseInteraction);

            saveData.Put("Positon", ParentObject.transform.position);
            saveData.Put("Rotation", ParentObject.transform.rotation);
        }

        public override void Load(SaveData saveData) {
            base.Load(saveData);
            PickUpOnStart = saveData.GetBool("PickupOnStart", false);
            _pauseInteraction = saveData.GetBool("PauseInteraction", _pauseInteraction);

            ParentObject.transform.position = saveData.GetVector3("Positon", ParentObject.transform.position);
            ParentObject.transform.rotation = saveData.GetQuaternion("Rotation", ParentObject.transform.rotation);
        }

        public void SleepPhysics() { }


    }
}
