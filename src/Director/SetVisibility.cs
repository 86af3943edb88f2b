/*
 * Shows or hides objects when the player enters this trigger. It acts either on one directly
 * referenced object or on every ToggableGameObject found by name, and all of them get the same
 * Visible state. In the editor the trigger volumes are drawn green when they show objects and red
 * when they hide them.
 */
using Game;
using UnityEngine;

namespace Director
{
    public class SetVisibility : MonoBehaviour
    {
        public bool Visible;
        public string NameOfObjects;

        [Tooltip("Only set the target directly if it is in the same scene!")]
        public GameObject TargetInScene;
        private static readonly Color _showObject = new Color(0.2f, 1.2f, 0.2f, 0.4f);
        private static readonly Color _hideObject = new Color(1f, 0.2f, 0.2f, 0.4f);

        void OnTriggerEnter(Collider other)
        {
            // This compares the collider's object name, not its tag.
            if (!other.name.Equals("Player"))
            {
                return;
            } 

            if (TargetInScene == null)
            {
                // This path is used only when no direct target is set, and every match gets the
                // same active state.
                ToggableGameObject[] p = ToggableGameObject.Find(NameOfObjects);
                foreach (var g in p)
                {
                    g.gameObject.SetActive(Visible);
                }
            }
            else
            {
                TargetInScene.SetActive(Visible);
            }
        }
        public void OnDrawGizmosSelected()
        {
            var targets = GetComponents<BoxCollider>();
            if (targets != null)
                foreach (BoxCollider target in targets)
                {
                    var opm = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = Visible ? _showObject : _hideObject;
                    Gizmos.DrawCube(target.center, target.size);
                    Gizmos.matrix = opm;
                }
        }
    }
}
