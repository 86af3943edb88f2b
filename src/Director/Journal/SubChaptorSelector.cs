/*
 * Developer-only debug overlay drawn in this object's text. Function-key combinations open lists
 * of subchapter shortcuts, manuscripts, weathers, loaded scenes or manuscript flags, or a
 * frame-rate readout, and number keys act on the item at that position. Update reads the keys,
 * switches mode through UpdateWindow, acts on a number press and redraws the text about once a
 * second. For non-developers the component turns off itself and its text on every enable.
 */
using System.Collections.Generic;
using System.Text;
using Build;
using Director;
using Director.Manuscript;
using Director.Manuscript.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

namespace Director.Journal
{
	public class SubChaptorSelector : MonoBehaviour
	{
		private TextMeshProUGUI _TextMesh;
		private Manuscriptor _director;
		private Color _subChapterColor, _manuscriptColor, _weatherColor, _loadedScenesColor, _manuscriptFlagsColor;
		private float _defaultTextSize;

		private float _lastUpdate;

		private SelectorMode _openStatus;

		/// <summary>
		/// Starts closed on every enable and keeps the text's current size to restore after the
		/// scenes list.
		/// </summary>
		private void OnEnable()
		{
			_openStatus = SelectorMode.Closed;
			_director = GameObject.Find("/Director").GetComponent<Manuscriptor>();
			_TextMesh = GetComponent<TextMeshProUGUI>();
			_defaultTextSize = _TextMesh.fontSize;

			UpdateVisibility();

			_subChapterColor = new Color(1f, 0.776f, 0.051f);
			_manuscriptColor = new Color(0.714f, 0.051f, 1f);
			_weatherColor = new Color(0.051f, 1f, 0.373f);
			_loadedScenesColor = new Color(0.4f, 0.4f, 0.8f);
			_manuscriptFlagsColor = new Color(1f, 0.4f, 0.4f);

			if (!Developer.IsDeveloper)
			{
				_TextMesh.enabled = false;
				this.enabled = false;
			}
		}

		private void UpdateVisibility()
		{
			_TextMesh.enabled = _openStatus != SelectorMode.Closed;
		}

		private float _deltaTime = 0.0f;

		private void Update()
		{
			// Moving average of frame time: each frame moves the value a tenth of the way toward
			// the latest unscaled delta, so the fps readout does not jump every frame and ignores
			// the time scale.
			_deltaTime += (Time.unscaledDeltaTime - _deltaTime) * 0.1f;

			int selectedNumber = GetCurrentNumberPressed();

			// F1 alone opens subchapters, with Control manuscripts, and with Control and Shift the
			// fps readout; F2 alone opens weathers, with Control loaded scenes, and with Control
			// and Shift manuscript flags. Choosing the open mode again closes it.
			if (Input.GetKeyDown(KeyCode.F1))
			{
				if (Input.GetKey(KeyCode.LeftControl))
				{
					if (Input.GetKey(KeyCode.LeftShift))
						UpdateWindow(SelectorMode.FPS);
					else
						UpdateWindow(SelectorMode.Manuscripts);
				}
				else
					UpdateWindow(SelectorMode.SubChapters);
			}
			else if (Input.GetKeyDown(KeyCode.F2))
			{
				if (Input.GetKey(KeyCode.LeftControl))
				{
					if (Input.GetKey(KeyCode.LeftShift))
						UpdateWindow(SelectorMode.ManuscriptFlags);
					else
						UpdateWindow(SelectorMode.LoadedScenesList);
				}
				else
					UpdateWindow(SelectorMode.Weathers);
			}

			// A number acts only in these three modes and only when the index is within that
			// mode's list.
			if (selectedNumber >= 0)
			{
				if (_openStatus == SelectorMode.SubChapters)
				{
					List<string> subchapters = GetSubChapters();
					if (selectedNumber < subchapters.Count)
						Manuscriptor.RunEvent(subchapters[selectedNumber]);
				}
				else if (_openStatus == SelectorMode.Manuscripts)
				{
					if (selectedNumber < _director.ManuscriptHandler._manuscripts.Length)
						_director.ManuscriptHandler.StartManuscript(_director.ManuscriptHandler._manuscripts[selectedNumber].name + "/Start", true);
				}
				else if (_openStatus == SelectorMode.Weathers)
				{
					if (selectedNumber < _director.ManuscriptHandler._allWeatherTimes.Length)
					{
						var weather = _director.ManuscriptHandler._allWeatherTimes[selectedNumber];
						Manuscriptor.SetCurrentWeather(weather, weather.TransitionTime);
					}

				}
			}

			// Real time keeps the refresh at about once a second even when the game's time scale
			// changes.
			if(Time.realtimeSinceStartup > _lastUpdate + 1.0f)
			{
				_lastUpdate = Time.realtimeSinceStartup;
				UpdateText();
			}
		}

		private void UpdateWindow(SelectorMode clickedWindow)
		{
			if (_openStatus != clickedWindow)
			{
				_openStatus = clickedWindow;
				UpdateText();
				UpdateVisibility();
			}
			else
			{
				_openStatus = SelectorMode.Closed;
				UpdateVisibility();
			}
		}

		/// <summary>
		/// Shift adds ten, so Shift+3 gives 12, the thirteenth item.
		/// </summary>
		private int GetCurrentNumberPressed()
		{
			int num = GetNumericInput();
			if (num < 0)
				return num;
			return Input.GetKey(KeyCode.LeftShift) ? num + 10 : num;
		}

