/*
 * Moves controller selection up and down the Buttons list using the UIVertical axis. After each
 * enable it waits a few frames and then selects the StartIndex button. From then on, pushing the
 * axis past 0.1 steps one button, and further steps are held off for 0.3 seconds of real time, so
 * the delay still runs when the time scale is zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace UI
{
	public class ControllerInMenuButtons : MonoBehaviour
	{
		public List<UnityEngine.UI.Selectable> Buttons;
		public int StartIndex;
		const float TimeBetweenSwitch = 0.3f;
		UnityEngine.EventSystems.EventSystem _eventSystem;
		int _currentIndex;
		float _switchButtonTime;
		/// <summary>
		/// Counts down from 3 to 0, runs SetStartIndex once at 0, then stays at -1, so only the
		/// navigation branch runs until the next enable resets it.
		/// </summary>
		int _framesBeforeCheck;
		const int FramesBeforeCheck = 3;
		void Start ()
		{
			var eventSystem = GameObject.Find("/EventSystem");
			_eventSystem = eventSystem.GetComponent<UnityEngine.EventSystems.EventSystem>();
			_framesBeforeCheck = FramesBeforeCheck;
		}
		void OnEnable ()
		{
			_framesBeforeCheck = FramesBeforeCheck;
		}

		void Update()
		{
			if (_framesBeforeCheck > 0)
			{
				_framesBeforeCheck -= 1;
			}
			else if (_framesBeforeCheck == 0)
			{
				SetStartIndex();
				_framesBeforeCheck = -1;
			}
			else if (_switchButtonTime <= Time.realtimeSinceStartup)
			{
				float axis = LRInput.GetAxis("UIVertical");
				int oldIndex = _currentIndex;
				if (Mathf.Abs(axis) > 0.1f)
				{
					// A positive axis moves toward index 0. At either end the clamp leaves the
					// index unchanged, so no selection change is made and no delay starts.
					if (axis > 0.001f)
					{
						_currentIndex -= 1;
						_currentIndex = Mathf.Clamp(_currentIndex, 0, Buttons.Count-1);
					}
					else if (axis < -0.001f)
					{
						_currentIndex += 1;
						_currentIndex = Mathf.Clamp(_currentIndex, 0, Buttons.Count-1);
					}
				}
				if (oldIndex != _currentIndex)
				{
					_eventSystem.SetSelectedGameObject(Buttons[_currentIndex].gameObject);
					_switchButtonTime = Time.realtimeSinceStartup + TimeBetweenSwitch;
				}
			}
		}

		void SetStartIndex()
		{
			_eventSystem.SetSelectedGameObject(Buttons[StartIndex].gameObject);
			_currentIndex = StartIndex;
		}
	}
}
