// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes whose objects come from builders that the
// host (or a test) registers by name with Engine.RegisterScene; a name with no builder loads an empty scene.
// Loads are carried out at the start of the next frame, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleValue;
        public string name => SceneManager.Data(this)?.name;
        public bool isLoaded => SceneManager.Data(this)?.loaded ?? false;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => SceneManager.Data(this) != null;
        public GameObject[] GetRootGameObjects()
        {
            var self = this;
            return Engine.All().Where(g => g.transform.parent == null && g.sceneRef == self).ToArray();
        }
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public string name; public bool loaded; public int handle; }

        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<SceneData> _scenes = new List<SceneData>();
        static readonly List<(AsyncOperation op, Action work)> _pending = new List<(AsyncOperation, Action)>();
        static readonly SceneData _keep = new SceneData { name = "DontDestroyOnLoad", loaded = true, handle = -1 };
        static int _nextHandle = 1, _active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static Scene? Building;
        internal static Scene DontDestroyOnLoadScene => new Scene { handleValue = -1 };
        internal static SceneData Data(Scene s) => s.handleValue == -1 ? _keep : _scenes.FirstOrDefault(d => d.handle == s.handleValue);
        internal static void RegisterBuilder(string name, Action build) => _builders[name] = build;

        public static int sceneCount => _scenes.Count(d => d.loaded);
        public static Scene GetSceneAt(int index) => new Scene { handleValue = _scenes.Where(d => d.loaded).ElementAt(index).handle };
        public static Scene GetSceneByName(string name) =>
            new Scene { handleValue = _scenes.LastOrDefault(d => d.name == name)?.handle ?? 0 };
        public static Scene GetActiveScene()
        {
            if (Data(new Scene { handleValue = _active }) == null)
            {
                var d = new SceneData { name = "Untitled", loaded = true, handle = _nextHandle++ };
                _scenes.Add(d);
                _active = d.handle;
            }
            return new Scene { handleValue = _active };
        }
        /// <summary>
        /// A child object moves its whole root here; Unity accepts only root objects in
        /// MoveGameObjectToScene.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) => go.transform.root.gameObject.sceneRef = scene;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var data = new SceneData { name = sceneName, handle = _nextHandle++ };
            var op = new AsyncOperation();
            _pending.Add((op, () => Load(data, mode)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// This stub queues the unload even for the last loaded scene, leaving no active scene
        /// afterwards; Unity refuses to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            _pending.Add((op, () => Unload(Data(scene))));
            return op;
        }

        static void Load(SceneData data, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Engine.All().Where(g => g.transform.parent == null && g.sceneRef.handleValue != -1).ToArray())
                    Engine.DestroyNow(g);
                foreach (var old in _scenes.ToArray()) { _scenes.Remove(old); old.loaded = false; sceneUnloaded?.Invoke(new Scene { handleValue = old.handle }); }
                Time.levelLoadTime = Time.time;
            }
            _scenes.Add(data);
            var scene = new Scene { handleValue = data.handle };
            if (mode == LoadSceneMode.Single || _scenes.Count(d => d.loaded) == 0) _active = data.handle;
            Building = scene;
            try { if (_builders.TryGetValue(data.name, out var build)) Engine.Build(build); }
            finally { Building = null; }
            data.loaded = true;
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(SceneData data)
        {
            if (data == null || !data.loaded) return;
            var scene = new Scene { handleValue = data.handle };
            foreach (var g in scene.GetRootGameObjects()) Engine.DestroyNow(g);
            data.loaded = false;
            _scenes.Remove(data);
            if (_active == data.handle) _active = _scenes.FirstOrDefault(d => d.loaded)?.handle ?? 0;
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ProcessPending()
        {
            foreach (var p in _pending.ToArray())
            {
                if (!p.op.allowSceneActivation) continue;
                _pending.Remove(p);
                p.work();
                p.op.Finish();
            }
        }

        internal static void Reset()
        {
            _scenes.Clear();
            _pending.Clear();
            _builders.Clear();
            _active = 0;
        }
    }
}