		/// <summary>
		/// Maps the top-row keys 1 to 9 to indices 0 to 8 and key 0 to index 9, following keyboard
		/// order; gives -1 when no digit went down this frame.
		/// </summary>
		private static int GetNumericInput()
		{
			if (Input.GetKeyDown(KeyCode.Alpha1)) return 0;
			if (Input.GetKeyDown(KeyCode.Alpha2)) return 1;
			if (Input.GetKeyDown(KeyCode.Alpha3)) return 2;
			if (Input.GetKeyDown(KeyCode.Alpha4)) return 3;
			if (Input.GetKeyDown(KeyCode.Alpha5)) return 4;
			if (Input.GetKeyDown(KeyCode.Alpha6)) return 5;
			if (Input.GetKeyDown(KeyCode.Alpha7)) return 6;
			if (Input.GetKeyDown(KeyCode.Alpha8)) return 7;
			if (Input.GetKeyDown(KeyCode.Alpha9)) return 8;
			if (Input.GetKeyDown(KeyCode.Alpha0)) return 9;
			return -1;
		}

		/// <summary>
		/// Labels follow GetCurrentNumberPressed: indices 0 to 8 show 1 to 9, index 9 shows 0,
		/// index 10 shows "shift + 1" and index 19 "shift + 0". With a smoothed frame time of 0.02
		/// s the fps line reads "50 fps (20.0 ms)". When closed, the list is empty and the colour
		/// is left as it was.
		/// </summary>
		private void UpdateText()
		{
			var sb = new StringBuilder();

			if (_openStatus == SelectorMode.FPS)
			{
				float msec = _deltaTime * 1000.0f;
				float fps = 1.0f / _deltaTime;

				sb.AppendFormat("{0:0.} fps ({1:0.0} ms)", fps, msec);
			}
			else
			{
				var items = GetCurrentItems();
				for (int i = 0; i < items.Count; i++)
				{
					int num = i + 1;
					if (i > 9)
					{
						sb.Append("shift + ");
						num -= 10;
					}
					if (num == 10)
						num = 0;

					sb.Append(num);
					sb.Append(": ");
					sb.Append(items[i]);
					sb.Append('\n');
				}
			}

			_TextMesh.text = sb.ToString();

			if (_openStatus == SelectorMode.Manuscripts || _openStatus == SelectorMode.FPS)
				_TextMesh.color = _manuscriptColor;
			else if (_openStatus == SelectorMode.SubChapters)
				_TextMesh.color = _subChapterColor;
			else if (_openStatus == SelectorMode.Weathers)
				_TextMesh.color = _weatherColor;
			else if (_openStatus == SelectorMode.LoadedScenesList)
				_TextMesh.color = _loadedScenesColor;
			else if (_openStatus == SelectorMode.ManuscriptFlags)
				_TextMesh.color = _manuscriptFlagsColor;

			// The scenes list drops to size 10; every other mode restores the size read in
			// OnEnable.
			_TextMesh.fontSize = _openStatus == SelectorMode.LoadedScenesList ? 10 : _defaultTextSize;
		}

		private List<string> GetCurrentItems()
		{
			switch (_openStatus)
			{
				case SelectorMode.SubChapters:
					return GetSubChapters();

				case SelectorMode.Manuscripts:
					return GetManuscripts();

				case SelectorMode.Weathers:
					return GetWeathers();

				case SelectorMode.LoadedScenesList:
					return GetLoadedScenes();

				case SelectorMode.ManuscriptFlags:
					return GetManuscriptFlags();
			}

			return new List<string>();
		}

		private List<string> GetManuscriptFlags()
		{
			// Each flag becomes one "name: value" line.
			var d = Manuscriptor.GetAllFlags();
			var l = new List<string>();
			foreach (var kv in d)
			{
				l.Add(string.Format("{0}: {1}", kv.Key, kv.Value));
			}
			return l;
		}

		private List<string> GetLoadedScenes()
		{
			var l = new List<string>();

			var activeScene = SceneManager.GetActiveScene();
			for (int i = 0; i < SceneManager.sceneCount; ++i)
			{
				var scene = SceneManager.GetSceneAt(i);
				// The active scene is marked with a leading asterisk.
				l.Add(string.Format("{0}{1}", scene == activeScene ? "* " : string.Empty, scene.name));
			}

			return l;
		}

		private List<string> GetWeathers()
		{
			var l = new List<string>();
			foreach (var weather in _director.ManuscriptHandler._allWeatherTimes)
				l.Add(weather.name);
			return l;
		}

		private List<string> GetManuscripts()
		{
			var l = new List<string>();
			foreach (var manuscript in _director.ManuscriptHandler.Manuscripts)
				l.Add(manuscript.name);
			return l;
		}

		/// <summary>
		/// Lists, in node order, the event names of scene-select nodes marked for a shortcut, plus
		/// "Start" for a start node; Update runs the entry at the pressed index by that same name,
		/// so the numbers shown match what a key triggers.
		/// </summary>
		private List<string> GetSubChapters()
		{
			var l = new List<string>();

			var currentManuscript = _director.ManuscriptHandler.CurrentManuscript;
			foreach (var node in currentManuscript.Nodes)
			{
				var sceneNode = node as OnSceneSelectNode;
				if (sceneNode != null)
				{
					if (sceneNode.AddShortCut)
					{
						var onSceneSelectNode = sceneNode;
						l.Add(onSceneSelectNode.EventName);
					}
				}
				else if (node is StartManuscriptNode)
				{
					l.Add("Start");
				}
			}
			
			return l;
		}

		private enum SelectorMode
		{
			Closed,
			SubChapters,
			Manuscripts,
			Weathers,
			LoadedScenesList,
			ManuscriptFlags,
			FPS
		}
	}
}
