/*
 * Keeps a static registry of toggleable objects, each found by its name or its full hierarchy
 * path, so other code can look them up and switch them on or off. Objects register on enable
 * unless they carry a Saveable component, and also on Load and SetActive; only a registration from
 * OnEnable applies EnableOnStart. Load applies the saved active state only once, and after a load
 * or an explicit SetActive later loads keep the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public class ToggableGameObject : MonoBehaviour, ISaveble
    {
        public bool EnableOnStart = true;
        
        /// <summary>
        /// Static, so it outlives scenes; entries leave on destroy, per scene, or all at once.
        /// </summary>
        private static List<ToggableGameObject> _toggableGameObjects = new List<ToggableGameObject>();
        private bool _loadedOnce;

        private string _startPath;

        public static ToggableGameObject FindFirst(string name)
        {
            // Matches the object name or the recorded path, e.g. "/World/Door" for Door under
            // World.
            return _toggableGameObjects.Find(p => p.name.Equals(name) || p._startPath.Equals(name));
        }
        
        public static ToggableGameObject[] Find(string name)
        {
            return _toggableGameObjects.Where(p => p.name.Equals(name) || p._startPath.Equals(name)).ToArray();
        }

        public static void RemoveToggablesFromScene(Scene scene)
        {
            _toggableGameObjects.RemoveAll(p => p.gameObject.scene == scene);
        }

        public static void Clear()
        {
            _toggableGameObjects.Clear();
        }

        private void OnEnable()
        {
            // With a Saveable present, registration waits for Load or SetActive.
            if (GetComponent<Saveable>())
            {
                return;
            }
            
            if (AddToToggableList())
            {
                gameObject.SetActive(EnableOnStart);
            }
        }

        private bool AddToToggableList()
        {

            // Stops a second pass, since _startPath is built by appending and would otherwise hold
            // the path twice.
            if (_toggableGameObjects.Contains(this))
            {
                return false;
            }

            List<Transform> pTree = new List<Transform>(10);
            for (Transform current = transform.parent; current != null; current = current.parent)
            {
                pTree.Add(current);
            }

            // The walk collects child to root; reversing puts the root first, e.g. World, Props,
            // Door gives "/World/Props/Door".
            pTree.Reverse();
            pTree.Add(transform);
            foreach (Transform pNode in pTree)
            {
                _startPath += "/" + pNode.name;
            }

            _toggableGameObjects.Add(this);
            return true;
        }

        private void OnDestroy()
        {
            _toggableGameObjects.Remove(this);
        }

        public void Save(SaveData saveData)
        {
            // Unregistered objects write nothing.
            if (!_toggableGameObjects.Contains(this))
            {
                return;
            }

            saveData.Put("ToggableGameObject_Enabled", gameObject.activeSelf);
        }

        public void Load(SaveData saveData)
        {
            AddToToggableList();

            // The first load reads the saved state, defaulting to EnableOnStart; once loaded or
            // set explicitly, later loads keep activeSelf.
            bool wasEnabled = !_loadedOnce ? saveData.GetBool("ToggableGameObject_Enabled", EnableOnStart) : gameObject.activeSelf;
            EnableOnStart = wasEnabled;
                gameObject.SetActive(wasEnabled);

            _loadedOnce = true;
        }
        
        public void SetActive(bool active)
        {
            AddToToggableList();
            // Marks the object as loaded, so a later Load keeps this explicit state.
            _loadedOnce = true;
            gameObject.SetActive(active);
        }
    }
}
