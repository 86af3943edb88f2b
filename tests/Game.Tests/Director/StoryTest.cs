// The base of the story tests: a fresh engine, the story's static state cleared, and the /Director of "mainScene"
// built from the host's builder with the chapters a test makes.
using Director;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Game;
using Host;
using SaveGame;
using UnityEngine;
using World;

namespace Game.Tests.Director
{
    public abstract class StoryTest : EngineTest
    {
        /// <summary>Builds the save manager, a camera and the /Director with these chapters; runs one frame.</summary>
        protected static Manuscriptor Story(ManuscriptData[] chapters, WeatherTime[] weathers = null)
        {
            Engine.Build(() =>
            {
                Scenes.Make("SaveGameManager", null, typeof(SaveGameManager));
                Scenes.Make("SaveIcon", null, typeof(Animation), typeof(UI.SaveIconImage));
                Scenes.Director(Scenes.Make("Camera", null, typeof(Camera)).transform, chapters, weathers);
            });
            Engine.Frame();
            return Manuscriptor.Instance;
        }

        protected static Manuscriptor Story(params ManuscriptData[] chapters) => Story(chapters, null);

        /// <summary>A collider named and tagged Player, with a body so that triggers see it.</summary>
        protected static GameObject Walker(Vector3 at)
        {
            var player = Scenes.Make("Player", null, typeof(CapsuleCollider));
            player.tag = "Player";
            var body = player.AddComponent<Rigidbody>();
            body.isKinematic = true;
            player.transform.position = at;
            return player;
        }

        protected static GameObject Zone<T>(Vector3 at) where T : Component
        {
            var zone = Scenes.Make("Zone", null, typeof(BoxCollider));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.transform.position = at;
            zone.AddComponent<T>();
            return zone;
        }

        protected static OnSceneSelectNode On(string eventName) => Scenes.Node<OnSceneSelectNode>(n => n.EventName = eventName);

        protected static SetFlagsNode SetFlag(string flag, bool value = true) =>
            Scenes.Node<SetFlagsNode>(n => n.SetFlagNodes.Add(new SetFlagInfo { Flag = flag, Set = value }));

        protected static T Node<T>(System.Action<T> set = null) where T : ManuscriptNode => Scenes.Node(set);
    }
}
