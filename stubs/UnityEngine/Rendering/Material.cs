// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (Unity engine): property values kept by name
// (an id from Shader.PropertyToID names the same value), keywords, and the global shader state; nothing is drawn.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly List<string> _names = new List<string>();
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> _globals = new Dictionary<string, object>();
        static readonly HashSet<string> _globalKeywords = new HashSet<string>();

        Shader() { }

        public static int warmupCount { get; private set; }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Unlike Unity, which returns null for a name that no shader has, any non-null name
            // gives a shader. It is made once and reused until destroyed.
            if (!_found.TryGetValue(name, out var s) || s.destroyed) _found[name] = s = new Shader { name = name };
            return s;
        }

        internal static string NameOf(int id) => id >= 1 && id <= _names.Count ? _names[id - 1] : "#" + id;

        public static void WarmupAllShaders() => warmupCount++;
        public static void EnableKeyword(string keyword) => _globalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => _globalKeywords.Remove(keyword);

        public static void SetGlobalVector(string name, Vector4 value) => _globals[name] = value;
        public static void SetGlobalVector(int id, Vector4 value) => _globals[NameOf(id)] = value;
        public static void SetGlobalTexture(string name, Texture value) => _globals[name] = value;
        public static void SetGlobalTexture(int id, Texture value) => _globals[NameOf(id)] = value;

        internal static void ResetGlobals() { _globals.Clear(); _globalKeywords.Clear(); }
    }

    // Values by property name; immutable so that a copy (new Material(m), Instantiate) never shares later changes.
    internal struct PropertyTable
    {
        ImmutableDictionary<string, object> _values;

        public void Set(string name, object value) => _values = (_values ?? ImmutableDictionary<string, object>.Empty).SetItem(name, value);
        public T Get<T>(string name) => _values != null && _values.TryGetValue(name, out var v) && v is T t ? t : default;
        public bool Has(string name) => _values != null && _values.ContainsKey(name);
    }

    public class Material : Object
    {
        PropertyTable _props;
        ImmutableHashSet<string> _keywords = ImmutableHashSet<string>.Empty;
        int _renderQueue = -1;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            _props = source._props;
            _keywords = source._keywords;
            _renderQueue = source._renderQueue;
            name = source.name;
            enableInstancing = source.enableInstancing;
            globalIlluminationFlags = source.globalIlluminationFlags;
            passCount = source.passCount;
        }

        public Shader shader { get; set; }
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        public int passCount { get; set; } = 1;
        public int lastPass { get; private set; } = -1;

        public void DisableKeyword(string keyword) => _keywords = _keywords.Remove(keyword);

        /// <summary>
        /// In Unity this asks whether the shader declares the property. Here it is true only once a
        /// value has been set on this material or copied from its source.
        /// </summary>
        public bool HasProperty(string name) => _props.Has(name);

        public void SetFloat(string name, float value) => _props.Set(name, value);
        public float GetFloat(string name) => _props.Get<float>(name);
        public void SetColor(string name, Color value) => _props.Set(name, (Vector4)value);
        public Color GetColor(string name) => _props.Get<Vector4>(name);
        public void SetVector(string name, Vector4 value) => _props.Set(name, value);
        public Vector4 GetVector(string name) => _props.Get<Vector4>(name);
        public void SetMatrix(string name, Matrix4x4 value) => _props.Set(name, value);
        public Matrix4x4 GetMatrix(string name) => _props.Get<Matrix4x4>(name);
        public void SetTexture(string name, Texture value) => _props.Set(name, value);
        public Texture GetTexture(string name) => _props.Get<Texture>(name);

        public bool SetPass(int pass) { lastPass = pass; return pass >= 0 && pass < passCount; }
    }

    [System.Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, EmissiveIsBlack = 4 }

    /// <summary>
    /// Unlike Unity's class, this one has no members. It can only be passed along, as it is for
    /// CommandBuffer.DrawMesh's properties argument.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
    }
}
