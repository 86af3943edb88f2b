/*
 * Shows a hint while the player stands inside this object's trigger colliders. On start it looks
 * up the shared hint screen from the object named "UI", then reports entering and leaving to it.
 * It remembers whether the player is inside, so that disabling the zone also reports a leave. In
 * the editor, the selected zone's box colliders are drawn as translucent cubes.
 */
namespace Director.Journal
{
    using UnityEngine;
    using UI;

    public class HintZone : MonoBehaviour
    {
        HintScreen hintScreen;

        bool isInside;

        public HintData HintData;

        private void Start()
        {
            var ui = GameObject.Find("UI");

            var guiHandler = ui.GetComponent<GUIWindowHandler>();
            hintScreen = guiHandler.HintScreen;
            isInside = false;
        }

        /// <summary>
        /// Only colliders tagged "Player" count; anything else passing through is ignored.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                hintScreen.EnterZone(HintData);
                isInside = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                hintScreen.ExitZone(HintData);
                isInside = false;
            }
        }

        /// <summary>
        /// Without this, a zone disabled while the player is inside would never report the exit.
        /// </summary>
        private void OnDisable()
        {
            if (isInside)
            {
                hintScreen.ExitZone(HintData);
                isInside = false;
            }
        }

        public void OnDrawGizmosSelected()
        {
            var colliders = GetComponents<BoxCollider>();
            if (colliders != null)
            {
                foreach (var c in colliders)
                {
                    // Gizmos.matrix is shared editor state, so it is saved and put back after each
                    // cube. The collider's center and size are local values, so the transform's
                    // matrix places the cube in the world.
                    Matrix4x4 temp = Gizmos.matrix;
                    Gizmos.matrix = transform.localToWorldMatrix;
                    Gizmos.color = new Color(0.4f, 0.5f, 0.7f, 0.5f);
                    Gizmos.DrawCube(c.center, c.size);
                    Gizmos.matrix = temp;
                }
            }
        }
    }
}
