/*
 * Carries a dynamic object in front of the camera without a Rigidbody while held, and adds one
 * only when the object is dropped or thrown. Pickup destroys any Rigidbody and starts
 * UpdatePickupable. Each frame that coroutine sphere-casts from the camera to find how far ahead
 * the object fits, eases a stored distance toward that, and places the transform directly. Drop
 * creates the Rigidbody through ActivateRigidBody. UpdateDroppedPosition then waits for the body
 * to sleep, or for 5 seconds, and destroys it again, leaving the object static.
 */
using System.Collections;
using System.Linq;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using Fabric;
using SaveGame;
using Sirenix.OdinInspector;
using Sound;
using UI;
using UnityEngine;

namespace Game {
    public class PickupableDynamic : MonoBehaviour, IInteractable, IPickupable, ISaveble {
        public static int PickupableLayer = 13;
        [SerializeField] public bool RotateInX;
        public Vector3 PositionOffsetWorld;
        public Vector3 PositionOffsetLocal;
        [SerializeField] public float CollisionForceMaxVolume;
        [SerializeField] public float CollisionMinVolume;
        [SerializeField] public float RigidbodyMass;
        public SoundEvent CollisionSoundEvent;
        public SoundEvent PickupSoundEvent;
        public string OnPickupEvent;
        Transform _cameraTransform;
        Vector3 _originalRotation;
        Vector3 _originalCameraRotation;
        private bool _shouldMove;
        private bool _canMakeCollisionSound;
        /// <summary>
        /// _skipNextDropSound mutes one collision sound. The next collision that passes the outer
        /// sound checks clears it, whether or not that collision was fast enough to play.
        /// </summary>
        private bool _skipNextDropSound;

        private Rigidbody _rigidbody;
        private float _chargeThrowTime;
        private float _updateAfterDropTime;
        /// <summary>
        /// _currentDistance is the eased carry distance. The value -1 means unset and makes the
        /// next raycast snap straight to its result.
        /// </summary>
        private float _currentDistance;
        /// <summary>
        /// _safeExtends is a sphere radius enclosing the collider as seen from the object's pivot.
        /// It is used both as the cast radius and as the gap kept from walls.
        /// </summary>
        private float _safeExtends;
        private bool _chargeThrow;
        private bool _canThrow;
        private bool _hasBeenPickuped;
        private Bounds _boundingBox;
        
        private const float _collidingMoveThreshold = 0.1f;
        private const float _moveTowardsPlayerAmount = 0.5f;
        private const float _waitBeforeAction = 0.3f;
        private const float _collisionSoundInterval = 0.4f;
        private const float _maxUpdateAfterDropTime = 5f;

        public PickupableDynamic() {
            RotateInX = true;
            CollisionForceMaxVolume = 1f;
            CollisionMinVolume = 0.1f;
            RigidbodyMass = 0.8f;

            _shouldMove = true;
            _canMakeCollisionSound = true;
            _currentDistance = -1;
        }

        public void SetLayer(int layer) {
            this.gameObject.layer = layer;
        }

        public bool IsPickuped { get; private set; }
        public bool PickUpOnStart { get; set; }
        public Transform Transform { get { return transform; } }

        public void SkipNextDropSound() {
            _skipNextDropSound = true;
        }

        public void FreezeBodyRotation(bool freeze) {
        }

        /// <summary>
        /// The cast radius is taken from the collider's world bounds. For example, extents of
        /// (0.1,0.1,0.1) centred on the pivot give about 0.173 + 0 + 0.11 = 0.283.
        /// </summary>
        private void OnEnable() {
            gameObject.layer = PickupableLayer;
            _boundingBox = this.GetComponent<Collider>().bounds;
            _safeExtends = Vector3.Magnitude(_boundingBox.extents) + Vector3.Magnitude(_boundingBox.center - transform.position) + 0.11f;
        }

        public void OnDestroy() {
            if (_rigidbody) {
                Destroy(_rigidbody);
                _rigidbody = null;
            }
        }

        public void Start() {
            if (PickUpOnStart) {
                Pickup();
            }
        }

        /// <summary>
        /// Pickup needs empty hands and the player in FPS movement state.
        /// </summary>
        public bool CanInteract(ItemData item) { return item == null && PlayerCamera.Instance.CurrentMovementState == PlayerMovementState.MovementState.FPS; }
        public bool CanInvestigate(ItemData item) { return false; }

