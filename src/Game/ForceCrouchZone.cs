/*
 * Forces the player to crouch while inside this trigger: entering sets ForceCrouch on the player's
 * movement and leaving clears it. The Child methods route trigger events received under those
 * names to the same handling, and a gizmo shows each box collider.
 */
using Characters.Player;
using UnityEngine;

namespace Game
{
    public class ForceCrouchZone : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag.Equals("Player"))
            {
                PlayerCamera.Instance.PlayerFPSMovement.ForceCrouch = true;
            }
        }

        private void ChildTriggerEnter(Collider other) => OnTriggerEnter(other);
        private void ChildTriggerExit(Collider other) => OnTriggerExit(other);

        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.tag.Equals("Player"))
            {
                PlayerCamera.Instance.PlayerFPSMovement.ForceCrouch = false;
            }
        }

        public void OnDrawGizmosSelected()
        {
            BoxCollider[] boxColliders = GetComponents<BoxCollider>();
            if (boxColliders != null)
            {
                foreach (BoxCollider boxCollider in boxColliders)
                {
                    Matrix4x4 currentMatrix = Gizmos.matrix;
                    // Drawn in the object's local space so each box follows its position, rotation
                    // and scale; the previous matrix is restored after every cube.
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0.7f, 0.3f, 0.2f, 0.5f);
                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                    Gizmos.matrix = currentMatrix;
                }
            }
        }
    }
}
