// The base of the puzzle tests: the player in the game scene (PlayerRig.World) with the story runner (/Director
// from Host.Scenes.Director, a chapter whose events set a flag of the same name), and the helpers that build an
// interactable as the scene holds it, hold an item, and take a state through the save game and back.
using System;
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Director.Journal;
using Director.Story;
using UI;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using Director.Manuscript.Actions;
using Director.Manuscript.Events;
using Fabric;
using Game.Tests.Characters;
using Host;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.Tests.Puzzles2
{
    public abstract class PuzzleTest : EngineTest
    {
        protected readonly GameObject Player;
        readonly global::Director.Manuscript.ManuscriptData _chapter = Scenes.FirstChapter();

        /// <summary>Builds the world; <paramref name="items"/> are the inventory's item assets (Resources/Items).</summary>
        protected PuzzleTest(params ItemData[] items)
        {
            foreach (var item in items) Resources.Register("Items/" + item.name, item);
            Player = PlayerRig.World();
            Engine.Build(() => Scenes.Director(PlayerRig.Eye, new[] { _chapter }));
            Engine.Frame();
            // The cursor is locked at the middle of the screen, as in the game.
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        protected static PlayerCamera Cam => PlayerCamera.Instance;
        protected static Inventory Inventory => GameObject.Find("/Director").GetComponent<Inventory>();

        /// <summary>Makes the story answer these events: each sets the flag of its name.</summary>
        protected void Events(params string[] names)
        {
            foreach (var name in names)
                _chapter.Connect(Scenes.Node<OnSceneSelectNode>(n => n.EventName = name),
                    Scenes.Node<SetFlagsNode>(n => n.SetFlagNodes.Add(new SetFlagInfo { Flag = name, Set = true })));
        }

        /// <summary>Whether the story ran this event (see Events).</summary>
        protected static bool Ran(string name) => Manuscriptor.GetFlag(name);

        protected static ItemData Item(string name, params string[] tags)
        {
            var item = ScriptableObject.CreateInstance<ItemData>();
            item.name = name;
            item.Tags = tags;
            item.InventorySprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            return item;
        }

        /// <summary>Puts the item in the inventory and in the player's hand, as the inventory window does.</summary>
        protected static void Hold(ItemData item)
        {
            Inventory.PickedUpItems.Add(item);
            Cam.Crosshair.PickedUpItem = item;
            Cam.HasItem = true;
        }

        /// <summary>Builds, as a scene file would, an object with T (and a box collider on the interact layer); set fills its fields.</summary>
        protected static T Make<T>(Vector3 at, Action<T> set = null, float size = 0.3f, int layer = 8, string guid = null) where T : Component
        {
            T made = null;
            Engine.Build(() =>
            {
                var g = Scenes.Make(typeof(T).Name);
                g.transform.position = at;
                g.layer = layer;
                if (size > 0) g.AddComponent<BoxCollider>().size = Vector3.one * size;
                made = g.AddComponent<T>();
                set?.Invoke(made);
                if (guid != null) (g.GetComponent<Saveable>() ?? g.AddComponent<Saveable>()).Guid = guid;
            });
            return made;
        }

        protected static GameObject Child(Component parent, string name, Vector3 local = default, params Type[] types)
        {
            var g = Scenes.Make(name, parent.transform, types);
            g.transform.localPosition = local;
            return g;
        }

        // The note reader under /UI as the scene holds it.
        protected static NoteData Note(string name)
        {
            var ui = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
            var reader = ui.ReadNoteScreen;
            reader.Text = Child(reader, "Text", default, typeof(Text)).GetComponent<Text>();
            reader.LetterBackground = Child(reader, "Letter", default, typeof(Image)).GetComponent<Image>();
            reader.PageImage = Child(reader, "Page", default, typeof(Image));
            reader.ClearTextOverlay = Child(reader, "Overlay");
            reader.ClearTextOverlayButton = Child(reader, "OverlayButton");
            reader.NextPageButton = Child(reader, "Next", default, typeof(Button)).GetComponent<Button>();
            reader.PreviousPageButton = Child(reader, "Previous", default, typeof(Button)).GetComponent<Button>();
            ui.NoteScreen.NoteButtons = Child(ui.NoteScreen, "Buttons");
            ui.NoteScreen.NoteCategoryButtons = Child(ui.NoteScreen, "Tabs");
            ui.NoteScreen.NoEntriesText = Child(ui.NoteScreen, "None", default, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var note = ScriptableObject.CreateInstance<NoteData>();
            note.name = name;
            note.Name = new StoryLine { LinePath = "Notes/" + name };
            note.StoryPages = new List<StoryLine> { new StoryLine() };
            note.BackgroundImages = new List<Sprite>();
            return note;
        }

        /// <summary>The inventory screen under the UI's inventory window, as the UI's Start finds it (closing the windows drops its item).</summary>
        protected static void WireInventoryScreen()
        {
            var handler = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
            GameObject screen = null;
            Engine.Build(() => screen = Child(handler.InventoryWindow, "Screen", default, typeof(InventoryScreen)));
            screen.GetComponent<InventoryScreen>().PlayerCrosshair = Cam.Crosshair;
            typeof(GUIWindowHandler).GetField("_inventory", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(handler, screen.GetComponent<InventoryScreen>());
        }

        /// <summary>Runs a story node that sends this message to the object at this path.</summary>
        protected static void Say(string target, string method) =>
            PlayerRig.RunNode(Scenes.Node<SendMessageNode>(n => n.SendMessageNodes.Add(new SendMessageInfo { ObjectName = target, Method = method })));

        /// <summary>Aims at the object and presses Interact.</summary>
        protected void Use(Component c)
        {
            Player.SendMessage("SetRotation", Quaternion.LookRotation(c.transform.position - PlayerRig.Eye.position));
            PlayerRig.Interact();
        }

        /// <summary>Moves the free cursor of a puzzle view onto this point of the world.</summary>
        protected static void Point(Vector3 world) =>
            Cam.Crosshair.AimIcon.transform.position = PlayerRig.Eye.GetComponent<Camera>().WorldToScreenPoint(world) - Cam.Crosshair.InteractRaycastOffset;

        /// <summary>In a puzzle view: points the cursor at the point and presses Interact.</summary>
        protected static void Click(Vector3 world)
        {
            Point(world);
            Engine.Frame();
            PlayerRig.Interact();
        }

        /// <summary>Takes the object out of the world (its Saveable hands its state to the save game) and builds it again.</summary>
        protected static T Reload<T>(T old, Func<T> build) where T : Component
        {
            UnityEngine.Object.Destroy(old.gameObject);
            Engine.Frame();
            return build();
        }

        protected static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) => Xunit.Assert.True(Vector3.Distance(expected, actual) < within, $"{expected} != {actual}");
        protected static void Near(Quaternion expected, Quaternion actual) => Xunit.Assert.True(Quaternion.Angle(expected, actual) < 0.1f, $"{expected.eulerAngles} != {actual.eulerAngles}");

        protected static int Posted(string name, EventAction action = EventAction.PlaySound) =>
            EventManager.Instance.Posted.Count(e => e.EventName == name && e.EventAction == action);

        protected static SoundEvent Sfx(string name) => new SoundEvent { EventName = name, EventID = 1 };

        /// <summary>Walks the player to a place (the body is put there, as physics would carry it).</summary>
        protected void Walk(Vector3 to)
        {
            Player.GetComponent<Rigidbody>().position = to;
            Engine.Run(0.1f);
        }
    }
}
