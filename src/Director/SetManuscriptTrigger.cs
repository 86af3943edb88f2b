/*
 * Switches the story chapter through Manuscriptor when a collider tagged Player enters this
 * trigger. When the object is selected in the editor, its box colliders are drawn as translucent
 * cubes.
 */
using UnityEngine;

namespace Director
{
    public class SetManuscriptTrigger : MonoBehaviour
    {
        public string ManuscriptName;

        void Start()
        {
            if (ManuscriptName.Length == 0)
            {
                Debug.LogWarning("Manuscript name not set in '" + gameObject.name + "'!");
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // The call is skipped when this chapter is already current, so entering the trigger
            // again does not set it a second time.
            if (other.tag.Equals("Player") && ManuscriptName != Manuscriptor.CurrentChapterName)
            {
                Manuscriptor.Instance.OnSetChapter(ManuscriptName, false, false);
                Debug.Log("'" + ManuscriptName + "' chapter set");
            }
        }

        public void OnDrawGizmosSelected()
        {
            var targets = GetComponents<BoxCollider>();
            if (targets != null)
                foreach (BoxCollider target in targets)
                {
                    var opm = Gizmos.matrix;
                    // Gizmos draw in this object's local space so each cube matches the collider's
                    // center and size; the previous matrix is restored after every cube.
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0.1f, 0.5f, 0.4f, 0.5f);
                    Gizmos.DrawCube(target.center, target.size);
                    Gizmos.matrix = opm;
                }
        }
    }
}
