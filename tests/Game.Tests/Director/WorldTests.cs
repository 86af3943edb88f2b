/*
 * Checks that story nodes and trigger zones change the world around the player. Each test builds
 * the /Director through StoryTest with a chapter of its own, fires chapter events with
 * Manuscriptor.RunEvent and lets frames or seconds pass. It then reads scene objects and static
 * overrides. A SetWeather node has to reach the sky, the fog and weather-bound objects; scenes
 * stream in and out through nodes and a zone, with input paused during slow loads; and nodes and
 * zones show or hide objects by name or by path. Every test ends by asserting that the engine
 * caught no exception.
 */
using Assets.Scripts.Director.Manuscript.Actions;
using Characters.Player;
using Director;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Host;
using SaveGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using VolumetricFogAndMist;
using World;
using Xunit;

namespace Game.Tests.Director
{
    public class WorldTests : StoryTest
    {
        [Fact]
        public void SetWeatherNodePushesTheWeatherToSkyFogLightAndWeatherObjects()
        {
            var rain = Scenes.Weather("Rain", 20, WeatherTime.UnistormWeather.HeavyRainNoThunder);
            // The fog profile, outside fog distance and sky colour are set so that each can be
            // traced to the fog, its static target distance and the sky override.
            rain.FogProfile = ScriptableObject.CreateInstance<VolumetricFogProfile>();
            rain.OutsideFogDistance = 21;
            rain.AmbientSkyColor = Color.red;
            var day = Scenes.Weather("Day", 12, WeatherTime.UnistormWeather.Sunny);
            // A transition time of 4 is what OverrideTransitionTime must hold once the node has
            // run.
            var chapter = Scenes.Chapter("One").Connect(On("Storm"), Node<SetWeather>(n => { n.Weather = rain; n.TransitionTime = 4; }));
            // Both weathers go to the /Director, day first.
            Story(new[] { chapter }, new[] { day, rain });
            GameObject puddle = null;
            Engine.Build(() =>
            {
                // The EnableForWeather object lists only rain, and the checks are made on its
                // child, so the component acts on what lies beneath it.
                var forRain = Scenes.Make("ForRain").AddComponent<EnableForWeather>();
                forRain.EnableFor = new[] { rain };
                puddle = Scenes.Make("Puddle", forRain.transform);
            });
            // The puddle is inactive before the storm, so its showing later comes from the weather
            // change.
            Assert.False(puddle.activeSelf);

            // One frame after the event is enough for every effect checked here.
            Manuscriptor.RunEvent("Storm");
            Engine.Frame();
            Assert.Same(rain, Manuscriptor.GetCurrentWeather());
            // The forecaster field holds the weather as an int, hence the cast of the enum.
            Assert.Equal((int)WeatherTime.UnistormWeather.HeavyRainNoThunder, Object.FindObjectOfType<UniStormWeatherSystem_C>().weatherForecaster);
            Assert.Same(rain.FogProfile, Object.FindObjectOfType<VolumetricFog>().targetProfile);
            Assert.Equal(21, VolumetricFog.TargetDistance);
            Assert.Equal(Color.red, UniStormWeatherSystem_C.OverrideSkyColor);
            Assert.Equal(4, UniStormWeatherSystem_C.OverrideTransitionTime);
            Assert.True(puddle.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>A zone loads and unloads scenes, a Load Scene node waits for its scene, slow load frames pause the
        /// input until the load is over, a section with a FastSceneSwitcher is switched instead, and saving writes the
        /// list of loaded scenes.</summary>
        [Fact]
        public void ScenesStreamInAndOutAndTheLoadedListIsSaved()
        {
            // The house root gets a FastSceneSwitcher whose SceneName is its own scene, "house".
            Engine.RegisterScene("lake", () => Scenes.Make("Lake"));
            Engine.RegisterScene("house", () => Scenes.Make("House").AddComponent<FastSceneSwitcher>().SceneName = "house");
            var load = Node<LoadSceneNode>(n => n.SceneName = "lake");
            // AtLake hangs off the load node, so it is set only once the lake has loaded; Leave
            // unloads both scenes in one node.
            var chapter = Scenes.Chapter("One").Connect(On("GoLake"), load).Connect(load, SetFlag("AtLake"))
                .Connect(On("Leave"), Node<UnloadSceneNode>(n => n.UnloadScenes.AddRange(new[] { "lake", "house" })));
            Story(chapter);
            // The load pauses input through PlayerCamera.Instance, which EngineTest sets to null,
            // so the test supplies one with a mouse smoothing that can be paused.
            PlayerCamera.Instance = new PlayerCamera { MouseFrameSmoothing = new Util.SmoothTime() };

            Manuscriptor.RunEvent("GoLake");
            // After 0.1 s the load is still running: input is paused and the flag after the node
            // is not yet set.
            Engine.Frame(0.1f);
            Assert.True(PlayerCamera.Instance.PauseKeyboardInput);
            Assert.False(Manuscriptor.GetFlag("AtLake"));
            // By 0.2 s the lake is in and the node has gone on to set the flag.
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("AtLake"));
            Assert.NotNull(GameObject.Find("/Lake"));
            // Another 0.2 s lifts both the keyboard pause and the mouse smoothing pause.
            Run(0.2f);
            Assert.False(PlayerCamera.Instance.PauseKeyboardInput);
            Assert.False(PlayerCamera.Instance.MouseFrameSmoothing.IsPaused);

            // The walker starts at x = 10, outside the zone built at the origin, so moving it to
            // the origin later counts as entering.
            var walker = Walker(new Vector3(10, 0, 0));
            Engine.Build(() =>
            {
                var zone = Zone<SceneLoadTrigger>(Vector3.zero).GetComponent<SceneLoadTrigger>();
                zone.ScenesToLoad = new System.Collections.Generic.List<string> { "house" };
                // An empty unload list is given rather than left unset.
                zone.ScenesToUnload = new System.Collections.Generic.List<string>();
            });
            walker.transform.position = Vector3.zero;
            Run(0.1f);
            Assert.NotNull(GameObject.Find("/House"));

            // The lake is unloaded, but the house stays loaded with its root inactive.
            Manuscriptor.RunEvent("Leave");
            Run(0.1f);
            Assert.False(SceneManager.GetSceneByName("lake").isLoaded);
            Assert.True(SceneManager.GetSceneByName("house").isLoaded);
            var house = SceneManager.GetSceneByName("house").GetRootGameObjects()[0];
            Assert.False(house.activeSelf);
            // Leaving the zone and entering it again makes the house root active again.
            walker.transform.position = new Vector3(10, 0, 0);
            Run(0.1f);
            walker.transform.position = Vector3.zero;
            Run(0.1f);
            Assert.True(house.activeSelf);

            SaveGameManager.SaveGame();
            // Only the house is saved, as "house;", because the lake was unloaded; the name ends
            // with a semicolon.
            Assert.Equal("house;", SaveGameManager.GetGlobalString("SaveInfo", "Scenes"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ZonesAndNodesShowAndHideObjectsByNameOrPath()
        {
            // Open shows the lamp by its full path; Look switches from FirstCam, found by name, to
            // CutCam, found by path, with the aim shown; Back names only its target.
            var chapter = Scenes.Chapter("One")
                .Connect(On("Open"), Node<SetEnabledNode>(n => n.SetEnableNodes.AddRange(new[]
                {
                    new SetEnableInfo { ObjectName = "/House/Lamp", Enable = true }, new SetEnableInfo { ObjectName = "" },
                })))
                .Connect(On("Look"), Node<SetCameraNode>(n => { n.ObjectFrom = "FirstCam"; n.ObjectTo = "/House/CutCam"; n.ShowAim = true; }))
                .Connect(On("Back"), Node<SetCameraNode>(n => n.ObjectTo = "FirstCam"));
            Story(chapter);
            GameObject lamp = null, shed = null, aim = null, first = null, cut = null, ui = null;
            Engine.Build(() =>
            {
                // Lamp and CutCam hang under House so that "/House/..." paths reach them, while
                // FirstCam sits at the root.
                var house = Scenes.Make("House");
                lamp = Toggable("Lamp", house.transform, true);
                cut = Toggable("CutCam", house.transform, false);
                first = Toggable("FirstCam", null, true);
                // The game UI supplies Canvas/AimIcon, which the camera node shows and hides.
                ui = Scenes.GameUI().gameObject;
                Scenes.Make("UICamera");
                shed = Scenes.Make("Shed");
                // Both zones sit at the origin, so one step of the walker enters both: one hides
                // objects named Lamp, the other enables the shed.
                var hide = Zone<SetVisibility>(Vector3.zero).GetComponent<SetVisibility>();
                hide.NameOfObjects = "Lamp";
                var show = Zone<GameObjectEnabler>(Vector3.zero).GetComponent<GameObjectEnabler>();
                show.ObjectToEnable = shed;
                // The shed is switched off after being handed to the enabler, which holds it by
                // reference, not by name.
                shed.SetActive(false);
                show.Enable = true;
            });
            // Transform.Find reaches the inactive icon, which GameObject.Find would not.
            aim = ui.transform.Find("Canvas/AimIcon").gameObject;
            Assert.False(aim.activeSelf);
            var walker = Walker(new Vector3(10, 0, 0));
            walker.transform.position = Vector3.zero;
            Run(0.1f);
            Assert.False(lamp.activeSelf);
            Assert.True(shed.activeSelf);

            // Both events are fired before a single frame runs.
            Manuscriptor.RunEvent("Open");
            Manuscriptor.RunEvent("Look");
            Engine.Frame();
            // The lamp was inactive here, hidden by the zone, yet the node still found it by its
            // path.
            Assert.True(lamp.activeSelf);
            Assert.False(first.activeSelf);
            Assert.True(cut.activeSelf);
            Assert.True(aim.activeSelf);

            // With no object to hide, the target is still shown and the aim hidden.
            Manuscriptor.RunEvent("Back");
            Engine.Frame();
            Assert.True(first.activeSelf);
            Assert.False(aim.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Makes a named object whose ToggableGameObject sets its active state from EnableOnStart.
        /// </summary>
        static GameObject Toggable(string name, Transform parent, bool enabled)
        {
            var g = Scenes.Make(name, parent);
            g.AddComponent<ToggableGameObject>().EnableOnStart = enabled;
            return g;
        }
    }
}
