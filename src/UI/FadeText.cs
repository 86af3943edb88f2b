/*
 * Shows one TextMeshPro label for a set time. It fades the alpha in over 0.3 seconds, holds the
 * full colour, and fades out over the last 0.3 seconds. The caller drives it by passing frame time
 * to Update, which returns whether the text is still active. In letter-by-letter mode,
 * ActivateText first fills in the whole text. The next two updates measure it, shift the label by
 * its unused width and clear it, after which characters are typed at a steady rate.
 */
using UnityEngine;
using TMPro;

namespace UI
{
	public class FadeText
	{
		private bool _active;
		private TextMeshProUGUI _guiText;
		private Vector2 _originalPosition;
		private Vector2 _offset;
		private const float _fadeColorTime = 0.3f;
		private float _perLetterSpeed;
		private float _timeSinceLastLetter;
		private bool _writeLetterByLetter;
		private int _framesBeforeUpdate;
		private string _text;
		private int _textIndex;

		private float _visibleFor = 4.0f;
		private float _fadeTime = 100.0f;
		private Color _currentColor;

		public FadeText(TextMeshProUGUI guiText)
		{
			_guiText = guiText;
			_originalPosition = _guiText.transform.position;
		}

		public bool Update(float deltaTime)
		{
			if (_active)
			{
				if (_writeLetterByLetter && _framesBeforeUpdate > 0)
				{
					UpdateLetterByLetterStart();
					return true;
				}

				_fadeTime += deltaTime;
				if (ShouldFadeIn())
				{
					FadeIn();
				}
				else if (ShouldFadeOut())
				{
					FadeOut();
				}
				else
				{
					_guiText.color = _currentColor;
				}
				if (_writeLetterByLetter)
				{
					UpdateLetters(deltaTime);
				}
				// Once _fadeTime reaches visibleFor, the label is hidden and Update returns false
				// until the next ActivateText.
				_active = _fadeTime < _visibleFor;
				_guiText.enabled = _active;
			}
			return _active;
		}

		void UpdateLetterByLetterStart()
		{
			if (_framesBeforeUpdate == 1)
			{
				// This runs on the second setup update, by which point the full text set in
				// ActivateText has been laid out, so textBounds reflects it.
				_offset.x += _guiText.transform.GetComponent<RectTransform>().rect.width - _guiText.textBounds.size.x;
				_guiText.transform.position = _originalPosition + _offset;
				_guiText.text = string.Empty;
				_guiText.color = _currentColor;
			}
			_framesBeforeUpdate -= 1;
		}

		void UpdateLetters(float deltaTime)
		{
			_timeSinceLastLetter += deltaTime;
			// Up to three letters are written per update, so typing can keep up when the letter
			// interval is shorter than a frame. Leftover time carries over to the next update.
			WriteLetter();
			WriteLetter();
			WriteLetter();
		}

		void WriteLetter()
		{
			if (_timeSinceLastLetter >= _perLetterSpeed
			    && _textIndex < _text.Length)
			{
				_timeSinceLastLetter -= _perLetterSpeed;
				_guiText.text += _text[_textIndex];
				_textIndex += 1;
			}
		}

		bool ShouldFadeOut()
		{
			return _fadeTime >= _visibleFor - _fadeColorTime;
		}

		bool ShouldFadeIn()
		{
			return _fadeTime <= _fadeColorTime;
		}

		void FadeOut()
		{
			// Example with visibleFor 4: fading out starts at 3.7, and at 3.85 alpha is 1 -
			// 0.15/0.3 = 0.5.
			float alpha = 1.0f - (_fadeTime - (_visibleFor - _fadeColorTime))/_fadeColorTime;
			_guiText.color = new Color(_currentColor.r, _currentColor.g, _currentColor.b, alpha);
		}

		void FadeIn()
		{
			float alpha = _fadeTime / _fadeColorTime;
			_guiText.color = new Color(_currentColor.r, _currentColor.g, _currentColor.b, alpha);
		}

		public void ActivateText(float visibleFor, string text, Vector2 offset, TextAlignmentOptions anchor, Color color, bool letterByLetter=false)
		{
			_active = true;
			_currentColor = color;
			_writeLetterByLetter = letterByLetter;
			_offset = offset;

			if (letterByLetter)
			{
				// The whole text is typed within visibleFor minus 0.6 seconds. For example, 4
				// seconds and 34 characters give 0.1 s per letter. An empty text gives an infinite
				// interval, and nothing is typed.
				_perLetterSpeed = (visibleFor - _fadeColorTime * 2.0f)/text.Length;
				_text = text;
				_textIndex = 0;
				_timeSinceLastLetter = 0f;
				_framesBeforeUpdate = 2;
				// Fully transparent while the full text is measured; UpdateLetterByLetterStart
				// restores _currentColor.
				_guiText.color = new Color(0f, 0f, 0f, 0f);
			}
			else
			{
				_guiText.color = new Color(_currentColor.r, _currentColor.g, _currentColor.b, 0f);
			}
			
			_guiText.text = text;
			_guiText.alignment = anchor;
			_guiText.enabled = true;
			_guiText.transform.position = _originalPosition + offset;
			_fadeTime = 0f;
			_visibleFor = visibleFor;
		}

		public void Disable()
		{
			_active = false;
			_guiText.color = new Color(1.0f, 1.0f, 1.0f, 0f);
			_guiText.enabled = false;
		}
	}
}
