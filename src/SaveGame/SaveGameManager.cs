using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CielaSpike;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using Util;

namespace SaveGame
{
    /// <inheritdoc />
    /// <summary>
    /// 
    /// Registers each SavableAttribute on game start checking first to see if that SavableAttribute has saved on previously. If it hasn't saved previously, it 
    /// checks if there is an initial state and allows that to be the savable instance. If there are saved state, then the saved state will be applied to the initial
    /// state and the initial state will be a mirror copy of the save. 
    ///
    /// Mechanism for saving an SavableAttribute's state involves calling SaveGameManager.SaveGame(). This will result in an ISavable's Save() method being called and saving the state of each
    /// component back to the state reference map. Then that map will be serialized to disk. 
    ///
    /// When a request to exit gameobject is done, that gameobject is destroyed. Internally, the Saveable will save the gameobject's state first.
    /// </summary>
    [ExecuteInEditMode]
    public class SaveGameManager : SerializedMonoBehaviour
    {
        [HideInInspector] public PersitantGameObject[] PersistantObjects;

        private static SaveGameManager Instance { get; set; }


        private SortedDictionary<string, KeyValuePair<GameObject, ISaveble[]>> _trackingGameObjects;

        private SortedDictionary<string, GameObject> _trackingPersistentGameObjects;

        protected static SortedDictionary<string, SaveData> _saveReferences =
            new SortedDictionary<string, SaveData>();

        private bool _canSave = true;

        public static bool CanSave => Instance == null || Instance._canSave;

        public void OnEnable()
        {
            Instance = this;
            _canSave = true;
            if (!Application.isPlaying)
            {
                _saveReferences = new SortedDictionary<string, SaveData>();
            }

            if (Application.isPlaying)
            {
                if (_saveReferences == null)
                {
                    _saveReferences = new SortedDictionary<string, SaveData>();
                }

                _saveReferences.Where(p => p.Value.HasPrefab).ToArray().ForEach(p =>
                {
                    Saveable.OverrideSaveGuid = p.Key;

                    var prefabObject = Instance.PersistantObjects.FirstOrDefault(o => o != null && o.PrefabId == p.Value.Prefab);
                    if (prefabObject != null)
                    {
                        var gameObject = Instantiate(prefabObject, Instance.transform);

                        var saveable = gameObject.GetComponent<Saveable>();
                        AddPersistantObject(saveable);
                        if (saveable != null)
                        {
                            saveable.Guid = p.Key;
                        }

                        var pickupables = gameObject.GetComponentsInChildren<Game.IPickupable>();
                        foreach (Game.IPickupable pickupable in pickupables)
                        {
                            pickupable.SleepPhysics();
                        }
                    }
                    else
                    {
                        Debug.LogError("Failed to find prefab: " + p.Key);
                    }
                });
                Saveable.OverrideSaveGuid = string.Empty;
            }
        }

        public void OnDisable()
        {
            Instance = null;
        }

        /// <summary>
        ///     Checks if a save file exists
        /// </summary>
        public static bool SaveFileExist => File.Exists(SavePath);

        /// <summary>
        ///     Register a SavableAttribute component and load the initial state of that monobehaviour.
        ///     If there is previously loaded data it will load it overwritting the initial state.
        /// </summary>
        public static void RegisterSavableComponents(string guid, GameObject gameObject, ISaveble[] trackingObjects)
        {
            if (Instance._trackingGameObjects == null)
            {
                Instance._trackingGameObjects = new SortedDictionary<string, KeyValuePair<GameObject, ISaveble[]>>();
            }

            Instance._trackingGameObjects[guid] = new KeyValuePair<GameObject, ISaveble[]>(gameObject, trackingObjects);
            if (!_saveReferences.TryGetValue(guid, out var saveData))
            {
                saveData = new SaveData();
                _saveReferences.Add(guid, saveData);
            }

            for (var i = 0; i < trackingObjects.Length; i++)
            {
                trackingObjects[i].Load(saveData);
            }
        }

#if UNITY_EDITOR
        [UnityEditor.CustomEditor(typeof(SaveGameManager), true)]
        public class Inspector : UnityEditor.Editor
        {
        }
#endif

        [OnInspectorGUI]
        private void MyInspectorGUI() { }

