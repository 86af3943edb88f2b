// Stand-in for UnityEngine.Resources (Unity engine): assets that a host or a test registers by path, and the
// files that the game ships under Resources/ (copied beside the program; a TextAsset is the file's text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

        /// <summary>Registers an asset under a Resources path, as the project's asset folders would hold it.</summary>
        public static void Register(string path, Object asset) => _registered[path] = asset;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (_registered.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            // Only registered assets and text files load here; Unity also loads other kinds, such
            // as prefabs or textures, from Resources folders, and those give null here unless they
            // are registered.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var file = Files(Path.GetDirectoryName(path) ?? "").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            // Each call builds a new TextAsset, so two loads of one path give two objects; Unity
            // returns the same asset object on repeated loads.
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var prefix = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
            var list = _registered.Where(p => (p.Key + "/").StartsWith(prefix) && type.IsInstanceOfType(p.Value)).Select(p => p.Value).ToList();
            if (type.IsAssignableFrom(typeof(TextAsset)))
                list.AddRange(Files(path).Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) }));
            return list.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            _registered.Values.OfType<T>().Concat(Engine.All().SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>()).Distinct().ToArray();

        static IEnumerable<string> Files(string folder)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f) : Enumerable.Empty<string>();
        }

        internal static void Reset() => _registered.Clear();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.InitSerialized(o);
            Engine.Call(o, "Awake");
            Engine.Call(o, "OnEnable");
            return o;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }
}
