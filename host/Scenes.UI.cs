// The in-game UI as "mainScene" holds it: the /UI object with the GUIWindowHandler, its Canvas and every window and
// screen that the game's code reaches from it, closed until the game opens them: the pause menu, the inventory, the
// notebook (its tab bar over the notes, hints, objectives and journal), the note reader with its clear-text overlay,
// the dialogue options, the two code locks, the typey conversation and the credits; and the texts on the canvas (help
// lines, screen text, subtitles, the fades). Buttons call what the scene's inspector wiring calls. A root
// "GuiSaveSyncronizer" hands the notes, hints and objectives to the save game. The player's crosshair icon is the
// player's own (Scenes.Player puts it under /UI/Canvas when the UI is built first).
using System;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Director.Journal;
using Director.Story;
using Game;
using Game.CampFire;
using Game.Dialog;
using SaveGame;
using Sound;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds /UI and the GuiSaveSyncronizer (inside the Engine.Build of the game scene, after the /Director and the
        /// SaveGameManager). The inventory window lists the /Director's Inventory (added to it when it has none) and
        /// hands the clicked item to <paramref name="crosshair"/>, else to the player's crosshair if the player is built
        /// (a player built later: set the InventoryScreen's PlayerCrosshair). Every text line of the UI comes from the
        /// story database (Text) under "UI/..." paths; the objectives read their lines from it too.
        /// </summary>
        public static GUIWindowHandler GameUI(PlayerCrosshair crosshair = null)
        {
            var text = Text;
            StoryLine Line(string path) => text.GetLineRaw("UI/" + path);
            var director = GameObject.Find("/Director");
            var inventory = director?.GetComponent<Inventory>();
            if (director != null && inventory == null)
            {
                inventory = director.AddComponent<Inventory>();
                inventory.OnNewItemSound = UiSound("UI/NewItem");
                inventory.TextOnPickup = Line("NewItem");
                inventory.TextOnPickupOffset = new Vector2(0f, -120f);
            }

            var ui = Make("UI");
            var handler = ui.AddComponent<GUIWindowHandler>();
            handler.OnClickSoundEvent = UiSound("UI/Click");
            var canvas = Make("Canvas", ui.transform, typeof(Canvas), typeof(GraphicRaycaster)).transform;
            canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            handler.Canvas = canvas.GetComponent<Canvas>();
            var raycaster = canvas.GetComponent<GraphicRaycaster>();

            // The pause menu: Resume closes it, Quit goes back to the main menu.
            var menu = Part<InGameMenu>("InGameMenu", canvas, false);
            handler.InGameMenu = menu.transform;
            var resume = Press("Resume", menu.transform, () => menu.gameObject.SetActive(false));
            Press("Quit", menu.transform, menu.Quit);
            MenuNavigation(menu.gameObject, raycaster, resume, resume);

            // The inventory: a pool of item buttons and the description of the one pointed at.
            var items = Part<InventoryScreen>("InventoryWindow", canvas, false);
            handler.InventoryWindow = items.transform;
            items.Inventory = inventory;
            items.PlayerCrosshair = crosshair ?? UnityEngine.Object.FindObjectOfType<PlayerCrosshair>();
            items.ItemParent = Make("Items", items.transform);
            for (int i = 0; i < 16; i++) Make("Item" + i, items.ItemParent.transform, typeof(Image), typeof(Button), typeof(InventoryScreenItem));
            items.DescriptionText = Part<Text>("Description", items.transform);
            Press("Close", items.transform, handler.CloseAllWindows);

            // The notebook: its tab bar, and one screen per tab (the journal shares the notes tab).
            var book = Part<NotebookScreen>("Notebook", canvas, false);
            book.ButtonClickSound = UiSound("UI/NotebookClick");
            var notes = Part<NotesScreen>("Notes", book.transform);
            var hints = Part<HintScreen>("Hints", book.transform, false);
            var objectives = Part<ObjectivesScreen>("Objectives", book.transform, false);
            var journal = Part<JournalScreen>("Journal", book.transform, false);
            var tabs = new GameObject[] { notes.gameObject, hints.gameObject, objectives.gameObject, journal.gameObject };
            UnityAction Tab(GameObject screen, UnityAction buttons) => () =>
            {
                foreach (var t in tabs) t.SetActive(t == screen);
                buttons();
                book.ButtonClicked();
            };
            book.NoteButton = Press("NotesTab", book.transform, Tab(notes.gameObject, book.UpdateNotesButtons)).gameObject;
            book.NoteInactiveButton = Press("NotesTabShown", book.transform).gameObject;
            book.HintsButton = Press("HintsTab", book.transform, Tab(hints.gameObject, book.UpdateHintsButtons)).gameObject;
            book.HintsInactiveButton = Press("HintsTabShown", book.transform).gameObject;
            book.ObjectivesButton = Press("ObjectivesTab", book.transform, Tab(objectives.gameObject, book.UpdateObjectivesButtons)).gameObject;
            book.ObjectivesInactiveButton = Press("ObjectivesTabShown", book.transform).gameObject;

            handler.NoteScreen = notes;
            notes.NotebookScreen = book;
            notes.OpenSoundEvent = UiSound("UI/NotesOpen");
            notes.NoteButtons = Make("NoteButtons", notes.transform);
            for (int i = 0; i < 30; i++) Part<Text>("Label", Press("Note" + i, notes.NoteButtons.transform).transform);
            notes.NoteCategoryButtons = Make("CategoryButtons", notes.transform);
            for (int i = 0; i < (int)NotesScreen.NoteCategory.Count; i++)
                Part<TextMeshProUGUI>("Label", Press("Category" + i, notes.NoteCategoryButtons.transform).transform);
            notes.NoEntriesText = Part<TextMeshProUGUI>("NoEntries", notes.transform);
            notes.NoEntriesLine = Line("Notes/NoEntries");
            foreach (var area in new[] { "Campfire", "Maze", "Garden", "Estate", "Courtyard", "Rootcellar", "Basement", "Attic", "Lake", "Laundry", "PuzzleBox", "TypeyMystery", "KidsDrawings" })
                typeof(NotesScreen).GetField(area + "Name").SetValue(notes, Line("Notes/" + area));
            notes.ControllerNextSymbol = Make("NextTabSymbol", notes.transform);
            notes.ControllerPreviousSymbol = Make("PreviousTabSymbol", notes.transform);
            notes.NotesButton = Press("NotesShown", notes.transform);
            notes.JournalButton = Press("Journal", notes.transform, Tab(journal.gameObject, book.UpdateNotesButtons));
            MenuNavigation(notes.gameObject, raycaster);

            handler.HintScreen = hints;
            hints.HintTexts = Enumerable.Range(0, 5).Select(i => Part<Text>("Text", Make("Hint" + i, hints.transform).transform)).ToList();
            hints.LocationText = Part<Text>("Location", hints.transform);
            hints.LocationBackground = Make("LocationBackground", hints.transform);
            var reveal = Press("Reveal", hints.transform, hints.UnlockHint);
            Part<Text>("Label", reveal.transform);
            hints.ReavealButton = reveal.gameObject;
            hints.OpenSoundEvent = UiSound("UI/HintsOpen");
            hints.UnlockSoundEvent = UiSound("UI/HintUnlock");
            hints.LocationLine = Line("Hints/Location");
            hints.NoHintsHereLine = Line("Hints/NoHintsHere");
            hints.RevealHintLine = Line("Hints/Reveal");

            handler.ObjectivesScreen = objectives;
            objectives.StoryDB = text;
            objectives.ObjectiveLine = Line("Objectives/Objective");
            objectives.HeadlineText = Part<Text>("Headline", objectives.transform);
            objectives.Objectives = Enumerable.Range(0, 5).Select(i => Part<TextMeshProUGUI>("Objective" + i, objectives.transform, false)).ToList();
            objectives.OpenSoundEvent = UiSound("UI/ObjectivesOpen");

            JournalTab(journal, Line, Tab(notes.gameObject, book.UpdateNotesButtons));
            Press("Close", book.transform, handler.CloseAllWindows);

            handler.ReadNoteScreen = NoteReader(canvas, notes, Line);

            // The dialogue options, the two code locks (their codes are the puzzles': set CorrectNumbers), the typey
            // conversation and the credits.
            var options = Part<DialogInput>("DialogOptions", canvas, false);
            // Each option is a button that chooses it (for a controller), as the inspector wires ChooseOption.
            options.OptionText = Enumerable.Range(0, 6).Select(i =>
            {
                var text = Part<Text>("Option" + (i + 1), options.transform, true, typeof(Button));
                text.GetComponent<Button>().onClick.AddListener(() => options.ChooseOption(i));
                return text;
            }).ToArray();
            options.ProgressImage = Part<Image>("Progress", options.transform);
            handler.DialogOptionsWindow = options.transform;
            handler.EnterLockCodeWindow = CodeLock("EnterLockCode", canvas);
            handler.EnterLockCodeGardenWindow = CodeLock("EnterLockCodeGarden", canvas);

            var typey = Part<TypeyConversationScreen>("TypeyConversation", canvas, false);
            typey.Text = Part<Text>("Text", typey.transform);
            typey.TypeSound = UiSound("UI/TypeyLetter");
            typey.ExitButton = Press("Exit", typey.transform, () => typey.gameObject.SetActive(false)).gameObject;
            typey.gameObject.AddComponent<Saveable>().Guid = "TypeyConversation";
            handler.TypeyConversationScreen = typey;

            var credits = Part<CreditsScreen>("Credits", canvas, false);
            credits.ScrollingText = (RectTransform)Part<Text>("ScrollingText", credits.transform).transform;
            credits.FadeImage = Part<Image>("Fade", credits.transform);
            credits.CloseOnQuit = true;
            handler.CreditsWindow = credits.transform;

            // The texts and fades on the canvas. The help lines name the buttons that each state reads.
            var help = Part<HelpTextScreen>("HelpText", canvas);
            help.TextParent = Make("Lines", help.transform);
            for (int i = 0; i < 6; i++)
            {
                Part<Text>("Line" + i, help.TextParent.transform);
                Part<MultipleControllerHelpButton>("Button" + i, help.transform, true, typeof(Image));
            }
            List<HelpTextScreen.InstructionAndButton> Help(params (string button, string line)[] lines) =>
                lines.Select(l => new HelpTextScreen.InstructionAndButton { ButtonName = l.button, InstructionLine = Line("Help/" + l.line) }).ToList();
            help.CogInstructions = Help(("Interact", "PickUpCog"), ("Back", "Leave"));
            help.CogPlaceInstructions = Help(("Interact", "PlaceCog"), ("Back", "PutBack"));
            help.PipeInstructions = Help(("Interact", "PickUpPipe"), ("Back", "Leave"));
            help.PipePlaceInstructions = Help(("Interact", "PlacePipe"), ("RotateReset", "TurnPipe"), ("Back", "PutBack"));
            help.CanonInstructions = Help(("Interact", "Shoot"), ("Back", "Leave"));
            help.PuzzleModeInstructions = Help(("Interact", "Use"), ("Back", "Leave"));
            help.PickupablesInstructions = Help(("Interact", "Throw"), ("Back", "Rotate"));
            help.PlankInstructions = Help(("Interact", "Place"), ("Back", "Drop"));
            help.PuzzleBoxInstructions = Help(("Interact", "Use"), ("RotateReset", "Reset"), ("Back", "Leave"));
            var candle = Part<CandleHelpTextScreen>("CandleHelpText", canvas);
            candle.TextParent = Make("Lines", candle.transform);
            Part<Text>("Line0", candle.TextParent.transform);
            candle.Instructions.Add(new HelpTextScreen.InstructionAndButton { ButtonName = "Light", InstructionLine = Line("Candle/Light") });
            candle.ControllerHelpButton = Part<MultipleControllerHelpButton>("Button", candle.transform, true, typeof(Image)).gameObject;
            var screenText = Part<ScreenText>("ScreenText", canvas, true, typeof(Text));
            Part<MultipleControllerHelpButton>("Button", screenText.transform, true, typeof(Image));
            var subtitles = Part<SubTitles>("SubTitles", canvas, true, typeof(Text));
            (subtitles.MarieLinesColor, subtitles.SpeakyLinesColor, subtitles.OtherLinesColor) = (Color.white, new Color(0.6f, 0.8f, 1f), Color.grey);
            Part<PuzzleBoxSubtitles>("PuzzleBoxSubtitles", canvas, true, typeof(Text));
            Part<RetrospectSubtitles>("RetrospectSubtitles", canvas, true, typeof(Text));
            Part<FadeControl>("ScreenFade", canvas, true, typeof(Image));
            // The aim that the story's camera nodes show (hidden until one does).
            Part<ToggableGameObject>("AimIcon", canvas, true, typeof(Image)).EnableOnStart = false;
            Part<BlackScreenFader>("BlackScreen", canvas, true, typeof(Image));
            var saveIcon = Part<Animation>("SaveIcon", canvas);
            saveIcon.playAutomatically = false;
            saveIcon.clip = new AnimationClip { name = "SaveIconSpin", length = 2f };
            saveIcon.gameObject.AddComponent<SaveIconImage>();

            Make("GuiSaveSyncronizer", null, typeof(GuiSaveSyncronizer), typeof(Saveable)).GetComponent<Saveable>().Guid = "GuiSaveSyncronizer";
            return handler;
        }

        // The journal: a two-page spread of handwritten images or clear text, page buttons, replay and stop per page.
        static void JournalTab(JournalScreen journal, Func<string, StoryLine> line, UnityAction toNotes)
        {
            T Labelled<T>(string name, UnityAction onClick = null) where T : Selectable
            {
                var control = Part<T>(name, journal.transform, true, typeof(Image));
                Part<TextMeshProUGUI>("Label", control.transform);
                if (control is Button button && onClick != null) button.onClick.AddListener(onClick);
                return control;
            }
            journal.PageOneImage = Part<Image>("PageOne", journal.transform).gameObject;
            journal.PageTwoImage = Part<Image>("PageTwo", journal.transform).gameObject;
            journal.NextPageButton = Labelled<Button>("NextPage", journal.NextPage);
            journal.PreviousPageButton = Labelled<Button>("PreviousPage", journal.PreviousPage);
            journal.ListenAgainPageOneButton = Press("ListenAgainOne", journal.transform, () => journal.ListenAgain(1));
            journal.ListenAgainPageTwoButton = Press("ListenAgainTwo", journal.transform, () => journal.ListenAgain(2));
            journal.StopDialogueOneButton = Press("StopOne", journal.transform, journal.StopDialogue);
            journal.StopDialogueTwoButton = Press("StopTwo", journal.transform, journal.StopDialogue);
            journal.HandWrittenToggle = Labelled<Toggle>("HandWritten");
            journal.HandWrittenToggle.isOn = true;
            journal.ClearWrittenToggle = Labelled<Toggle>("ClearText");
            journal.HandWrittenToggle.onValueChanged.AddListener(on => journal.UpdateHandWriting());
            journal.PageNumberOne = Part<TextMeshProUGUI>("PageNumberOne", journal.transform);
            journal.PageNumberTwo = Part<TextMeshProUGUI>("PageNumberTwo", journal.transform);
            journal.TextEntryOne = Part<TextMeshProUGUI>("EntryOne", journal.transform);
            journal.TextEntryTwo = Part<TextMeshProUGUI>("EntryTwo", journal.transform);
            journal.ShowText = Part<TextMeshProUGUI>("Show", journal.transform);
            journal.TextOnNewEntry = line("Journal/NewEntry");
            journal.OpenSoundEvent = UiSound("UI/JournalOpen");
            journal.NextPageSoundEvent = UiSound("UI/PageNext");
            journal.PreviousPageSoundEvent = UiSound("UI/PagePrevious");
            journal.NewEntrySoundEvent = UiSound("UI/JournalNewEntry");
            journal.ClearTextLine = line("Journal/ClearText");
            journal.HandwritingLine = line("Journal/Handwriting");
            journal.NextPageLine = line("Journal/NextPage");
            journal.PreviousPageLine = line("Journal/PreviousPage");
            journal.ShowLine = line("Journal/Show");
            journal.NotesButton = Press("Notes", journal.transform, toNotes);
            journal.JournalButton = Press("JournalShown", journal.transform);
            Press("Close", journal.transform, journal.gameObject.AddComponent<JournalMenuScreen>().Close);
        }

        // The note reader: the page text or image on the letter, page and close buttons, and the clear-text overlay.
        static ReadNoteScreen NoteReader(Transform canvas, NotesScreen notes, Func<string, StoryLine> line)
        {
            var reader = Part<ReadNoteScreen>("ReadNote", canvas, false);
            reader.NotesScreen = notes;
            reader.LetterBackground = Part<Image>("Letter", reader.transform);
            reader.Text = Part<Text>("Text", reader.transform);
            reader.PageImage = Part<Image>("PageImage", reader.transform).gameObject;
            reader.NextPageButton = Press("NextPage", reader.transform, reader.SetNextPage);
            reader.PreviousPageButton = Press("PreviousPage", reader.transform, reader.SetPreviousPage);
            reader.CloseButton = Press("Close", reader.transform, () => reader.gameObject.SetActive(false));
            reader.TextOnNewNote = line("Notes/NewNote");
            reader.TextOnNewNoteOffset = new Vector2(0f, -120f);
            reader.NextPageSound = UiSound("UI/PageNext");
            reader.PreviousPageSound = UiSound("UI/PagePrevious");
            var overlay = Part<ClearTextScreen>("ClearTextOverlay", reader.transform, false);
            overlay.ReadNoteScreen = reader;
            overlay.Text = Part<Text>("Text", overlay.transform);
            overlay.LetterColor = new Color(1f, 1f, 1f, 0.2f);
            reader.ClearTextOverlay = overlay.gameObject;
            reader.ClearTextOverlayButton = Press("ClearText", reader.transform, () => overlay.gameObject.SetActive(true)).gameObject;
            reader.ClearTextReturnButton = Press("Return", overlay.transform, () => { overlay.ResetColors(); overlay.gameObject.SetActive(false); }).gameObject;
            return reader;
        }

        // A code lock: each number with the buttons that count it up and down.
        static Transform CodeLock(string name, Transform canvas)
        {
            var screen = Part<EnterLockCodeScreen>(name, canvas, false);
            screen.TextNumbers = Enumerable.Range(0, screen.Size).Select(i =>
            {
                var number = Part<Text>("Number" + i, screen.transform);
                Press("Up", number.transform, () => screen.NextNumberOn(i));
                Press("Down", number.transform, () => screen.PreviousNumberOn(i));
                return number;
            }).ToList();
            screen.CorrectNumbers = new[] { 1, 2, 3, 4 };
            screen.ClickSoundEvent = UiSound("UI/CodeClick");
            screen.UnlockSoundEvent = UiSound("UI/CodeUnlock");
            return screen.transform;
        }

        // Menu navigation by controller and mouse over the canvas's raycaster.
        static void MenuNavigation(GameObject screen, GraphicRaycaster raycaster, Button first = null, Button back = null)
        {
            var navigation = screen.AddComponent<ControllerInMenu>();
            navigation.GraphicRaycaster = raycaster;
            navigation.FirstButton = first;
            navigation.ReturnButton = back;
        }

        static T Part<T>(string name, Transform parent, bool active = true, params Type[] first) where T : Component
        {
            var g = Make(name, parent, first);
            var part = g.AddComponent<T>();
            g.SetActive(active);
            return part;
        }

        static Button Press(string name, Transform parent, UnityAction onClick = null)
        {
            var button = Part<Button>(name, parent, true, typeof(Image));
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        static SoundEvent UiSound(string name) => new SoundEvent { EventName = name };
    }
}