        /// <summary>
        ///     Normally called in the OnDisable method of a SavableAttribute. Unregisters a gameobject from being tracked
        /// </summary>
        public static void DeregisterGameObject(string guid, GameObject gameObject)
        {
            if (Instance != null && Instance._trackingGameObjects != null)
            {
                Instance._trackingGameObjects.Remove(guid);
            }
        }

        public void Update()
        {
            if (Application.isPlaying && Build.Developer.IsDeveloper && Input.GetKeyDown(KeyCode.F5))
            {
                SaveGame(string.Empty);
            }
        }

        public static void LoadGame(Game.GameLoader.Chapter loadChapter)
        {
            if (Instance != null)
            {
                if (Instance._trackingGameObjects != null)
                {
                    Instance._trackingGameObjects.Clear();
                }

                if (Instance._trackingPersistentGameObjects != null)
                {
                    Instance._trackingPersistentGameObjects.Clear();
                }
            }

            var saveData = loadChapter == Game.GameLoader.Chapter.None ? GetSaveDataAutoSave() : GetChapterSaveData(loadChapter);
            _saveReferences = JsonConvert.DeserializeObject<SortedDictionary<string, SaveData>>(saveData);
        }

        private static string GetSaveDataAutoSave()
        {
            var dirPath = Application.persistentDataPath + "/";
            var savePath = dirPath + "save.json";
            if (File.Exists(savePath))
            {
                var content = File.ReadAllText(savePath);
                return content;
            }

            return string.Empty;
        }

        private static string GetChapterSaveData(Game.GameLoader.Chapter loadChapter)
        {
            var savePath = "Chapters/" + GetChapterPathFromName(loadChapter);
            var content = Resources.Load<TextAsset>(savePath);
            return content != null ? content.text : string.Empty;
        }

        private static string GetChapterPathFromName(Game.GameLoader.Chapter loadChapter)
        {
            switch (loadChapter)
            {
                case Game.GameLoader.Chapter.LowerGarden: return "01LowerGarden";
                case Game.GameLoader.Chapter.UppderGarden: return "02UpperGarden";
                case Game.GameLoader.Chapter.Attic: return "03TheAttic";
                case Game.GameLoader.Chapter.Rootcellar: return "04Rootcellar";
                case Game.GameLoader.Chapter.Laundry: return "05Laundry";
                case Game.GameLoader.Chapter.Basement: return "06Basement";
                case Game.GameLoader.Chapter.Lake1: return "07Lake1";
                case Game.GameLoader.Chapter.Investigation: return "08Investigation";
                case Game.GameLoader.Chapter.Lake2: return "09Lake2";
                case Game.GameLoader.Chapter.Well: return "10Well";
                default: return "11Dream";
            }
        }

        public static string GuidFromSaveDataSlow(SaveData saveData)
        {
            if (_saveReferences == null)
                return string.Empty;

            var result = _saveReferences.FirstOrDefault(p => p.Value == saveData);
            return string.IsNullOrEmpty(result.Key) ? string.Empty : result.Key;
        }

        public static string SavePath => DirPath + "save.json";

        private static string DirPath => Application.persistentDataPath + "/";

        public static Transform ParentObject => Instance == null ? null : Instance.transform;

        public static string GetGlobalString(string parent, string key)
        {
            if (_saveReferences.TryGetValue(parent, out var saveData))
            {
                return saveData.GetString(key, string.Empty);
            }

            return string.Empty;
        }

        public static void SetGlobalString(string parent, string key, string data)
        {
            if (!_saveReferences.TryGetValue(parent, out var saveData))
            {
                saveData = new SaveData();
                _saveReferences.Add(parent, saveData);
            }

            saveData.Put(key, data);
        }

        public static void ClearSave()
        {
            _saveReferences?.Clear();
        }

        public static void SaveGame(string eventsToRunOnLoad = "")
        {
            if (!Application.isPlaying || Instance.IsSaving)
                return;
            try
            {
                Instance.IsSaving = true;

                Director.Manuscriptor.SetLoadEvent(eventsToRunOnLoad);

                //Gets all the existing ISavebles and set their current values in the SaveData
                foreach (var trackedObject in Instance._trackingGameObjects)
                {
                    var tracked = trackedObject.Value;
                    if (_saveReferences.TryGetValue(trackedObject.Key, out var saveData))
                    {
                        for (var i = 0; i < tracked.Value.Length; i++)
                        {
                            tracked.Value[i].Save(saveData);
                        }
                    }
                }

                UI.SaveIconImage.ShowSaveIcon();

                Director.Manuscriptor.SetLoadEvent(string.Empty);

                Instance.StartCoroutineAsync(Instance.SaveToFile(_saveReferences.SaveDataClone()));
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                Instance.IsSaving = false;
            }
        }