        /// <summary>
        /// Velocity is copied only while a Rigidbody exists, since Pickup removes it. When
        /// IsPickuped is cleared the loop ends and the settle-and-remove coroutine starts.
        /// </summary>
        private IEnumerator UpdatePickupable() {
            while (IsPickuped) {
                if (_rigidbody) {
                    _rigidbody.velocity = PlayerCamera.Instance.Rigidbody.velocity;
                }

                UpdatePosition();
                UpdateRotation();
                UpdateThrow();

                yield return null;
            }
            
            this.StartCoroutine(this.UpdateDroppedPosition());
        }

        /// <summary>
        /// Lets physics run until the body sleeps or 5 seconds pass, then destroys the Rigidbody so
        /// the object rests without simulation. If no body exists (Drop with ignoreRigidBody), the
        /// loop ends immediately.
        /// </summary>
        private IEnumerator UpdateDroppedPosition() {
            _updateAfterDropTime = _maxUpdateAfterDropTime;
            while (_rigidbody != null && !_rigidbody.IsSleeping()) {
                _updateAfterDropTime -= Time.deltaTime;
                if (_updateAfterDropTime <= 0) {
                    break;
                }

                yield return null;
            }

            if (_rigidbody) {
                Destroy(_rigidbody);
            }
            
            _rigidbody = null;
        }

        /// <summary>
        /// This is the same charge-and-release throw as the rigid pickup. Charging starts only
        /// after the 0.3 s lockout and resets while rotating. A charge under ThrowMinTime becomes
        /// 0, so the release drops the object without force.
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
        /// Yaw follows the camera's yaw change since Pickup, with optional pitch about the camera's
        /// right axis. While the player rotates by hand the baseline is re-captured, so letting go
        /// keeps the new orientation.
        /// </summary>
        private void UpdateRotation() {
            var transformToRotate = this.transform;
            if (PlayerCamera.Instance.IsRotatingPickupable == false) {
                transformToRotate.rotation = Quaternion.Euler(_originalRotation + new Vector3(0, _cameraTransform.rotation.eulerAngles.y - _originalCameraRotation.y, 0));
                if (PlayerCamera.Instance.PickupableData.RotateInX && RotateInX) {
                    transformToRotate.Rotate(_cameraTransform.right, _cameraTransform.rotation.eulerAngles.x - _originalCameraRotation.x, Space.World);
                }
            } else {
                _originalRotation = transformToRotate.rotation.eulerAngles;
                _originalCameraRotation = _cameraTransform.eulerAngles;
            }
        }

        /// <summary>
        /// CalculatePositionRaycast must come first because it seeds _currentDistance on the first
        /// frame. The distance then moves by Speed × gap × deltaTime. With Speed 10, a 1 m gap and
        /// dt 0.02, it moves 0.2 m this frame.
        /// </summary>
        private void UpdatePosition() {
            var nextDistance = this.CalculatePositionRaycast();
        
            var distanceDiff = Mathf.Abs(nextDistance - _currentDistance);
            _currentDistance = Mathf.MoveTowards(_currentDistance, nextDistance, PlayerCamera.Instance.PickupableData.Speed * distanceDiff * Time.deltaTime);
            var newPosition = GetNewPosition(_currentDistance);
         
            Move(newPosition);
        }

        /// <summary>
        /// Casts a sphere of radius _safeExtends forward from the camera up to the carry distance,
        /// ignoring triggers, four layers and colliders tagged OilLamp. The nearest hit minus the
        /// radius sets how far the object may go, so a hit at 1.2 with radius 0.3 gives 0.9. With
        /// no hits the full distance is used, and the result is never below the radius.
        /// </summary>
        private float CalculatePositionRaycast() {
            var distanceToPlayer = PlayerCamera.Instance.IsRotatingPickupable ? PlayerCamera.Instance.PickupableData.RotatingDistanceToPlayer : PlayerCamera.Instance.PickupableData.DistanceToPlayer;
            int playerInteractLayer = 10;
            int waterLayer = 8;
            int pickupables = 13;
            int pickupablesDynamic = 14;

            // The XOR removes the bits of the four named layers from the base mask, so those
            // layers are never hit.
            var hits = Physics.SphereCastAll(_cameraTransform.position, _safeExtends, _cameraTransform.rotation * Vector3.forward, distanceToPlayer, 0x0FFFFFFF ^ (1 << playerInteractLayer | 1 << waterLayer | 1 << pickupables | 1 << pickupablesDynamic), QueryTriggerInteraction.Ignore).Where(c => !c.collider.CompareTag("OilLamp")).OrderBy(c => c.distance).ToArray();
            var nextDistance = (hits.Length > 0 ? hits[0].distance - _safeExtends : distanceToPlayer);
            nextDistance = Mathf.Max(_safeExtends, nextDistance);

            // After Pickup or Drop resets the value to -1, the first frame jumps straight to the
            // cast distance instead of easing up from -1.
            if (_currentDistance < 0) {
                _currentDistance = nextDistance;
            }
            
            return nextDistance;
        }
        
