/*
 * Shows one timed hint line through a FadeTextRegular on a static instance set in Start, moved
 * from its starting position by an offset, with an optional controller button hint. Update stores
 * in Active whether the fade is still running and hides the button hint once it is not.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ScreenText : MonoBehaviour
    {
        private static ScreenText _instance;
        public static bool Active;

        private FadeTextRegular _fadeText;
        private Vector2 _originalPosition;
        private MultipleControllerHelpButton _controllerButton;

        private void Start()
        {
            Text text = GetComponent<Text>();
            _fadeText = new FadeTextRegular(text);
            _instance = this;
            // Kept so that each ShowText offsets from the starting position instead of adding to
            // the previous offset.
            _originalPosition = text.transform.position;

            _controllerButton = GetComponentInChildren<MultipleControllerHelpButton>();
            if (_controllerButton != null)
                _instance._controllerButton.gameObject.SetActive(false);
        }

        private void Update()
        {
            Active = _fadeText.Update(Time.deltaTime);
            if (Active == false)
            {
                if (_controllerButton != null)
                    _instance._controllerButton.gameObject.SetActive(false);
            }
        }

        public static void ShowText(string text, Vector2 offset, float visibleFor = 4, TextAnchor anchor = TextAnchor.MiddleCenter, string controllerButtonAction = "")
        {
            if (_instance)
            {
                Active = true;
                _instance.transform.position = _instance._originalPosition + offset;
                _instance._fadeText.ActivateText(visibleFor, text, offset, anchor, Color.white, letterByLetter: false);
                // Only a non-empty action shows the button hint. The hint is pointed at that
                // action and stays visible until Update sees the text end.
                if (controllerButtonAction.Length > 0)
                {
                    _instance._controllerButton.Action = controllerButtonAction;
                    _instance._controllerButton.gameObject.SetActive(true);
                }
            }
        }

        public static void DisableText()
        {
            if (_instance)
            {
                Active = false;
                _instance._fadeText.Disable();
            }
        }
    }
}
