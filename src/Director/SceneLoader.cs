/*
 * Streams additive scenes in and out at runtime. It keeps a static list of scenes that count as
 * loaded and a second list of scenes whose asynchronous load is still running. LoadScene and
 * UnloadScene first look for registered FastSceneSwitcher objects with the same scene name and, if
 * there are any, only toggle them; otherwise they start a load or unload coroutine. While a load
 * runs, slow frames pause the player camera's mouse smoothing and keyboard input, and both resume
 * shortly after the last pending load finishes. Save writes the loaded scene names into a global
 * save string.
 */
using System.Collections;
using System.Linq;
using Characters.Player;
using Rendering;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Game;
using System.Collections.Generic;
using System.Text;

namespace Director
{
    public class SceneLoader : MonoBehaviour, ISaveble
    {
        public static SceneLoader Instance;

        /// <summary>
        /// False inside the editor, which makes LoadScene and UnloadScene do nothing there.
        /// </summary>
        private static bool StreamLevels
        {
            get { return !Application.isEditor; }
        }

        private DetailObjectManager _detailObjectManager;
        private List<FastSceneSwitcher> _fastSceneSwitchers;

        public bool HandleScenes = true;

        /// <summary>
        /// Frame-time thresholds in seconds, checked only while a scene is loading: a frame slower
        /// than 0.017 pauses mouse smoothing, and one slower than 0.05 pauses keyboard input.
        /// </summary>
        public float MaxLagDeltaTimeMouse = 0.017f;
        public float MaxLagDeltaTimeKeyboard = 0.05f;

        /// <summary>
        /// Static, so it is shared by every instance and outlives this component. A name is added
        /// as soon as its load starts, not when the load finishes.
        /// </summary>
        private static List<string> _loadedScenes = new List<string>();

        public static void ResetLoadedScenes()
        {
            _loadedScenes.Clear();
        }

        public static void AddLoadedScene(string scene)
        {
            if (!_loadedScenes.Contains(scene))
            {
                _loadedScenes.Add(scene);
            }
        }

        /// <summary>
        /// Names whose load coroutine has not yet confirmed a valid scene; UnloadScene leaves these
        /// alone.
        /// </summary>
        private List<string> _scenesLoadingNow = new List<string>();

        void OnEnable()
        {
            // Each enable starts with an empty list, so switchers registered before a disable must
            // register again.
            _fastSceneSwitchers = new List<FastSceneSwitcher>();
        }

        void Start()
        {
            Instance = this;
            var detailManager = GameObject.Find("DetailObjectManager");
            if (detailManager != null)
            {
                _detailObjectManager = detailManager.GetComponent<DetailObjectManager>();
            }
        }

        public void LoadScene(string sceneName)
        {
            if (!StreamLevels || !HandleScenes)
            {
                return;
            }

            // A name backed by fast switchers is shown by activating those objects instead of
            // loading anything, and it is never added to the loaded list.
            var fastScenes = _fastSceneSwitchers.Where(p => p.SceneName.Equals(sceneName)).ToArray();
            if (fastScenes.Length > 0)
            {
                foreach (var scene in fastScenes)
                {
                    scene.gameObject.SetActive(true);
                }
                return;
            }

            if (!_loadedScenes.Contains(sceneName))
            {
                _scenesLoadingNow.Add(sceneName);
                StartCoroutine(StartLoadScene(sceneName));

                // The name is added before the async load completes, so a second LoadScene call
                // for the same name in the meantime starts nothing.
                _loadedScenes.Add(sceneName);
            }
        }

        public void UnloadScene(string sceneName)
        {
            if (!StreamLevels || !HandleScenes || !_loadedScenes.Contains(sceneName))
            {
                return;
            }

            var fastScenes = _fastSceneSwitchers.Where(p => p.SceneName.Equals(sceneName)).ToArray();
            if (fastScenes.Length > 0)
            {
                foreach (var scene in fastScenes)
                {
                    scene.gameObject.SetActive(false);
                }
                return;
            }

            // Scenes still loading are skipped and stay in the loaded list. Scene objects are
            // synced to the save system and toggables are removed while the scene is still
            // present, before its unload starts.
            if (_loadedScenes.Contains(sceneName) && !_scenesLoadingNow.Contains(sceneName))
            {
                SaveGameManager.SyncSceneObjects(sceneName);
                ToggableGameObject.RemoveToggablesFromScene(SceneManager.GetSceneByName(sceneName));
                StartCoroutine(StartUnoadScene(sceneName));

                _loadedScenes.Remove(sceneName);
            }
        }

        public void Save(SaveData saveData)
        {
            var sb = new StringBuilder(1024);
            foreach (var loadedScene in _loadedScenes)
            {
                // Each name is followed by a semicolon, so scenes A and B give "A;B;".
                sb.AppendFormat("{0};", loadedScene);
            }
            SaveGameManager.SetGlobalString("SaveInfo", "Scenes", sb.ToString());
        }

        public void Load(SaveData saveData)
        {
        }

        public bool IsSceneLoading(string sceneName)
        {
            return _scenesLoadingNow.Contains(sceneName);
        }

        public bool IsLoadingScenes()
        {
            return _scenesLoadingNow.Count > 0;
        }

        private IEnumerator StartLoadScene(string sceneName)
        {
            var operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            while (!operation.isDone)
            {
                if (Time.deltaTime > MaxLagDeltaTimeMouse)
                {
                    PlayerCamera.Instance.MouseFrameSmoothing.Pause();
                }

                if (Time.deltaTime > MaxLagDeltaTimeKeyboard)
                {
                    PlayerCamera.Instance.PauseKeyboardInput = true;
                }

                yield return null;
            }

            if (_detailObjectManager != null)
            {
                _detailObjectManager.OnSceneLoaded(sceneName);
            }

            // The detail manager has already been told about the scene by this point. If the scene
            // is still not valid, a fresh coroutine retries the load and the name stays in the
            // loading list, so IsLoadingScenes keeps returning true.
            if (!SceneManager.GetSceneByName(sceneName).IsValid())
            {
                Debug.Log(sceneName + " failed to load. Retrying.");
                StartCoroutine(StartLoadScene(sceneName));
                yield break;
            }

            _scenesLoadingNow.Remove(sceneName);

            Debug.Log(sceneName + " loaded");

            // Only the load that empties the list resumes input, and only after a 0.2 second wait;
            // when loads overlap, the earlier completions leave input paused.
            if (_scenesLoadingNow.Count == 0)
            {
                yield return new WaitForSeconds(0.2f);

                PlayerCamera.Instance.MouseFrameSmoothing.UnPause(Time.frameCount);
                PlayerCamera.Instance.PauseKeyboardInput = false;
            }
        }

        private IEnumerator StartUnoadScene(string sceneName)
        {
            AsyncOperation operation = SceneManager.UnloadSceneAsync(sceneName);
            // UnloadSceneAsync can return null, and the null check then lets the coroutine fall
            // straight through to the notification.
            while (operation != null && !operation.isDone)
            {
                yield return null;
            }

            if (_detailObjectManager != null)
            {
                _detailObjectManager.OnSceneUnloaded(sceneName);
            }

            Debug.Log(sceneName + " unloaded");
        }

        public void RegisterFastScene(FastSceneSwitcher scene)
        {
            if (!_fastSceneSwitchers.Contains(scene))
            {
                _fastSceneSwitchers.Add(scene);
            }
        } 
    }
}
