/*
 * Only in the editor, each press of F6 switches the assigned Light on or off; in a built player it
 * does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Util
{
    public class EditorLight : MonoBehaviour
    {
        public Light Light;

        private void Update()
        {
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.F6))
                {
                    Light.enabled = !Light.enabled;
                }
            }
        }
    }
}
