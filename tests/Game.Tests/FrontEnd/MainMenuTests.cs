// The main menu from the program's start: its pages, what it greys or hides, and the games it starts (new, continued,
// from a chapter's start save) through GameLoader.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Director;
using Director.Manuscript.Events;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Host;
using Scenes = Host.Scenes;

namespace Game.Tests.FrontEnd
{
    public class MainMenuTests : FrontEndTest
    {
        /// <summary>
        /// Every scene load this test sees, with its mode and the frame it came on. The handler is
        /// attached in the constructor and detached in Dispose, since SceneManager.sceneLoaded is a
        /// static event that would otherwise keep filling this list in later tests.
        /// </summary>
        readonly List<(string name, LoadSceneMode mode, int frame)> _loads = new List<(string, LoadSceneMode, int)>();

        public MainMenuTests() => SceneManager.sceneLoaded += Loaded;
        void Loaded(Scene scene, LoadSceneMode mode) => _loads.Add((scene.name, mode, Time.frameCount));
        public override void Dispose()
        {
            SceneManager.sceneLoaded -= Loaded;
            base.Dispose();
        }

        /// <summary>
        /// Buttons under the chapter list in child order, so Take(3) gives the first three
        /// chapters.
        /// </summary>
        static Button[] ChapterButtons => GameObject.Find("/MainMenu/Chapters/List").GetComponentsInChildren<Button>();

