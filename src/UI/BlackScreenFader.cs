/*
 * Fades a black Image's alpha toward a target through a single static instance, which StartFade
 * reaches. Start must run before any StartFade, because that is where the instance is set. Start
 * itself fades the screen from black to clear.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BlackScreenFader : MonoBehaviour
    {

        static BlackScreenFader _instance;

        public float FadeTime = 5.0f;

        private Image _screen;

        // Use this for initialization
        void Start()
        {
            _instance = this;
            _screen = GetComponent<Image>();
            _screen.enabled = true;
            StartFade(0, 0);
        }

        public static void StartFade(float target, int sortOrder)
        {
            // A newer fade replaces one still running, as both would move the same alpha.
            _instance.StopAllCoroutines();
            _instance.StartCoroutine(_instance.Fade(target, sortOrder));
        }

        IEnumerator Fade(float target, int sortOrder)
        {
			// The parent must carry a Canvas, and its sortingOrder decides what the black screen
			// draws over.
			transform.parent.GetComponent<Canvas>().sortingOrder = sortOrder;
            // The fade always starts from the far side of the target: a target of 0 starts at
            // alpha 1, and a target of 0.3 starts at 0.7.
            _screen.color = new Color(_screen.color.r, _screen.color.g, _screen.color.b, Mathf.Abs(1 - target));
            _screen.enabled = true;

            // With FadeTime 5, alpha moves 0.2 per second, so a full 0-to-1 fade takes 5 seconds.
            float fadeSpeed = 1.0f / FadeTime;

            while (Math.Abs(_screen.color.a - target) > 0.001f)
            {
                _screen.color = new Color(_screen.color.r, _screen.color.g, _screen.color.b, Mathf.MoveTowards(_screen.color.a, target, Time.deltaTime * fadeSpeed));
                yield return null;
            }
            _screen.color = new Color(_screen.color.r, _screen.color.g, _screen.color.b, target);
            // When a fade ends at clear, the Image is disabled.
            if (target < 0.01f) {
                _screen.enabled = false;
            }
        }
    }
}
