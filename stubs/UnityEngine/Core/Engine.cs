// The stand-in engine's own heart (no Unity API): the object registry, the MonoBehaviour life cycle called
// by name as Unity does, the frame loop (Frame) that a host or a test calls, Instantiate's clone and the
// deferred Destroy. Hooks let the physics and animation stand-ins run in their steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public enum Phase { Now, Fixed, Update, EndOfFrame }

        internal sealed class Invocation
        {
            public readonly string method; public float at; public readonly float repeat;
            public Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
        }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> _pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _loading;
        static float _fixedAccumulator;

        /// <summary>Exceptions that the game's code threw inside a life-cycle call, a message or a coroutine (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Run once per fixed step, after FixedUpdate (the physics stand-in moves bodies and sends trigger messages here).</summary>
        public static event Action FixedStep;
        /// <summary>Run once per frame after Update (the animation stand-in advances its states here).</summary>
        public static event Action AfterUpdate;
        /// <summary>Raised by Reset, so that stand-ins with state of their own (input, sound) clear it too.</summary>
        public static event Action Resetting;
        /// <summary>Set by the program's quit (Application.Quit).</summary>
        public static bool QuitRequested { get; internal set; }

        internal static void Register(GameObject g)
        {
            _objects.Add(g);
            g.sceneRef = SceneManager.Building ?? SceneManager.GetActiveScene();
        }
        internal static IEnumerable<GameObject> All() => _objects.Where(g => !g.destroyed).ToArray();

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (var g in All())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            foreach (var g in All())
            {
                if (!g.activeInHierarchy || g.name != parts[parts.Length - 1]) continue;
                var t = g.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && (!rooted || t.parent == null)) return g;
            }
            return null;
        }

        /// <summary>Registers the builder that makes a scene's objects when SceneManager loads that scene by name.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.RegisterBuilder(name, build);

        /// <summary>Builds objects as a scene file would: Awake and OnEnable run once the action has set them up.</summary>
        public static void Build(Action build)
        {
            _loading++;
            try { build(); }
            finally { _loading--; }
            if (_loading == 0) foreach (var g in All().Where(g => g.transform.parent == null).ToArray()) Refresh(g);
        }

        internal static void Added(Component c)
        {
            if (_loading == 0) Refresh(c);
        }

        // ---- life cycle ----

        internal static MethodInfo Method(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return _methods[(type, name)] = m;
        }

        internal static bool Call(Object c, string name, object arg = null, bool hasArg = false)
        {
            var m = Method(c.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            if (ps.Length == 1 && hasArg && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return false;
            try
            {
                var result = m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
                // Any method called through here that returns an IEnumerator is started as a
                // coroutine on an active object, including Update or Awake; Unity does this only
                // for Start and a few message methods such as the collision and trigger ones.
                if (result is IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static bool Message(GameObject g, string name, object value)
        {
            bool any = false;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Call(c, name, value, true);
            return any;
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Refresh(c);
            foreach (var child in g.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Refresh(Component c)
        {
            if (_loading > 0 || c.destroyed || !(c is MonoBehaviour mb)) return;
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            bool shouldRun = active && mb.enabled && !mb.destroyed;
            if (shouldRun && !mb.enabledCalled) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
            else if (!shouldRun && mb.enabledCalled)
            {
                mb.enabledCalled = false;
                Call(mb, "OnDisable");
                if (!active) { mb.StopAllCoroutines(); }
            }
        }

        // ---- the frame loop ----

        static IEnumerable<MonoBehaviour> Running() =>
            All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>()
                .Where(b => b.enabledCalled && !b.destroyed).ToArray();

        static void Each(string method, bool needsStart)
        {
            foreach (var b in Running())
                if (b.enabledCalled && !b.destroyed && (!needsStart || b.started)) Call(b, method);
        }

        static void Resume(Phase phase)
        {
            foreach (var b in All().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().ToArray())
                foreach (var c in b.coroutines.ToArray()) c.Step(phase);
        }

        /// <summary>Advances the game by one frame of deltaTime seconds (real time), in Unity's order.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            SceneManager.ProcessPending();
            Time.Advance(deltaTime);

            // Start runs before the frame's physics, as in Unity (so a script's first trigger message comes after its Start).
            foreach (var b in Running())
                if (!b.started && b.enabledCalled && !b.destroyed) { b.started = true; Call(b, "Start"); }

            _fixedAccumulator += Time.deltaTime;
            var frameDelta = Time.deltaTime;
            while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate", true);
                FixedStep?.Invoke();
                Resume(Phase.Fixed);
            }
            Time.deltaTime = frameDelta;

            Each("Update", true);
            Resume(Phase.Update);
            RunInvokes();
            AfterUpdate?.Invoke();
            Each("LateUpdate", true);
            Camera.RenderAll();
            Resume(Phase.EndOfFrame);
            ProcessDestroys();
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given game time (scaled) has passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            var until = Time.unscaledTime + seconds;
            while (Time.unscaledTime < until - 1e-5f) Frame(deltaTime);
        }

        static void RunInvokes()
        {
            // Invokes fire only for behaviours whose OnEnable has run, so a pending Invoke on a
            // disabled script waits and fires late once it is enabled again, whereas Unity keeps
            // calling Invoke and InvokeRepeating on a disabled MonoBehaviour.
            foreach (var b in Running())
                foreach (var inv in b.invokes.ToArray())
                {
                    if (Time.time < inv.at) continue;
                    if (inv.repeat < 0) b.invokes.Remove(inv); else inv.at += Math.Max(inv.repeat, 1e-4f);
                    Call(b, inv.method);
                }
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            _pendingDestroy.Add((obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            foreach (var p in _pendingDestroy.ToArray())
                if (Time.time >= p.at) { _pendingDestroy.Remove(p); DestroyNow(p.obj); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // Unity refuses to destroy a Transform (it logs an error and the object stays).
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToArray().Reverse()) DestroyComponent(c);
                g.transform.parent?.children.Remove(g.transform);
                g.destroyed = true;
                _objects.Remove(g);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                mb.StopAllCoroutines();
                mb.invokes.Clear();
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null) g.transform.root.gameObject.sceneRef = SceneManager.DontDestroyOnLoadScene;
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (original is Component comp)
                return ((GameObject)Clone(comp.gameObject, parent, position, rotation, worldPositionStays)).components[comp.gameObject.components.IndexOf(comp)];
            if (!(original is GameObject source))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, original.GetType(), typeof(Object), new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = null;
            _loading++;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from)
                        CopyFields(from, pair.Value, from.GetType(), from is Transform ? typeof(Transform) : typeof(Component), map);
                // The worldPositionStays argument is ignored, and the clone is always parented
                // with its local values kept; Unity's Instantiate with instantiateInWorldSpace
                // true keeps the original's world position under the new parent.
                if (parent != null) clone.transform.SetParent(parent, false);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { _loading--; }
            if (_loading == 0) Refresh(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (source.transform.GetType() != typeof(Transform)) g.AddComponent(source.transform.GetType());
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(g.transform, false);
            if (!source.activeSelf) g.SetActive(false);
            return g;
        }

        // Unity's serializer never leaves a serialized field of the game's scripts null: strings are empty, arrays
        // and lists are empty, and [Serializable] classes get an instance (down to a depth limit).
        internal static void InitSerialized(object o, int depth = 0)
        {
            for (var t = o.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(o) != null) continue;
                    var type = f.FieldType;
                    if (type == typeof(string)) f.SetValue(o, "");
                    else if (type.IsArray) f.SetValue(o, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(type));
                    else if (depth < 7 && type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type)
                             && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(type);
                        InitSerialized(value, depth + 1);
                        f.SetValue(o, value);
                    }
                }
        }

        // Copies the serialized fields as Unity does: public or [SerializeField], not [NonSerialized]; references
        // into the cloned tree point at the clones; [Serializable] classes, arrays and lists are copied deep.
        static void CopyFields(object from, object to, Type type, Type stop, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = type; t != null && t != stop && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && Copy(f.GetValue(from), map, depth, out var value))
                        f.SetValue(to, value);
        }

        static bool Copy(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            var type = v.GetType();
            if (v is Object) { if (map.TryGetValue(v, out var m)) result = m; return true; }
            if (type.IsPrimitive || type.IsEnum || type.IsValueType) return true;
            if (depth > 10) return false;
            if (v is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) if (Copy(array.GetValue(i), map, depth + 1, out var x)) copy.SetValue(x, i);
                result = copy;
                return true;
            }
            if (v is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, map, depth + 1, out var x) ? x : null);
                result = copy;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type) || v is IDictionary) return false;
            // The copy takes the value's runtime type, so a subclass instance stays a subclass in
            // the clone, whereas Unity's serializer copies such a field as its declared type
            // unless the field is marked SerializeReference.
            var instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) instance = ctor.Invoke(null);
            CopyFields(v, instance, type, typeof(object), map, depth + 1);
            result = instance;
            return true;
        }

        /// <summary>Clears every object, scene, time and input state: a fresh engine (tests call it between cases).</summary>
        public static void Reset()
        {
            foreach (var g in _objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            _objects.Clear();
            _pendingDestroy.Clear();
            Exceptions.Clear();
            _fixedAccumulator = 0;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Resources.Reset();
            RenderingStandIn.Reset();
            Resetting?.Invoke();
        }
    }
}
