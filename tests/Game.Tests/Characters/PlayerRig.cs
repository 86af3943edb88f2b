// The player in a game scene, for tests: World() builds what the scene holds around the player (options, input,
// sound, the director's inventory and scene loader, the save game, a floor), the player from Host.Scenes.Player
// and the in-game UI from Host.Scenes.GameUI, and runs the first frames. AimAt turns the view the game's own
// way (the "SetRotation" message that PlayerMovement takes); Interact presses the Interact action through
// Rewired's input state for one frame, so PlayerMovementState's interaction loop does the rest.
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using Director.Journal;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Game;
using Game.Options;
using Rewired;
using SaveGame;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.Audio;

namespace Game.Tests.Characters
{
    public static class PlayerRig
    {
        /// <summary>Builds the scene around the player and the player at <paramref name="position"/>, then runs 0.1 s.</summary>
        public static GameObject World(Vector3 position = default, Quaternion? rotation = null)
        {
            GameObject player = null;
            Engine.Build(() =>
            {
                Host.Scenes.Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = new AudioMixer();
                Host.Scenes.Make("Rewired Input Manager", null, typeof(Rewired.InputManager));
                Host.Scenes.Make("LRInput", null, typeof(LRInput));
                Host.Scenes.Make("AudioManager", null, typeof(AudioManager));
                Host.Scenes.Make("InputManager", null, typeof(Util.InputManager));
                Host.Scenes.Make("Director", null, typeof(Inventory), typeof(SceneLoader));
                Host.Scenes.Make("SaveGameManager", null, typeof(SaveGameManager));
                var floor = Host.Scenes.Make("Floor", null, typeof(BoxCollider));
                floor.GetComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);
                floor.transform.position = new Vector3(0f, -0.5f, 0f);
                player = Host.Scenes.Player(position, rotation);
                Host.Scenes.GameUI();
            });
            Engine.Run(0.1f);
            return player;
        }

        /// <summary>The player's camera.</summary>
        public static Transform Eye => PlayerCamera.Instance.Camera.transform;

        /// <summary>Turns the player's view toward <paramref name="point"/>, as the game's "SetRotation" message does.</summary>
        public static void AimAt(Vector3 point)
        {
            var eye = PlayerCamera.Instance.Camera.transform.position;
            GameObject.Find("/Player").SendMessage("SetRotation", Quaternion.LookRotation(point - eye));
        }

        /// <summary>Presses Interact for one frame, then releases it (one more frame).</summary>
        public static void Interact()
        {
            ReInput.SetButton("Interact", true);
            Engine.Frame();
            ReInput.SetButton("Interact", false);
            Engine.Frame();
        }

        /// <summary>Aims at <paramref name="point"/> and presses Interact.</summary>
        public static void AimAndInteract(Vector3 point)
        {
            AimAt(point);
            Interact();
        }

        /// <summary>Runs a manuscript node as the story runner does: EnterNode, then Process each frame until it is done.</summary>
        public static void RunNode(ManuscriptNode node)
        {
            var manuscript = ScriptableObject.CreateInstance<ManuscriptData>();
            node.EnterNode(null, manuscript);
            for (int i = 0; i < 600 && !node.DeactivateNode; i++)
            {
                node.Process(null, manuscript);
                Engine.Frame();
            }
        }

        /// <summary>Runs frames until <paramref name="condition"/> holds (true) or <paramref name="seconds"/> pass (false).</summary>
        public static bool RunUntil(System.Func<bool> condition, float seconds)
        {
            for (var end = Time.time + seconds; Time.time < end; Engine.Frame())
                if (condition()) return true;
            return condition();
        }

        /// <summary>Presses or releases a Rewired button, then runs one frame.</summary>
        public static void Press(string action, bool pressed = true)
        {
            ReInput.SetButton(action, pressed);
            Engine.Frame();
        }
    }

    /// <summary>The base of the player's tests: a fresh engine and the player in its world, and what the tests reach.</summary>
    public abstract class PlayerTest : EngineTest
    {
        protected readonly GameObject Player;
        protected PlayerTest(Vector3 at = default) => Player = PlayerRig.World(at);

        protected static PlayerCamera Cam => PlayerCamera.Instance;
        protected static Transform Eye => PlayerRig.Eye;
        protected Rigidbody Body => Player.GetComponent<Rigidbody>();
        protected CapsuleCollider Capsule => Player.GetComponent<CapsuleCollider>();
        protected Transform Waist => Player.transform.Find("Waist");
        protected static T Node<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        /// <summary>Builds an object as a scene holds it; with a box size, it has a box collider (a trigger if asked).</summary>
        protected static GameObject Build(string name, Vector3 at, Vector3? box = null, bool trigger = false, int layer = 0, params System.Type[] components)
        {
            GameObject g = null;
            Engine.Build(() =>
            {
                g = Host.Scenes.Make(name, null, components);
                g.transform.position = at;
                g.layer = layer;
                if (box == null) return;
                var collider = g.AddComponent<BoxCollider>();
                collider.size = box.Value;
                collider.isTrigger = trigger;
            });
            return g;
        }

        /// <summary>Runs the manuscript node that sets the player's movement state.</summary>
        protected static void SetState(PlayerMovementState.MovementState state, string parent = null)
        {
            var node = Node<SetPlayerMovementStateNode>();
            node.MovementState = state;
            node.ParentTransform = parent;
            PlayerRig.RunNode(node);
        }
    }
}
