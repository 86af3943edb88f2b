/*
 * A trigger zone that changes the player's movement while the player is inside: it scales speed,
 * can block sprinting, and can block and close the notebook windows. Enter and exit events come
 * from colliders tagged "Player", either on this object or forwarded through the ChildTrigger
 * methods. Exiting or disabling the zone sets fixed defaults again rather than the values in place
 * before entry.
 */
using UI;
using UnityEngine;
using Characters.Player;

namespace Game
{
    public class RestrictMovementZone : MonoBehaviour
    {
        public float MovementMultiplier = 0.8f;
        public bool DisableSprint;
        public bool DisableNotebook;

        /// <summary>
        /// Tracks whether the player is inside, so that OnDisable can undo the restrictions.
        /// </summary>
        private bool _playerInside;

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                OnEnter();
                _playerInside = true;
            }
        }

        /// <summary>
        /// Forwarding methods so that trigger events reported by child colliders act as if they
        /// came from this zone.
        /// </summary>
        private void ChildTriggerEnter(Collider other) => OnTriggerEnter(other);
        private void ChildTriggerExit(Collider other) => OnTriggerExit(other);

        private void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                OnExit();
                _playerInside = false;
            }
        }

        /// <summary>
        /// Without this, disabling the zone while the player is inside would leave the restrictions
        /// in place.
        /// </summary>
        private void OnDisable()
        {
            if (_playerInside)
            {
                OnExit();
            }
        }

        private void OnEnter()
        {
            PlayerCamera.Instance.PlayerFPSMovement.MovementMultiplier = MovementMultiplier;
            PlayerCamera.Instance.PlayerFPSMovement.DisableSprint = DisableSprint;
            PlayerCamera.Instance.DisableNotebook = DisableNotebook;
            if (DisableNotebook)
            {
                // Windows that are already open are closed as well, because blocking only new
                // openings would leave them visible.
                GUIWindowHandler.Instance.CloseAllWindows();
            }
        }
        
        private void OnExit()
        {
            // The defaults are a multiplier of 1 with sprint and notebook enabled, whatever they
            // were before the player entered.
            PlayerCamera.Instance.PlayerFPSMovement.MovementMultiplier = 1;
            PlayerCamera.Instance.PlayerFPSMovement.DisableSprint = false;
            PlayerCamera.Instance.DisableNotebook = false;
        }

        public void OnDrawGizmosSelected()
        {
            BoxCollider[] boxColliders = GetComponents<BoxCollider>();
            if (boxColliders != null)
            {
                foreach (BoxCollider boxCollider in boxColliders)
                {
                    Matrix4x4 m = Gizmos.matrix;
                    // Switches to the object's local space so each collider's center and size are
                    // drawn where they sit in the world; the previous matrix is put back
                    // afterwards.
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0.7f, 0.3f, 0.2f, 0.5f);
                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                    Gizmos.matrix = m;
                }
            }
        }
    }
}
