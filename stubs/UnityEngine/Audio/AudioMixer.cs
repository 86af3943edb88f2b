// Stand-in for UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot (Unity engine): the mixer keeps
// its exposed parameters by name (SetFloat/GetFloat/ClearFloat), its groups and snapshots, and the snapshot last
// transitioned to. Nothing is mixed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> _values = new Dictionary<string, float>();
        int _valuesOwner;
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> _snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer() { }
        public AudioMixer(string name, params string[] groupPaths)
        {
            this.name = name;
            foreach (var path in groupPaths) _groups.Add(new AudioMixerGroup(this, path));
        }

        Dictionary<string, float> Values
        {
            get
            {
                if (_valuesOwner != GetInstanceID()) { _values = new Dictionary<string, float>(_values ?? new Dictionary<string, float>()); _valuesOwner = GetInstanceID(); }
                return _values;
            }
        }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerSnapshot currentSnapshot { get; internal set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        public bool SetFloat(string name, float value) { Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => Values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => Values.Remove(name);

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            _groups.Where(g => string.IsNullOrEmpty(subPath) || g.path == subPath || g.path.StartsWith(subPath + "/") || g.name == subPath).ToArray();
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            var s = _snapshots.FirstOrDefault(x => x.name == name);
            if (s == null) _snapshots.Add(s = new AudioMixerSnapshot(this, name));
            return s;
        }
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || snapshots.Length == 0) return;
            int best = 0;
            for (int i = 1; i < snapshots.Length && weights != null && i < weights.Length; i++) if (weights[i] > weights[best]) best = i;
            currentSnapshot = snapshots[best];
        }
    }

    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixerGroup : Object
    {
        AudioMixerGroup() { }
        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            audioMixer = mixer;
            this.path = path;
            name = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
        }
        public AudioMixer audioMixer { get; }
        internal string path { get; }
    }

    public class AudioMixerSnapshot : Object
    {
        AudioMixerSnapshot() { }
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; }
        public void TransitionTo(float timeToReach) => audioMixer.currentSnapshot = this;
    }
}