        /// <summary>
        /// Uses the same target formula as the rigid pickup: camera position, world- and
        /// object-axis offsets, a pullback that grows with throw charge, and distanceToPlayer along
        /// camera forward.
        /// </summary>
        private Vector3 GetNewPosition(float distanceToPlayer) {
            Vector3 worldOffset = PositionOffsetWorld.x * _cameraTransform.right + PositionOffsetWorld.y * _cameraTransform.up + PositionOffsetWorld.z * _cameraTransform.forward;
            Vector3 localOffset = PositionOffsetLocal.x * transform.right + PositionOffsetLocal.y * transform.up + PositionOffsetLocal.z * transform.forward;

            var chargingTimePrecent = Mathf.Clamp(_chargeThrowTime, 0, PlayerCamera.Instance.PickupableData.ThrowMaxTime) / PlayerCamera.Instance.PickupableData.ThrowMaxTime;
            Vector3 chargeThrowPosition = -Vector3.Lerp(_cameraTransform.forward, _cameraTransform.up, PlayerCamera.Instance.PickupableData.ThrowChargeDownAmount) * (chargingTimePrecent * PlayerCamera.Instance.PickupableData.ThrowMaxOffset);

            return _cameraTransform.position + worldOffset + localOffset + chargeThrowPosition + (_cameraTransform.forward * distanceToPlayer);
        }

        /// <summary>
        /// The transform is placed directly, and only while no Rigidbody is present. Once Drop adds
        /// one, physics owns the position.
        /// </summary>
        private void Move(Vector3 newPosition) {
            if (_rigidbody != null) {
                return;
            }
        
            this.transform.position = newPosition;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon) {
            if (CanInteract(pickedUpItem)) {
                Pickup();
                return true;
            }

            return false;
        }
        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition) { return PlayerCrosshair.InteractSymbol.Hand; }

        /// <summary>
        /// Resets the eased distance so the first frame snaps, runs OnPickupEvent only on the first
        /// pickup, registers with PlayerCamera and captures the rotation baseline.
        /// StopAllCoroutines ends any settle coroutine from an earlier drop, and any Rigidbody is
        /// removed so the transform can be placed directly.
        /// </summary>
        private void Pickup() {
            _currentDistance = -1;
            IsPickuped = true;

            if (!_hasBeenPickuped && OnPickupEvent.Length > 0) {
                Manuscriptor.RunEvent(OnPickupEvent);
            }

            _hasBeenPickuped = true;

            PlayerCamera.Instance.Pickupable = this;
            PlayerCamera.Instance.HasPickupable = true;
            PlayerCamera.Instance.IsRotatingPickupable = false;

            _originalRotation = transform.rotation.eulerAngles;
            _cameraTransform = PlayerCamera.Instance.Camera.transform;
            _originalCameraRotation = _cameraTransform.eulerAngles;
            _canMakeCollisionSound = true;
            StopAllCoroutines();
            StartCoroutine(WaitForThrow());
            StartCoroutine(UpdatePickupable());

            var rb = this.gameObject.GetComponent<Rigidbody>();
            if (rb) {
                Destroy(rb);
            }

            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Pickupable, true);

