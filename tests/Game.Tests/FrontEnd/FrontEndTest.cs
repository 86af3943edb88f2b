// The base of the front end's tests: the program as the README starts it (the host's scenes registered, "mainMenu"
// loaded), its steps taken the host's own way (Host.Program.Do: click, set, press, hold), a new game started from
// the menu with a chapter of the test's, and the static state of a fresh start.
using System;
using Director;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Scenes = Host.Scenes;

namespace Game.Tests.FrontEnd
{
    public abstract class FrontEndTest : EngineTest, IDisposable
    {
        protected const string StartPage = "/MainMenu/StartInMenu/", OptionsPage = "/MainMenu/Options/";
        protected const string ChapterList = "/MainMenu/Chapters/List/Viewport/Content/Row/";

        protected FrontEndTest()
        {
            Debug.isDebugBuild = false;
        }

        public new virtual void Dispose()
        {
            Debug.isDebugBuild = false;
            base.Dispose();
        }

        /// <summary>Starts the program and runs 0.6 s; past the welcome page of a first launch unless asked to stay.</summary>
        public static void Launch(bool stayOnWelcome = false)
        {
            Scenes.Register();
            SceneManager.LoadScene("mainMenu");
            Run(0.6f);
            if (!stayOnWelcome && Active("/MainMenu/WelcomeMenu")) Do("click", "/MainMenu/WelcomeMenu/Ok");
        }

        /// <summary>Launches, clicks New Game with this chapter as the game's first (its name is "Chapter1") and runs 1 s.</summary>
        public static void NewGame(ManuscriptData chapter = null)
        {
            Launch();
            if (chapter != null) Engine.RegisterScene("mainScene", () => Scenes.MainScene(new[] { chapter }));
            Do("click", StartPage + "NewGame");
            Run(1f);
        }

        /// <summary>Takes a step as the program does (e.g. "click", path), then runs a frame.</summary>
        protected static string Do(params string[] step)
        {
            var said = Host.Program.Do(step);
            Engine.Frame();
            return said;
        }

        protected static T At<T>(string path) => GameObject.Find(path).GetComponent<T>();
        protected static bool Active(string path) => GameObject.Find(path) != null;

        protected static ManuscriptData Chapter() => Scenes.Chapter("Chapter1", Scenes.Node<StartManuscriptNode>());
        protected static OnSceneSelectNode On(string eventName) => Scenes.Node<OnSceneSelectNode>(n => n.EventName = eventName);
        protected static SetFlagsNode SetFlag(string flag) => Scenes.Node<SetFlagsNode>(n => n.SetFlagNodes.Add(new SetFlagInfo { Flag = flag }));
    }
}
