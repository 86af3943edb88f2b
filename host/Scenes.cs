// What the first scenes hold, as Unity would load them from the scene files: the objects, their components and
// the values set on them in the inspector. The game's own classes do the rest once the engine runs them.
using System;
using System.Linq;
using Game;
using Game.Options;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("mainMenu", MainMenu);
            Engine.RegisterScene("eventSystem", EventSystemScene);
            Engine.RegisterScene("soundEngines", SoundEngines);
        }

        public static GameObject Make(string name, Transform parent = null, params Type[] components)
        {
            var g = new GameObject(name, components);
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        static void MainMenu()
        {
            Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = new AudioMixer();
            var menu = Make("MainMenu", null, typeof(Canvas), typeof(AudioListener));
            var mainMenu = menu.AddComponent<UI.MainMenu>();
            mainMenu.StartInMenu = Make("StartInMenu", menu.transform).transform;
            mainMenu.WelcomeMenu = Make("WelcomeMenu", menu.transform).transform;
            mainMenu.DarkBackgroundImage = Make("DarkBackgroundImage", menu.transform, typeof(Image)).transform;
            mainMenu.BackgroundImage = Make("BackgroundImage", menu.transform, typeof(Image)).transform;
            mainMenu.InputBlocker = Make("InputBlocker", menu.transform).transform;
            mainMenu.OnClickSoundEvent = new SoundEvent { EventName = "UI/Click" };

            var start = mainMenu.StartInMenu;
            Make("Continue", start, typeof(Button), typeof(RemoveIfNoSaveGame));
            var chapter = Make("NewGame", start, typeof(Button)).AddComponent<MainMenuOpenChapter>();
            chapter.MainMenu = menu;
            chapter.LoadScene = MainMenuOpenChapter.SceneToLoad.All;
            Make("Version", start, typeof(Text), typeof(ShowVersionText));
            Make("Quit", start, typeof(Button));

            Make("InputManager").AddComponent<Util.InputManager>().IsMainMenu = true;
        }

        static void EventSystemScene()
        {
            Make("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
            Make("Rewired Input Manager", null, typeof(Rewired.InputManager));
            Make("LRInput", null, typeof(LRInput));
        }

        static void SoundEngines()
        {
            Make("AudioManager").AddComponent<AudioManager>().MasterMixer = new AudioMixer();
            Make("MusicManager", null, typeof(Assets.Scripts.Sound.MusicManager));
        }

        /// <summary>Prints what the loaded scenes show: each scene's active objects, and those kept across loads.</summary>
        public static void Report()
        {
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).ToList();
            var kept = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.scene.name == "DontDestroyOnLoad");
            if (kept != null) scenes.Add(kept.gameObject.scene);
            foreach (var scene in scenes)
            {
                Console.WriteLine($"Scene '{scene.name}':");
                foreach (var root in scene.GetRootGameObjects()) Print(root.transform, "  ");
            }
        }

        static void Print(Transform t, string indent)
        {
            if (!t.gameObject.activeSelf) return;
            var parts = t.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name);
            Console.WriteLine($"{indent}{t.name} [{string.Join(", ", parts)}]");
            foreach (Transform child in t) Print(child, indent + "  ");
        }
    }
}
