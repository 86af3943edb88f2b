/*
 * Scrolls a credits RectTransform upward and ends the screen after TimeInScreen seconds or on
 * Cancel or Jump. Each enable resets the end time and puts the text back at the position recorded
 * the first time. Ending either closes the screen, through a SwitchScreenStack if there is one or
 * by deactivating the object, or runs the TypeyLetterEvent when CloseOnQuit is off.
 */
using UnityEngine;

namespace UI
{
	public class CreditsScreen : MonoBehaviour
	{
		public float TimeInScreen = 10f;
		public string TypeyLetterEvent;
		public float ScrollingSpeed = 1.0f;
		public RectTransform ScrollingText;
		public bool CloseOnQuit;
		public UnityEngine.UI.Image FadeImage;
		public float FadeImageFadeTime = 3.0f;
		private float _endScreenTime;
		private bool _setOriginalPosition;
		private Vector3 _originalPosition;
		private bool _hasSwitchScreenStack;

		void OnEnable()
		{
			_endScreenTime = Time.timeSinceLevelLoad + TimeInScreen;
			if (!_setOriginalPosition)
			{
				_originalPosition = ScrollingText.position;
				_setOriginalPosition = true;
			}
			else
			{
				ScrollingText.position = _originalPosition;
			}
			_hasSwitchScreenStack = GetComponent<SwitchScreenStack>() != null;
		}
		void Update()
		{
			ScrollingText.position = ScrollingText.position + Vector3.up * Time.deltaTime * ScrollingSpeed;
			if (Game.LRInput.GetButtonDown("Cancel") || Game.LRInput.GetButtonDown("Jump"))
			{
				QuitScreen();
			}
			else if (Time.timeSinceLevelLoad >= _endScreenTime)
			{
				QuitScreen(timeEnd: true);
			}
			else if (FadeImage != null)
			{
				// The optional image's alpha rises over the first FadeImageFadeTime seconds and
				// falls over the last. For example, with TimeInScreen 10 and a fade time of 3,
				// alpha is 0.5 at 1.5 s in and again with 1.5 s left.
				float timeLeft = _endScreenTime - Time.timeSinceLevelLoad;
				float timeIn = (TimeInScreen - timeLeft);
				if (timeLeft < FadeImageFadeTime)
				{
					FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, timeLeft/FadeImageFadeTime);
				}
				else if (timeIn < FadeImageFadeTime)
				{
					FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, timeIn/FadeImageFadeTime);
				}
			}
		}

		public void QuitScreen(bool timeEnd=false)
		{
			// When a SwitchScreenStack is present, Cancel and Jump do nothing here; only the
			// timeout ends the screen.
			if (timeEnd || !_hasSwitchScreenStack)
			{
				if (CloseOnQuit)
				{
					if (_hasSwitchScreenStack)
					{
						GetComponent<SwitchScreenStack>().CloseScreen();
					}
					else
					{
						gameObject.SetActive(false);
					}
				}
				else
				{
					Director.Manuscriptor.RunEvent(TypeyLetterEvent);
				}
			}
		}
	}
}
