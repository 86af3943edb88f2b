/*
 * Scene singleton that owns the ManuscriptHandler and exposes it through static calls for flags,
 * events, weather and the active chapter. In play mode, the first Update with a time scale of at
 * least 0.1 starts the chapter by force, and later Updates advance the handler. It also forwards
 * save and load. Weather changes go to the handler, the time controller, the image effect, the
 * volumetric fog distance and the ambient sky colors.
 */
using System.Collections.Generic;
using Game;
using JetBrains.Annotations;
using Director.Manuscript;
using Rendering;
using SaveGame;
using UnityEngine;
using VolumetricFogAndMist;
using World;

namespace Director
{
	using System;
	using Director.Inventory;

	[ExecuteInEditMode]
	public class Manuscriptor : MonoBehaviour, ISaveble
	{
		/// <summary>
		/// Set in Awake and OnEnable. The static accessors read through it, and most return
		/// defaults while it is null.
		/// </summary>
		public static Manuscriptor Instance;
		/// <summary>
		/// A chapter name that replaces the next OnSetChapter request on this component and is
		/// cleared there, so it applies once.
		/// </summary>
		public static string OverrideStartChapterName;
		public float CrossFadeAnimationDurationTime = 0.5f;
		public Transform PlayerCamera;
		public Rendering.ImageEffectActivator ImageEffect;
		public TimeController TimeController;
		
		[SerializeField, HideInInspector]
		private ManuscriptHandler _manuscriptHandler;

		
		public static WeatherTime GetCurrentWeather()
		{
			return Instance != null && Instance._manuscriptHandler != null ? Instance._manuscriptHandler.CurrentWeather : null;
		}

		public static void SetCurrentWeather(WeatherTime value, float transitionTime = 0)
		{
			if (Instance != null && Instance._manuscriptHandler != null)
			{
				// In edit mode the change is always instant.
				if(!Application.isPlaying)
					transitionTime = 0;

				Instance._manuscriptHandler.CurrentWeather = value;
				Instance.TimeController.UpdateWeather(value);
				OnWeatherUpdate(value, transitionTime);
			}
		}
		
		public static WeatherTime[] AllWeathers
		{
			get { return Instance != null && Instance._manuscriptHandler != null ? Instance._manuscriptHandler._allWeatherTimes : null; }
		}

		public static Material FogMaterial
		{
			get { return Instance != null && Instance._manuscriptHandler != null ? Instance._manuscriptHandler.FogMaterial : null; }
		}


		public static void OnWeatherUpdate(WeatherTime weather, float transitionTime)
		{
			if (weather != null && Instance != null)
			{
				// Applies only while this weather is still current, so updates for a weather that
				// has since been replaced are ignored.
				if (Instance.ImageEffect != null && GetCurrentWeather() == weather)
				{
					if (!Application.isPlaying)
					transitionTime = 0;

					Instance.ImageEffect.WeatherUpdate(weather, transitionTime);
					// Re-applies fog and ambient colors with overrideSpeed set, so the fog
					// distance lerp speed becomes 0.
					InsideAreaCountChange(InsideLightZone.IsInside ? 1 : 0, true, transitionTime);
					EnableForWeather.UpdateWeathers(weather);
				}
			}
		}

		public static void InsideAreaCountChange(float newImageAreaEffect, bool overrideSpeed = false, float transitionTime = 3)
		{
			var weatherTime = GetCurrentWeather();
			if (Instance != null && Instance.ImageEffect != null && weatherTime != null)
			{
				float origDistance = VolumetricFog.TargetDistance;
				float newDistance = weatherTime.GetFogDistance();
				float diff = Mathf.Abs(newDistance - origDistance);
				// Spreads the distance change over the weather's TransitionTime, e.g. from 100 to
				// 40 over 3 s gives 20 per second. The speed is 0 outside play mode or when the
				// transition time is near zero.
				float newDistanceSpeed = Application.isPlaying && Math.Abs(weatherTime.TransitionTime) > 0.00001f ? diff / weatherTime.TransitionTime : 0;
				if (overrideSpeed)
					newDistanceSpeed = 0;
				VolumetricFog.TargetDistance = newDistance;
				VolumetricFog.DistanceLerpSpeed = newDistanceSpeed;

				UniStormWeatherSystem_C.OverrideAmbientColors(weatherTime.GetAmbientSkyColor(), weatherTime.GetAmbientEquatorColor(), weatherTime.GetAmbientGroundColor(), transitionTime);
			}

			// Sits outside the check, so it is called with null when no weather is current.
			EnableForWeather.UpdateWeathers(weatherTime);
		}

		public static void GenerateWeatherChange(WeatherTime newWeather)
		{
			Instance.TimeController.UpdateWeather(newWeather, true);
		}


		public ManuscriptHandler ManuscriptHandler
		{
			get { return _manuscriptHandler; }
		}

