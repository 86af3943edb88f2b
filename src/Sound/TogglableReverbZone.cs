/*
 * Keeps the AudioReverbZone on this object off at Start, turns it on while an object tagged Player
 * is inside this object's trigger colliders, and turns it off again when that object leaves. When
 * the object is selected in the editor, each of its BoxColliders is drawn as a translucent cube.
 */
namespace Sound {
    using UnityEngine;

    public class TogglableReverbZone : MonoBehaviour {
        private AudioReverbZone _reverbZone;

        void Start() {
            _reverbZone = GetComponent<AudioReverbZone>();
            _reverbZone.enabled = false;
        }

        void OnTriggerEnter(Collider other) {
            if (other.tag.Equals("Player")) {
                _reverbZone.enabled = true;
            }
        }

        void OnTriggerExit(Collider other) {
            if (other.tag.Equals("Player")) {
                _reverbZone.enabled = false;
            }
        }


        public void OnDrawGizmosSelected() {
            var boxes = GetComponents<BoxCollider>();
            if (boxes != null) {
                foreach (BoxCollider box in boxes) {
                    // The gizmo matrix is saved and restored around each cube, so this object's
                    // local-to-world transform does not carry over into other gizmo drawing.
                    var defaultMatrix = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0.2f, 0.8f, 0.5f, 0.5f);
                    Gizmos.DrawCube(box.center, box.size);
                    Gizmos.matrix = defaultMatrix;
                }
            }
        }
    }
}
