/*
 * Saves and restores local position, rotation and scale, plus the sleep state of an attached
 * Rigidbody if there is one.
 */
using UnityEngine;

namespace SaveGame.HelperComponents
{
    [RequireComponent(typeof(Saveable))]
    public class SaveableLocalTransform : MonoBehaviour, ISaveble
    {
        private Rigidbody _rigidBody;

        void OnEnable()
        {
            _rigidBody = GetComponent<Rigidbody>();
        }

        public void Save(SaveData saveData)
        {
            // These are local values, so the restored pose is relative to whatever parent the
            // object has on load.
            saveData.Put("SaveableLocalTransform_LocalPosition", transform.localPosition);
            saveData.Put("SaveableLocalTransform_LocalRotation", transform.localRotation);
            saveData.Put("SaveableLocalTransform_LocalScale", transform.localScale);
            if (_rigidBody != null)
            {
                saveData.Put("SaveableLocalTransform_IsSleeping", _rigidBody.IsSleeping());
            }
            
        }

        public void Load(SaveData saveData)
        {
            // Each missing key leaves that value unchanged.
            transform.localPosition = saveData.GetVector3("SaveableLocalTransform_LocalPosition",
                                                             transform.localPosition);
            transform.localRotation = saveData.GetQuaternion("SaveableLocalTransform_LocalRotation",
                                                                transform.localRotation);

            transform.localScale = saveData.GetVector3("SaveableLocalTransform_LocalScale",
                                                          transform.localScale);
            // Fetched again because Load may run before OnEnable.
            _rigidBody = GetComponent<Rigidbody>();
            if (_rigidBody != null)
            {
                // Without a saved flag the body's current state is the default, so nothing
                // changes. Sleep is only called on an awake body, while a saved awake flag always
                // calls WakeUp.
                bool sleep = saveData.GetBool("SaveableLocalTransform_IsSleeping", _rigidBody.IsSleeping());
                if (sleep)
                {
                    if (!_rigidBody.IsSleeping())
                    {
                        _rigidBody.Sleep();
                    }
                }
                else
                {
                    _rigidBody.WakeUp();
                }
            }
        }
    }
}
