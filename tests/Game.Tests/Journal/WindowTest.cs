// The base of the inventory, journal and window tests: the game scene from Scenes.MainScene (options, save game, the
// player, the /Director with a chapter and the /UI from Scenes.GameUI, whose lines and the chapters' are in the game's
// story database) and
// what the other scenes give around it (input, sound, event system, a floor). Window keys work once GUIWindowHandler
// has waited for the loading (1.5 s).
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Director.Inventory;
using Director.Journal;
using Director.Manuscript;
using Director.Story;
using Game.Options;
using Game.Tests.Characters;
using Host;
using SaveGame;
using Sound;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests.Windows
{
    public abstract class WindowTest : Game.Tests.Director.StoryTest
    {
        /// <summary>The game's story database (the host's), which holds the chapters' lines too.</summary>
        protected static StoryDatabase Db => Scenes.Text;
        static readonly (string key, string value)[] ChapterLines =
        {
            ("Items/Key", "A rusty key"), ("Notes/Letter", "Letter"), ("Notes/Letter/1", "Dear Marie,"), ("Notes/Letter/2", "Yours."),
            ("Notes/Diary", "Diary"), ("Notes/Diary/1", "Day one"), ("Hints/Garden", "Garden"), ("Hints/Lake", "Lake"), ("Hints/Garden/1", "Look up."),
            ("Hints/Garden/2", "Climb the tree."), ("Obj/Key", "Find the key"), ("Obj/Gate", "Open the gate"), ("Obj/Door", "Open the door"), ("Area/Garden", "Garden"),
            ("Journal/1", "I woke up."), ("Journal/2", "The lake."), ("Journal/3", "The house."),
        };
        protected static AudioMixer Mixer => Scenes.Mixer;
        protected GUIWindowHandler Ui;
        protected GameObject PlayerObject;

        protected WindowTest() => AudioManager.Mute = false;

        protected static StoryLine Line(string path) => Db.GetLineRaw(path);

        /// <summary>Builds the game scene with these chapters and runs until the window keys work.</summary>
        protected void World(params ManuscriptData[] chapters)
        {
            Build(chapters);
            Run(1.6f);
        }

        protected void Build(params ManuscriptData[] chapters)
        {
            foreach (var (key, value) in ChapterLines) Db.AddLocale("en-us", key, value);
            Engine.RegisterScene("mainMenu", () => Scenes.Make("MainMenu"));
            Engine.Build(() =>
            {
                Scenes.EventSystemScene();
                Scenes.SoundEngines();
                var floor = Scenes.Make("Floor", null, typeof(BoxCollider));
                floor.GetComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
                floor.transform.position = new Vector3(0f, -0.5f, 0f);
                PlayerObject = Scenes.MainScene(chapters.Length > 0 ? chapters : null);
                Ui = Object.FindObjectOfType<GUIWindowHandler>();
            });
        }

        /// <summary>An object the player can interact with (on the interact layer), with the component T.</summary>
        protected static GameObject Thing<T>(string name, Vector3 at) where T : Component
        {
            GameObject thing = null;
            Engine.Build(() =>
            {
                thing = Scenes.Make(name, null, typeof(MeshRenderer), typeof(MeshFilter), typeof(BoxCollider));
                thing.layer = LayerMask.NameToLayer("PlayerInteract");
                thing.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
                thing.transform.position = at;
                thing.AddComponent<T>();
            });
            Engine.Frame();
            return thing;
        }

        protected static Inventory Inventory => GameObject.Find("/Director").GetComponent<Inventory>();
        protected PlayerCrosshair Crosshair => PlayerObject.GetComponent<PlayerCrosshair>();
        protected InventoryScreen InventoryScreen => Ui.InventoryWindow.GetComponent<InventoryScreen>();
        protected NotebookScreen Notebook => Ui.NoteScreen.NotebookScreen;
        protected JournalScreen Journal => Notebook.GetComponentInChildren<JournalScreen>(true);

        /// <summary>A child of the UI by its path under /UI/Canvas.</summary>
        protected Transform UiPart(string path) => Ui.Canvas.transform.Find(path);

        protected void Click(string path)
        {
            UiPart(path).GetComponent<Button>().onClick.Invoke();
            Engine.Frame();
        }

        /// <summary>Presses an input action for one frame, then releases it (one more frame).</summary>
        protected static void Tap(string action)
        {
            PlayerRig.Press(action);
            PlayerRig.Press(action, false);
        }

        protected static ItemData Item(string name, bool reusable = false)
        {
            var item = ScriptableObject.CreateInstance<ItemData>();
            item.name = name;
            item.Reusable = reusable;
            item.DescriptiveName = Line("Items/" + name);
            item.InventorySprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            Resources.Register("Items/" + name, item);
            return item;
        }

        protected static NoteData Note(string name, NotesScreen.NoteCategory area, params string[] pages)
        {
            var note = ScriptableObject.CreateInstance<NoteData>();
            note.name = name;
            note.Name = Line("Notes/" + name);
            note.Category = area;
            note.StoryPages = pages.Select(Line).ToList();
            note.FirstTimeSound = new SoundEvent { EventName = "Notes/" + name + "/First", EventID = 1 };
            note.ReadSound = new SoundEvent { EventName = "Notes/" + name + "/Read", EventID = 2 };
            Resources.Register("Notes/" + name, note);
            return note;
        }

        protected static HintData Hints(string name, params string[] hints)
        {
            var data = ScriptableObject.CreateInstance<HintData>();
            data.name = name;
            data.LocationName = Line("Hints/" + name);
            data.Hints = hints.Select(Line).ToList();
            Resources.Register("Hints/" + name, data);
            return data;
        }

        protected static bool Posted(string eventName) => Fabric.EventManager.Instance.Posted.Any(e => e.EventName == eventName);

        protected static bool Playing(string eventName) => Fabric.EventManager.Instance.Playing.Any(e => e.Name == eventName && !e.Paused);

        protected float MixerLinear(string parameter)
        {
            Mixer.GetFloat(parameter, out var db);
            return OptionsManager.ConvertDecibelToLinear(db);
        }

        protected static string TextOf(Component c) => c.GetComponent<Text>()?.text ?? c.GetComponent<TMP_Text>().text;

        /// <summary>Saves the game, then starts it again from the save file with the same chapters.</summary>
        protected void SaveAndContinue(params ManuscriptData[] chapters)
        {
            SaveGameManager.SaveGame();
            var manager = Object.FindObjectOfType<SaveGameManager>();
            WaitFor(() => !manager.IsSaving && System.IO.File.Exists(SaveGameManager.SavePath));
            var assets = Resources.FindObjectsOfTypeAll<ScriptableObject>().Where(a => a is ItemData || a is NoteData || a is HintData).ToArray();
            Engine.Reset();
            foreach (var a in assets) Resources.Register((a is ItemData ? "Items/" : a is NoteData ? "Notes/" : "Hints/") + a.name, a);
            SaveGameManager.LoadGame(GameLoader.Chapter.None);
            World(chapters);
        }
    }
}
