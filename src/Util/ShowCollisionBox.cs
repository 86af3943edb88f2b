/*
 * Editor gizmo. While Show is ticked, it draws every BoxCollider on this object as a
 * half-transparent red box in the object's local space.
 */
using UnityEngine;

namespace Util
{
    public class ShowCollisionBox : MonoBehaviour
    {
        public bool Show;

        public void OnDrawGizmos()
        {
            if (Show)
            {
                var boxColliders = GetComponents<BoxCollider>();
                if (boxColliders != null)
                {
                    const float A = 0.5f;
                    const float R = 1.0f;
                    const float G = 0f;
                    const float B = 0f;

                    foreach (var boxCollider in boxColliders)
                    {
                        var matrix = Gizmos.matrix;

                        // Collider center and size are local values, so the gizmo matrix is
                        // switched to this transform and then restored, leaving later gizmos
                        // unaffected.
                        Gizmos.matrix = transform.localToWorldMatrix;
                        Gizmos.color = new Color(R, G, B, A);
                        Gizmos.DrawCube(boxCollider.center, boxCollider.size);

                        Gizmos.matrix = matrix;
                    }
                }
            }
        }
    }
}
