using Game;
using Sirenix.OdinInspector;
using UnityEngine;

namespace SaveGame
{
    [RequireComponent(typeof(Saveable))]
    public class PersitantGameObject : SerializedMonoBehaviour, ISaveble
    {
        [HideInInspector]
        public string _prefabId;

        private bool _foundPersistantInstance;

        public string PrefabId => _prefabId;

        public void OnDestroy()
        {
            var saveable = GetComponent<Saveable>();
            if (saveable)
            {
                SaveGameManager.RemovePersistantObject(saveable);
            }
        }

        public void OnEnable()
        {
            if (!string.IsNullOrEmpty(Saveable.OverrideSaveGuid))
            {
                var saveable = GetComponent<Saveable>();
                saveable.RegisterOn = Saveable.RegisterEvent.Start;
                return;
            }

            if (!Application.isPlaying)
                return;

            var saveable2 = GetComponent<Saveable>();
            if (SaveGameManager.HasPersistentObject(saveable2))
            {
                _foundPersistantInstance = true;
                Destroy(gameObject);
                return;
            }

            transform.parent = SaveGameManager.ParentObject;

            var pickupables = GetComponentsInChildren<IPickupable>();
            foreach (IPickupable pickupable in pickupables)
            {
                pickupable.SleepPhysics();
            }

            gameObject.hideFlags = HideFlags.DontSave;

            SaveGameManager.AddPersistantObject(saveable2);
        }

        [OnInspectorGUI]
        private void MyInspectorGUI() { }

        public void Load(SaveData saveData)
        {
            transform.position = saveData.GetVector3("PersitantGameObject_Position", transform.position);
            transform.rotation = saveData.GetQuaternion("PersitantGameObject_Rotation", transform.rotation);
            transform.localScale = saveData.GetVector3("PersitantGameObject_LocalScale", transform.localScale);
        }

        public void Save(SaveData saveData)
        {
            if (_foundPersistantInstance)
                return;

            saveData.Put("PersitantGameObject_Position", transform.position);
            saveData.Put("PersitantGameObject_Rotation", transform.rotation);
            saveData.Put("PersitantGameObject_LocalScale", transform.localScale);
            saveData.Prefab = _prefabId;
        }

#if UNITY_EDITOR
        [UnityEditor.MenuItem("CONTEXT/PersitantGameObject/Reset Prefab ID")]
        static void ResetPrefabId(UnityEditor.MenuCommand command)
        {
            var component = command.context as PersitantGameObject;
            component._prefabId = component.name;
            var prefab = UnityEditor.PrefabUtility.GetCorrespondingObjectFromSource(component.gameObject);
            var prefabAssetPath = UnityEditor.AssetDatabase.GetAssetPath(prefab);

            var prefabObject = UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>(prefabAssetPath);
            if (!prefabObject) return;

            PersitantGameObject instanceComponent = prefabObject.GetComponent<PersitantGameObject>();
            instanceComponent._prefabId = component.name;
            UnityEditor.EditorUtility.SetDirty(instanceComponent);

            Debug.Log("Prefab ID Reset");
        }
#endif

#if UNITY_EDITOR
        [UnityEditor.CustomEditor(typeof(PersitantGameObject), true)]
        public class Inspector : UnityEditor.Editor
        {
            public override void OnInspectorGUI()
            {
                var test = (PersitantGameObject) target;
                if (string.IsNullOrEmpty(test._prefabId))
                {
                    test._prefabId = test.name;
                }
            }
        }
#endif
    }
}
