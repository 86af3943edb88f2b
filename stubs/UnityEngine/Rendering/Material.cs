// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader (Unity engine): property values kept by name
// (an id from Shader.PropertyToID names the same value), keywords, and the global shader state; nothing is drawn.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly List<string> _names = new List<string>();
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> _globals = new Dictionary<string, object>();
        static readonly HashSet<string> _globalKeywords = new HashSet<string>();

        Shader() { }

        public bool isSupported => true;
        public int maximumLOD { get; set; } = -1;
        public int renderQueue { get; set; } = 2000;
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public static int warmupCount { get; private set; }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!_found.TryGetValue(name, out var s) || s.destroyed) _found[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (_ids.TryGetValue(name, out var id)) return id;
            _names.Add(name);
            return _ids[name] = _names.Count;
        }
        internal static string NameOf(int id) => id >= 1 && id <= _names.Count ? _names[id - 1] : "#" + id;

        public static void WarmupAllShaders() => warmupCount++;
        public static void EnableKeyword(string keyword) => _globalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => _globalKeywords.Remove(keyword);
        public static bool IsKeywordEnabled(string keyword) => _globalKeywords.Contains(keyword);

        public static void SetGlobalFloat(string name, float value) => _globals[name] = value;
        public static void SetGlobalFloat(int id, float value) => _globals[NameOf(id)] = value;
        public static void SetGlobalInt(string name, int value) => _globals[name] = (float)value;
        public static void SetGlobalInt(int id, int value) => _globals[NameOf(id)] = (float)value;
        public static void SetGlobalVector(string name, Vector4 value) => _globals[name] = value;
        public static void SetGlobalVector(int id, Vector4 value) => _globals[NameOf(id)] = value;
        public static void SetGlobalColor(string name, Color value) => _globals[name] = (Vector4)value;
        public static void SetGlobalColor(int id, Color value) => _globals[NameOf(id)] = (Vector4)value;
        public static void SetGlobalTexture(string name, Texture value) => _globals[name] = value;
        public static void SetGlobalTexture(int id, Texture value) => _globals[NameOf(id)] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => _globals[name] = value;
        public static void SetGlobalMatrix(int id, Matrix4x4 value) => _globals[NameOf(id)] = value;

        static T Global<T>(string name) => _globals.TryGetValue(name, out var v) && v is T t ? t : default;
        public static float GetGlobalFloat(string name) => Global<float>(name);
        public static float GetGlobalFloat(int id) => Global<float>(NameOf(id));
        public static int GetGlobalInt(string name) => (int)Global<float>(name);
        public static Vector4 GetGlobalVector(string name) => Global<Vector4>(name);
        public static Vector4 GetGlobalVector(int id) => Global<Vector4>(NameOf(id));
        public static Color GetGlobalColor(string name) => Global<Vector4>(name);
        public static Texture GetGlobalTexture(string name) => Global<Texture>(name);
        public static Texture GetGlobalTexture(int id) => Global<Texture>(NameOf(id));
        public static Matrix4x4 GetGlobalMatrix(string name) => Global<Matrix4x4>(name);

        internal static void ResetGlobals() { _globals.Clear(); _globalKeywords.Clear(); }
    }

    // Values by property name; immutable so that a copy (new Material(m), Instantiate) never shares later changes.
    internal struct PropertyTable
    {
        ImmutableDictionary<string, object> _values;

        public void Set(string name, object value) => _values = (_values ?? ImmutableDictionary<string, object>.Empty).SetItem(name, value);
        public T Get<T>(string name) => _values != null && _values.TryGetValue(name, out var v) && v is T t ? t : default;
        public bool Has(string name) => _values != null && _values.ContainsKey(name);
        public void Clear() => _values = null;
        public bool IsEmpty => _values == null || _values.Count == 0;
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
        public int renderQueue { get => _renderQueue >= 0 ? _renderQueue : shader != null ? shader.renderQueue : 2000; set => _renderQueue = value; }
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
        public int passCount { get; set; } = 1;
        public int lastPass { get; private set; } = -1;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public string[] shaderKeywords { get => _keywords.ToArray(); set => _keywords = ImmutableHashSet.CreateRange(value ?? new string[0]); }
        public void EnableKeyword(string keyword) => _keywords = _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords = _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);

        public bool HasProperty(string name) => _props.Has(name);
        public bool HasProperty(int id) => _props.Has(Shader.NameOf(id));

        public void SetFloat(string name, float value) => _props.Set(name, value);
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string name) => _props.Get<float>(name);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string name, int value) => _props.Set(name, (float)value);
        public void SetInt(int id, int value) => SetInt(Shader.NameOf(id), value);
        public int GetInt(string name) => (int)_props.Get<float>(name);
        public int GetInt(int id) => GetInt(Shader.NameOf(id));
        public void SetColor(string name, Color value) => _props.Set(name, (Vector4)value);
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public Color GetColor(string name) => _props.Get<Vector4>(name);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetVector(string name, Vector4 value) => _props.Set(name, value);
        public void SetVector(int id, Vector4 value) => SetVector(Shader.NameOf(id), value);
        public Vector4 GetVector(string name) => _props.Get<Vector4>(name);
        public Vector4 GetVector(int id) => GetVector(Shader.NameOf(id));
        public void SetMatrix(string name, Matrix4x4 value) => _props.Set(name, value);
        public void SetMatrix(int id, Matrix4x4 value) => SetMatrix(Shader.NameOf(id), value);
        public Matrix4x4 GetMatrix(string name) => _props.Get<Matrix4x4>(name);
        public Matrix4x4 GetMatrix(int id) => GetMatrix(Shader.NameOf(id));
        public void SetTexture(string name, Texture value) => _props.Set(name, value);
        public void SetTexture(int id, Texture value) => SetTexture(Shader.NameOf(id), value);
        public Texture GetTexture(string name) => _props.Get<Texture>(name);
        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));

        public void SetTextureOffset(string name, Vector2 value) => _props.Set(name + "_ST.offset", (Vector4)value);
        public Vector2 GetTextureOffset(string name) => _props.Get<Vector4>(name + "_ST.offset");
        public void SetTextureScale(string name, Vector2 value) => _props.Set(name + "_ST.scale", (Vector4)value);
        public Vector2 GetTextureScale(string name) => _props.Has(name + "_ST.scale") ? (Vector2)_props.Get<Vector4>(name + "_ST.scale") : Vector2.one;

        public void CopyPropertiesFromMaterial(Material mat) { _props = mat._props; _keywords = mat._keywords; }
        public bool SetPass(int pass) { lastPass = pass; return pass >= 0 && pass < passCount; }
    }

    [System.Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, AnyEmissive = 3, EmissiveIsBlack = 4 }

    public sealed class MaterialPropertyBlock
    {
        PropertyTable _props;

        public bool isEmpty => _props.IsEmpty;
        public void Clear() => _props.Clear();
        public void SetFloat(string name, float value) => _props.Set(name, value);
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string name) => _props.Get<float>(name);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string name, int value) => _props.Set(name, (float)value);
        public int GetInt(string name) => (int)_props.Get<float>(name);
        public void SetColor(string name, Color value) => _props.Set(name, (Vector4)value);
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public Color GetColor(string name) => _props.Get<Vector4>(name);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetVector(string name, Vector4 value) => _props.Set(name, value);
        public void SetVector(int id, Vector4 value) => SetVector(Shader.NameOf(id), value);
        public Vector4 GetVector(string name) => _props.Get<Vector4>(name);
        public Vector4 GetVector(int id) => GetVector(Shader.NameOf(id));
        public void SetMatrix(string name, Matrix4x4 value) => _props.Set(name, value);
        public Matrix4x4 GetMatrix(string name) => _props.Get<Matrix4x4>(name);
        public void SetTexture(string name, Texture value) => _props.Set(name, value);
        public void SetTexture(int id, Texture value) => SetTexture(Shader.NameOf(id), value);
        public Texture GetTexture(string name) => _props.Get<Texture>(name);
        public Texture GetTexture(int id) => GetTexture(Shader.NameOf(id));

        internal MaterialPropertyBlock Copy() => new MaterialPropertyBlock { _props = _props };
        internal void CopyFrom(MaterialPropertyBlock other) => _props = other._props;
    }
}
