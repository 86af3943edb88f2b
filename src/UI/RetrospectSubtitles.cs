/*
 * Drives one subtitle line through a FadeTextRegular on a static instance that Start registers;
 * until then, ShowSubtitle and StopSubtitle do nothing. Each frame, Update stores the fade's
 * update result in Active unless Paused is set, which freezes both the fade and Active.
 */
using SaveGame;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RetrospectSubtitles : MonoBehaviour
    {
        private static RetrospectSubtitles _instance;
        public static bool Active;
        public static bool Paused;
        private FadeTextRegular _fadeText;

        private void Start()
        {
            Text text = GetComponent<Text>();
            _fadeText = new FadeTextRegular(text);
            _instance = this;
            Paused = false;
        }

        private void Update()
        {
            if (Paused == false)
            {
                Active = _fadeText.Update(Time.deltaTime);
            }
        }

        public static void ShowSubtitle(string subtitle, float visibleFor = 4)
        {
            if (_instance)
            {
                Active = true;
                // The text is always white, centered at the top and shown all at once rather than
                // letter by letter.
                _instance._fadeText.ActivateText(visibleFor, subtitle, Vector2.zero, TextAnchor.UpperCenter, Color.white, letterByLetter: false);
            }
        }

        public static void StopSubtitle()
        {
            if (_instance != null)
            {
                Active = false;
                _instance._fadeText.Disable();
            }
        }
    }
}
