// Stand-in for UnityEngine.PlayerPrefs (Unity engine): keys kept in memory and in a tab-separated text file,
// prefs.txt under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _values;
        static string _loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                // The store is reread whenever persistentDataPath changes, and unsaved values are
                // dropped. Unity's store does not depend on that path.
                if (_values != null && _loadedFrom == path) return _values;
                _values = new Dictionary<string, object>();
                _loadedFrom = path;
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length < 3) continue;
                        var value = parts[2].Replace("\\n", "\n").Replace("\\t", "\t");
                        _values[parts[0]] = parts[1] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                            : parts[1] == "f" ? (object)float.Parse(value, CultureInfo.InvariantCulture) : value;
                    }
                return _values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                var kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                var text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\n", "\\n").Replace("\t", "\\t");
                lines.Add($"{pair.Key}\t{kind}\t{text}");
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
