/*
 * Loads the saved game as soon as it is enabled, survives the scene swap through DontDestroyOnLoad
 * so its coroutine can finish, and then destroys itself.
 */
using UI;
using UnityEngine;

namespace Game
{
    public class GameLoaderComponent : MonoBehaviour 
    {
        public void OnEnable()
        {
            Object.DontDestroyOnLoad(gameObject);
            StartCoroutine(LoadGame());
        }

        private System.Collections.IEnumerator LoadGame()
        {
            GameLoader.LoadLevel(MainMenuOpenChapter.SceneToLoad.LoadFromDisk, null);
            yield return GameLoader.LoadScenesAsync();
            Object.Destroy(gameObject);
        }
    }
}
