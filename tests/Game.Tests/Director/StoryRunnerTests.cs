/*
 * Tests of the story runner (Manuscriptor) through StoryTest. Each test builds chapters of
 * connected nodes with Scenes.Chapter and Connect, starts them with Story or by loading
 * "mainScene", moves game time on with Run or Engine.Frame, and then checks flags, the current
 * chapter name and the list of active nodes. Events are raised with Manuscriptor.RunEvent and
 * answered by On nodes. Trigger zones and a walker stand in for the player stepping into areas.
 * The last test goes through a save file on disk, so it waits with WaitFor on real time rather
 * than on frames.
 */
using System.IO;
using Assets.Scripts.Director.Manuscript.Actions;
using Director;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Host;
using SaveGame;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Director
{
    public class StoryRunnerTests : StoryTest
    {
        [Fact]
        public void FirstChapterRunsItsStartNodeAndFollowsConnectionsEachFrame()
        {
            // The chain is start, then A, then a 0.5 s delay, then B. Story's one frame runs start
            // and A, but the delay still holds B back.
            var start = Node<StartManuscriptNode>();
            var a = SetFlag("A");
            var delay = Node<DelayNode>(n => n.Delay = 0.5f);
            var b = SetFlag("B");
            Story(Scenes.Chapter("One").Connect(start, a).Connect(a, delay).Connect(delay, b), Scenes.Chapter("Two"));

            // Story puts the first chapter given, One, in place; Two is never entered.
            Assert.Equal("One", Manuscriptor.CurrentChapterName);
            Assert.True(Manuscriptor.GetFlag("A"));
            Assert.False(Manuscriptor.GetFlag("B"));
            // 0.6 s covers the 0.5 s delay, so B is set and no node is left running.
            Run(0.6f);
            Assert.True(Manuscriptor.GetFlag("B"));
            Assert.Empty(Manuscriptor.ActiveNodes);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ChapterThatGameLoaderNamesStartsOnceAndWaitsWhileTimeIsStopped()
        {
            var start = Node<StartManuscriptNode>();
            // The start node raises Count, and Count's handler is a zero-length delay. That delay
            // is the one node that stays active in the asserts below.
            var two = Scenes.Chapter("Two").Connect(start, Node<RunEventNode>(n => n.EventName = "Count"))
                .Connect(On("Count"), Node<DelayNode>(n => n.Delay = 0));
            // Naming chapter Two through GameLoader makes Story start Two instead of the first
            // chapter, so One's start flag stays unset.
            GameLoader.LoadLevel(MainMenuOpenChapter.SceneToLoad.All, two);
            Story(Scenes.Chapter("One", SetFlag("One")), two);

            Assert.Equal("Two", Manuscriptor.CurrentChapterName);
            // The zero delay is still active here, and it ends only after Time.timeScale is set to
            // 1 and frames run. This is how the test shows that time is stopped after the load.
            Assert.Single(Manuscriptor.ActiveNodes);
            Time.timeScale = 1;
            Run(0.1f);
            Assert.Empty(Manuscriptor.ActiveNodes);
            Assert.False(Manuscriptor.GetFlag("One"));
        }

        [Fact]
        public void RunawayLoopDropsTheRunningNodes()
        {
            var start = Node<StartManuscriptNode>();
            var loop = Node<DelayNode>(n => n.Delay = 0);
            // The zero delay is connected to itself twice, so it would follow itself with no wait.
            // After 0.2 s the test expects no active node at all.
            Story(Scenes.Chapter("One").Connect(start, loop).Connect(loop, loop).Connect(loop, loop));
            Run(0.2f);
            Assert.Empty(Manuscriptor.ActiveNodes);
        }

        [Fact]
        public void TriggerZoneRunsTheNamedEventForItsTagOnce()
        {
            // The enter event Door runs a RunEvent node whose "<Override>" name hands over to
            // OverrideName. Door therefore raises Hall, which two separate On nodes answer.
            var chapter = Scenes.Chapter("One")
                .Connect(On("Door"), Node<RunEventNode>(n => { n.EventName = "<Override>"; n.OverrideName = "Hall"; }))
                .Connect(On("Hall"), SetFlag("Hall"))
                .Connect(On("Hall"), SetFlag("Hall2"));
            Story(chapter);
            GameObject zone = null, other = null;
            Engine.Build(() =>
            {
                zone = Zone<TriggerEvent>(new Vector3(10, 0, 0));
                var trigger = zone.GetComponent<TriggerEvent>();
                trigger.ColliderTag = "Player";
                trigger.OnEnter = "Door";
                // Only entering counts; stay and exit are given empty event names.
                trigger.OnStay = trigger.OnExit = "";
                // The walker starts inside the zone but untagged, so the first 0.1 s must not fire
                // a trigger that filters on the Player tag.
                other = Walker(new Vector3(10, 0, 0));
                other.tag = "Untagged";
            });
            Run(0.1f);
            Assert.False(Manuscriptor.GetFlag("Hall"));

            // Once tagged, the walker leaves to the origin and comes back, so the trigger sees a
            // fresh enter.
            other.tag = "Player";
            other.transform.position = Vector3.zero;
            Run(0.1f);
            other.transform.position = new Vector3(10, 0, 0);
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("Hall"));
            Assert.True(Manuscriptor.GetFlag("Hall2"));
            // After firing, the zone has switched itself off, which keeps it to a single run.
            Assert.False(zone.activeSelf);
        }

        [Fact]
        public void SwitchChapterByZoneOrNodeSkipsItsStartAndCanRunAnEvent()
        {
            // One's start node feeds a 10 s delay that is still running when the chapter is left.
            // Its Leave handler moves to OneMore and then raises Arrive there.
            var one = Scenes.Chapter("One")
                .Connect(Node<StartManuscriptNode>(), Node<DelayNode>(n => n.Delay = 10))
                .Connect(On("Leave"), Node<SetManuscriptNode>(n => { n.ManuscriptName = "OneMore"; n.TriggerEventAfterSet = "Arrive"; }));
            var two = Scenes.Chapter("Two").Connect(Node<StartManuscriptNode>(), SetFlag("TwoStart"))
                .Connect(On("Leave"), SetFlag("LeftTwo"));
            var three = Scenes.Chapter("OneMore").Connect(On("Arrive"), SetFlag("Arrived"));
            Story(one, two, three);
            Engine.Build(() =>
            {
                Zone<SetManuscriptTrigger>(new Vector3(10, 0, 0)).GetComponent<SetManuscriptTrigger>().ManuscriptName = "Two";
                Walker(new Vector3(10, 0, 0));
            });
            // The zone switches to Two without running Two's start node (TwoStart stays false),
            // and One's running delay is not carried over.
            Run(0.1f);
            Assert.Equal("Two", Manuscriptor.CurrentChapterName);
            Assert.Empty(Manuscriptor.ActiveNodes);
            Assert.False(Manuscriptor.GetFlag("TwoStart"));

            // Leave reaches Two's own handler, so events go to the current chapter's nodes.
            Manuscriptor.RunEvent("Leave");
            Engine.Frame();
            Assert.True(Manuscriptor.GetFlag("LeftTwo"));
            // Back in One, Leave now runs the SetManuscriptNode. 0.1 s later the chapter is
            // OneMore and its Arrive handler has run.
            Manuscriptor.Instance.OnSetChapter("One", false);
            Manuscriptor.RunEvent("Leave");
            Run(0.1f);
            Assert.Equal("OneMore", Manuscriptor.CurrentChapterName);
            Assert.True(Manuscriptor.GetFlag("Arrived"));
        }

        [Fact]
        public void FlagsBranchMatchAndRunOnce()
        {
            // The match requires Key set, Locked unset, and a third entry left at its defaults.
            // Output 1 (Denied) is the no-match branch, and the default output goes on to RunOnce.
            var match = Node<MatchFlagsNode>(n => n.CheckFlagNodes.AddRange(new[] { new SetFlagInfo { Flag = "Key" }, new SetFlagInfo { Flag = "Locked", Set = false }, new SetFlagInfo() }));
            var once = Node<RunOnce>(n => n.Flag = "Opened");
            // RunOnce keyed on Opened takes its default output the first time (set Count, clear
            // Denied) and output 1 after that (Blocked).
            var chapter = Scenes.Chapter("One")
                .Connect(On("Try"), match)
                .Connect(match, SetFlag("Denied"), 1)
                .Connect(match, once)
                .Connect(once, Node<SetFlagsNode>(n => n.SetFlagNodes.AddRange(new[] { new SetFlagInfo { Flag = "Count" }, new SetFlagInfo { Flag = "Denied", Set = false } })))
                .Connect(once, SetFlag("Blocked"), 1);
            Story(chapter);

            // Without Key the match fails, so Denied is set.
            Manuscriptor.RunEvent("Try");
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("Denied"));
            // With Key set, the first pass through RunOnce sets Count and clears Denied.
            Manuscriptor.SetFlag("Key", true);
            Manuscriptor.RunEvent("Try");
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("Count"));
            Assert.False(Manuscriptor.GetFlag("Denied"));
            Assert.False(Manuscriptor.GetFlag("Blocked"));
            // A second pass through RunOnce takes output 1, so Blocked is set.
            Manuscriptor.RunEvent("Try");
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("Blocked"));
            // With Locked set the match fails again, so Denied is set once more.
            Manuscriptor.SetFlag("Locked", true);
            Manuscriptor.RunEvent("Try");
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("Denied"));
        }

        /// <summary>
        /// An auto save keeps the flags, the weather and the event to run on load; a Load From Disk node reloads the
        /// game through GameLoader, which brings them back, runs the event and not the Start node. A save made before
        /// any flag is set keeps the event and the weather too.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AutoSaveKeepsFlagsWeatherAndLoadEventThatLoadingRestores(bool withFlag)
        {
            var rain = Scenes.Weather("Rain", 20, global::World.WeatherTime.UnistormWeather.HeavyRainNoThunder);
            var start = Node<StartManuscriptNode>();
            var weather = Node<SetWeather>(n => n.Weather = rain);
            var chapter = Scenes.Chapter("One")
                .Connect(start, withFlag ? SetFlag("A") : SetFlag(""))
                .Connect(start, weather)
                .Connect(weather, Node<AutoSaveNode>(n => n.EventToRun = "Resumed"))
                .Connect(On("Resumed"), SetFlag("Resumed"))
                .Connect(On("Reload"), Node<LoadGameStateFromDiskNode>());
            var weathers = new[] { Scenes.Weather("Day", 12, global::World.WeatherTime.UnistormWeather.Sunny), rain };
            // Loading a registered "mainScene" starts the Director as a real start does. Its start
            // node sets rain and then auto saves with Resumed as the event to run on load.
            Engine.RegisterScene("mainScene", () =>
            {
                Scenes.Make("SaveGameManager", null, typeof(SaveGameManager));
                Scenes.Make("SaveIcon", null, typeof(Animation), typeof(SaveIconImage));
                Scenes.Director(Scenes.Make("Camera", null, typeof(Camera)).transform, new[] { chapter }, weathers);
            });
            SceneManager.LoadScene("mainScene");
            // The save file is written off the frame loop, so this waits on real time until the
            // file exists.
            WaitFor(() => File.Exists(SaveGameManager.SavePath));
            Assert.Equal(withFlag, Manuscriptor.GetFlag("A"));

            // Everything changed after the save (flag B, the Day weather) must be undone by the
            // reload that Reload triggers; 1 s gives it time to finish.
            Manuscriptor.SetFlag("B", true);
            Manuscriptor.SetCurrentWeather(weathers[0]);
            Manuscriptor.RunEvent("Reload");
            Run(1f);

            // The restored state has A as saved and B gone. Resumed was set by the event kept in
            // the save, rain is back, the save records chapter "One/Start", and time runs at scale
            // 1.
            Assert.True(Manuscriptor.WasLoaded);
            Assert.Equal(withFlag, Manuscriptor.GetFlag("A"));
            Assert.False(Manuscriptor.GetFlag("B"));
            Assert.True(Manuscriptor.GetFlag("Resumed"));
            Assert.Same(rain, Manuscriptor.GetCurrentWeather());
            Assert.Equal("One/Start", SaveGameManager.GetGlobalString("SaveInfo", "Chapter"));
            Assert.Equal(1, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