        public bool IsSaving { get; set; }


        /// <summary>
        /// Serializes all the data in the SaveData map into a json file.
        /// </summary>
        private IEnumerator SaveToFile(SortedDictionary<string, SaveData> saveDatas)
        {
            string json = JsonConvert.SerializeObject(saveDatas, Formatting.Indented,
                new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    ContractResolver = new WritablePropertiesOnlyResolver()
                });

            yield return Ninja.JumpToUnity;

            var tmpPath = DirPath + "tmpSave.json";
            var savePath = SavePath;

            yield return Ninja.JumpBack;

            try
            {
                var streamWriter = File.CreateText(tmpPath);

                streamWriter.Write(json);
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }

                streamWriter.Close();
                File.Move(tmpPath, savePath);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                IsSaving = false;
            }

            yield return Ninja.JumpToUnity;
            Debug.Log("File saved to: " + savePath);

            IsSaving = false;
        }

        public static void BlockSaves(bool blockSaves)
        {
            Instance._canSave = !blockSaves;
        }

        private class WritablePropertiesOnlyResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                return properties.Where(p => p.Writable).ToList();
            }
        }

        /// <summary>
        /// Forces a state to be saved. Useful when the state of an object changes outside of it's normal active state.
        /// </summary>
        /// <param name="guid"></param>
        public static void SaveInstance(string guid)
        {
            if (!Application.isPlaying
                || Instance == null)
                return;

            if (Instance._trackingGameObjects.TryGetValue(guid, out var objectPair) &&
                _saveReferences.TryGetValue(guid, out var saveData))
            {
                for (var i = 0; i < objectPair.Value.Length; i++)
                {
                    objectPair.Value[i].Save(saveData);
                }
            }
        }

        public static bool HasPersistentObject([NotNull] Saveable saveable)
        {
            if (Instance == null || Instance._trackingPersistentGameObjects == null)
                return false;
            return Instance._trackingPersistentGameObjects.ContainsKey(saveable.Guid);
        }

        public static void StopTracking(Saveable savable)
        {
            if (Instance == null || Instance._trackingGameObjects == null)
                return;
            Instance._trackingGameObjects.Remove(savable.Guid);
        }

        /// <summary>
        ///     Adds a persistant Game object. If a persitant game object already exists in the scene this object
        ///     will not be added.
        /// </summary>
        /// <param name="saveable"></param>
        public static void AddPersistantObject(Saveable saveable)
        {
            if (Instance == null)
                return;

            if (Instance._trackingPersistentGameObjects == null)
            {
                Instance._trackingPersistentGameObjects = new SortedDictionary<string, GameObject>();
            }

            if (!Instance._trackingPersistentGameObjects.ContainsKey(saveable.Guid))
                Instance._trackingPersistentGameObjects.Add(saveable.Guid, saveable.gameObject);
        }

        public static void RemovePersistantObject(Saveable saveable)
        {
            if (Instance == null)
                return;
            if (Instance._trackingPersistentGameObjects == null)
                return;
            Instance._trackingPersistentGameObjects.Remove(saveable.Guid);
            if (!Instance._trackingPersistentGameObjects.ContainsKey(saveable.Guid))
                Instance._trackingPersistentGameObjects.Add(saveable.Guid, saveable.gameObject);
        }

        /// <summary>
        /// Gets all the existing ISavebles and set their current values in the scene to the SaveData
        /// </summary>
        public static void SyncSceneObjects(string sceneName)
        {
            foreach (var trackedObject in Instance._trackingGameObjects)
            {
                if (!trackedObject.Value.Key.scene.name.Equals(sceneName))
                {
                    continue;
                }

                var tracked = trackedObject.Value.Value;
                if (_saveReferences.TryGetValue(trackedObject.Key, out var saveData))
                {
                    for (var i = 0; i < tracked.Length; i++)
                    {
                        tracked[i].Save(saveData);
                    }
                }
            }
        }
    }
}