        [Fact]
        public void TheFirstLaunchIsWelcomedThenTheStartPageShowsTheVersionGreysWhatCannotBeUsedAndQuits()
        {
            // The data folder is new and holds no save file, so the welcome page is shown in place
            // of the start page, with no input blocker.
            Launch(stayOnWelcome: true);
            Assert.True(Active("/MainMenu/WelcomeMenu"));
            Assert.False(Active("/MainMenu/StartInMenu"));
            Assert.False(Active("/MainMenu/InputBlocker"));
            Do("click", "/MainMenu/WelcomeMenu/Ok");
            Assert.False(Active("/MainMenu/WelcomeMenu"));
            Assert.Equal("Version 1.4.1486", At<Text>(StartPage + "Version").text);
            // Without a save, Continue is greyed, and clicking it leaves the menu as it was.
            Assert.False(At<Button>(StartPage + "Continue").interactable);
            Do("click", StartPage + "Continue");
            // Outside a developer build, holding F8 shows neither the area buttons' labels nor
            // their title, and the Garden button stays disabled.
            Do("hold", "F8");
            Run(0.2f);
            Assert.False(At<Button>(StartPage + "SceneSelect/Garden").enabled);
            Assert.False(Active(StartPage + "SceneSelect/Garden/Label"));
            Assert.False(Active(StartPage + "SceneSelect/Title"));
            Do("click", StartPage + "Chapters");
            // Without a save, only the first chapter is open.
            Assert.Equal(new[] { true, false, false }, ChapterButtons.Take(3).Select(b => b.interactable));
            // Launching loads exactly these three scenes, in this order.
            Assert.Equal(new[] { "mainMenu", "eventSystem", "soundEngines" }, _loads.Select(l => l.name));

            // Reset ends the running program but keeps the data folder, so the save file written
            // next is found by the second launch, which then skips the welcome page and enables
            // Continue.
            Engine.Reset();
            File.WriteAllText(SaveGameManager.SavePath, "{}");
            Launch(stayOnWelcome: true);
            Assert.False(Active("/MainMenu/WelcomeMenu"));
            Assert.True(At<Button>(StartPage + "Continue").interactable);
            Do("click", StartPage + "Quit");
            Assert.True(Engine.QuitRequested);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DevelopersHaveEveryChapterAndSeeTheAreaButtonsWhileF8IsHeld()
        {
            // FrontEndTest turns this flag off again both when it is built and in Dispose.
            Debug.isDebugBuild = true;
            Launch();
            var garden = At<Button>(StartPage + "SceneSelect/Garden");
            Assert.False(garden.enabled);
            Do("hold", "F8");
            Assert.True(garden.enabled);
            Assert.True(Active(StartPage + "SceneSelect/Garden/Label") && Active(StartPage + "SceneSelect/Title"));
            // Releasing F8 directly and running one frame hides the area buttons again.
            Input.SetKey(KeyCode.F8, false);
            Engine.Frame();
            Assert.False(garden.enabled || Active(StartPage + "SceneSelect/Title"));
            Do("click", StartPage + "Chapters");
            // In a developer build every chapter button is open, with no save at all.
            Assert.All(ChapterButtons, b => Assert.True(b.interactable));
        }

        [Fact]
        public void NewGameLoadsTheGameAndEveryChapterSceneOneAtATimeThenRunsTheChaptersStart()
        {
            var chapter = Chapter();
            chapter.Connect(chapter.Nodes[0], SetFlag("started"));
            Launch();
            Engine.RegisterScene("mainScene", () => Scenes.MainScene(new[] { chapter }));
            // A stale chapter from an earlier game is left in the save info, and New Game must
            // clear it to an empty string.
            SaveGameManager.SetGlobalString("SaveInfo", "Chapter", "Old/Start");
            Do("click", StartPage + "NewGame");
            // Within the click's frame the menu has already lost its AudioListener and time is
            // stopped.
            Assert.Null(At<AudioListener>("/MainMenu"));
            Assert.Equal(0f, Time.timeScale);
            Run(1f);

            // The menu's own loads come before mainScene and are skipped.
            var loads = _loads.SkipWhile(l => l.name != "mainScene").ToList();
            // mainScene replaces the menu in Single mode, and the scenes after it are added to it.
            Assert.Equal(LoadSceneMode.Single, loads[0].mode);
            Assert.Equal(new[] { "mainScene", "eventSystem", "reflectionProbes", "terrain", "soundEffects", "water", "sceneTriggers", "carDrive" },
                loads.Take(8).Select(l => l.name));
            Assert.Equal("soundEffectsLake", loads.Last().name);
            // Zip pairs each load from the third on with the next one, so from there on each load
            // lands on a later frame than the one before; the first three may share frames.
            Assert.True(loads.Skip(2).Zip(loads.Skip(3), (a, b) => b.frame > a.frame).All(later => later));
            // Once the loads are done, time runs again, the menu is gone and a player exists.
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Active("/MainMenu"));
            Assert.NotNull(GameObject.FindWithTag("Player"));
            // The sun shafts effect on the player's camera gets its shader by this name.
            Assert.Equal("Hidden/SunShaftsComposite", At<UnityStandardAssets.ImageEffects.SunShafts>("/Player/Waist/Camera").sunShaftsShader.name);
            Assert.Equal("Chapter1", Manuscriptor.CurrentChapterName);
            Assert.True(Manuscriptor.GetFlag("started"));
            Assert.Equal("", SaveGameManager.GetGlobalString("SaveInfo", "Chapter"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AStepsValueIsTakenEvenWhereItsPathFindsNothing()
        {
            // Program.Main takes the steps as arguments and returns 0. The options page is not
            // active then, so the set step finds nothing. The test passes only if its value 0.5 is
            // still consumed, leaving click to be read as the next step and to pass the welcome
            // page.
            Assert.Equal(0, Program.Main(new[] { "30", "set", OptionsPage + "MasterVolume", "0.5", "click", "/MainMenu/WelcomeMenu/Ok", "10" }));
            Assert.True(Active("/MainMenu/StartInMenu"));
            Assert.False(Active("/MainMenu/WelcomeMenu"));
        }

        [Fact]
        public void ContinueRestoresTheSavedGameWithoutRunningTheChaptersStartAgain()
        {
            var chapter = Chapter();
            chapter.Connect(chapter.Nodes[0], SetFlag("started"));
            NewGame(chapter);
            // The saved game differs from a new one: player at (3, 0, 4), started cleared and
            // gateOpen set.
            GameObject.FindWithTag("Player").transform.position = new Vector3(3f, 0f, 4f);
            Manuscriptor.SetFlag("started", false);
            Manuscriptor.SetFlag("gateOpen", true);
            SaveGameManager.SaveGame();
            // The save file is written on a worker thread, so the test waits for it in real time.
            WaitForSave();

            // Reset and ClearSave drop everything held in memory, so Continue has only the file to
            // go by.
            Engine.Reset();
            SaveGameManager.ClearSave();
            _loads.Clear();
            Launch();
            Engine.RegisterScene("mainScene", () => Scenes.MainScene(new[] { chapter }));
            Do("click", StartPage + "Continue");
            Run(1f);
            Assert.True(Manuscriptor.WasLoaded);
            Assert.True(Manuscriptor.GetFlag("gateOpen"));
            // started stays false, because the chapter's start node, which sets it, does not run
            // on a restore.
            Assert.False(Manuscriptor.GetFlag("started"));
            // The player comes back within 0.01 of where it was saved.
            Assert.True(Vector3.Distance(new Vector3(3f, 0f, 4f), GameObject.FindWithTag("Player").transform.position) < 0.01f);
            // A continued game also loads the last scene that a new game loads.
            Assert.Contains(_loads, l => l.name == "soundEffectsLake");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AChapterButtonLoadsTheChaptersShippedStartSave()
        {
            Launch();
            Do("click", StartPage + "Chapters");
            Do("click", ChapterList + "LowerGarden");
            Run(1f);
            // The chapter's save is loaded into mainScene, marked as loaded, and its chapter is
            // Chapter1.
            Assert.Equal("mainScene", SceneManager.GetActiveScene().name);
            Assert.True(Manuscriptor.WasLoaded);
            Assert.Equal("Chapter1", Manuscriptor.CurrentChapterName);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Active("/MainMenu"));
            Assert.Empty(Engine.Exceptions);

            // Every chapter ships its start save.
            foreach (var saved in System.Enum.GetValues(typeof(GameLoader.Chapter)).Cast<GameLoader.Chapter>().Where(c => c != GameLoader.Chapter.None))
            {
                // Each chapter of GameLoader.Chapter except None must have a save that loads and
                // whose scene list can be read without throwing.
                SaveGameManager.LoadGame(saved);
                Assert.Null(Record.Exception(() => SaveGameManager.GetGlobalString("SaveInfo", "Scenes")));
            }
        }

        [Fact]
        public void BackFromAGameTheMenuMutesItsSoundsUntilTheNextGame()
        {
            NewGame();
            // The game runs for a while before Cancel opens the in-game menu.
            Run(1.5f);
            Do("press", "Cancel");
            Run(1f); // the pause menu's lowering of the volume ends
            Do("click", "/UI/Canvas/InGameMenu/Quit");
            Run(0.5f);
            Assert.True(Active("/MainMenu/StartInMenu"));
            Assert.Equal(1f, Time.timeScale);
            // soundEngines was loaded once, at the first launch, and not again on the way back.
            Assert.Single(_loads, l => l.name == "soundEngines");
            Scenes.Mixer.GetFloat("DialogueVolume", out var muted);
            // Back in the menu, the mixer's dialogue volume stands muted at -80.
            Assert.Equal(-80f, muted);

            Do("click", StartPage + "NewGame");
            Run(1f);
            Scenes.Mixer.GetFloat("DialogueVolume", out var volume);
            // The next new game brings it back to 0.
            Assert.Equal(0f, volume);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
