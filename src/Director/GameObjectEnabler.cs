using UnityEngine;

namespace Director
{
    /// <summary>
    /// Will emable/disable an gameobject on player colission
    /// </summary>
    public class GameObjectEnabler : MonoBehaviour
    {
        public GameObject ObjectToEnable;
        public bool Enable;

        private void OnTriggerEnter(Collider other)
        {
            // Only the Player tag triggers it; the change is one-way per trigger, setting the
            // object's active state to Enable.
            if (other.tag.Equals("Player"))
            {
                ObjectToEnable.SetActive(Enable);
            }
        }

        /// <summary>
        /// Unity callback called in the editor while the gameobject with this script is selected
        /// It will automatically draw gizmos around the bouding boxes used in this object in order to better understand
        /// wen the triggers are activated 
        /// </summary>
        public void OnDrawGizmosSelected()
        {
            BoxCollider[] boundingBoxes = GetComponents<BoxCollider>();
            if (boundingBoxes != null)
            {
                foreach (BoxCollider boxCollider in boundingBoxes)
                {
                    // The gizmo matrix is swapped so the box center and size, which are local,
                    // draw in place, and it is restored after each box.
                    Matrix4x4 temp = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = Enable ? new Color(0.1f, 0.9f, 0.7f, 0.5f) : new Color(0.9f, 0.2f, 0.4f, 0.5f);

                    Gizmos.DrawCube(boxCollider.center, boxCollider.size);
                    Gizmos.matrix = temp;
                }
            }
        }
    }
}
