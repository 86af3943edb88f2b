/*
 * Lets the player carry, rotate and throw a physics object. Pickup hands the object to
 * PlayerCamera, turns off gravity and rotation on its Rigidbody, and starts UpdatePickupable. That
 * coroutine steers the object each frame toward a point in front of the camera, turns it with the
 * camera and reads the Interact button to charge a throw. Drop gives the body back to physics, and
 * Throw drops the object and then adds a force scaled by charge time. When UpdateParentPosition is
 * set, the parent transform is what moves and rotates, and the body is kept at the parent's
 * origin.
 */
using System.Collections;
using Characters.Player;
using Director;
using Director.Inventory;
using Fabric;
using SaveGame;
using Sirenix.OdinInspector;
using Sound;
using UI;
using UnityEngine;

namespace Game {
    /// <summary>
    /// A held object backed by an existing Rigidbody. Its carried state is saved, so an object held
    /// at save time is picked up again on load.
    /// </summary>
    [RequireComponent (typeof(Rigidbody), typeof(Saveable))]
    public class Pickupable : MonoBehaviour, IInteractable, IPickupable, ISaveble {
        public static int PickupableLayer = 13;
        public bool RotateInX;
        public bool UpdateParentPosition;
        public Vector3 PositionOffsetWorld;
        public Vector3 PositionOffsetLocal;
        [SerializeField] public float CollisionForceMaxVolume;
        [SerializeField] public float CollisionMinVolume;
        public SoundEvent CollisionSoundEvent;
        public SoundEvent PickupSoundEvent;
        public string OnPickupEvent;
        /// <summary>
        /// _cameraTransform, _originalRotation and _originalCameraRotation are captured in Pickup
        /// and form the baseline that UpdateRotation measures camera turns against.
        /// </summary>
        Transform _cameraTransform;
        Vector3 _originalRotation;
        Vector3 _originalCameraRotation;
        /// <summary>
        /// _shouldMove is cleared by a collision while held and set again on exit. _newPosition is
        /// the last target passed to Move, and _collidePosition is the target recorded at contact.
        /// </summary>
        private bool _shouldMove;
        private bool _canMakeCollisionSound;

        private Rigidbody _rigidbody;
        private Vector3 _newPosition;
        private Vector3 _collidePosition;
        /// <summary>
        /// _chargeThrowTime accumulates the seconds Interact is held. GetNewPosition also reads it
        /// to pull the object back while charging.
        /// </summary>
        private float _chargeThrowTime;
        private float _updateAfterDropTime;
        private bool _chargeThrow;
        private bool _canThrow;
        private bool _hasBeenPickuped;

        /// <summary>
        /// In seconds or world units: 0.1 is how far the target must drift from the contact point
        /// before following resumes, 0.5 is the pull toward the player when it does, 0.3 is the
        /// throw lockout after pickup, 0.4 is the collision sound cooldown, and 5 is the longest
        /// the parent is synced after a drop.
        /// </summary>
        private const float _collidingMoveThreshold = 0.1f;
        private const float _moveTowardsPlayerAmount = 0.5f;
        private const float _waitBeforeAction = 0.3f;
        private const float _collisionSoundInterval = 0.4f;
        private const float _maxUpdateAfterDropTime = 5f;

        public Pickupable() {
            RotateInX = true;
            CollisionForceMaxVolume = 1f;
            CollisionMinVolume = 0.1f;

            _shouldMove = true;
            _canMakeCollisionSound = true;
        }

        public bool IsPickuped { get; private set; }

        public void SetLayer(int layer) {
            gameObject.layer = layer;
        }

        public bool PickUpOnStart { get; set; }
        public void FreezeBodyRotation(bool freeze) {
            GetComponent<Rigidbody>().freezeRotation = freeze;
        }

        public Transform Transform { get { return transform; } }

        public void ActivateRigidBody() {
        }

        public Rigidbody RigidBody { get { return _rigidbody; } }

        /// <summary>
        /// Runs on every enable, so each time the object is reactivated the body gets gravity and
        /// free rotation, is put to sleep, and the layer is forced to PickupableLayer.
        /// </summary>
        private void OnEnable() {
            InitializeRigidBody();
            gameObject.layer = PickupableLayer;
        }

        /// <summary>
        /// Load sets PickUpOnStart, so a save made while holding this object puts it back in the
        /// player's hands. That only works if Load runs before Start.
        /// </summary>
        public void Start() {
            if (PickUpOnStart) {
                Pickup();
            }
        }

