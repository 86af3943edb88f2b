// What the first scenes hold, as Unity would load them from the scene files: the objects, their components and
// the values set on them in the inspector (buttons call what the inspector wires them to). The main menu has four
// pages: the welcome of the first launch, the start page, the chapters and the options. The game's own classes do
// the rest once the engine runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using Director.Manuscript;
using Director.Story;
using Game;
using Game.Options;
using Rewired;
using Sound;
using UI;
using UI.Options;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Manuscriptor = Director.Manuscriptor;
using SaveGameManager = SaveGame.SaveGameManager;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Ties each scene name to the method that builds that scene's objects, so that loading a
        /// name runs its builder on the engine.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("mainMenu", MainMenu);
            Engine.RegisterScene("eventSystem", EventSystemScene);
            Engine.RegisterScene("soundEngines", SoundEngines);
            Engine.RegisterScene("mainScene", MainScene);
            Engine.RegisterScene("terrain", Terrain);
        }

        /// <summary>
        /// Creates the object with all the given component types at once, so callers can chain
        /// GetComponent or AddComponent on the result. SetParent with false keeps the new object's
        /// local position, rotation and scale as they are rather than adjusting them to hold its
        /// world position. With no parent, the object stays at the root of the scene being built.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, params Type[] components)
        {
            var g = new GameObject(name, components);
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        /// <summary>The sound mixer asset that the options and the sound engine share (kept with the host's assets).</summary>
        public static AudioMixer Mixer
        {
            get
            {
                // Resources.Load gives null when no asset has that name. In that case a new mixer
                // is made and registered under the same name, so the options and the sound engine
                // both go through this getter for their mixer.
                var mixer = Resources.Load<AudioMixer>("MasterMixer");
                if (mixer == null) Resources.Register("MasterMixer", mixer = new AudioMixer { name = "MasterMixer" });
                return mixer;
            }
        }

        /// <summary>The options, which the menu's and the game's scenes both hold.</summary>
        public static OptionsManager Options()
        {
            // Each call makes a new OptionsManager object. Every call wires it to the same Mixer,
            // so its volume settings act on the mixer that AudioManager also gets.
            var options = Make("OptionsManager").AddComponent<OptionsManager>();
            options.MasterVolumeMixer = Mixer;
            return options;
        }

        /// <summary>
        /// Builds the whole menu under one Canvas root. The local functions below capture menu,
        /// mainMenu, start, raycaster and text, so those variables must be set before any of the
        /// functions is first called.
        /// </summary>
        static void MainMenu()
        {
            Options();
            // The Text getter loads or builds the database on every read. Reading it once here
            // lets every label, picker and version line in this method use that one instance.
            var text = Text;
            // The root holds the Canvas, the GraphicRaycaster that every page's controller
            // navigation is given, and the scene's AudioListener.
            var menu = Make("MainMenu", null, typeof(Canvas), typeof(GraphicRaycaster), typeof(AudioListener));
            var raycaster = menu.GetComponent<GraphicRaycaster>();
            var mainMenu = menu.AddComponent<UI.MainMenu>();
            mainMenu.OnClickSoundEvent = new SoundEvent { EventName = "UI/Click" };
            // The start page is both handed to UI.MainMenu and kept in the local start, which Show
            // and Back use to hide or restore it.
            var start = mainMenu.StartInMenu = Make("StartInMenu", menu.transform).transform;
            var welcome = mainMenu.WelcomeMenu = Make("WelcomeMenu", menu.transform).transform;
            // The chapters and options pages are not given to UI.MainMenu. They are reached only
            // through the Show actions of the start page's buttons.
            var chapters = Make("Chapters", menu.transform).transform;
            var options = Make("Options", menu.transform).transform;
            mainMenu.DarkBackgroundImage = Make("DarkBackgroundImage", menu.transform, typeof(Image)).transform;
            mainMenu.BackgroundImage = Make("BackgroundImage", menu.transform, typeof(Image)).transform;
            mainMenu.InputBlocker = Make("InputBlocker", menu.transform, typeof(Image), typeof(InputBlocker)).transform;

            // Every button clicks; a page button hides the start page and shows its own; Back (or Cancel) closes a page;
            // a chapter's button loads the game through GameLoader; a label's text comes from the story database.
            Button Click(string name, Transform parent, UnityAction action = null)
            {
                // The click sound is added before the optional action, so it comes first in the
                // button's listener list.
                var button = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
                button.onClick.AddListener(mainMenu.PlayClickSound);
                if (action != null) button.onClick.AddListener(action);
                return button;
            }
            // Returns a closure for onClick. Opening a page hides only the start page; other pages
            // keep their active state.
            UnityAction Show(Transform page) => () => { start.gameObject.SetActive(false); page.gameObject.SetActive(true); };
            // Makes a page closable. Its SwitchScreenStack points back at the start page, and its
            // back button calls CloseScreen. That button is both the first and the return button
            // of the page's ControllerInMenu, so controller focus lands on it first. saveOptions
            // becomes SaveOnExit.
            SwitchScreenStack Back(Transform page, string button = "Back", bool saveOptions = false)
            {
                var stack = page.gameObject.AddComponent<SwitchScreenStack>();
                stack.OtherScreen = start.gameObject;
                stack.SaveOnExit = saveOptions;
                var back = Click(button, page, stack.CloseScreen);
                Make("Glyph", back.transform, typeof(Image), typeof(ControllerHelpButton));
                var navigation = page.gameObject.AddComponent<ControllerInMenu>();
                navigation.GraphicRaycaster = raycaster;
                navigation.FirstButton = navigation.ReturnButton = back;
                return stack;
            }
            // A Click button with no direct action; the MainMenuOpenChapter added to it gets the
            // menu root, the scene set to load, an optional manuscript and a chapter save.
            // OnChapterClicked is added after the click sound, so it runs second. The defaults,
            // null and Chapter.None, mean no manuscript and no chapter save.
            MainMenuOpenChapter Open(string name, Transform parent, MainMenuOpenChapter.SceneToLoad load, ManuscriptData chapter = null,
                GameLoader.Chapter saved = GameLoader.Chapter.None)
            {
                var open = Click(name, parent).gameObject.AddComponent<MainMenuOpenChapter>();
                (open.MainMenu, open.LoadScene, open.Chapter, open.LoadChapter) = (menu, load, chapter, saved);
                open.GetComponent<Button>().onClick.AddListener(open.OnChapterClicked);
                return open;
            }

            // The Text component shows what TextFromDatabase puts there; its line is looked up
            // once, at build time, from the captured database.
            void Label(string name, Transform parent, string line) =>
                Make(name, parent, typeof(Text), typeof(TextFromDatabase)).GetComponent<TextFromDatabase>().TextLine = text.GetLineRaw(line);

            // The welcome page of the first launch: OK goes on to the start page.
            Label("Text", welcome, "UI/Welcome");
            // The welcome page's only button is labelled "Ok". It closes the page back to the
            // start page, with no options saved.
            Back(welcome, "Ok");

            // The start page: continue the saved game, a new game from the first chapter, the chapters, the options, quit;
            // the developers' area buttons show while F8 is held; the version.
            var continueGame = Open("Continue", start, MainMenuOpenChapter.SceneToLoad.LoadFromDisk);
            // Continue loads from disk and carries RemoveIfNoSaveGame.
            continueGame.gameObject.AddComponent<RemoveIfNoSaveGame>();
            // New Game loads the All scene set with the manuscript FirstChapter returns. Its
            // component also supplies the Quit button's handler below.
            var newGame = Open("NewGame", start, MainMenuOpenChapter.SceneToLoad.All, FirstChapter());
            Click("Chapters", start, Show(chapters));
            Click("Options", start, Show(options));
            Click("Quit", start, newGame.OnQuit);
            // The hidden area: HiddenGameObjectKeyCombo holds the title object, and each area
            // button carries its own HiddenButtonKeyCombo.
            var areas = Make("SceneSelect", start, typeof(HiddenGameObjectKeyCombo));
            areas.GetComponent<HiddenGameObjectKeyCombo>().GameObjects = new[] { Make("Title", areas.transform, typeof(Text)) };
            foreach (var area in new[] { "CarDrive", "CampFire", "Maze", "Garden", "Estate", "Courtyard", "Laundry", "Rootcellar", "Lake", "End" })
            {
                // Enum.Parse needs each name to match a SceneToLoad member exactly, case included;
                // any other name throws ArgumentException while the menu is built. Every area
                // starts with the same FirstChapter manuscript.
                var button = Open(area, areas.transform, Enum.Parse<MainMenuOpenChapter.SceneToLoad>(area), FirstChapter());
                Make("Label", button.transform, typeof(Text)).GetComponent<Text>().text = area;
                button.gameObject.AddComponent<HiddenButtonKeyCombo>();
            }
            Make("Version", start, typeof(Text), typeof(ShowVersionText)).GetComponent<ShowVersionText>().VersionLine = text.GetLineRaw("UI/Version");
            // Main-menu controller input on the root: it gets the raycaster and the Continue and
            // New Game buttons.
            var controller = menu.AddComponent<ControllerInMainMenu>();
            controller.GraphicRaycaster = raycaster;
            controller.ContinueButton = continueGame.GetComponent<Button>();
            controller.StartButton = newGame.GetComponent<Button>();

            // The chapters page: a scrolled list of the chapters' start saves, each locked until the story unlocks it;
            // up and down on a controller walk the list. Each button lies in a row of 60 units, from the top; the
            // view shows five rows.
            var list = Make("List", chapters, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            // Anchors and pivot sit at the top centre, so a child's negative y counts down from
            // the top edge. Width is always 400 units.
            RectTransform Top(string name, Transform parent, float height)
            {
                var rect = (RectTransform)Make(name, parent, typeof(RectTransform)).transform;
                rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0.5f, 1f);
                rect.sizeDelta = new Vector2(400f, height);
                return rect;
            }
            // 300 units of viewport is five 60-unit rows.
            list.viewport = Top("Viewport", list.transform, 300f);
            // The content is one 60-unit row for each value below Chapter.None. If None were 8, it
            // would be 480 units tall, and with a 300-unit viewport the list could scroll by three
            // rows.
            list.content = Top("Content", list.viewport, 60f * (int)GameLoader.Chapter.None);
            var chapterButtons = new List<Selectable>();
            foreach (GameLoader.Chapter saved in Enum.GetValues(typeof(GameLoader.Chapter)))
            {
                // None sizes the list but gets no row of its own.
                if (saved == GameLoader.Chapter.None) continue;
                var row = Make("Row", list.content, typeof(RectTransform)).transform;
                // The row sits 60 units below the content's top for each step of the chapter's
                // value. Value 0 is flush with the top, and value 2 sits at y = -120.
                row.localPosition = new Vector3(0f, -60f * (int)saved, 0f);
                // A chapter button loads from disk with no manuscript of its own; the chapter
                // value picks the start save.
                var button = Open(saved.ToString(), row, MainMenuOpenChapter.SceneToLoad.LoadFromDisk, null, saved);
                // The chapter's integer value is the story progress that unlocks this button.
                button.gameObject.AddComponent<UnlockForChapter>().UnlocksWithChapter = (int)saved;
                // ScrollViewSetFocus is given the list's ScrollRect.
                button.gameObject.AddComponent<ScrollViewSetFocus>().ScrollRect = list;
                // Collected in enum order, so ControllerInMenuButtons walks them in the same
                // top-to-bottom order as the rows.
                chapterButtons.Add(button.GetComponent<Button>());
            }
            // Back comes after the rows, so its button is a later child of the page than the list.
            Back(chapters);
            var walk = chapters.gameObject.AddComponent<ControllerInMenuButtons>();
            walk.Buttons = chapterButtons;

            // The options page: a control bound to each option, the quality preset, display and resolution pickers, and
            // the reboot notice; leaving it saves the options.
            foreach (OptionsManager.Options option in Enum.GetValues(typeof(OptionsManager.Options)))
            {
                if (option == OptionsManager.Options.Hidden) continue;
                // The type pattern is also false on null, so a missing float field falls through
                // to the int check.
                if (OptionsManager.GetFloatField(option) is CachedFloatField real)
                {
                    var slider = Ranged(options, option, real.Min, real.Max, false);
                    var bound = slider.gameObject.AddComponent<OptionSlider>();
                    bound.Option = option;
                    // The slider's new value is dropped by the lambda; OnValueChanged takes no
                    // argument.
                    slider.onValueChanged.AddListener(_ => bound.OnValueChanged());
                }
                else if (OptionsManager.GetIntField(option) is CachedIntField whole)
                {
                    // The int range widens to float for the slider. wholeNumbers makes the slider
                    // snap to integers between Min and Max.
                    var slider = Ranged(options, option, whole.Min, whole.Max, true);
                    var bound = slider.gameObject.AddComponent<OptionIntSlider>();
                    bound.Option = option;
                    slider.onValueChanged.AddListener(_ => bound.OnValueChanged());
                }
                else if (OptionsManager.GetBoolField(option) != null)
                {
                    var toggle = Make(option.ToString(), options, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                    var bound = toggle.gameObject.AddComponent<OptionToggle>();
                    bound.Option = option;
                    toggle.onValueChanged.AddListener(_ => bound.OnChange());
                }
            }
            // Four placeholder entries, "Option 0" to "Option 3", make up the preset picker's
            // initial list.
            var quality = Picker(options, "Quality", 4);
            var preset = quality.gameObject.AddComponent<OptionsPresetDropdown>();
            (preset.TextLineLow, preset.TextLineMedium, preset.TextLineHigh, preset.TextLineCustom) = (text.GetLineRaw("UI/Options/Low"),
                text.GetLineRaw("UI/Options/Medium"), text.GetLineRaw("UI/Options/High"), text.GetLineRaw("UI/Options/Custom"));
            quality.onValueChanged.AddListener(_ => preset.OnValueChanged());
            // The display and resolution pickers start with no entries.
            var display = Picker(options, "Display", 0);
            var monitors = display.gameObject.AddComponent<OptionSelectScreen>();
            display.onValueChanged.AddListener(_ => monitors.OnValueChanged());
            var resolution = Picker(options, "Resolution", 0);
            var sizes = resolution.gameObject.AddComponent<OptionsScreenResolution>();
            resolution.onValueChanged.AddListener(_ => sizes.OnValueChanged());
            Label("RebootNotice", options, "UI/Options/Reboot");
            // Label returns nothing, so the notice is found again by name. Transform.Find searches
            // only the page's direct children.
            options.Find("RebootNotice").gameObject.AddComponent<OptionRequireRebootText>();
            // Built last, so the back button is the options page's last child. Leaving the page
            // saves the options, and the stack is given all three pickers to check first.
            Back(options, saveOptions: true).CheckDropDownsBeforeBack = new[] { quality, display, resolution };

            // This is the game's Util.InputManager, separate from Rewired's input manager in the
            // event system scene.
            Make("InputManager").AddComponent<Util.InputManager>().IsMainMenu = true;
        }

        // A slider set to its option's range, as the inspector sets it.
        static Slider Ranged(Transform parent, OptionsManager.Options option, float min, float max, bool whole)
        {
            // The slider object takes the option's enum name.
            var slider = Make(option.ToString(), parent, typeof(Image), typeof(Slider)).GetComponent<Slider>();
            (slider.minValue, slider.maxValue, slider.wholeNumbers) = (min, max, whole);
            return slider;
        }

        // A dropdown with its caption and the template of its list's items.
        static Dropdown Picker(Transform parent, string name, int options)
        {
            var dropdown = Make(name, parent, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
            // The caption shows the selected entry.
            dropdown.captionText = Make("Label", dropdown.transform, typeof(Text)).GetComponent<Text>();
            var template = Make("Template", dropdown.transform, typeof(RectTransform));
            // The template stays inactive; Dropdown clones it when its list opens, and the clone's
            // Item Label shows each entry.
            template.SetActive(false);
            dropdown.template = (RectTransform)template.transform;
            dropdown.itemText = Make("Item Label", template.transform, typeof(Text)).GetComponent<Text>();
            // With options at 0, the loop adds nothing.
            for (int i = 0; i < options; i++) dropdown.options.Add(new Dropdown.OptionData("Option " + i));
            return dropdown;
        }

        /// <summary>
        /// The story database asset that the menu's and the game's scenes share (kept with the host's assets, so it lasts
        /// across loads): the lines that the scenes wire. The chapters' own lines are not part of the project.
        /// </summary>
        public static StoryDatabase Text
        {
            get
            {
                // An asset already loadable under this name is used as it is, and its lines are
                // not checked.
                var text = Resources.Load<StoryDatabase>("StoryDatabase");
                if (text != null) return text;
                // Otherwise a database is built in memory with English lines under the "en-us"
                // locale, one per key below.
                text = ScriptableObject.CreateInstance<StoryDatabase>();
                text.Lines = new List<StoryDatabase.TextValue>();
                foreach (var (key, line) in new[] { ("UI/Version", "Version {0}"), ("UI/Welcome", "Welcome"), ("UI/Options/Low", "Low"),
                    ("UI/Options/Medium", "Medium"), ("UI/Options/High", "High"), ("UI/Options/Custom", "Custom"), ("UI/Options/Reboot", "Restart the game to apply"),
                    ("UI/Unassigned", "Unassigned"), ("UI/NewItem", "New item "), ("UI/Notes/NewNote", "New note "), ("UI/Notes/NoEntries", "No entries yet"),
                    ("UI/Notes/Campfire", "Campfire"), ("UI/Notes/Maze", "Maze"), ("UI/Notes/Garden", "Garden"), ("UI/Notes/Estate", "Estate"),
                    ("UI/Notes/Courtyard", "Courtyard"), ("UI/Notes/Rootcellar", "Root cellar"), ("UI/Notes/Basement", "Basement"), ("UI/Notes/Attic", "Attic"),
                    ("UI/Notes/Lake", "Lake"), ("UI/Notes/Laundry", "Laundry"), ("UI/Notes/PuzzleBox", "Puzzle box"), ("UI/Notes/TypeyMystery", "Typey mystery"),
                    ("UI/Notes/KidsDrawings", "Kids' drawings"), ("UI/Hints/Location", "Location"), ("UI/Hints/NoHintsHere", "No hints here"),
                    ("UI/Hints/Reveal", "Reveal a hint"), ("UI/Objectives/Objective", "Objectives"), ("UI/Journal/NewEntry", "New journal entry"),
                    ("UI/Journal/ClearText", "Clear text"), ("UI/Journal/Handwriting", "Handwriting"), ("UI/Journal/NextPage", "Next page"),
                    ("UI/Journal/PreviousPage", "Previous page"), ("UI/Journal/Show", "Show"), ("UI/Candle/Light", "Light"), ("UI/Help/Throw", "Hold to throw"),
                    ("UI/Help/Rotate", "Hold to rotate"), ("UI/Help/Leave", "Leave"), ("UI/Help/Use", "Use"), ("UI/Help/PutBack", "Put back"),
                    ("UI/Help/PickUpCog", "Pick up a cog"), ("UI/Help/PlaceCog", "Place the cog"), ("UI/Help/PickUpPipe", "Pick up a pipe"),
                    ("UI/Help/PlacePipe", "Place the pipe"), ("UI/Help/TurnPipe", "Turn the pipe"), ("UI/Help/Shoot", "Shoot"), ("UI/Help/Drop", "Drop"),
                    ("UI/Help/Place", "Place"), ("UI/Help/Reset", "Start over") })
                    text.AddLocale("en-us", key, line);
                // Registered under the name Load asks for, so the menu and the event system scene
                // read the same object through this getter.
                Resources.Register("StoryDatabase", text);
                return text;
            }
        }

        /// <summary>The "eventSystem" scene: the UI's event system, Rewired's input manager with its data, and LRInput.</summary>
        public static void EventSystemScene()
        {
            // The UI event system with Unity's standalone module drives clicks and navigation on
            // the menu's GraphicRaycaster.
            Make("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
            // Player 0's default keyboard and mouse maps, as the input manager's data holds them (a key's pole drives an axis).
            var input = Make("Rewired Input Manager", null, typeof(Rewired.InputManager)).GetComponent<Rewired.InputManager>();
            // Each tuple is an action, its key, the key's display name and the pole it drives. An
            // axis action appears twice with opposite poles: W and S for Vertical, D and A for
            // Horizontal. Right and Left Arrow each serve two actions, the page turns and
            // UIHorizontal.
            foreach (var (action, key, name, pole) in new[]
            {
                ("Interact", KeyCode.E, "E", Pole.Positive), ("Jump", KeyCode.Space, "Space", Pole.Positive), ("Sprint", KeyCode.LeftShift, "Left Shift", Pole.Positive),
                ("Crouch", KeyCode.LeftControl, "Left Control", Pole.Positive), ("Light", KeyCode.F, "F", Pole.Positive), ("Inventory", KeyCode.I, "I", Pole.Positive),
                ("Notes", KeyCode.N, "N", Pole.Positive), ("Hints", KeyCode.H, "H", Pole.Positive), ("Objectives", KeyCode.O, "O", Pole.Positive),
                ("Cancel", KeyCode.Escape, "Escape", Pole.Positive), ("Back", KeyCode.Q, "Q", Pole.Positive), ("NextPage", KeyCode.RightArrow, "Right Arrow", Pole.Positive),
                ("PreviousPage", KeyCode.LeftArrow, "Left Arrow", Pole.Positive), ("ClearText", KeyCode.T, "T", Pole.Positive), ("RotateReset", KeyCode.R, "R", Pole.Positive),
                ("UIInteract", KeyCode.Return, "Return", Pole.Positive), ("Vertical", KeyCode.W, "W", Pole.Positive), ("Vertical", KeyCode.S, "S", Pole.Negative),
                ("Horizontal", KeyCode.D, "D", Pole.Positive), ("Horizontal", KeyCode.A, "A", Pole.Negative), ("UIVertical", KeyCode.UpArrow, "Up Arrow", Pole.Positive),
                ("UIVertical", KeyCode.DownArrow, "Down Arrow", Pole.Negative), ("UIHorizontal", KeyCode.RightArrow, "Right Arrow", Pole.Positive),
                ("UIHorizontal", KeyCode.LeftArrow, "Left Arrow", Pole.Negative),
            })
                input.userData.AddDefaultElementMap(ControllerType.Keyboard, action, name, key, pole);
            // The mouse adds a second binding to Interact (left button) and Back (right button).
            input.userData.AddDefaultElementMap(ControllerType.Mouse, "Interact", "Left Mouse Button", KeyCode.Mouse0);
            input.userData.AddDefaultElementMap(ControllerType.Mouse, "Back", "Right Mouse Button", KeyCode.Mouse1);
            // LRInput's text for an unbound action comes from the "UI/Unassigned" line.
            Make("LRInput", null, typeof(LRInput)).GetComponent<LRInput>().UnassignedText = Text.GetLineRaw("UI/Unassigned");
        }

        public static void SoundEngines()
        {
            // AudioManager gets the same mixer as OptionsManager.
            Make("AudioManager").AddComponent<AudioManager>().MasterMixer = Mixer;
            // MusicManager's OnEnable makes it the singleton and keeps its object across scene
            // loads; a second copy destroys its own object.
            Make("MusicManager", null, typeof(Assets.Scripts.Sound.MusicManager));
        }

        /// <summary>
        /// Prints what the loaded scenes show (each scene's active objects, and those kept across loads), the chapter
        /// that the story runs and whether a save exists.
        /// </summary>
        public static void Report()
        {
            // Lists every scene SceneManager counts as loaded.
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).ToList();
            // Objects kept across loads live in a scene SceneManager does not list, so it is
            // reached through any active Transform found there. If none is found, that scene is
            // left out.
            var kept = UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.gameObject.scene.name == "DontDestroyOnLoad");
            if (kept != null) scenes.Add(kept.gameObject.scene);
            // Only scenes with root objects are printed as trees.
            foreach (var scene in scenes.Where(s => s.rootCount > 0))
            {
                Console.WriteLine($"Scene '{scene.name}':");
                foreach (var root in scene.GetRootGameObjects()) Print(root.transform, "  ");
            }
            // Scenes with no root objects are named on one line.
            var empty = scenes.Where(s => s.rootCount == 0).Select(s => s.name).ToArray();
            if (empty.Length > 0) Console.WriteLine($"Scenes with no objects of their own here: {string.Join(", ", empty)}");
            // The chapter line is printed only while a Manuscriptor instance exists.
            if (Manuscriptor.Instance != null)
                Console.WriteLine($"Chapter '{Manuscriptor.CurrentChapterName}'{(Manuscriptor.WasLoaded ? " (continued from the save)" : "")}, running: {string.Join(", ", Manuscriptor.ActiveNodes.Select(n => n.Identifier))}");
            Console.WriteLine(SaveGameManager.SaveFileExist ? $"Saved game: {SaveGameManager.SavePath}" : "No saved game");
        }

        static void Print(Transform t, string indent)
        {
            // An inactive object ends the walk, so none of its children are printed either, active
            // or not.
            if (!t.gameObject.activeSelf) return;
            // Only MonoBehaviour components are listed, so Transform and other engine components
            // don't appear in the brackets.
            var parts = t.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name);
            Console.WriteLine($"{indent}{t.name} [{string.Join(", ", parts)}]");
            // Each level of children is indented two more spaces.
            foreach (Transform child in t) Print(child, indent + "  ");
        }
    }
}
