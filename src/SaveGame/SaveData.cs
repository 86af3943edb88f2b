/*
 * Stores one object's saved values in typed maps keyed by string, which Json.NET writes through
 * the [JsonProperty] private fields. Each map is created on its first Put or Get, so an instance
 * built new or deserialized with some maps absent still works. Readers pass a default, and a
 * missing key is written back with that default, so reading also adds entries that later saves
 * include. Prefab holds the persistent prefab id that the manager uses to re-create the object on
 * load.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Util;

namespace SaveGame
{
    [Serializable]
    public class SaveData
    {
        [JsonProperty] private Dictionary<string, bool> _bools;
        [JsonProperty] private Dictionary<string, int> _ints;
        [JsonProperty] private Dictionary<string, float> _floats;
        [JsonProperty] private Dictionary<string, Vector3> _vector3s;
        [JsonProperty] private Dictionary<string, Quaternion> _quaternions;
        [JsonProperty] private Dictionary<string, string> _strings;
        [JsonProperty] private string _persitantPrefab;


        /// <summary>
        /// Found by a linear scan of the manager's save map that compares references, so a clone or
        /// an instance not in the map yields an empty string.
        /// </summary>
        [JsonIgnore] public string Guid => SaveGameManager.GuidFromSaveDataSlow(this);

        /// <summary>
        /// Creation a clone of this save data.  
        /// </summary>
        public SaveData Clone()
        {
            // Prefab and _persitantPrefab assign the same field; each map goes through
            // ShallowCopy.
            return new SaveData()
            {
                Prefab = Prefab, _persitantPrefab = _persitantPrefab, _bools = _bools.ShallowCopy(),
                _ints = _ints.ShallowCopy(), _floats = _floats.ShallowCopy(), _quaternions = _quaternions.ShallowCopy(),
                _strings = _strings.ShallowCopy(), _vector3s = _vector3s.ShallowCopy()
            };
        }

        /// <summary>
        /// Entries with a non-empty prefab id are the ones SaveGameManager instantiates from its
        /// PersistantObjects when it is enabled during play.
        /// </summary>
        [JsonIgnore] public bool HasPrefab => !string.IsNullOrEmpty(_persitantPrefab);

        [JsonIgnore]
        public string Prefab
        {
            // A null id reads as empty, so id comparisons never see null.
            get => _persitantPrefab == null ? string.Empty : _persitantPrefab;
            set => _persitantPrefab = value;
        }

        public void Put(string key, bool value)
        {
            // Created lazily because the save writer ignores null values, so maps that were never
            // used are absent from the file and stay null after loading.
            if (_bools == null)
                _bools = new Dictionary<string, bool>();

            Put(_bools, key, value);
        }

        public void Put(string key, int value)
        {
            if (_ints == null)
                _ints = new Dictionary<string, int>();

            Put(_ints, key, value);
        }

        public void Put(string key, float value)
        {
            if (_floats == null)
                _floats = new Dictionary<string, float>();

            Put(_floats, key, value);
        }


        public void Put(string key, Vector3 value)
        {
            if (_vector3s == null)
                _vector3s = new Dictionary<string, Vector3>();

            Put(_vector3s, key, value);
        }


        public void Put(string key, Quaternion value)
        {
            if (_quaternions == null)
                _quaternions = new Dictionary<string, Quaternion>();

            Put(_quaternions, key, value);
        }


        public void Put(string key, string value)
        {
            if (_strings == null)
                _strings = new Dictionary<string, string>();

            Put(_strings, key, value);
        }

        /// <summary>
        /// Each getter also creates its map, because GetValue may add the default to it.
        /// </summary>
        public bool GetBool(string key, bool defaultValue)
        {
            if (_bools == null)
                _bools = new Dictionary<string, bool>();

            return GetValue(_bools, key, defaultValue);
        }

        public int GetInt(string key, int defaultValue)
        {
            if (_ints == null)
                _ints = new Dictionary<string, int>();

            return GetValue(_ints, key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue)
        {
            if (_floats == null)
                _floats = new Dictionary<string, float>();

            return GetValue(_floats, key, defaultValue);
        }

        public Vector3 GetVector3(string key, Vector3 defaultValue)
        {
            if (_vector3s == null)
                _vector3s = new Dictionary<string, Vector3>();

            return GetValue(_vector3s, key, defaultValue);
        }

        public Quaternion GetQuaternion(string key, Quaternion defaultValue)
        {
            if (_quaternions == null)
                _quaternions = new Dictionary<string, Quaternion>();

            return GetValue(_quaternions, key, defaultValue);
        }

        public string GetString(string key, string defaultValue)
        {
            if (_strings == null)
                _strings = new Dictionary<string, string>();

            return GetValue(_strings, key, defaultValue);
        }

        /// <summary>
        /// Overwrites an existing key instead of letting Add throw on a duplicate.
        /// </summary>
        private static void Put<T>(IDictionary<string, T> dictionary, string key, T value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
                return;
            }

            dictionary.Add(key, value);
        }

        private static T GetValue<T>(IDictionary<string, T> dictionary, string key, T defaultValue)
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }

            // A miss stores the default, so GetFloat("speed", 2f) on an empty map returns 2 and
            // leaves "speed" = 2 in the map, to be written by the next save.
            dictionary.Add(key, defaultValue);
            return defaultValue;
        }
    }
}