        /// <summary>
        /// Sleep keeps the body still until something wakes it. SleepPhysics reuses this method to
        /// settle the object.
        /// </summary>
        private void InitializeRigidBody() {
            _rigidbody = GetComponent<Rigidbody>();
            _rigidbody.freezeRotation = false;
            _rigidbody.useGravity = true;
            _rigidbody.Sleep();
        }

        public bool CanInteract(ItemData item) { return item == null; }
        public bool CanInvestigate(ItemData item) { return false; }

        /// <summary>
        /// With UpdateParentPosition the parent is the transform that was moved and rotated in
        /// place of this one, so it is removed with it.
        /// </summary>
        public void OnDestroy() {
            if (UpdateParentPosition) {
                Destroy(transform.parent.gameObject);
            }
        }

        /// <summary>
        /// Runs once per frame while held. Copying the player's velocity makes the body move along
        /// with the player. Position is updated first, then rotation, then throw, so a throw starts
        /// from the freshly placed pose. When Drop clears IsPickuped the loop ends, and if there is
        /// a parent the settle sync starts.
        /// </summary>
        private IEnumerator UpdatePickupable() {
            while (IsPickuped) {
                _rigidbody.velocity = PlayerCamera.Instance.Rigidbody.velocity;

                UpdatePosition();
                UpdateRotation();
                UpdateThrow();

                yield return null;
            }

            if (UpdateParentPosition) {
                StartCoroutine(UpdateDroppedPosition());
            }
        }

