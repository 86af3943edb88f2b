/*
 * Lets the player push a barrel by moving the mouse while holding Interact. UseItem starts
 * UpdateMovable, which calls Pickup, then each frame applies an impulse opposite to the mouse
 * movement read from PlayerCamera, and calls Drop once the button is released. While the barrel is
 * idle, touching the player makes its body kinematic so it is not shoved around.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using static Characters.Player.PlayerCamera;
using Director;
using Director.Inventory;
using UnityEngine;

namespace Game
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    public class MovableBarrel : MonoBehaviour, IInteractable
    {

        public GameObject Parent;
        
        private Rigidbody _rigidbody;
        private bool _isMoving;

        private const int interactPhysicsLayer = 9;
        private const int movableBoxLayer = 17;
        
        public float MoveForce = 10.0f;

        // Start is called before the first frame update
        void Start()
        {
            _rigidbody = GetComponent<Rigidbody>();
            gameObject.layer = interactPhysicsLayer;
        }
        
        public bool CanInteract(ItemData item)
        {
            // Only an empty hand can move the barrel.
            return item == null;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem == null)
            {
                // Stops a drag loop that is still running, so only one loop applies force at a
                // time.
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
            while (LRInput.GetButton("Interact"))
            {
                var moveAxis = PlayerCamera.Instance.MouseMovement();
                // Movement below 0.0001 is ignored. Otherwise the impulse is the negated movement
                // times deltaTime times MoveForce, so with MoveForce 10 and deltaTime 0.02 a
                // movement of length 1 gives an impulse of 0.2.
                if (moveAxis.magnitude > 0.0001f)
                {
                    _rigidbody.AddForce(-moveAxis * Time.deltaTime * MoveForce, ForceMode.Impulse);
                }

                yield return null;
            }

            Drop();
        }

        private void Pickup()
        {
            _isMoving = true;
            _rigidbody.isKinematic = false;
            PlayerCamera.Instance.HasMovable = true;
            // Layer 17 marks the barrel as being moved; Drop puts it back on layer 9.
            gameObject.layer = movableBoxLayer;
        }

        private void Drop()
        {
            PlayerCamera.Instance.HasMovable = false;
            gameObject.layer = interactPhysicsLayer;
            _isMoving = false;
        }

        private void OnCollisionEnter(Collision other)
        {
            // The body stays kinematic while the player touches an idle barrel; OnCollisionExit
            // makes it dynamic again.
            if (!_isMoving && other.gameObject.tag.Equals("Player"))
            {
                _rigidbody.isKinematic = true;
            }
        }

        private void OnCollisionExit(Collision other)
        {
            if (!_isMoving && other.gameObject.tag.Equals("Player"))
            {
                _rigidbody.isKinematic = false;
            }
        }
    }
}
