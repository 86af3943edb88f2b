// Stand-in for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour (Unity engine): the Animator
// keeps its parameters and, per layer, a current state that Play sets (no controller asset, so no
// transitions), whose time advances each frame; the state machine behaviours a host adds get their calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly List<Animator> _all = new List<Animator>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        static readonly uint[] _crc = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        static Animator()
        {
            Engine.AfterUpdate += UpdateAll;
            // A fresh engine is a fresh start of the program: no name has been hashed yet.
            Engine.Resetting += () => { lock (_names) _names.Clear(); };
        }
        public Animator() => _all.Add(this);

        sealed class Layer
        {
            public string name;
            public string state;
            public int shortHash, fullHash;
            public float time;
            public bool hasState, pending;
            public int pendingHash;
            public float pendingTime;
        }

        // What a controller asset would hold (set by a host), and the running state. A clone made by
        // Instantiate gets the setup (with its own behaviour copies) and a fresh running state, as in Unity.
        sealed class Data
        {
            public readonly Animator owner;
            public readonly List<Layer> layers = new List<Layer>();
            public readonly Dictionary<string, float> lengths = new Dictionary<string, float>();
            public readonly List<(StateMachineBehaviour behaviour, string state)> behaviours = new List<(StateMachineBehaviour, string)>();
            public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> ints = new Dictionary<int, int>();

            public Data(Animator owner, Data from)
            {
                this.owner = owner;
                if (from == null) return;
                foreach (var l in from.layers) layers.Add(new Layer { name = l.name });
                foreach (var p in from.lengths) lengths[p.Key] = p.Value;
                foreach (var (b, s) in from.behaviours)
                {
                    var copy = Instantiate(b);
                    copy.name = b.name;
                    behaviours.Add((copy, s));
                }
            }
        }

        Data _data;
        Data D => _data != null && ReferenceEquals(_data.owner, this) ? _data : (_data = new Data(this, _data));

        public float speed { get; set; } = 1f;
        public bool isInitialized => isActiveAndEnabled;

        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) c = _crc[(c ^ b) & 0xFF] ^ (c >> 8);
            int hash = (int)~c;
            lock (_names) _names[hash] = name;
            return hash;
        }

        // ---- host set-up (what the controller asset says in Unity) ----

        // The controller asset knows its states' names, short and full: a state restored by its hash alone is known.
        public void SetStateLength(string stateName, float seconds)
        {
            D.lengths[stateName] = seconds;
            StringToHash(stateName);
            StringToHash("Base Layer." + stateName);
        }
        // A behaviour on one state (by its short name), or on every state of the layer when stateName is null.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null) => D.behaviours.Add((behaviour, stateName));

        // ---- parameters ----

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => D.bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => D.bools.TryGetValue(id, out var v) && v;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => D.floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => D.floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => D.ints[id] = value;
        // With no controller nothing consumes a trigger: it stays set until ResetTrigger.
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetTrigger(int id) => SetBool(id, true);
        public void ResetTrigger(int id) => SetBool(id, false);

        // ---- states ----

        Layer L(int index)
        {
            var layers = D.layers;
            if (index < 0) index = 0;
            while (layers.Count <= index) layers.Add(new Layer { name = layers.Count == 0 ? "Base Layer" : "Layer " + layers.Count });
            return layers[index];
        }

        // As in Unity, the new state starts at the Animator's next update. A hash of 0 means the current state;
        // playing the current state again with no time given changes nothing.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var l = L(layer);
            l.pending = true;
            l.pendingHash = stateNameHash;
            l.pendingTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = L(layerIndex);
            if (!l.hasState) return new AnimatorStateInfo { m_Length = 1f, m_Speed = 1f, m_NormalizedTime = l.time };
            float len = Length(l.state);
            return new AnimatorStateInfo { m_FullPath = l.fullHash, m_Name = l.shortHash, m_Length = len, m_Speed = 1f, m_NormalizedTime = l.time / len };
        }

        float Length(string state) => state != null && D.lengths.TryGetValue(state, out var s) && s > 0 ? s : 1f;

        public void Update(float deltaTime) => Advance(deltaTime * speed);

        static void UpdateAll()
        {
            _all.RemoveAll(a => a.destroyed);
            foreach (var a in _all.ToArray())
                if (!a.destroyed && a.go != null && a.isActiveAndEnabled) a.Advance(Time.deltaTime * a.speed);
        }

        void Advance(float dt)
        {
            L(0);
            var layers = D.layers;
            for (int i = 0; i < layers.Count; i++)
            {
                var l = layers[i];
                if (l.pending && Enter(l, i)) continue;
                l.time += dt;
                if (l.hasState) Call(l, i, (b, info) => b.OnStateUpdate(this, info, i));
            }
        }

        bool Enter(Layer l, int index)
        {
            l.pending = false;
            int hash = l.pendingHash;
            bool keep = float.IsNegativeInfinity(l.pendingTime);
            if (hash == 0 || (l.hasState && (hash == l.shortHash || hash == l.fullHash)))
            {
                if (!keep) l.time = l.pendingTime * Length(l.state);
                return false;
            }
            if (l.hasState) Call(l, index, (b, info) => b.OnStateExit(this, info, index));
            string name;
            lock (_names) _names.TryGetValue(hash, out name);
            if (name != null && name.StartsWith(l.name + ".")) name = name.Substring(l.name.Length + 1);
            l.state = name;
            l.shortHash = name != null ? StringToHash(name) : hash;
            l.fullHash = name != null ? StringToHash(l.name + "." + name) : hash;
            l.hasState = true;
            l.time = keep ? 0f : l.pendingTime * Length(name);
            Call(l, index, (b, info) => b.OnStateEnter(this, info, index));
            return true;
        }

        void Call(Layer l, int index, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            foreach (var (b, state) in D.behaviours.ToArray())
            {
                if (state != null && state != l.state) continue;
                try { call(b, GetCurrentAnimatorStateInfo(index)); }
                catch (Exception e) { Engine.Report(e); }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name;
        internal float m_NormalizedTime, m_Length, m_Speed;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == m_FullPath || h == m_Name);
        }
        public int fullPathHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