        /// <summary>
        /// After a drop, physics moves the child body. Each frame its world position and rotation
        /// are copied to the parent and the child is reset to the parent's origin. This continues
        /// until the body sleeps or 5 seconds pass.
        /// </summary>
        private IEnumerator UpdateDroppedPosition() {
            _updateAfterDropTime = _maxUpdateAfterDropTime;
            
            while (!_rigidbody.IsSleeping()) {
                transform.parent.position = _rigidbody.transform.position;
                _rigidbody.transform.localPosition = Vector3.zero;
                _newPosition = transform.parent.position;
                
                var transformToRotate = UpdateParentPosition ? transform.parent : transform;
                transformToRotate.rotation = _rigidbody.transform.rotation;
                _rigidbody.transform.localRotation = Quaternion.identity;
                
                _updateAfterDropTime -= Time.deltaTime;
                if (_updateAfterDropTime <= 0) {
                    break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Throwing is possible only after WaitForThrow's 0.3 s lockout. Holding Interact charges
        /// and releasing it throws. A charge under ThrowMinTime becomes 0, which gives Throw zero
        /// force, so a short tap just drops the object. Rotating the object cancels any charge.
        /// </summary>
        private void UpdateThrow() {
            if (_canThrow) {
                if (PlayerCamera.Instance.IsRotatingPickupable == false) {
                    if (LRInput.GetButton("Interact")) {
                        _chargeThrow = true;
                        _chargeThrowTime += Time.deltaTime;
                    }

                    if (_chargeThrow && LRInput.GetButtonUp("Interact")) {
                        if (_chargeThrowTime < PlayerCamera.Instance.PickupableData.ThrowMinTime) {
                            _chargeThrowTime = 0f;
                        }

                        Throw(_chargeThrowTime);

                        _chargeThrowTime = 0f;
                        _chargeThrow = false;
                        _canThrow = false;
                    }
                } else {
                    _chargeThrowTime = 0f;
                    _chargeThrow = false;
                }
            }
        }

        /// <summary>
        /// Yaw follows how far the camera has turned since the baseline. For example, picked up at
        /// camera yaw 30 with object yaw 90, a camera yaw of 75 gives an object yaw of 135. Pitch
        /// is added about the camera's right axis only if both the global RotateInX and this
        /// object's RotateInX are on.
        /// </summary>
        private void UpdateRotation() {
            var transformToRotate = UpdateParentPosition ? transform.parent : transform;
            if (PlayerCamera.Instance.IsRotatingPickupable == false) {
                transformToRotate.rotation = Quaternion.Euler(_originalRotation + new Vector3(0, _cameraTransform.rotation.eulerAngles.y - _originalCameraRotation.y, 0));
                if (PlayerCamera.Instance.PickupableData.RotateInX && RotateInX) {
                    transformToRotate.Rotate(_cameraTransform.right, _cameraTransform.rotation.eulerAngles.x - _originalCameraRotation.x, Space.World);
                }
            } else {
                // While the player rotates the object by hand, the baseline is re-captured each
                // frame, so letting go does not snap it back to the old orientation.
                _originalRotation = transformToRotate.rotation.eulerAngles;
                _originalCameraRotation = _cameraTransform.eulerAngles;
            }
        }

        /// <summary>
        /// There are three cases. In a normal carry the object follows the target unless it is
        /// already within 0.001. After a collision it stays put until the target drifts more than
        /// 0.1 from the contact point, then heads for a point 0.5 closer to the camera. While
        /// rotating it uses RotatingDistanceToPlayer instead.
        /// </summary>
        private void UpdatePosition() {
            if (PlayerCamera.Instance.IsRotatingPickupable == false) {
                var newPosition = GetNewPosition(PlayerCamera.Instance.PickupableData.DistanceToPlayer);

                if (_shouldMove) {
                    if (Vector3.Distance(newPosition, transform.position) > 0.001f) {
                        Move(newPosition);
                    }
                } else {
                    if (Vector3.Distance(newPosition, _collidePosition) > _collidingMoveThreshold) {
                        newPosition = GetNewPosition(PlayerCamera.Instance.PickupableData.DistanceToPlayer) - _cameraTransform.forward * _moveTowardsPlayerAmount;
                        Move(newPosition);
                    }
                }
            } else {
                var newPosition = GetNewPosition(PlayerCamera.Instance.PickupableData.RotatingDistanceToPlayer);
                if (Vector3.Distance(newPosition, transform.position) > 0.001f) {
                    Move(newPosition);
                }
            }
        }

        /// <summary>
        /// The target is the camera position, plus PositionOffsetWorld along the camera's axes,
        /// plus PositionOffsetLocal along the object's own axes, plus a charge pullback, plus
        /// distanceToPlayer straight ahead. With ThrowMaxTime 2 and 1 s charged, the pullback is
        /// 0.5 of ThrowMaxOffset, pointed opposite a blend of camera forward and up set by
        /// ThrowChargeDownAmount.
        /// </summary>
        private Vector3 GetNewPosition(float distanceToPlayer) {
            Vector3 worldOffset = PositionOffsetWorld.x * _cameraTransform.right + PositionOffsetWorld.y * _cameraTransform.up + PositionOffsetWorld.z * _cameraTransform.forward;
            Vector3 localOffset = PositionOffsetLocal.x * transform.right + PositionOffsetLocal.y * transform.up + PositionOffsetLocal.z * transform.forward;

            var chargingTimePrecent = Mathf.Clamp(_chargeThrowTime, 0, PlayerCamera.Instance.PickupableData.ThrowMaxTime) / PlayerCamera.Instance.PickupableData.ThrowMaxTime;
            Vector3 chargeThrowPosition = -Vector3.Lerp(_cameraTransform.forward, _cameraTransform.up, PlayerCamera.Instance.PickupableData.ThrowChargeDownAmount) * (chargingTimePrecent * PlayerCamera.Instance.PickupableData.ThrowMaxOffset);

            return _cameraTransform.position + worldOffset + localOffset + chargeThrowPosition + (_cameraTransform.forward * distanceToPlayer);
        }

        /// <summary>
        /// The step length is deltaTime × Speed × remaining distance, so the object eases in. With
        /// Speed 10 and dt 0.02 it closes 20% of the gap each frame. With UpdateParentPosition the
        /// parent is moved and the child is kept at its origin.
        /// </summary>
        private void Move(Vector3 newPosition) {
            var distance = Vector3.Distance(transform.position, newPosition);
            var moveTowards = Vector3.MoveTowards(_rigidbody.position, newPosition, Time.deltaTime * (PlayerCamera.Instance.PickupableData.Speed * distance));
            if (UpdateParentPosition) {
                transform.parent.position = moveTowards;
                _rigidbody.transform.localPosition = Vector3.zero;
            } else {
                _rigidbody.position = moveTowards;
            }
            _newPosition = newPosition;
        }

        /// <summary>
        /// Picks up only with empty hands, and the return value reports whether it did.
        /// </summary>
        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon) {
            if (pickedUpItem == null) {
                Pickup();
                return true;
            }

            return false;
        }
        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition) { return PlayerCrosshair.InteractSymbol.Hand; }

        /// <summary>
        /// OnPickupEvent runs only on this instance's first pickup. The body loses gravity and
        /// rotation so that only Move and UpdateRotation place it, and PlayerCamera is told it
        /// holds this object.
        /// </summary>
        private void Pickup() {
            IsPickuped = true;
            
            
            if (!_hasBeenPickuped && OnPickupEvent.Length > 0) {
                Manuscriptor.RunEvent(OnPickupEvent);
            }

            _hasBeenPickuped = true;
            
            _rigidbody.velocity = Vector3.zero;
            _rigidbody.freezeRotation = true;
            _rigidbody.useGravity = false;
            _rigidbody.isKinematic = false;
            PlayerCamera.Instance.Pickupable = this;
            PlayerCamera.Instance.HasPickupable = true;
            PlayerCamera.Instance.IsRotatingPickupable = false;

            _originalRotation = transform.rotation.eulerAngles;
            _cameraTransform = PlayerCamera.Instance.Camera.transform;
            _originalCameraRotation = _cameraTransform.eulerAngles;
            // StopAllCoroutines below also cancels a running WaitForCollisionSound, which would
            // otherwise leave _canMakeCollisionSound stuck false. It is reset here for that
            // reason.
            _canMakeCollisionSound = true;
            StopAllCoroutines();
            StartCoroutine(WaitForThrow());
            StartCoroutine(UpdatePickupable());
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Pickupable, true);
            
            if(PickupSoundEvent.EventID > 0)
                AudioManager.QueueEvent(PickupSoundEvent, EventAction.PlaySound, gameObject);
        }

