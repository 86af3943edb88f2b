// Stand-in for UnityEngine.Audio.AudioMixer (Unity engine): the mixer keeps its exposed parameters by name
// (SetFloat/GetFloat). Nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> _values = new Dictionary<string, float>();
        int _valuesOwner;

        public AudioMixer() { }

        Dictionary<string, float> Values
        {
            get
            {
                if (_valuesOwner != GetInstanceID()) { _values = new Dictionary<string, float>(_values ?? new Dictionary<string, float>()); _valuesOwner = GetInstanceID(); }
                return _values;
            }
        }

        public bool SetFloat(string name, float value) { Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => Values.TryGetValue(name, out value);
    }
}
