/*
 * Registers minimal scenes with the test engine, counts how often each one is built, and drives
 * the game from a clicked main-menu chapter button to check three things: reloading a save from
 * disk, loading every chapter scene, and fast scenes, plus three small helper components. The
 * constructor links the chapter's "Died" event to the load-from-disk node, so a test can start a
 * reload just by running that event. Every scene builder calls Count, which lets assertions tell a
 * fresh build from a reuse.
 */
using System.Collections;
using System.Collections.Generic;
using Director;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Host;
using SaveGame;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // Loading the game from disk (the story's LoadGameStateFromDiskNode and its GameLoaderComponent), the
    // chapter scene lists, fast scenes, toggles, and the small helpers (WaitForMovement, GameObjectFollower, KillAfterTime).
    public class LoadingTests : EngineTest
    {
        /// <summary>
        /// One chapter object is handed to every build of mainScene, so the reloaded story gets the
        /// same chapter data as the first one.
        /// </summary>
        readonly global::Director.Manuscript.ManuscriptData _chapter = Scenes.Chapter("Chapter1", Scenes.Node<StartManuscriptNode>());
        /// <summary>
        /// A scene that was never built has no key here, so indexing it throws instead of giving 0.
        /// </summary>
        readonly Dictionary<string, int> _built = new Dictionary<string, int>();

        public LoadingTests()
        {
            // This link is the only path to the load node in these tests, and the first test takes
            // it with RunEvent("Died").
            _chapter.Connect(Scenes.Node<OnSceneSelectNode>(n => n.EventName = "Died"), Scenes.Node<LoadGameStateFromDiskNode>());
            Scenes.Register();
            // The game scene as far as loading needs it: save game, save icon and the story (its /Director with the scene loader).
            Engine.RegisterScene("mainScene", () =>
            {
                Count("mainScene");
                Scenes.Make("SaveGameManager", null, typeof(SaveGameManager));
                Scenes.Make("SaveIcon", null, typeof(Animation), typeof(SaveIconImage));
                Scenes.Director(Scenes.Make("Camera", null, typeof(Camera)).transform, new[] { _chapter });
            });
            Engine.RegisterScene("garden", () =>
            {
                Count("garden");
                var lamp = Scenes.Make("Lamp", null, typeof(ToggableGameObject));
                lamp.AddComponent<Saveable>().Guid = "lamp";
                // The shed's switcher names the scene "shed", which the first test streams in
                // again at its end.
                Scenes.Make("Shed", null, typeof(FastSceneSwitcher)).GetComponent<FastSceneSwitcher>().SceneName = "shed";
            });
            // A foreach variable is captured fresh on each pass, so each builder counts under its
            // own name.
            foreach (var name in new[] { "maze", "mazeTrees", "LaundryEntrence" }) Engine.RegisterScene(name, () => Count(name));
        }

        /// <summary>
        /// The first build stores 1 and each later build adds 1. For example, garden built for the
        /// new game and again for the reload ends at 2.
        /// </summary>
        void Count(string scene) => _built[scene] = _built.TryGetValue(scene, out var n) ? n + 1 : 1;

        // A chapter button of the main menu, clicked.
        void NewGame(MainMenuOpenChapter.SceneToLoad scenes)
        {
            Engine.Build(() =>
            {
                var menu = Scenes.Make("MainMenu");
                var open = Scenes.Make("Chapter", menu.transform, typeof(Button)).AddComponent<MainMenuOpenChapter>();
                open.MainMenu = menu;
                open.LoadScene = scenes;
                open.Chapter = _chapter;
            });
            // The click handler is called directly instead of through UI input. The following
            // second of running gives the chosen scenes time to load.
            GameObject.Find("/MainMenu/Chapter").GetComponent<MainMenuOpenChapter>().OnChapterClicked();
            Engine.Run(1f);
        }

        [Fact]
        public void TheStoryReloadsTheSavedGameFromDiskWithItsScenesAndStates()
        {
            NewGame(MainMenuOpenChapter.SceneToLoad.Garden);
            var firstStory = Manuscriptor.Instance;
            // The lamp is off when the save is written and switched on afterwards, so only a real
            // restore can turn it off again (checked below).
            ToggableGameObject.FindFirst("/Lamp").SetActive(false);
            SaveGameManager.SaveGame();
            WaitForSave();
            ToggableGameObject.FindFirst("Lamp").SetActive(true);

            Manuscriptor.RunEvent("Died");
            Engine.Frame();
            // One frame after the event, the game is paused and the loader component exists, which
            // shows the load is still in progress.
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Object.FindObjectOfType<GameLoaderComponent>());
            Engine.Run(1f);

            Assert.Equal(1f, Time.timeScale);
            Assert.Null(Object.FindObjectOfType<GameLoaderComponent>());
            Assert.NotSame(firstStory, Manuscriptor.Instance);
            Assert.True(Manuscriptor.WasLoaded);
            Assert.Equal("Chapter1", Manuscriptor.CurrentChapterName);
            // Each scene is built twice: once for the new game and once for the reload.
            Assert.Equal(2, _built["garden"]);
            Assert.Equal(2, _built["mainScene"]);
            var lamps = ToggableGameObject.Find("Lamp");
            Assert.False(Assert.Single(lamps).gameObject.activeSelf);
            // A single music manager shows the reload did not add a second one.
            Assert.Single(Object.FindObjectsOfType<Assets.Scripts.Sound.MusicManager>());
            Assert.True(SceneManager.GetSceneByName("garden").isLoaded);

            // The shed is a fast scene: streaming it in again only switches its objects back on.
            var shed = GameObject.Find("/Shed");
            // The shed is switched off by hand, and LoadScene has to bring the same object back
            // without building it.
            shed.SetActive(false);
            SceneLoader.Instance.LoadScene("shed");
            Assert.True(shed.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheWholeGameLoadsEachOfItsScenesOnce()
        {
            NewGame(MainMenuOpenChapter.SceneToLoad.All);
            Engine.Run(2f);
            Assert.Equal(1f, Time.timeScale);
            // Every scene of the All list is built exactly once within the two seconds.
            Assert.Equal(1, _built["maze"]);
            Assert.Equal(1, _built["mazeTrees"]);
            Assert.Equal(1, _built["LaundryEntrence"]);
        }

        [Fact]
        public void AFollowerKeepsToItsTargetAMoveWaitsUntilCloseAndAnObjectDiesAfterItsLifeTime()
        {
            GameObjectFollower follower = null;
            KillAfterTime mayfly = null;
            Engine.Build(() =>
            {
                follower = Scenes.Make("Glow").AddComponent<GameObjectFollower>();
                follower.ObjectToFollow = Scenes.Make("Wisp");
                mayfly = Scenes.Make("Spark").AddComponent<KillAfterTime>();
                mayfly.LifeTime = 1f;
            });
            // The target is moved, and one frame later the follower is asserted to stand exactly
            // on it.
            follower.ObjectToFollow.transform.position = new Vector3(1f, 2f, 3f);
            Engine.Frame();
            Assert.Equal(new Vector3(1f, 2f, 3f), follower.transform.position);

            bool arrived = false;
            IEnumerator Slide()
            {
                // The coroutine resumes between 0.4 and 0.5 seconds. By then z is above 0.89 but
                // still below 1, so the wait ends when the object is close rather than exactly on
                // the point.
                yield return new WaitForMovement(mayfly.transform, new Vector3(0f, 0f, 1f), 2f);
                arrived = true;
            }
            follower.StartCoroutine(Slide());
            Engine.Run(0.4f);
            Assert.False(arrived);
            Engine.Run(0.1f);
            Assert.True(arrived);
            Assert.True(mayfly.transform.localPosition.z > 0.89f && mayfly.transform.localPosition.z < 1f);
            // A destroyed Unity object compares as false. After about 0.5 s of its 1 s lifetime
            // the spark still exists, and 0.6 s later it is gone.
            Assert.True(mayfly);
            Engine.Run(0.6f);
            Assert.False(mayfly);
        }
    }
}
