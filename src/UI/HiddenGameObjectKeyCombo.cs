/*
 * Shows the listed GameObjects only while ShowButton is held, and only in developer builds.
 * Elsewhere, OnEnable deactivates them all once and disables this component so Update never runs.
 */
using UnityEngine;

namespace UI
{
    public class HiddenGameObjectKeyCombo : MonoBehaviour
    {
        public GameObject[] GameObjects;
        public KeyCode ShowButton = KeyCode.F8;

        public void OnEnable()
        {
            if (!Build.Developer.IsDeveloper)
            {
                foreach (GameObject gameObject in GameObjects)
                {
                    gameObject.SetActive(false);
                }

                enabled = false;
            }
        }

        /// <summary>
        /// Runs every frame, so releasing the key hides the objects again on the next frame.
        /// </summary>
        public void Update()
        {
            var active = Input.GetKey(ShowButton);
            foreach (GameObject gameObject in GameObjects)
            {
                gameObject.SetActive(active);
            }
        }
    }
}
