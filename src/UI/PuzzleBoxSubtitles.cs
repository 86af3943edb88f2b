/*
 * Shows one puzzle-box subtitle through a FadeTextRegular wrapper around this object's Text,
 * reached via static calls on the last started instance. ShowSubtitle starts the text for
 * visibleFor seconds, 4 by default, and sets Active. On each unpaused frame, Update advances the
 * fade and takes Active from its result, or disables the text once StopSubtitle has set
 * _shouldDisable. While Paused, which InGameMenu sets, Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PuzzleBoxSubtitles : MonoBehaviour
    {
        public static bool Active;
        public static bool Paused;

        private static PuzzleBoxSubtitles _instance;

        private FadeTextRegular _fadeText;
        private bool _shouldDisable;

        private void Start()
        {
            Text text = GetComponent<Text>();
            _fadeText = new FadeTextRegular(text);
            _instance = this;
            Paused = false;
        }

        private void Update()
        {
            if (!Paused)
            {
                // _shouldDisable stays true, so Disable is called again every frame until the next
                // ShowSubtitle clears it.
                if (_shouldDisable)
                {
                    Active = false;
                    _instance._fadeText.Disable();
                }
                else
                {
                    Active = _fadeText.Update(Time.deltaTime);
                }
            }
        }

        public static void ShowSubtitle(string subtitle, float visibleFor = 4.0f)
        {
            // Calls made before Start has run are ignored, because _instance is still null.
            if (_instance)
            {
                Active = true;
                _instance._shouldDisable = false;
                _instance._fadeText.ActivateText(visibleFor, subtitle, Vector2.zero, TextAnchor.UpperCenter, Color.white);
            }
        }

        public static void StopSubtitle()
        {
            if (_instance != null)
            {
                _instance._shouldDisable = true;
            }
        }
    }
}
