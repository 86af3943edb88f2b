/*
 * Adds the player to PlayerCamera.Instance.NumberOfLightableArea while the player is inside this
 * area's triggers, counting at most once per area. The _playerIsInside flag guards both the
 * increment and the decrement so the counter stays balanced, and disabling the object counts as an
 * exit.
 */
using UnityEngine;

namespace MireVia
{
    public class LightableArea : MonoBehaviour
    {
        /// <summary>
        /// Makes a repeated enter a no-op, and lets an exit decrement only after a counted enter.
        /// </summary>
        private bool _playerIsInside;

        public void OnDisable()
        {
            // Disabling may mean no exit event arrives, so the count is released here.
            HandlePlayerExit();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player") && !_playerIsInside)
            {
                _playerIsInside = true;
                Characters.Player.PlayerCamera.Instance.NumberOfLightableArea++;
            }
        }

        /// <summary>
        /// Child triggers use the same handlers, so entering through several colliders still counts
        /// once.
        /// </summary>
        private void ChildTriggerEnter(Collider other) => OnTriggerEnter(other);
        private void ChildTriggerExit(Collider other) => OnTriggerExit(other);

        private void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                HandlePlayerExit();
            }
        }

        private void HandlePlayerExit()
        {
            if (_playerIsInside)
            {
                Characters.Player.PlayerCamera.Instance.NumberOfLightableArea--;
                _playerIsInside = false;
            }
        }

        public void OnDrawGizmosSelected()
        {
            BoxCollider[] boxColliders = GetComponents<BoxCollider>();
            if (boxColliders is not null)
            {
                foreach (var boxCollider in boxColliders)
                {
                    Matrix4x4 oldMatrix = Gizmos.matrix;
                    // With the object's matrix set, the collider's local center and size draw in
                    // place, including the object's rotation and scale.
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0.8f, 0.2f, 0.2f, 0.5f);
                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                    Gizmos.matrix = oldMatrix;
                }
            }
        }
    }
}
