// Stand-in for the legacy UnityEngine.Animation, AnimationState, AnimationClip, AnimationEvent and WrapMode
// (Unity engine): clips kept by name; a playing state's time advances each frame by deltaTime * speed, a
// non-looping state stops at its clip's end, and the clip's events are sent to the object's scripts on the way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, ClampForever = 8 }

    public class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> _all = new List<Animation>();
        static Animation() => Engine.AfterUpdate += UpdateAll;
        public Animation() => _all.Add(this);

        // The states (one per clip) belong to this component; a clone made by Instantiate gets the same clips
        // in fresh states.
        sealed class Data
        {
            public readonly Animation owner;
            public readonly List<AnimationState> states = new List<AnimationState>();
            public bool autoPlayed;
            public Data(Animation owner, Data from)
            {
                this.owner = owner;
                if (from != null) foreach (var s in from.states) states.Add(new AnimationState(owner, s.clip, s.name));
            }
        }

        Data _data;
        Data D => _data != null && ReferenceEquals(_data.owner, this) ? _data : (_data = new Data(this, _data));

        AnimationClip _clip;

        // The default clip always has its state, as the inspector keeps it in the component's clip list.
        public AnimationClip clip
        {
            get => _clip;
            set { _clip = value; if (value != null && Find(value.name) == null) AddClip(value, value.name); }
        }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // playAutomatically: the default clip starts when the component first runs (and again after the object
        // or the component was switched off and on), before anything else touches the component.
        void Auto()
        {
            var d = D;
            if (d.autoPlayed || !playAutomatically || clip == null || !isActiveAndEnabled) return;
            d.autoPlayed = true;
            Play();
        }

        AnimationState Find(string name) => D.states.FirstOrDefault(s => s.name == name);

        public AnimationState this[string name] { get { Auto(); return Find(name); } }
        public IEnumerator GetEnumerator() { Auto(); return D.states.ToArray().GetEnumerator(); }
        public AnimationClip GetClip(string name) => Find(name)?.clip;

        public void AddClip(AnimationClip clip, string newName)
        {
            var s = Find(newName);
            if (s != null) s.clip = clip;
            else D.states.Add(new AnimationState(this, clip, newName));
        }

        public bool isPlaying { get { Auto(); return D.states.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { Auto(); return Find(name)?.enabled == true; }

        public bool Play()
        {
            if (_clip == null) return false;
            if (Find(_clip.name) == null) AddClip(_clip, _clip.name);
            return Play(_clip.name);
        }
        // Stops the other states; a state already playing goes on without rewinding, as in Unity.
        public bool Play(string animation)
        {
            Auto();
            var s = Find(animation);
            if (s == null)
            {
                Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
                return false;
            }
            foreach (var other in D.states) if (other != s && other.enabled) other.Stop();
            if (!s.enabled) { s.enabled = true; s.time = 0f; }
            s.weight = 1f;
            return true;
        }
        // No blending here: a cross-fade switches at once.
        public bool CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public void Stop() { Auto(); foreach (var s in D.states) s.Stop(); }
        // Nothing is drawn, so sampling the pose has no effect here.
        public void Sample() => Auto();

        static void UpdateAll()
        {
            _all.RemoveAll(a => a.destroyed);
            foreach (var a in _all.ToArray())
            {
                if (a.destroyed || a.go == null) continue;
                if (!a.isActiveAndEnabled) { a.D.autoPlayed = false; continue; }
                a.Auto();
                foreach (var s in a.D.states.ToArray()) if (s.enabled) s.Advance(Time.deltaTime);
            }
        }

        // Sends an event to every script on the object, with the argument its method takes.
        internal void Fire(AnimationEvent e, AnimationState state)
        {
            if (string.IsNullOrEmpty(e.functionName) || go == null) return;
            e.animationState = state;
            bool any = false;
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                var m = Engine.Method(c.GetType(), e.functionName);
                if (m == null || c.destroyed) continue;
                var ps = m.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    var t = ps[0].ParameterType;
                    arg = t == typeof(AnimationEvent) ? e : t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter
                        : t == typeof(int) ? e.intParameter : t.IsEnum ? Enum.ToObject(t, e.intParameter) : (object)e.objectReferenceParameter;
                }
                any |= Engine.Call(c, e.functionName, arg, ps.Length == 1);
            }
            if (!any && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError($"AnimationEvent '{e.functionName}' on animation '{state.name}' has no receiver!");
        }
    }

    public class AnimationState
    {
        readonly Animation _owner;
        WrapMode _wrapMode;
        float _time;
        bool _fromStart;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            _owner = owner;
            this.clip = clip;
            this.name = name;
        }

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float time { get => _time; set { _time = value; _fromStart = true; } }
        public float normalizedTime { get => length > 0 ? _time / length : 0f; set => time = value * length; }
        public WrapMode wrapMode
        {
            get => _wrapMode != WrapMode.Default ? _wrapMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : _owner.wrapMode;
            set => _wrapMode = value;
        }

        internal void Stop() { enabled = false; time = 0f; }

        internal void Advance(float deltaTime)
        {
            float from = _time, to = _time + deltaTime * speed, len = length;
            var wrap = wrapMode;
            bool once = wrap == WrapMode.Default || wrap == WrapMode.Once;
            bool ends = once && (speed >= 0 ? to >= len : to <= 0f);
            if (once || wrap == WrapMode.ClampForever) to = Mathf.Clamp(to, 0f, len);
            bool inclusive = _fromStart;
            _time = to;
            _fromStart = false;
            Events(from, to, inclusive, once || wrap == WrapMode.ClampForever);
            if (ends && enabled) Stop();
        }

        // Fires each event whose time lies between from and to (from itself only on the first step after a
        // start or a jump); looping clips repeat their events every length.
        void Events(float from, float to, bool inclusive, bool single)
        {
            if (clip == null || from == to && !inclusive) return;
            var events = clip.events;
            if (events.Length == 0) return;
            float lo = Math.Min(from, to), hi = Math.Max(from, to), len = length;
            int k0 = single || len <= 0 ? 0 : (int)Math.Floor(lo / len), k1 = single || len <= 0 ? 0 : (int)Math.Floor(hi / len);
            if (k1 - k0 > 100) k0 = k1 - 100;
            for (int k = k0; k <= k1; k++)
                foreach (var e in events)
                {
                    float t = e.time + k * len;
                    if (t < lo || t > hi || (t == from && !inclusive)) continue;
                    if (!_owner || !_owner.gameObject.activeInHierarchy) return;
                    _owner.Fire(e, this);
                }
        }
    }

    public class AnimationClip : Object
    {
        AnimationEvent[] _events = new AnimationEvent[0];

        // Unity computes the length from the clip's curves; here the host gives it.
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public AnimationEvent[] events
        {
            get => (AnimationEvent[])_events.Clone();
            set => _events = (value ?? new AnimationEvent[0]).OrderBy(e => e.time).ToArray();
        }
        public void AddEvent(AnimationEvent evt) => events = _events.Append(evt).ToArray();
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;
        public AnimationState animationState { get; internal set; }
    }
}
