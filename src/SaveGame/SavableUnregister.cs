/*
 * Keeps the guid strings passed to Register and, when disabled, removes each one from
 * Saveable._FoundGameInstances and drops this scene's entry from Saveable._Unregisters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SaveGame
{
    [ExecuteInEditMode]
    public class SavableUnregister : MonoBehaviour
    {
        private List<string> _unregisterComponents;

        private bool _isQuiting;

        public void OnDisable()
        {
            if (_unregisterComponents != null)
            {
                foreach (var unregisterComponent in _unregisterComponents)
                {
                    Saveable._FoundGameInstances.Remove(unregisterComponent);
                }
            }

            // Set before the scene entry is removed so that any Register call after teardown
            // starts is ignored and nothing is added to a list that was already cleared.
            _isQuiting = true;
            if (gameObject.scene.name != null)
                Saveable._Unregisters.Remove(gameObject.scene.name);
        }

        public void Register(string guidStringValue)
        {
            if (_isQuiting) return;

            if (_unregisterComponents == null)
            {
                _unregisterComponents = new List<string>();
            }

            _unregisterComponents.Add(guidStringValue);
        }
    }
}
