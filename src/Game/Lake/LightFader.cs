/*
 * Fades the Light on its object up from zero to its set intensity whenever the object is enabled
 * with FadeIn set. FadeOut fades the light down to zero and then disables the object.
 */
using System.Collections;
using UnityEngine;

namespace Game.Lake
{
	public class LightFader : MonoBehaviour
	{
		public bool FadeIn = true;
		public float FadeSpeed = 2.0f;

		private Light _light;
		private float _intensity;

		private void OnEnable()
		{
			// The intensity is captured only on the first enable, so later enables fade to the
			// original value rather than a partly faded one.
			if (_light == null)
			{
				_light = GetComponent<Light>();
				_intensity = _light.intensity;
			}

			if (FadeIn)
			{
				_light.intensity = 0;
				StartCoroutine(FadeInLight(_intensity));
			}
		}

		public void FadeOut()
		{
			StopAllCoroutines();
			// Fading out starts from full intensity even if a fade in was interrupted.
			_light.intensity = _intensity;
			StartCoroutine(FadeInLight(0));
		}

		private IEnumerator FadeInLight(float target)
		{
			while (Mathf.Abs(_light.intensity - target) > 0.01f)
			{
				_light.intensity = Mathf.MoveTowards(_light.intensity, target, Time.deltaTime * FadeSpeed);
				yield return null;
			}

			_light.intensity = target;

			// Reaching zero disables the object. This also happens when fading in a light whose
			// set intensity is below 0.01.
			if (_light.intensity < 0.01f)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
