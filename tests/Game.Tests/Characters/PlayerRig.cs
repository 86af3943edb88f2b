// The player in a game scene, for tests: World() builds what the scene holds around the player (options, input,
// sound, the UI's window handler and help text, the director's inventory and scene loader, the save game, a
// floor) and the player from Host.Scenes.Player, and runs the first frames. AimAt turns the view the game's own
// way (the "SetRotation" message that PlayerMovement takes); Interact presses the Interact action through
// Rewired's input state for one frame, so PlayerMovementState's interaction loop does the rest.
using Characters.Player;
using Director;
using Director.Inventory;
using Director.Journal;
using Director.Manuscript;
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
                UI();
                var floor = Host.Scenes.Make("Floor", null, typeof(BoxCollider));
                floor.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
                floor.transform.position = new Vector3(0f, -0.5f, 0f);
                player = Host.Scenes.Player(position, rotation);
            });
            Engine.Run(0.1f);
            return player;
        }

        // The in-game UI as far as the player's code reaches it: the window handler on "/UI" with its windows
        // (closed), the canvas and the help text screen.
        static void UI()
        {
            var ui = Host.Scenes.Make("UI");
            var handler = ui.AddComponent<GUIWindowHandler>();
            var canvas = Host.Scenes.Make("Canvas", ui.transform, typeof(Canvas));
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            handler.Canvas = canvas.GetComponent<Canvas>();
            var help = Host.Scenes.Make("HelpText", canvas.transform).AddComponent<HelpTextScreen>();
            help.TextParent = Host.Scenes.Make("Lines", help.transform);
            help.CogInstructions = help.CogPlaceInstructions = help.PipeInstructions = help.PipePlaceInstructions = help.CanonInstructions =
                help.PuzzleModeInstructions = help.PickupablesInstructions = help.PlankInstructions = help.PuzzleBoxInstructions =
                    new System.Collections.Generic.List<HelpTextScreen.InstructionAndButton>();
            handler.InGameMenu = Closed("InGameMenu", canvas.transform).transform;
            handler.InventoryWindow = Closed("InventoryWindow", canvas.transform).transform;
            var notebook = Closed("Notebook", canvas.transform);
            handler.NoteScreen = Host.Scenes.Make("Notes", notebook.transform).AddComponent<NotesScreen>();
            handler.HintScreen = Host.Scenes.Make("Hints", notebook.transform).AddComponent<HintScreen>();
            handler.ObjectivesScreen = Host.Scenes.Make("Objectives", notebook.transform).AddComponent<ObjectivesScreen>();
            handler.ReadNoteScreen = Closed("ReadNote", canvas.transform).AddComponent<ReadNoteScreen>();
            handler.TypeyConversationScreen = Closed("TypeyConversation", canvas.transform).AddComponent<TypeyConversationScreen>();
            handler.DialogOptionsWindow = Closed("DialogOptions", canvas.transform).transform;
            handler.EnterLockCodeWindow = Closed("EnterLockCode", canvas.transform).transform;
            handler.EnterLockCodeGardenWindow = Closed("EnterLockCodeGarden", canvas.transform).transform;
            handler.CreditsWindow = Closed("Credits", canvas.transform).transform;
        }

        static GameObject Closed(string name, Transform parent)
        {
            var g = Host.Scenes.Make(name, parent);
            g.SetActive(false);
            return g;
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

        /// <summary>Presses or releases a Rewired button, then runs one frame.</summary>
        public static void Press(string action, bool pressed = true)
        {
            ReInput.SetButton(action, pressed);
            Engine.Frame();
        }
    }
}
