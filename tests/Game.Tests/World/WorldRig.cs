// The objects the world's tests share, built as the scenes hold them: weather assets, the Director with a chapter
// whose events run action nodes, the player's body (a trigger sender) and the player's camera.
using System.Linq;
using System.Reflection;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Manuscript;
using Director.Manuscript.Events;
using Host;
using Rendering;
using UnityEngine;
using UnityEngine.PostProcessing;
using VolumetricFogAndMist;
using World;

namespace Game.Tests.World
{
    static class WorldRig
    {
        public static WeatherTime Weather(string name, WeatherTime.UnistormWeather kind, int hour, float outsideFog, float insideFog)
        {
            var w = ScriptableObject.CreateInstance<WeatherTime>();
            w.name = name;
            w.Weather = kind;
            w.Time = hour;
            w.OutsideFogDistance = outsideFog;
            w.InsideFogDistance = insideFog;
            w.AmbientSkyColor = new Color(hour / 24f, 0.5f, 0.5f);
            w.IndoorAmbientSkyColor = new Color(hour / 24f, 0.1f, 0.1f);
            w.FogProfile = ScriptableObject.CreateInstance<VolumetricFogProfile>();
            w.PostProcessingProfile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            return w;
        }

        /// <summary>A chapter with a Start node and, per event name, an OnSceneSelect node that runs the action.</summary>
        public static ManuscriptData Chapter(params (string name, ManuscriptNode action)[] events)
        {
            var chapter = ScriptableObject.CreateInstance<ManuscriptData>();
            chapter.name = "Chapter1";
            chapter.Nodes.Add(ScriptableObject.CreateInstance<StartManuscriptNode>());
            foreach (var (name, action) in events)
            {
                var on = ScriptableObject.CreateInstance<OnSceneSelectNode>();
                on.EventName = name;
                var link = ScriptableObject.CreateInstance<ManuscriptNodeConnection>();
                link.Input = on;
                link.Output = action;
                chapter.Nodes.Add(on);
                chapter.Nodes.Add(action);
                chapter.NodeConnections.Add(link);
            }
            return chapter;
        }

        /// <summary>The Director (story runner with its weathers) and the player's camera with the weather system.</summary>
        public static Manuscriptor Director(WeatherTime start, WeatherTime[] all, ManuscriptData chapter)
        {
            var camera = Scenes.Make("PlayerCamera", null, typeof(Camera));
            camera.tag = "MainCamera";
            var director = Scenes.Make("Director").AddComponent<Manuscriptor>();
            director.PlayerCamera = camera.transform;
            var handler = new ManuscriptHandler { _manuscripts = new[] { chapter }, _allWeatherTimes = all, StartWeather = start };
            typeof(Manuscriptor).GetField("_manuscriptHandler", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(director, handler);
            // The weather system that TimeController drives, and the image effects on the camera (their shaders set as
            // the game scene's are).
            director.TimeController = Scenes.Make("UniStorm", null, typeof(UniStormWeatherSystem_C)).AddComponent<TimeController>();
            var effects = camera.AddComponent<ImageEffectActivator>();
            effects.SunShaftsShader = Shader.Find("Hidden/SunShaftsComposite");
            effects.SunShaftsClearShader = Shader.Find("Hidden/SimpleClear");
            director.ImageEffect = effects;
            return director;
        }

        /// <summary>The player's body: what the world's triggers see (tag Player, a collider and a kinematic body).</summary>
        public static GameObject PlayerBody(Vector3 at)
        {
            var player = Scenes.Make("Player", null, typeof(CapsuleCollider));
            player.tag = "Player";
            player.AddComponent<Rigidbody>().isKinematic = true;
            player.transform.position = at;
            return player;
        }

        /// <summary>The player's camera as PlayerMovement sets it up (PlayerCamera.Instance), without the movement loop.</summary>
        public static PlayerCamera PlayerCamera(Vector3 at)
        {
            var player = PlayerBody(at);
            Scenes.Make("Waist", player.transform);
            var camera = Scenes.Make("Camera", player.transform, typeof(Camera));
            var pc = new PlayerCamera
            {
                PlayerFPSMovement = new PlayerFPSMovement(), PlayerBalanceMovement = new PlayerBalanceMovement(),
                PlayerCutsceneMovement = new PlayerCutsceneMovement(), PlayerCrawlMovement = new PlayerCrawlMovement(),
                PlayerShootMovement = new PlayerShootMovement(), PlayerLadderMovement = new PlayerLadderMovement(),
                PlayerScreenshotMovement = new PlayerScreenshotMovement(), PlayerInMenuState = new PlayerInMenuState(),
            };
            pc.SetInstance();
            pc.Init(player.GetComponent<Rigidbody>(), camera.GetComponent<Camera>(), player.GetComponent<CapsuleCollider>(),
                null, player.transform);
            return pc;
        }

        /// <summary>Moves a body and runs a fixed step, so that the triggers it enters or leaves get their messages.</summary>
        public static void MoveTo(GameObject body, Vector3 at)
        {
            body.transform.position = at;
            Engine.Run(Time.fixedDeltaTime * 2);
        }

        public static T Child<T>(this GameObject parent, string name) where T : Component =>
            Scenes.Make(name, parent.transform, typeof(T)).GetComponent<T>();
    }
}
