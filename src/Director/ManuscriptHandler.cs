/*
 * Runs the current chapter's node graph and keeps story flags, weather and start-chapter choices.
 * A "Chapter/Node" string is split by CreateManuscriptState to find the manuscript and its Start
 * or named event node. That node is queued in the active list and entered. Update then processes
 * the queued nodes, nodes append their successors through RunNode, and finished nodes are removed
 * after each pass. Flags, a pending event name and the weather name go through Save and Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Director.Manuscript;
using JetBrains.Annotations;
using Rendering;
using SaveGame;
using UnityEngine;
using World;

namespace Director
{
	using System.Diagnostics.CodeAnalysis;
	using Manuscript.Events;
	using Sirenix.OdinInspector;

	[Serializable]
	public class ManuscriptHandler
	{
		[ShowInInspector]
		public ManuscriptData[] _manuscripts;

		public WeatherTime[] _allWeatherTimes;

		/// <summary>
		/// Active nodes: RunNode appends to this list, and Update processes it in order and prunes
		/// the nodes marked done.
		/// </summary>
		[SerializeField, HideInInspector]
		private List<ManuscriptNode> _manuscriptNodes = new List<ManuscriptNode>();

		[SerializeField, HideInInspector]
		private ManuscriptData _currentManuscript;

		public WeatherTime StartWeather;

		public Material FogMaterial;

		private Dictionary<string, bool> _flags;
		private WeatherTime _currentWeatherTime;

		/// <summary>
		/// Creates the dictionary on first use, so every flag method works without separate setup.
		/// </summary>
		private Dictionary<string, bool> Flags
		{
			get
			{
				if (_flags == null)
				{
					_flags = new Dictionary<string, bool>();
				}
				return _flags;
			}
		}

		public bool OverrideWeatherOnPlay
		{
			get { return EditorSceneSelector.GetBool("LR:DirectorOverrideWeather"); }
			set { EditorSceneSelector.SetBool("LR:DirectorOverrideWeather", value); }
		}

		public ManuscriptData CurrentManuscript
		{
			get { return _currentManuscript; }
		}

		public ManuscriptNode[] GetRunningManuscripts()
		{
			return _manuscriptNodes.ToArray();
		}

		private string DefaultStartNode
		{
			get
			{
				// Empty when there are no manuscripts, or the first one is null or has no nodes.
				// Otherwise it gives e.g. "Intro/Start" from the first manuscript's name and its
				// Start node's name.
				if (_manuscripts.Length == 0 || _manuscripts[0] == null || _manuscripts[0].Nodes.Count == 0)
				{
					return string.Empty;
				}

				return string.Format("{0}/{1}", _manuscripts[0].name, _manuscripts[0].StartNodeName);
			}
		}

		public void Update()
		{
			// Count is re-read each iteration, so nodes appended by RunNode during the pass are
			// processed in the same pass.
			for (int i = 0; i < _manuscriptNodes.Count; i++)
			{
				// More than 50 active nodes is treated as a runaway loop, and the whole list is
				// dropped.
				if (_manuscriptNodes.Count > 50)
				{
					Debug.LogError("Some sort of loop inside "+_currentManuscript.name+" . Exiting...");
					_manuscriptNodes.Clear();
					break;
				}
				var manuscriptNode = _manuscriptNodes[i];
				manuscriptNode.Process(this, _currentManuscript);
			}

			// Removal waits until after the pass so indexes stay valid while iterating.
			_manuscriptNodes.RemoveAll(p => p.DeactivateNode);

			// A pending event from Load or SetLoadEvent fires once, after node processing, and is
			// then cleared.
			if (!string.IsNullOrEmpty(EventToRunOnLoad))
			{
				RunEvent(EventToRunOnLoad);
				EventToRunOnLoad = string.Empty;
			}
		}

		public string StartSceneName
		{
			get
			{
				if (Application.isEditor)
				{
					// In the editor, an empty stored path falls back to DefaultStartNode. A path
					// that resolves to a node is rebuilt from the manuscript name and the node's
					// display name; an unresolved one also falls back.
					var sceneName = EditorSceneSelector.GetString("LR:DirectorStartScene");

					if (sceneName != null && sceneName.Length == 0)
					{
						return DefaultStartNode;
					}

					var startState = CreateManuscriptState(sceneName);
					return startState.node == null ? DefaultStartNode : string.Format("{0}/{1}", startState.manuscript.name, startState.node.DisplayName);
				}

				return DefaultStartNode;
			}
			set
			{
				if (Application.isEditor)
				{
					EditorSceneSelector.SetString("LR:DirectorStartScene", value);
				}
			}
		}

		public IEnumerable<ManuscriptData> Manuscripts
		{
			get { return _manuscripts; }
		}

		public WeatherTime CurrentWeather
		{
			get { return _currentWeatherTime; }
			set
			{
				_currentWeatherTime = value;
				// Outside play mode the weather name is also kept as an editor preference.
				if (!Application.isPlaying)
				{
					EditorWeatherName = _currentWeatherTime != null ? _currentWeatherTime.name : string.Empty;
				}
			}
		}

		public string EditorWeatherName
		{
			get { return EditorSceneSelector.GetString("LR:DirectorEditorWeatherName"); }
			set { EditorSceneSelector.SetString("LR:DirectorEditorWeatherName", value); }
		}

		public string EventToRunOnLoad { get; set; }

		public void StartManuscript(string startSceneName, bool runStartNode, bool force=false)
		{
			// A name in the current chapter ("Chapter/Node") counts as the same chapter and is
			// skipped unless forced.
			if (CurrentManuscript != null && startSceneName.StartsWith(CurrentManuscript.name + "/") && !force)
			{
				return;
			}
			
			// The manuscript is replaced even when no node matches. An unknown chapter name leaves
			// no current manuscript.
			var startState = CreateManuscriptState(startSceneName);
			_currentManuscript = startState.manuscript;
			
			// Active nodes from the previous chapter are discarded.
			if (_manuscriptNodes != null)
			{
				_manuscriptNodes = new List<ManuscriptNode>();
			}
			// After a load (WasLoaded), or without runStartNode, the chapter starts with no active
			// nodes.
			if (runStartNode && !Manuscriptor.WasLoaded && startState.node != null)
			{
				if (_manuscriptNodes != null)
				{
					_manuscriptNodes.Add(startState.node);
				}
				startState.node.EnterNode(this, _currentManuscript);
			}
		}

		public void RunNode(ManuscriptNode newNode)
		{
			// Ignored while no chapter is active. The node joins the list before EnterNode clears
			// its done flag, so the next Update pass processes it, or the current one if a pass is
			// running.
			if (_currentManuscript != null)
			{
				_manuscriptNodes.Add(newNode);
				Debug.Log(newNode.Identifier);
				newNode.EnterNode(this, _currentManuscript);
			}
		}

		public void RunEvent(string triggerEvent)
		{
			if (_currentManuscript != null)
			{
				// "Start" matches every StartManuscriptNode, and any name matches each
				// OnSceneSelectNode with exactly that EventName, so one event can start several
				// nodes.
				var list = _currentManuscript.Nodes.FindAll(p => (triggerEvent.Equals("Start") && p is StartManuscriptNode) || (p is OnSceneSelectNode && ((OnSceneSelectNode)p).EventName.Equals(triggerEvent)));
				foreach (var manuscriptNode in list)
				{
					RunNode(manuscriptNode);
				}
			}
		}

		public void OnSetChapter(string sceneName, bool runStartNode = true, bool force = false)
		{
			// An empty name resolves through StartSceneName. A chapter name becomes its
			// "Name/Start" path and uses the default force of false.
			if (sceneName == string.Empty)
			{
				var startSceneName = StartSceneName;
				StartManuscript(startSceneName, runStartNode, force);
			}
			else
				StartManuscript(sceneName + "/Start", runStartNode);
		}

		private ManuscriptState CreateManuscriptState(string manuscriptName)
		{
			ManuscriptState state = new ManuscriptState();
			// E.g. "Intro/Door" gives manuscript "Intro" and node name "Door". "Start" picks the
			// StartManuscriptNode; other names pick an OnSceneSelectNode with that EventName.
			var nameParts = manuscriptName.Split('/');
			state.manuscript = _manuscripts.FirstOrDefault(p => p != null && p.name.Equals( nameParts[0] ) );
			if (state.manuscript == null)
				return state;
			// Every node of the found manuscript gets OnLoad before the search.
			state.manuscript.Nodes.ForEach(p => p.OnLoad());

			state.node = state.manuscript.Nodes.Find(n => (n is StartManuscriptNode && nameParts[1].Equals("Start")) || (n is OnSceneSelectNode && ((OnSceneSelectNode)n).EventName.Equals(nameParts[1])));
			return state;
		}

		public void InitilizeWeather()
		{
			if (CurrentWeather == null)
			{
				CurrentWeather = StartWeather;
			}
		}

		public void RunNodeFromEditor(ManuscriptNode nodeEditorNode)
		{
			// Clears all active nodes and runs only the given node, provided it belongs to the
			// current chapter.
			if (_currentManuscript.Nodes.Contains(nodeEditorNode))
			{
				_manuscriptNodes.Clear();
				RunNode(nodeEditorNode);
			}
		}

		public void Save(SaveData saveData)
		{
			StringBuilder sb = new StringBuilder(1024);
			// Each flag is stored under its own key, and the keys are saved as one ';'-joined
			// string, e.g. "metDoor;gotKey;", so Load can find them again.
			foreach (var f in Flags)
			{
				sb.AppendFormat("{0};",f.Key);
				saveData.Put(f.Key, f.Value);
			}
			saveData.Put("Manuscriptor_EventToRunOnLoad", EventToRunOnLoad);
			saveData.Put("Manuscriptor_ManuscriptFlagNames", sb.ToString());

			// The chapter is recorded globally as "Name/Start", so resuming uses the chapter's
			// start path.
			SaveGameManager.SetGlobalString("SaveInfo", "Chapter", CurrentManuscript.name + "/Start");
			saveData.Put("Manuscriptor_CurrentWeather", CurrentWeather.name);
		}

		public void Load(SaveData saveData)
		{
			// The empty piece after the trailing ';' is skipped below.
			var s = saveData.GetString("Manuscriptor_ManuscriptFlagNames", string.Empty).Split(';');
			Flags.Clear();
			foreach (var f in s)
			{
				if(f != string.Empty)
					Flags.Add(f, saveData.GetBool(f, false));
			}
			// Without a saved event, the current pending one is kept.
			EventToRunOnLoad = saveData.GetString("Manuscriptor_EventToRunOnLoad", EventToRunOnLoad);

			// The saved weather is matched by name and applied with zero transition time; if
			// nothing matches, the weather stays unchanged.
			var weatherName = saveData.GetString("Manuscriptor_CurrentWeather", CurrentWeather.name);
			foreach (var weatherTime in _allWeatherTimes)
			{
				if (weatherTime.name.Equals(weatherName))
				{
					Manuscriptor.SetCurrentWeather(weatherTime,0);
					break;
				}
			}
		}

		public void SetFlag(string flagName, bool value)
		{
			if (Flags.ContainsKey(flagName))
			{
				Flags[flagName] = value;
			}
			else
			{
				Flags.Add(flagName, value);
			}
		}

		public bool GetFlag(string flagName)
		{
			// Unknown flags read as false.
			if (Flags.TryGetValue(flagName, out var b))
			{
				return b;
			}
			return false;
		}

		public Dictionary<string, bool> GetFlags()
		{
			// Returns the live dictionary, so a caller's edits change the stored flags.
			return Flags;
		}

		/// <summary>
		/// Result of resolving a path; either field may be null.
		/// </summary>
		private class ManuscriptState
		{
			public ManuscriptData manuscript;
			public ManuscriptNode node;
		}
	}
}