		private void Awake()
		{
			InsideLightZone.ResetLightZones();
			// In the editor the frame rate is uncapped: vsync is off and the target is 500 fps.
			if (Application.isEditor)
			{
				Application.targetFrameRate = 500;
				QualitySettings.vSyncCount = 0;
			}

			Instance = this;
		}

		private void OnEnable()
		{
			Instance = this;
			LODGroup.crossFadeAnimationDuration = CrossFadeAnimationDurationTime;
			// Fills in StartWeather if no weather is set, then starts the override chapter at once
			// if one is given.
			_manuscriptHandler.InitilizeWeather();
			if(!string.IsNullOrEmpty(OverrideStartChapterName))
			{
				_manuscriptHandler.OnSetChapter(OverrideStartChapterName);
			}
		}

		private bool _firstStart;
		private void Start()
		{
			PlayerCamera.gameObject.SetActive(true);

			// Defers the chapter start to the first Update in play mode.
			_firstStart = true;
		}

		void OnApplicationQuit()
		{
			PlayerCamera.gameObject.SetActive(true);
		}

		private void OnValidate()
		{
			if (CrossFadeAnimationDurationTime > 0)
			{
				LODGroup.crossFadeAnimationDuration = CrossFadeAnimationDurationTime;
			}
		}
		
		public void OnSetChapter(string sceneName, bool runStartNode = true, bool force = false)
		{
			// Requesting the current chapter by its bare name does nothing.
			if (_manuscriptHandler.CurrentManuscript != null && sceneName.Equals(_manuscriptHandler.CurrentManuscript.name))
			{
				return;
			}
			
			// The override also replaces the empty request from the first Update.
			if(!string.IsNullOrEmpty( OverrideStartChapterName))
			{
				sceneName = OverrideStartChapterName;
				OverrideStartChapterName = string.Empty;
			}

			_manuscriptHandler.OnSetChapter(sceneName, runStartNode, force);
		}
		
		[UsedImplicitly]
		private void Update()
		{
			if (!Application.isPlaying)
				return;
			
			// Below a time scale of 0.1, neither the chapter start nor node processing runs.
			if (Time.timeScale < 0.1f)
				return;
			
			if(_firstStart)
			{
				_firstStart = false;
				// An empty name makes the handler use StartSceneName, and force restarts even when
				// the chapter is already set.
				OnSetChapter(string.Empty , RunStartNode, true);
			}

			_manuscriptHandler.Update();
			
		}

		/// <summary>
		/// Static, so a value set before the first Update decides whether that start enters the
		/// start node.
		/// </summary>
		private static bool _runStartNode = true;
		public static bool RunStartNode
		{
			get { return _runStartNode; }
			set { _runStartNode = value; }
		}

		public void Save(SaveData saveData)
		{
			_manuscriptHandler.Save(saveData);
		}

		public void Load(SaveData saveData)
		{
			_manuscriptHandler.Load(saveData);
		}

		public static void SetFlag(string flagName, bool value)
		{
			if (Instance != null)
			{
				Instance._manuscriptHandler.SetFlag(flagName, value);
			}
		}

		public static bool GetFlag(string flagName)
		{
			if (Instance != null)
			{
				return Instance._manuscriptHandler.GetFlag(flagName);
			}
			return false;
		}

		public static Dictionary<string, bool> GetAllFlags()
		{
			if (Instance != null)
			{
				return Instance._manuscriptHandler.GetFlags();
			}
			return new Dictionary<string, bool>();
		}

		public static void RunEvent(string eventName)
		{
			if (Instance != null)
			{
				// Empty names are rejected with a warning before reaching the handler.
				if (eventName.Length == 0)
				{
					Debug.LogWarning("Manuscriptor: Trying to run event with no name!");
					return;
				}
				
				Instance._manuscriptHandler.RunEvent(eventName);
			}
		}

		public static Manuscript.ManuscriptData CurrentManuscript
		{
			get { return Instance == null ? null : Instance.ManuscriptHandler.CurrentManuscript; }
		}

		public static ManuscriptNode[] ActiveNodes
		{
			// GetRunningManuscripts returns a new array, so callers can't alter the active list.
			get { return Instance == null ? new ManuscriptNode[0] : Instance.ManuscriptHandler.GetRunningManuscripts(); }
		}

		public static string CurrentChapterName
		{
			get { return Instance == null || Instance.ManuscriptHandler.CurrentManuscript == null ? string.Empty : Instance.ManuscriptHandler.CurrentManuscript.name; }
		}

		/// <summary>
		/// Read by the handler: while set, starting a chapter does not enter its start node.
		/// </summary>
		public static bool WasLoaded { get; set; }

		public static void RunNodeEditor(ManuscriptNode nodeEditorNode)
		{
			if (Instance != null)
			{
				// Ignored unless the node is in the current chapter.
				Instance.ManuscriptHandler.RunNodeFromEditor(nodeEditorNode);
			}
		}

		public static void SetLoadEvent(string eventToRunOnLoad)
		{
			// The event fires on the handler's next Update, after node processing.
			Instance._manuscriptHandler.EventToRunOnLoad = eventToRunOnLoad;

		}
	}
}