            if(PickupSoundEvent.EventID > 0)
                AudioManager.QueueEvent(PickupSoundEvent, EventAction.PlaySound, gameObject);
        }

        /// <summary>
        /// When not held, only ignoreRigidBody matters: it removes a leftover Rigidbody. When held,
        /// passing true leaves the object without a body, so it stays where it is instead of
        /// falling. Throw relies on the default false, which creates the body it pushes.
        /// </summary>
        public void Drop(bool ignoreRigidBody = false) {
            if (!IsPickuped) {
                if (ignoreRigidBody && _rigidbody) {
                    Destroy(_rigidbody);
                    _rigidbody = null;
                }
                return;
            }
            _currentDistance = -1;

            if (!ignoreRigidBody) {
                ActivateRigidBody();
            }

            IsPickuped = false;
            
            PlayerCamera.Instance.HasPickupable = false;
            PlayerCamera.Instance.Pickupable = null;
            PlayerCamera.Instance.IsRotatingPickupable = false;
            
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Pickupable, false);
        }

        /// <summary>
        /// Does nothing if a body already exists. The added Rigidbody has DontSave hide flags, so
        /// it is not written to the scene, and it takes RigidbodyMass, which is 0.8 by default.
        /// </summary>
        public void ActivateRigidBody() {
            if (_rigidbody != null) {
                return;
            }

            _rigidbody = this.gameObject.AddComponent<Rigidbody>();
            _rigidbody.hideFlags = HideFlags.DontSave;
            _rigidbody.mass = RigidbodyMass;
            _rigidbody.drag = 0f;
            _rigidbody.angularDrag = 0.05f;
            _rigidbody.useGravity = true;
            _rigidbody.isKinematic = false;
        }

        public void DeactivateRigidBody() {
            if (_rigidbody) {
                Destroy(_rigidbody);
                _rigidbody = null;
            }
        }
        
        public Rigidbody RigidBody { get { return _rigidbody; } }

        /// <summary>
        /// For example, with ThrowMaxTime 1, a 0.5 s charge applies half of ThrowForce along
        /// forward plus the upward share.
        /// </summary>
        public void Throw(float seconds) {
            var chargingTimePrecent = Mathf.Clamp(seconds, 0, PlayerCamera.Instance.PickupableData.ThrowMaxTime) / PlayerCamera.Instance.PickupableData.ThrowMaxTime;
            var throwVelocity = PlayerCamera.Instance.Forward + Vector3.up * PlayerCamera.Instance.PickupableData.ThrowForceUpAmount;
            Throw(throwVelocity * (PlayerCamera.Instance.PickupableData.ThrowForce * chargingTimePrecent));
        }
        /// <summary>
        /// Drop must run first because it creates the Rigidbody that receives the force.
        /// </summary>
        public void Throw(Vector3 force) {
            Drop();
            _rigidbody.AddForce(force);
        }

        public bool IsThrowing() {
            return _chargeThrow;
        }
        /// <summary>
        /// Sounds require a Rigidbody, so contacts while held stay silent. A dropped body moving
        /// above 0.01 m/s plays at most once per 0.4 s unless SkipNextDropSound muted it. The
        /// cooldown starts either way.
        /// </summary>
        private void OnCollisionEnter(Collision other) {
            if (IsPickuped) {
                _shouldMove = false;
            }

            if (_canMakeCollisionSound && CollisionSoundEvent.EventID > 0 && _rigidbody != null) {
                var velocity = _rigidbody.velocity.magnitude;
                if (velocity > 0.01f) {
                    if(!_skipNextDropSound)
                        AudioManager.QueueEvent(CollisionSoundEvent, EventAction.PlaySound, gameObject);
                    StartCoroutine(WaitForCollisionSound());
                }

                _skipNextDropSound = false;
            }
        }

        private void OnCollisionExit(Collision other) {
            if (IsPickuped) {
                _shouldMove = true;
            }
        }

        /// <summary>
        /// Keeps _canThrow false for 0.3 s after each pickup, so Interact is ignored in that
        /// window.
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

        /// <summary>
        /// Only a dropped object has a body to put to sleep, so while held this does nothing.
        /// </summary>
        public void SleepPhysics() {
            if (_rigidbody) {
                _rigidbody.Sleep();
            }
        }

        /// <summary>
        /// The held state is saved under its own key and restored into PickUpOnStart, so Start
        /// picks the object up again. A missing key falls back to the current IsPickuped.
        /// </summary>
        public void Save(SaveData saveData) {
            saveData.Put("PickupableDynamic_PickupOnStart", IsPickuped);
        }

        public void Load(SaveData saveData) {
            PickUpOnStart = saveData.GetBool("PickupableDynamic_PickupOnStart", IsPickuped);
        }
    }
}
