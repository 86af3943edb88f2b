// What "mainScene" holds for the story: the /Director object (the Manuscriptor with its chapters and weathers, the
// scene loader and the Saveable that hands their state to the save game), the /UniStorm weather object, the
// platform overlay and the developers' chapter selector. A chapter is an asset that the node editor makes: its nodes and the connections from a node's
// output to the node it starts; Chapter, Node and Connect build one in code as the asset would hold it.
using System;
using System.Reflection;
using Director;
using Director.Achievements;
using Director.Journal;
using Director.Manuscript;
using Director.Manuscript.Events;
using Rendering;
using SaveGame;
using TMPro;
using UnityEngine;
using World;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds /UniStorm, /Director, /OverlayManager and /DeveloperOverlay (call it inside a scene builder or Engine.Build, after the
        /// SaveGameManager). The camera is the player's: the Manuscriptor turns it on, and the weather's image effects
        /// live on it. With no chapters given, the game's first chapter stands in; the first weather is the start one.
        /// </summary>
        public static GameObject Director(Transform playerCamera, ManuscriptData[] chapters = null, WeatherTime[] weathers = null)
        {
            weathers = weathers ?? new[] { Weather("Day", 12, WeatherTime.UnistormWeather.Sunny) };
            var uniStorm = Make("UniStorm", null, typeof(UniStormWeatherSystem_C));
            var director = Make("Director");
            var manuscriptor = director.AddComponent<Manuscriptor>();
            manuscriptor.PlayerCamera = playerCamera;
            manuscriptor.TimeController = uniStorm.AddComponent<TimeController>();
            var effects = manuscriptor.ImageEffect = playerCamera.GetComponent<ImageEffectActivator>() ?? playerCamera.gameObject.AddComponent<ImageEffectActivator>();
            effects.SunShaftsShader = Shader.Find("Hidden/SunShaftsComposite");
            effects.SunShaftsClearShader = Shader.Find("Hidden/SimpleClear");
            var handler = new ManuscriptHandler { _manuscripts = chapters ?? new[] { FirstChapter() }, _allWeatherTimes = weathers, StartWeather = weathers[0] };
            typeof(Manuscriptor).GetField("_manuscriptHandler", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manuscriptor, handler);
            director.AddComponent<SceneLoader>();
            director.AddComponent<Saveable>().Guid = "Director";
            Make("OverlayManager", null, typeof(OverlayManager));
            Make("DeveloperOverlay", null, typeof(TextMeshProUGUI), typeof(SubChaptorSelector));
            return director;
        }

        /// <summary>The first chapter (its asset is not part of the project): the Start node that a new game runs.</summary>
        public static ManuscriptData FirstChapter() => Chapter("Chapter1", Node<StartManuscriptNode>());

        public static WeatherTime Weather(string name, int hour, WeatherTime.UnistormWeather kind)
        {
            var weather = ScriptableObject.CreateInstance<WeatherTime>();
            weather.name = name;
            weather.Time = hour;
            weather.Weather = kind;
            return weather;
        }

        public static ManuscriptData Chapter(string name, params ManuscriptNode[] nodes)
        {
            var chapter = ScriptableObject.CreateInstance<ManuscriptData>();
            chapter.name = name;
            chapter.Nodes.AddRange(nodes);
            return chapter;
        }

        public static T Node<T>(Action<T> set = null) where T : ManuscriptNode
        {
            var node = ScriptableObject.CreateInstance<T>();
            set?.Invoke(node);
            return node;
        }

        /// <summary>Connects a node's output (0 is the first) to the node that it starts; both are the chapter's nodes.</summary>
        public static ManuscriptData Connect(this ManuscriptData chapter, ManuscriptNode from, ManuscriptNode to, int output = 0)
        {
            foreach (var node in new[] { from, to })
                if (!chapter.Nodes.Contains(node)) chapter.Nodes.Add(node);
            var connection = ScriptableObject.CreateInstance<ManuscriptNodeConnection>();
            connection.Input = from;
            connection.Output = to;
            connection.OutputConnection = output;
            chapter.NodeConnections.Add(connection);
            return chapter;
        }
    }
}