        /// <summary>
        /// Returns the body to physics with zero velocity and clears PlayerCamera's held state.
        /// Clearing IsPickuped ends UpdatePickupable on its next frame.
        /// </summary>
        public void Drop(bool ignoreRigidBody = false) {
            IsPickuped = false;
            _rigidbody.freezeRotation = false;
            _rigidbody.useGravity = true;
            _rigidbody.isKinematic = false;
            _rigidbody.velocity = Vector3.zero;

            PlayerCamera.Instance.HasPickupable = false;
            PlayerCamera.Instance.Pickupable = null;
            PlayerCamera.Instance.IsRotatingPickupable = false;

            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Pickupable, false);
        }
        /// <summary>
        /// The force is (camera forward + up × ThrowForceUpAmount) × ThrowForce × charge fraction.
        /// The fraction is seconds clamped to ThrowMaxTime and divided by it, so holding past
        /// ThrowMaxTime adds nothing.
        /// </summary>
        public void Throw(float seconds) {
            var chargingTimePrecent = Mathf.Clamp(seconds, 0, PlayerCamera.Instance.PickupableData.ThrowMaxTime) / PlayerCamera.Instance.PickupableData.ThrowMaxTime;
            var throwVelocity = PlayerCamera.Instance.Forward + Vector3.up * PlayerCamera.Instance.PickupableData.ThrowForceUpAmount;
            Throw(throwVelocity * (PlayerCamera.Instance.PickupableData.ThrowForce * chargingTimePrecent));
        }
        /// <summary>
        /// Drop runs first so gravity is back on before the force is added.
        /// </summary>
        public void Throw(Vector3 force) {
            Drop();
            _rigidbody.AddForce(force);
        }

        public void SkipNextDropSound() {
            //Does nothing.
        }

        public bool IsThrowing() {
            return _chargeThrow;
        }

        /// <summary>
        /// A contact while held freezes following at the current target (see UpdatePosition). Any
        /// collision above 0.01 m/s, held or not, plays CollisionSoundEvent at most once per 0.4 s
        /// cooldown.
        /// </summary>
        private void OnCollisionEnter(Collision other) {
            if (IsPickuped) {
                _shouldMove = false;
                _collidePosition = _newPosition;
            }

            if (_canMakeCollisionSound && CollisionSoundEvent.EventID > 0) {
                var velocity = _rigidbody.velocity.magnitude;
                if (velocity > 0.01f) {
                    AudioManager.QueueEvent(CollisionSoundEvent, EventAction.PlaySound, gameObject);
                    StartCoroutine(WaitForCollisionSound());
                }
            }
        }

        private void OnCollisionExit(Collision other) {
            if (IsPickuped) {
                _shouldMove = true;
            }
        }

        /// <summary>
        /// Keeps _canThrow false for 0.3 s after each pickup, so UpdateThrow ignores Interact
        /// during that window.
        /// </summary>
        private IEnumerator WaitForThrow() {
            _canThrow = false;
            yield return new WaitForSeconds(_waitBeforeAction);
            _canThrow = true;
        }

        private IEnumerator WaitForCollisionSound() {
            _canMakeCollisionSound = false;
            yield return new WaitForSeconds(_collisionSoundInterval);
            _canMakeCollisionSound = true;
        }

        public void SleepPhysics() {
            InitializeRigidBody();
        }

        /// <summary>
        /// Stores whether the object is held. Load turns this into PickUpOnStart, falling back to
        /// the current IsPickuped when the key is missing.
        /// </summary>
        public void Save(SaveData saveData) {
            saveData.Put("Pickupable_PickupOnStart", IsPickuped);
        }

        public void Load(SaveData saveData) {
            PickUpOnStart = saveData.GetBool("Pickupable_PickupOnStart", IsPickuped);
        }
    } 
}
