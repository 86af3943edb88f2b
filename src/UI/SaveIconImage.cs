/*
 * Plays the attached Animation through a static instance set in Start, so ShowSaveIcon works only
 * after a SaveIconImage has started.
 */
using UnityEngine;

namespace UI
{
    public class SaveIconImage : MonoBehaviour
    {
        private static SaveIconImage _instance;
        private Animation _animation;

        private void Start()
        {
            _instance = this;
            _animation = GetComponent<Animation>();
        }

        public static void ShowSaveIcon()
        {
            _instance._animation.Play();
        }
    }
}
