/*
 * Starts a chapter from the main menu. OnChapterClicked removes the menu's AudioListener, keeps
 * the menu object across scene loads and asks GameLoader to load the chosen scene and chapter. A
 * coroutine then waits for the async load, warms up all shaders and destroys the menu. OnQuit
 * exits the application.
 */
using System.Collections;
using Director.Manuscript;
using Director.Story;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class MainMenuOpenChapter : MonoBehaviour
    {
        public GameObject MainMenu;
        public GameLoader.Chapter LoadChapter = GameLoader.Chapter.None;
        public ManuscriptData Chapter;
        public SceneToLoad LoadScene;


        public void OnChapterClicked()
        {
            var listener = MainMenu.GetComponent<AudioListener>();
            if (listener != null)
            {
                Destroy(listener);
            }
            // Keeps MainMenu alive through the scene loads until LoadLevels destroys it after
            // loading finishes.
            DontDestroyOnLoad(MainMenu);

            GameLoader.LoadLevel(LoadScene, Chapter, LoadChapter);
            StartCoroutine(LoadLevels());

            ToggableGameObject.Clear();
        }

        private IEnumerator LoadLevels()
        {
            yield return GameLoader.LoadScenesAsync();
            Shader.WarmupAllShaders();
            Destroy(MainMenu);
        }

        public void OnQuit()
        {
            Application.Quit();
        }

        public enum SceneToLoad
        {
            All,
            CarDrive,
            CampFire,
            Maze,
            Garden,
            Estate,
            Courtyard,
            Laundry,
            Rootcellar,
            Lake,
            End,
            LoadFromDisk,
        }
    }
}
