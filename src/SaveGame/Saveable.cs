using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.SceneManagement;
using Util;

namespace SaveGame
{
    /// <inheritdoc />
    /// <summary>
    ///     Used to track a gameobject. Provides functionality for registering and deregistering the parent gameobject.
    ///     Also is tracked by the SaveGameManager
    /// </summary>
    [ExecuteInEditMode]
    public class Saveable : MonoBehaviour
    {
        public static string OverrideSaveGuid { get; set; }

        /// <summary>
        /// Determines if an object should be registered in Start or immdiately in OnEnable
        /// </summary>
        public RegisterEvent RegisterOn = RegisterEvent.OnEnable;

        [SerializeField] [HideInInspector] private string _guid;

        [ShowIf("ShowChildId")] [SerializeField]
        private string _childId;

        private SavableUnregister _unregisterHandler;

        public static Dictionary<string, int> _FoundGameInstances = new Dictionary<string, int>();
        public static Dictionary<string, SavableUnregister> _Unregisters = new Dictionary<string, SavableUnregister>();

        public enum RegisterEvent
        {
            OnEnable,
            Start
        }

        public Saveable SavableParent
        {
            get
            {
                var parents = gameObject.ParentList();

                return parents.Reverse().Select(p => p.GetComponent<Saveable>())
                    .FirstOrDefault(p => p != null);
            }
        }

        public string Guid
        {
            get
            {
                if (string.IsNullOrEmpty(_guid))
                {
                    if (SavableParent == null)
                        _guid = OverrideSaveGuid;
                    else
                        return SavableParent.Guid + "_" + _childId;
                }

                return _guid;
            }
            set { _guid = value; }
        }

        public bool ShowChildId => SavableParent != null;

        public string ChildId
        {
            get => _childId;
            set => _childId = value;
        }

        [OnInspectorGUI]
        private void MyInspectorGUI() { }

        private void Awake()
        {
            if (!Application.isPlaying
            )
            {
                if (gameObject.scene.name != null)
                {
                    if (!_Unregisters.TryGetValue(gameObject.scene.name, out _unregisterHandler) ||
                        _unregisterHandler == null)
                    {
                        var environmentSettings = new GameObject();
                        SceneManager.MoveGameObjectToScene(environmentSettings, gameObject.scene);
                        environmentSettings.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave;
                        environmentSettings.name = "SavableUnregister";
                        _unregisterHandler = environmentSettings.AddComponent<SavableUnregister>();
                        _Unregisters[gameObject.scene.name] = _unregisterHandler;
                    }

                    RegenerateGuidEditor();
                }
            }
        }

        public void OnEnable()
        {
            if (RegisterOn == RegisterEvent.OnEnable ||
                !Application.isPlaying)
            {
                RegisterGameObject(gameObject);
            }
        }

        public void Start()
        {
            if (RegisterOn == RegisterEvent.Start
                && Application.isPlaying)
            {
                RegisterGameObject(gameObject);
            }
        }

        public void OnDisable()
        {
            SaveGameManager.SaveInstance(Guid);
            if (!SaveGameManager.HasPersistentObject(this))
            {
                DeregisterGameObject(gameObject);
            }
        }

        public void OnDestroy()
        {
            OnDisable();
            if (_guid != null)
                _FoundGameInstances.Remove(_guid);
        }

        public void RegisterGameObject(GameObject gameObject)
        {
            if (Application.isPlaying)
            {
                var parent = SavableParent;
                if (string.IsNullOrEmpty(Guid) && parent == null)
                {
                    Guid = OverrideSaveGuid;
                }

                SaveGameManager.RegisterSavableComponents(Guid, gameObject,
                    GetComponents<ISaveble>());
            }
        }

        public void RegenerateGuidEditor()
        {
        }

        public void DeregisterGameObject(GameObject gameObject)
        {
            if (Application.isPlaying)
            {
                SaveGameManager.DeregisterGameObject(Guid, gameObject);
            }
        }

        public void ResetGuidPrefab()
        {
            if (_guid != string.Empty)
                _guid = string.Empty;
        }


#if UNITY_EDITOR
        [UnityEditor.MenuItem("CONTEXT/Saveable/Reset Saveable GUID")]
        private static void ResetSaveable(MenuCommand menuCommand)
        {
            var saveable = menuCommand.context as Saveable;

            saveable.ResetGuidPrefab();

            var prefab = PrefabUtility.GetCorrespondingObjectFromSource(saveable.gameObject);
            var prefabPath = AssetDatabase.GetAssetPath(prefab);
            if (string.IsNullOrEmpty(prefabPath))
                return;
            var selectedGameobject = AssetDatabase.LoadAssetAtPath(prefabPath, typeof(GameObject));
            var instancedGameObject = selectedGameobject as GameObject;
            instancedGameObject.GetComponent<Saveable>()._guid = string.Empty;
        }
#endif

#if UNITY_EDITOR
        [CustomEditor(typeof(Saveable), true)]
        public class Inspector : Editor { }
#endif
    }
}
