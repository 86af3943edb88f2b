/*
 * Lets the player drag a box across the ground while holding the Interact button. UseItem starts
 * the UpdateMovable coroutine. That coroutine calls Pickup, then each frame casts a ray from the
 * mouse into the scene and a second ray straight down to find the ground, moves the rigidbody
 * toward that point and turns it with the camera's yaw, and calls Drop once the button is
 * released. Collision callbacks link two boxes while one rests on the other, and a box with
 * another on top does not move while dragged.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using static Characters.Player.PlayerCamera;
using Director;
using Director.Inventory;
using MireVia;
using Sound;
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(BoxCollider))]
    public class Movable : MonoBehaviour, IInteractable
    {
        public GameObject Parent;
        
        private Transform _cameraTransform;
        private Rigidbody _rigidbody;
        private Vector3 _originalRotation;
        private Vector3 _originalCameraRotation;
        private bool _isMoving;
        private GameObject _boxOnTop;

        public SoundEvent DraggingSound;

        private const int playerTriggerLayer = 11;
        private const int interactPhysicsLayer = 9;
        private const int ignoreRaycastLayer = 2;
        private const int nonPlayerTriggerLayer = 16;
        
        private const int movableBoxLayer = 17;
        
        /// <summary>
        /// Ground ray mask covering everything except layers 2, 16, 11 and 17; Pickup puts the
        /// dragged box on layer 17, so the downward ray passes through the box itself.
        /// </summary>
        private const int mask = ~(1 << ignoreRaycastLayer | 1 << nonPlayerTriggerLayer | 1 << playerTriggerLayer |
                                   1 << movableBoxLayer);
        
        /// <summary>
        /// Farthest distance the downward ray searches below the point under the mouse.
        /// </summary>
        private const float maxGroundDistance = 5.0f;

        /// <summary>
        /// Set by the box underneath when this box lands on it, and cleared when they separate.
        /// </summary>
        public GameObject BoxOnTopOff { get; set; }
        
        public bool HasBoxOnTop { get; private set; }

        public bool IsOnTopOffBox { get; set; }

        public bool Disabled { get; set; }
        
        public float UpsideDownForceUp = 10f;
        public float ForceUp = 2.0f;

        // Start is called before the first frame update
        private void Start()
        {
            _rigidbody = GetComponent<Rigidbody>();
            gameObject.layer = interactPhysicsLayer;
        }

        /// <summary>
        /// Only an empty hand can drag, and never while Disabled is set.
        /// </summary>
        public bool CanInteract(ItemData item)
        {

            return item == null && !Disabled;

        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon)
        {
            // StopAllCoroutines ends any drag loop still running before a new one starts, so two
            // loops never move the box at once.
            if (pickedUpItem == null)
            {
                StopAllCoroutines();
                StartCoroutine(UpdateMovable());
                return true;
            }

            return false;
        }
        
        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private IEnumerator UpdateMovable()
        {
            Pickup();

            AudioManager.QueueEvent(DraggingSound, Fabric.EventAction.PlaySound, gameObject);
            
            // Runs once per frame while Interact is held; releasing it falls through to the stop
            // sound and Drop.
            while (LRInput.GetButton("Interact"))
            {
                if (!HasBoxOnTop)
                {
                    UpdatePosition();
                    UpdateRotation();
                }

                yield return null;
            }

            AudioManager.QueueEvent(DraggingSound, Fabric.EventAction.StopSound, gameObject);
            
            Drop();
        }

        private void UpdateRotation()
        {
            // Adds the camera's change in yaw since Pickup to the box's rotation at Pickup,
            // keeping pitch and roll; if the camera turned from 30 to 120 degrees, the box's yaw
            // grows by 90.
            transform.rotation = Quaternion.Euler(_originalRotation +
                                                  new Vector3(0,
                                                      _cameraTransform.rotation.eulerAngles.y -
                                                      _originalCameraRotation.y, 0));
        }

        private void UpdatePosition()
        {
            var ray = PlayerCamera.Instance.Camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
            // The first ray finds the surface point under the mouse within
            // MovableData.MaxDistance, and the second drops from there to the ground; MoveTowards
            // caps each frame's step at deltaTime times MoveSpeed, so the box slides rather than
            // jumps.
            if (Physics.Raycast(ray, out var hit, PlayerCamera.Instance.MovableData.MaxDistance, PickupableCandle.Mask))
            {
                ray = new Ray(hit.point, Vector3.down);
                if (Physics.Raycast(ray, out hit, maxGroundDistance, mask))
                {
                    _rigidbody.MovePosition(Vector3.MoveTowards(_rigidbody.position, hit.point,
                        Time.deltaTime * PlayerCamera.Instance.MovableData.MoveSpeed));
                }
            }
        }

        private void Pickup()
        {
            _isMoving = true;
            _rigidbody.isKinematic = false;
            // These angles are the baseline that UpdateRotation measures the camera's turn
            // against.
            _originalRotation = transform.rotation.eulerAngles;
            _cameraTransform = PlayerCamera.Instance.Camera.transform;
            _originalCameraRotation = _cameraTransform.eulerAngles;
            PlayerCamera.Instance.HasMovable = true;
            // Layer 17 is left out of the ground ray mask, so the box cannot find itself as the
            // ground.
            gameObject.layer = movableBoxLayer;
        }

        private void Drop()
        {
            PlayerCamera.Instance.HasMovable = false;
            gameObject.layer = interactPhysicsLayer;
            _isMoving = false;

            // With a Parent set, the parent is moved to where the body ended up and the box is
            // reset to the parent's origin, so the two stay together.
            if (Parent != null)
            {
                Parent.transform.position = _rigidbody.position;
                transform.localPosition = Vector3.zero;
            }
        }

        private void OnCollisionEnter(Collision other)
        {
            // While the box is idle, touching the player makes the body kinematic so walking into
            // it does not push it; OnCollisionExit undoes this.
            if (!_isMoving && other.gameObject.tag.Equals("Player"))
            {
                _rigidbody.isKinematic = true;
            }
            else if (other.gameObject.tag.Equals("Movable"))
            {
                // Another box counts as on top only when its centre is higher than this box's
                // centre plus just under half this box's height. With collider size.y 1 and
                // scale.y 2 the height is 2, so the other box must be more than 0.998 higher. Both
                // boxes are then linked.
                if (other.transform.position.y > transform.position.y + BoxHeight() * .499f)
                {
                    HasBoxOnTop = true;
                    _boxOnTop = other.gameObject;
                    var _movable = _boxOnTop.GetComponent<Movable>();
                    _movable.IsOnTopOffBox = true;
                    _movable.BoxOnTopOff = gameObject;
                }
            }
        }

        private float BoxHeight()
        {
            // Collider height in the object's own scale, ignoring any parent scale.
            return GetComponent<BoxCollider>().size.y * transform.localScale.y;
        }

        private void OnCollisionExit(Collision other)
        {
            if (!_isMoving && other.gameObject.tag.Equals("Player"))
            {
                _rigidbody.isKinematic = false;
            }
            else if (_boxOnTop == other.gameObject)
            {
                // Only the box recorded as resting on top is unlinked when it leaves.
                HasBoxOnTop = false;
                var _movable = _boxOnTop.GetComponent<Movable>();
                _movable.IsOnTopOffBox = false;
                _movable.BoxOnTopOff = null;
                _boxOnTop = null;
            }
        }

        public void OnDrawGizmos()
        {
            // Draws every BoxCollider as a solid yellow cube in the object's local space,
            // restoring the previous gizmo matrix after each one.
            BoxCollider[] colliders = GetComponents<BoxCollider>();
            if (colliders != null)
            {
                foreach (var collider in colliders)
                {
                    Matrix4x4 temp = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(1f, 1f, 0f, 1f); // Yellow
                    Gizmos.DrawCube(collider.center, collider.size);
                    Gizmos.matrix = temp;
                }
            }
        }
    }
}
