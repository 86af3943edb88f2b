/*
 * Shows subtitles colored by speaker through a FadeTextRegular on a static instance set in Start;
 * until then, ShowSubtitle and StopSubtitle are ignored. Update records in Active whether the fade
 * is still running, except while Paused is set, which holds both the fade and Active.
 */
using Sound;
using SaveGame;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SubTitles : MonoBehaviour
    {
        private static SubTitles _instance;
        public static bool Active;
        public static bool Paused;

        public Color MarieLinesColor;
        public Color SpeakyLinesColor;
        public Color OtherLinesColor;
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

        public static void ShowSubtitle(string subtitle, float visibleFor = 4, DialogSpeaker speaker = DialogSpeaker.Marie)
        {
            if (_instance)
            {
                Active = true;

                Color color = _instance.GetColorFromSpeaker(speaker);
                // The colors are per-instance inspector fields, so the static call reads them
                // through the instance; the text is centered at the top and shown whole, not
                // letter by letter.
                _instance._fadeText.ActivateText(visibleFor, subtitle, Vector2.zero, TextAnchor.UpperCenter, color, letterByLetter: false);
            }
        }

        /// <summary>
        /// Two speaker values each have their own color field, and every other value falls through
        /// to OtherLinesColor.
        /// </summary>
        private Color GetColorFromSpeaker(DialogSpeaker speaker)
        {
            switch (speaker)
            {
                case DialogSpeaker.Marie:
                    return MarieLinesColor;
                case DialogSpeaker.Speaky:
                    return SpeakyLinesColor;
                default:
                    return OtherLinesColor;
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
