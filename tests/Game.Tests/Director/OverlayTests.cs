/*
 * Covers text looked up from a story database, achievements unlocked on the Steam and Galaxy
 * clients with their overlays pausing the game, and the developer overlay driven by F1, F2 and the
 * number keys. Each test builds its story through the StoryTest helpers, steps frames with
 * Engine.Frame and then reads back text, flags, time scale, weather or chapter. The platform test
 * clears the handlers' static Instance fields and forces collections, so earlier handlers'
 * finalizers run before it starts. The developer test sets Debug.isDebugBuild and always restores
 * it to false in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Director;
using Director.Achievements;
using Director.Manuscript.Events;
using Director.Story;
using Galaxy.Api;
using Host;
using Steamworks;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using World;
using Xunit;

namespace Game.Tests.Director
{
    public class OverlayTests : StoryTest
    {
        [Fact]
        public void StoryLineIsLookedUpByPathAndShownByTextFromDatabase()
        {
            var db = ScriptableObject.CreateInstance<StoryDatabase>();
            // The line holds two entries, and TextFromDatabase shows the first.
            db.Lines = new List<StoryDatabase.TextValue> { new StoryDatabase.TextValue { Key = "Garden/Gate", Value = new List<string> { "It's locked.", "gate.wav" } } };
            Text shown = null, missing = null;
            Engine.Build(() =>
            {
                shown = Scenes.Make("Gate", null, typeof(Text)).GetComponent<Text>();
                shown.gameObject.AddComponent<TextFromDatabase>().TextLine = new StoryLine { StoryDB = db, LinePath = "Garden/Gate" };
                missing = Scenes.Make("Other", null, typeof(Text)).GetComponent<Text>();
                missing.gameObject.AddComponent<TextFromDatabase>().TextLine = new StoryLine { StoryDB = db, LinePath = "Garden/None" };
            });
            Assert.Equal("It's locked.", shown.text);
            // A path absent from the database leaves empty text, and a StoryLine with no database
            // at all gives "".
            Assert.Equal("", missing.text);
            Assert.Equal("", new StoryLine { LinePath = "Garden/Gate" }.Text);
        }

        /// <summary>
        /// With the Steam and Galaxy clients running, the overlay manager signs in, an Unlock Achievement node unlocks
        /// on both, and either overlay pauses the game while it is open (a game already paused stays paused). The Steam
        /// overlay callback still arrives after a garbage collection.
        /// </summary>
        [Fact]
        public void AchievementUnlocksOnBothPlatformsAndAnOpenOverlayPausesTheGame()
        {
            // The handlers of earlier tests shut the platforms down from their finalizers: let them run first.
            foreach (var handler in new[] { typeof(SteamHandler), typeof(GogHandler) })
                handler.GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // With the Instance fields cleared, the old handlers are unreachable. Collecting and
            // waiting runs their finalizers now instead of partway through this test.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Both clients report as running before the story is built.
            SteamAPI.ClientRunning = GalaxyInstance.ClientRunning = true;
            var achievement = ScriptableObject.CreateInstance<Achievement>();
            achievement.AchievementId = "ACH_GATE";
            // The second node has no achievement set and must run without an exception.
            Story(Scenes.Chapter("One").Connect(On("Gate"), Node<global::Director.Manuscript.Actions.UnlockAchievement>(n => n.Achievement = achievement))
                .Connect(On("Gate"), Node<global::Director.Manuscript.Actions.UnlockAchievement>()));
            Engine.Frame();
            // A second collection after the first frame; the Steam overlay callback must still
            // arrive afterwards.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Manuscriptor.RunEvent("Gate");
            Engine.Frame();
            SteamUserStats.GetAchievement("ACH_GATE", out var onSteam);
            bool onGog = false;
            uint at = 0;
            GalaxyInstance.Stats().GetAchievement("ACH_GATE", ref onGog, ref at);
            Assert.True(onSteam);
            Assert.True(onGog);

            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 1 });
            Engine.Frame();
            // timeScale is 0 while either overlay is open and 1 once it closes.
            Assert.Equal(0, Time.timeScale);
            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 0 });
            Engine.Frame();
            Assert.Equal(1, Time.timeScale);
            GalaxyInstance.PostOverlayVisibility(true);
            Engine.Frame();
            Assert.Equal(0, Time.timeScale);
            GalaxyInstance.PostOverlayVisibility(false);
            Engine.Frame();
            Assert.Equal(1, Time.timeScale);

            // The game is paused first. An open and a close of the Steam overlay handled in the
            // same frame must leave timeScale at 0.
            Time.timeScale = 0;
            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 1 });
            SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 0 });
            Engine.Frame();
            Assert.Equal(0, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Holds every given key down for one frame, then releases them all for one frame.
        /// </summary>
        static void Press(params KeyCode[] keys)
        {
            foreach (var key in keys) Input.SetKey(key, true);
            Engine.Frame();
            foreach (var key in keys) Input.SetKey(key, false);
            Engine.Frame();
        }

        /// <summary>F1 lists the chapter's shortcuts, Ctrl+F1 the chapters and F2 the weathers; a number key runs the
        /// entry. Outside developer builds the overlay stays off.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeveloperOverlayRunsEventsStartsChaptersAndSetsWeathers(bool developer)
        {
            Debug.isDebugBuild = developer;
            try
            {
                // Chapter One holds a start node, a Hidden entry and a Cellar scene-select node
                // with AddShortCut. Nodes[2] is the Cellar node, so its flag shows the shortcut
                // ran.
                var one = Scenes.Chapter("One", Node<StartManuscriptNode>(), On("Hidden"), Node<OnSceneSelectNode>(n => { n.EventName = "Cellar"; n.AddShortCut = true; }));
                one.Connect(one.Nodes[2], SetFlag("Cellar"));
                var two = Scenes.Chapter("Two").Connect(Node<StartManuscriptNode>(), SetFlag("TwoStarted"));
                var fog = Scenes.Weather("Fog", 6, WeatherTime.UnistormWeather.Foggy);
                Story(new[] { one, two }, new[] { Scenes.Weather("Day", 12, WeatherTime.UnistormWeather.Sunny), fog });
                var text = GameObject.Find("/DeveloperOverlay").GetComponent<TextMeshProUGUI>();

                Press(KeyCode.F1);
                Assert.Equal(developer, text.enabled);
                // F1 lists only the start node and Cellar, so Hidden has no entry. `?? ""` lets a
                // text that was never set match "" when the overlay is off.
                Assert.Equal(developer ? "1: Start\n2: Cellar\n" : "", text.text ?? "");
                Press(KeyCode.Alpha2);
                Assert.Equal(developer, Manuscriptor.GetFlag("Cellar"));

                // F2 lists the weathers and key 2 picks Fog, the second. Outside developer builds
                // the weather stays Day.
                Press(KeyCode.F2);
                Press(KeyCode.Alpha2);
                Assert.Equal(developer ? "Fog" : "Day", Manuscriptor.GetCurrentWeather().name);

                // Ctrl is held across both frames of the F1 press and released before key 2.
                Input.SetKey(KeyCode.LeftControl, true);
                Press(KeyCode.F1);
                Input.SetKey(KeyCode.LeftControl, false);
                Press(KeyCode.Alpha2);
                Assert.Equal(developer ? "Two" : "One", Manuscriptor.CurrentChapterName);
                Assert.Equal(developer, Manuscriptor.GetFlag("TwoStarted"));
                Assert.Empty(Engine.Exceptions);
            }
            finally { Debug.isDebugBuild = false; }
        }
    }
}
