/*
 * Registers itself with the SceneLoader singleton each time it is enabled, offering its SceneName.
 */
using Director;
using UnityEngine;

namespace Game
{
    public class FastSceneSwitcher : MonoBehaviour 
    {
        public string SceneName;

        public void OnEnable()
        {
            SceneLoader.Instance.RegisterFastScene(this);
        }
    }
}
