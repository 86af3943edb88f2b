/*
 * Lets the player carry a physics plank. Pickup drops anything else held, registers the plank on
 * PlayerCamera, turns off gravity and rotation on the Rigidbody, and each frame pulls ParentObject
 * toward a point offset from the camera. When it is not carried, Update copies the awake
 * Rigidbody's pose onto ParentObject so the parent follows the physics. Drop restores gravity and
 * layer 8; it runs once the plank has been carried half a second and the player presses Back or
 * holds a candle, and PlankPlaceArea also calls it.
 */
using System.Collections;
using Characters.Player;
using static Characters.Player.PlayerCrosshair;
using Director;
using Director.Inventory;
using Fabric;
using Game;
using Sound;
using UI;
using UnityEngine;

namespace MireVia {
    public class PickupablePlank : MonoBehaviour, IInteractable {
        public float PositionSpeed = 5f;

        public GameObject ParentObject;

        public Rigidbody Rigidbody;
        public Vector3 PositionOffset;
        public Vector3 RotationAngles;
        
        public SoundEvent PickupSound;
        public SoundEvent DropSound;

        private Transform _playerTransform;

        private bool _isPickedUp;
        private bool _canDrop;

        private const int playerInteract = 8;
        private const int nonPlayerPhysicsLayer = 15;

        /// <summary>
        /// For half a second after pickup _canDrop stays false, so neither Back nor the candle
        /// check can drop the plank at once.
        /// </summary>
        private const float waitBeforeInput = 0.5f;

        private void Start() {
            gameObject.layer = playerInteract;
            Rigidbody.Sleep();
        }

        public bool CanInteract(ItemData item) {
            return item == null && !_isPickedUp;
        }

        public bool CanInvestigate(ItemData item) {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            CrosshairType icon) {
            if (pickedUpItem == null) {
                Pickup();
                return true;
            }

            return false;
        }

        public void Pickup() {
            // Anything else the player holds is dropped first through DropAllPickupables.
            if (PlayerCamera.Instance.HasAnythingPickupable) {
                PlayerCamera.Instance.DropAllPickupables();
            }

            _isPickedUp = true;
            PlayerCamera.Instance.HasPickupablePlank = true;
            PlayerCamera.Instance.PickupablePlank = this;
            gameObject.layer = nonPlayerPhysicsLayer;
            _playerTransform = PlayerCamera.Instance.Camera.transform;

            // Without gravity and with rotation frozen the body neither falls nor tumbles while
            // its parent is moved; isKinematic stays false, so it still collides as a dynamic
            // body.
            Rigidbody.useGravity = false;
            Rigidbody.freezeRotation = true;
            Rigidbody.isKinematic = false;

            StartCoroutine(WaitForInput());

            AudioManager.QueueEvent(PickupSound, EventAction.PlaySound, ParentObject);
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Plank, true);
        }

        public void Drop() {
            _isPickedUp = false;
            PlayerCamera.Instance.HasPickupablePlank = false;
            PlayerCamera.Instance.PickupablePlank = null;
            gameObject.layer = 8;
            // StopAllCoroutines cancels a pending WaitForInput, leaving _canDrop as it was.
            StopAllCoroutines();

            Rigidbody.useGravity = true;
            Rigidbody.freezeRotation = false;
            Rigidbody.isKinematic = false;
            
            AudioManager.QueueEvent(DropSound, EventAction.PlaySound, ParentObject);
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Plank, false);
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition) {
            return InteractSymbol.Hand;
        }

        private void Update() {
            if (_isPickedUp) {
                UpdatePickedUp();
            } else {
                UpdateParentPosition();
            }
        }

        private void UpdateParentPosition() {
            // A sleeping body has not moved, so there is nothing to copy.
            if (!Rigidbody.IsSleeping()) {
                // World angles are read before the local rotation is reset, since afterwards they
                // would equal the parent's. The pose then moves to ParentObject and both children
                // return to local zero, so ParentObject carries the physics result.
                var eulerAngles = Rigidbody.gameObject.transform.eulerAngles;
                Rigidbody.gameObject.transform.localRotation = Quaternion.identity;

                ParentObject.transform.rotation = Quaternion.Euler(eulerAngles);
                ParentObject.transform.position = Rigidbody.position;
                Rigidbody.gameObject.transform.localPosition = Vector3.zero;
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity; 
            }
        }

        private void UpdatePickedUp() {
            ParentObject.transform.position = Vector3.MoveTowards(ParentObject.transform.position,
                GetPlankPosition(), Time.deltaTime * PositionSpeed);

            // Children are pinned to local zero every frame so ParentObject alone holds the
            // carried pose.
            Rigidbody.transform.localPosition = Vector3.zero;
            Rigidbody.transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;

            ParentObject.transform.rotation = _playerTransform.rotation * Quaternion.Euler(RotationAngles);

            if (_canDrop) {
                // Holding a candle drops the plank.
                if (PlayerCamera.Instance.HasPickupableCandle || LRInput.GetButtonDown("Back")) {
                    Drop();
                }
            }
        }

        private Vector3 GetPlankPosition() {
            // For example, PositionOffset (0.3, -0.2, 1) holds the plank 1 unit ahead of the
            // camera, 0.3 to the right and 0.2 below.
            return _playerTransform.position + _playerTransform.right * PositionOffset.x +
                   _playerTransform.up * PositionOffset.y + _playerTransform.forward * PositionOffset.z;
        }

        private IEnumerator WaitForInput() {
            _canDrop = false;
            yield return new WaitForSeconds(waitBeforeInput);
            _canDrop = true;
        }

        public void OnDrawGizmos() {
            // Draws each BoxCollider in yellow in this object's local space, restoring the gizmo
            // matrix after each.
            var boxColliders = GetComponents<BoxCollider>();
            if (boxColliders != null) {
                foreach (var boxCollider in boxColliders) {
                    var oldMatrix = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(1f, 1f, 0f, 1f);
                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                    Gizmos.matrix = oldMatrix;
                }
            }
        }
    }
}
