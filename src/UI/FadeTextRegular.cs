/*
 * Works like FadeText but on a legacy UnityEngine.UI.Text. Update returns true while the label is
 * in its fade-in, hold and fade-out cycle. Letter-by-letter mode spends two updates measuring
 * before typing. Unlike FadeText, the measurement uses preferredWidth capped at the rect width,
 * not rendered bounds.
 */
using UnityEngine;

namespace UI
{
	public class FadeTextRegular
	{
		private bool _active;
		private UnityEngine.UI.Text _guiText;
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

		public FadeTextRegular(UnityEngine.UI.Text guiText)
		{
			_guiText = guiText;
			_originalPosition = _guiText.transform.position;
		}

		public bool Update(float deltaTime)
		{
			if (_active)
			{
				// The two setup updates leave _fadeTime untouched, so the visible time starts
				// counting only once typing begins.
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
				// The text deactivates once _fadeTime reaches _visibleFor; until ActivateText is
				// called again, Update only returns false.
				_active = _fadeTime < _visibleFor;
				_guiText.enabled = _active;
			}
			return _active;
		}

		void UpdateLetterByLetterStart()
		{
			if (_framesBeforeUpdate == 1)
			{
				// The shift is the rect width minus the preferred width, floored at zero. A
				// 300-wide rect holding text that prefers 120 moves right by 180; text preferring
				// 400 moves by 0.
				_offset.x += _guiText.transform.GetComponent<RectTransform>().rect.width - Mathf.Min(_guiText.preferredWidth, _guiText.transform.GetComponent<RectTransform>().rect.width);
				_guiText.transform.position = _originalPosition + _offset;
				_guiText.text = string.Empty;
				_guiText.color = _currentColor;
			}
			_framesBeforeUpdate -= 1;
		}

		void UpdateLetters(float deltaTime)
		{
			// Each WriteLetter spends one interval from the accumulated time, so at most three
			// letters appear per update and any surplus waits.
			_timeSinceLastLetter += deltaTime;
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
			// Alpha falls linearly from 1 to 0 across the last 0.3 seconds. For example,
			// visibleFor 2 at _fadeTime 1.8 gives 1 - 0.1/0.3 ≈ 0.67.
			float alpha = 1.0f - (_fadeTime - (_visibleFor - _fadeColorTime))/_fadeColorTime;
			_guiText.color = new Color(_currentColor.r, _currentColor.g, _currentColor.b, alpha);
		}

		void FadeIn()
		{
			float alpha = _fadeTime / _fadeColorTime;
			_guiText.color = new Color(_currentColor.r, _currentColor.g, _currentColor.b, alpha);
		}

		public void ActivateText(float visibleFor, string text, Vector2 offset, TextAnchor anchor, Color color, bool letterByLetter=false)
		{
			_active = true;
			_currentColor = color;
			_writeLetterByLetter = letterByLetter;
			_offset = offset;

			if (letterByLetter)
			{
				// Spreads the letters over the time left after both fades. For example, 3 seconds
				// and 24 characters give 0.1 s per letter. Zero-length text makes the interval
				// infinite, and no letter is written.
				_perLetterSpeed = (visibleFor - (_fadeColorTime*2.0f))/text.Length;
				_text = text;
				_textIndex = 0;
				_timeSinceLastLetter = 0f;
				_framesBeforeUpdate = 2;
				// Kept fully invisible during the measuring updates while the complete text sits
				// in the label.
				_guiText.color = new Color(0f, 0f, 0f, 0f);
			}
			else
			{
				_guiText.color = new Color(_currentColor.r, _currentColor.g, _currentColor.b, 0f);
			}
			
			_guiText.text = text;
			_guiText.alignment = anchor;
			_guiText.enabled = true;
			// The position is reset to the original plus the given offset; typing letter by letter
			// shifts it further once measured.
			_guiText.transform.position = _originalPosition + _offset;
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
