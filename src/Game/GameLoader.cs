/*
 * Loads the game's scenes in two calls that share static state: LoadLevel records what to load and
 * freezes time, then LoadScenesAsync, run as a coroutine, builds the scene set and loads it.
 * LoadScenesAsync loads mainScene alone, adds eventSystem, adds soundEngines when no root
 * MusicManager exists, and resets SceneLoader and ToggableGameObject. The scenes to add come from
 * the save's stored list when loading from disk, or otherwise from the common scenes plus the
 * chapter's groups. They load additively one at a time, and time returns to full speed at the end.
 */
using Director;
using Director.Manuscript;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    public static class GameLoader
    {
        public enum Chapter { LowerGarden, UppderGarden, Attic, Rootcellar, Laundry, Basement, Lake1, Investigation, Lake2, Well, Dream, None }

        private static MainMenuOpenChapter.SceneToLoad _loadScene;
        private static Chapter _loadChapter;

        /// <summary>
        /// A non-null manuscript means a new game from that manuscript: its start node runs, its
        /// name becomes the start chapter and the save is cleared. With null, which is what
        /// GameLoaderComponent passes, the save is kept.
        /// </summary>
        public static void LoadLevel(MainMenuOpenChapter.SceneToLoad loadScene, ManuscriptData manuscript, Chapter chapter = Chapter.None)
        {
            Manuscriptor.RunStartNode = manuscript != null;
            _loadScene = loadScene;
            // Time stays frozen until LoadScenesAsync finishes.
            Time.timeScale = 0f;
            _loadChapter = chapter;
            if (manuscript != null)
            {
                Manuscriptor.OverrideStartChapterName = manuscript.name;
                SaveGame.SaveGameManager.ClearSave();
            }
        }

        public static System.Collections.IEnumerator LoadScenesAsync()
        {
            if (_loadScene == MainMenuOpenChapter.SceneToLoad.LoadFromDisk)
            {
                SaveGame.SaveGameManager.LoadGame(_loadChapter);
            }

            // LoadScene in single mode replaces every open scene, so anything meant to survive
            // must be marked DontDestroyOnLoad.
            SceneManager.LoadScene("mainScene");
            SceneManager.LoadScene("eventSystem", LoadSceneMode.Additive);

            if (!GameObject.Find("/MusicManager"))
            {
                SceneManager.LoadScene("soundEngines", LoadSceneMode.Additive);
            }

            // Registries are reset after the new mainScene is requested and before any gameplay
            // scene is added.
            SceneLoader.ResetLoadedScenes();
            ToggableGameObject.Clear();

            ExtraScenesToLoad();

            List<string> scenesToAdd = new List<string>();
            if (_loadScene == MainMenuOpenChapter.SceneToLoad.LoadFromDisk)
            {
                SaveGame.SaveGameManager.LoadGame(_loadChapter);
                Manuscriptor.WasLoaded = true;
                Manuscriptor.OverrideStartChapterName = SaveGame.SaveGameManager.GetGlobalString("SaveInfo", "Chapter");
                // Scene names are stored joined by ';'. A value such as "lake;lakeGameplay;"
                // splits into three entries, and StartLoadScene skips the empty last one.
                string[] scenes = SaveGame.SaveGameManager.GetGlobalString("SaveInfo", "Scenes").Split(';');
                scenesToAdd.AddRange(scenes);
            }
            else
            {
                scenesToAdd.AddRange(CommonScenes);
                Manuscriptor.WasLoaded = false;
                string[] extraScenes = ExtraScenesToLoad();
                scenesToAdd.AddRange(extraScenes);
            }

            // Stepping the inner iterator by hand and yielding null after each step runs it inside
            // the caller's coroutine, one frame per step.
            System.Collections.IEnumerator loader = StartLoadScene(scenesToAdd.ToArray());
            while (loader.MoveNext())
            {
                yield return null;
            }

            Time.timeScale = 1.0f;
        }

        /// <summary>
        /// Each scene finishes loading before the next one starts, and is registered with
        /// SceneLoader only once it is done.
        /// </summary>
        private static System.Collections.IEnumerator StartLoadScene(IEnumerable<string> sceneNames)
        {
            foreach (string sceneName in sceneNames)
            {
                if (string.IsNullOrEmpty(sceneName))
                {
                    continue;
                }
                AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                while (!operation.isDone)
                {
                    yield return null;
                }
                SceneLoader.AddLoadedScene(sceneName);
            }
        }

        /// <summary>
        /// Chapter groups overlap, so some choices combine groups: Courtyard adds the estate scenes
        /// and Rootcellar adds the courtyard ones. All joins every group except End and removes
        /// repeats such as maze, mazeTrees and LaundryEntrence. Values with no case, LoadFromDisk
        /// among them, give an empty array.
        /// </summary>
        private static string[] ExtraScenesToLoad()
        {
            switch (_loadScene)
            {
                case MainMenuOpenChapter.SceneToLoad.All:
                    return CarDriveScenes.
                        Concat(CampfireScenes).
                        Concat(MazeScenes).
                        Concat(GardenScenes).
                        Concat(EstateScenes).
                        Concat(CourtyardScenes).
                        Concat(LaundryScenes).
                        Concat(RootCellarScenes).
                        Concat(LakeScenes).
                        Distinct().
                        ToArray();
                case MainMenuOpenChapter.SceneToLoad.CarDrive:
                    return CarDriveScenes;
                case MainMenuOpenChapter.SceneToLoad.CampFire:
                    return CampfireScenes;
                case MainMenuOpenChapter.SceneToLoad.Maze:
                    return MazeScenes;
                case MainMenuOpenChapter.SceneToLoad.Garden:
                    return GardenScenes;
                case MainMenuOpenChapter.SceneToLoad.Estate:
                    return EstateScenes;
                case MainMenuOpenChapter.SceneToLoad.Courtyard:
                    return EstateScenes.Concat(CourtyardScenes).ToArray();
                case MainMenuOpenChapter.SceneToLoad.Laundry:
                    return LaundryScenes;
                case MainMenuOpenChapter.SceneToLoad.Rootcellar:
                    return RootCellarScenes.Concat(CourtyardScenes).ToArray();
                case MainMenuOpenChapter.SceneToLoad.Lake:
                    return LakeScenes;
                case MainMenuOpenChapter.SceneToLoad.End:
                    return EndScenes;
            }
            return new string[0];
        }

        #region Scene Lists

        /// <summary>
        /// Each list getter builds a new array on every call, so a caller can change the result
        /// without affecting later calls.
        /// </summary>
        private static string[] CommonScenes
        {
            get
            {
                return new string[]{
                "reflectionProbes",
                "terrain",
                "soundEffects",
                "water",
                "sceneTriggers"};
            }
        }

        private static string[] GardenScenes
        {
            get
            {
                return new string[]{
                "garden",
                "gardenGameplay",
                "soundEffectsGarden",
                "mazeTrees",     // in garden
                "maze"};
            }
        }

        private static string[] CarDriveScenes
        {
            get
            {
                return new string[]{
                "carDrive",
                "car"};
            }
        }

        private static string[] LakeScenes
        {
            get
            {
                return new string[]{
                "lake",
                "lakeGameplay",
                "soundEffectsLake"};
            }
        }

        private static string[] RootCellarScenes
        {
            get
            {
                return new string[]{
                "rootCellar",
                "rootCellarGameplay",
                "soundEffectsRootCellar"};
            }
        }

        private static string[] EstateScenes
        {
            get
            {
                return new string[]{
                "estate",
                "estateGameplay",
                "estateInterior",
                "soundEffectsEstate",
                "estateExterior"};
            }
        }

        private static string[] CourtyardScenes
        {
            get
            {
                return new string[]{
                "courtyard",
                "courtyardGameplay",
                "LaundryEntrence",
                "soundEffectsCourtyard"};
            }
        }

        private static string[] MazeScenes
        {
            get
            {
                return new string[]{
                "maze",
                "mazeTrees",
                "mazePhysics",
                "soundEffectsMaze"};
            }
        }

        private static string[] CampfireScenes
        {
            get
            {
                return new string[]{
                "campFire",
                "campFireGameplay",
                "campFirePhysics",
                "soundEffectsCampfire"};
            }
        }

        private static string[] LaundryScenes
        {
            get
            {
                return new string[]{
                "Laundry",
                "LaundryGameplay",
                "LaundryEntrence",
                "soundEffectsLaundry"};
            }
        }

        private static string[] EndScenes
        {
            get
            {
                return new string[]{
                "theEnd",
                "theEndGameplay",
                "soundEffectsTheEnd"};
            }
        }

        #endregion
    }
}
