// Notes: found in the world or added by the story, listed per area in the notebook, read page by page and through
// their series, with the clear-text overlay; and the hints of the zone the player stands in.
using System.Linq;
using Director;
using Director.Journal;
using Director.Manuscript.Actions;
using Game.Tests.Characters;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Area = Director.Journal.NotesScreen.NoteCategory;

namespace Game.Tests.Windows
{
    /// <summary>
    /// Each test builds the game scene through WindowTest, then drives the notes and hints screens
    /// with input taps and button clicks. It checks what the reader, notebook and hint screen show
    /// and which sound events were posted.
    /// </summary>
    public class NotesTests : WindowTest
    {
        /// <summary>
        /// GetComponentsInChildren without its includeInactive flag returns buttons on active
        /// objects only. So hidden tabs or note buttons are left out of the lists the tests
        /// compare.
        /// </summary>
        Button[] Shown(string path) => UiPart(path).GetComponentsInChildren<Button>();
        string ReaderText => Ui.ReadNoteScreen.Text.text;
        /// <summary>
        /// activeInHierarchy is false when the part or any of its parents is inactive, so a button
        /// under a closed ReadNote counts as shut too.
        /// </summary>
        bool Open(string path) => UiPart(path).gameObject.activeInHierarchy;

        [Fact]
        public void ALoreNoteIsReadPageByPageWithItsSoundAndClearTextAndClosingShowsTheHintRunsItsEventAndSaves()
        {
            // The two page keys resolve to "Dear Marie," and "Yours.", the texts the reader is
            // checked against below.
            var letter = Note("Letter", Area.Garden, "Notes/Letter/1", "Notes/Letter/2");
            // The chapter's "Closed" event sets the flag "closed", so reading that flag later
            // proves EventOnClose ran.
            World(Scenes.Chapter("One").Connect(On("Closed"), SetFlag("closed")));
            // The lore item sits at eye height, 1 m in front of the player, so aiming at its
            // position reaches it.
            var lore = Thing<Game.LoreItem>("Letter", new Vector3(0f, 1.4f, 1f)).GetComponent<Game.LoreItem>();
            lore.Note = letter;
            lore.EventOnClose = "Closed";
            lore.SaveOnClose = true;

            // One interaction hides the item, opens the reader on page one, posts the note's
            // first-time sound and marks the note as found.
            PlayerRig.AimAndInteract(lore.transform.position);
            Assert.False(lore.gameObject.activeSelf);
            Assert.True(Open("ReadNote"));
            Assert.Equal("Dear Marie,", ReaderText);
            Assert.True(Posted("Notes/Letter/First"));
            Assert.True(Ui.NoteScreen.HasFoundNote(letter));
            // On the first page there is no previous page button.
            Assert.False(Open("ReadNote/PreviousPage"));

            Click("ReadNote/NextPage");
            Assert.Equal("Yours.", ReaderText);
            Assert.True(Posted("UI/PageNext"));
            // The letter has two pages, so on page two the next page button is hidden.
            Assert.False(Open("ReadNote/NextPage"));

            // The clear-text overlay shows the current page's text and hides the reader's own
            // buttons until Return is clicked.
            Click("ReadNote/ClearText");
            Assert.Equal("Yours.", TextOf(UiPart("ReadNote/ClearTextOverlay/Text")));
            Assert.False(Open("ReadNote/PreviousPage") || Open("ReadNote/Close") || Open("ReadNote/ClearText"));
            Click("ReadNote/ClearTextOverlay/Return");
            Assert.True(Open("ReadNote/PreviousPage") && Open("ReadNote/Close") && Open("ReadNote/ClearText"));
            Assert.Equal(Color.white, Ui.ReadNoteScreen.LetterBackground.color);

            // Cancel closes the reader and leaves the menu. The screen text then shows the
            // new-note hint.
            Tap("Cancel");
            Assert.False(Open("ReadNote") || Ui.IsInMenu());
            Assert.Equal("New note [N]", TextOf(UiPart("ScreenText")));
            Assert.True(Manuscriptor.GetFlag("closed"));
            // SaveOnClose is set, so closing the note writes the save file, which may take several
            // frames.
            WaitFor(() => System.IO.File.Exists(SaveGame.SaveGameManager.SavePath));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheStoryAddsNotesPerAreaAndTheNotebookListsThemUnderATabPerAreaAndOpensOne()
        {
            var letter = Note("Letter", Area.Garden, "Notes/Letter/1");
            var diary = Note("Diary", Area.Lake, "Notes/Diary/1");
            // Both AddNoteNodes hang on the same event, so one RunEvent adds both notes; the extra
            // frame lets them take effect.
            World(Scenes.Chapter("One")
                .Connect(On("Found"), Node<AddNoteNode>(n => n.NoteData = letter))
                .Connect(On("Found"), Node<AddNoteNode>(n => n.NoteData = diary)));
            Manuscriptor.RunEvent("Found");
            Engine.Frame();

            Tap("Notes");
            Assert.True(Open("Notebook/Notes"));
            var tabs = Shown("Notebook/Notes/CategoryButtons");
            // There is one tab per area that has a note, Garden then Lake. The selected first tab
            // is not interactable.
            Assert.Equal(new[] { "Garden", "Lake" }, tabs.Select(TextOfLabel));
            Assert.False(tabs[0].interactable);
            Assert.Equal(new[] { "Letter" }, Shown("Notebook/Notes/NoteButtons").Select(TextOfLabel));

            // Switching to the Lake tab lists only the note of that area.
            tabs[1].onClick.Invoke();
            var notes = Shown("Notebook/Notes/NoteButtons");
            Assert.Equal(new[] { "Diary" }, notes.Select(TextOfLabel));
            notes[0].onClick.Invoke();
            Engine.Frame();
            Assert.Equal("Day one", ReaderText);
            // Opening a note from the notebook posts its read sound, not its first-time sound.
            Assert.True(Posted("Notes/Diary/Read"));
            Assert.False(Posted("Notes/Diary/First"));

            // Escape closes the note first, then the notebook.
            Tap("Cancel");
            Assert.False(Open("ReadNote"));
            Assert.True(Open("Notebook/Notes"));
            Tap("Cancel");
            Assert.False(Open("Notebook") || Ui.IsInMenu());
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// The button's label is taken to be its first child.
        /// </summary>
        static string TextOfLabel(Button b) => TextOf(b.transform.GetChild(0));

        [Fact]
        public void ANoteOfASeriesTurnsItsOwnPagesBeforeGoingToTheNextOrPreviousPart()
        {
            var letter = Note("Letter", Area.Garden, "Notes/Letter/1", "Notes/Letter/2");
            var diary = Note("Diary", Area.Garden, "Notes/Diary/1");
            // Both notes are in one series, numbered 1 and 2, so paging runs from the letter into
            // the diary.
            letter.PartOfSeries = diary.PartOfSeries = NotesScreen.NoteSeries.AboutTheKids;
            letter.NumberInSeries = 1;
            diary.NumberInSeries = 2;
            World();
            Ui.NoteScreen.AddNote(letter);
            Ui.NoteScreen.AddNote(diary);
            Tap("Notes");
            // The second button in the list opens the letter, the first part of the series.
            Shown("Notebook/Notes/NoteButtons")[1].onClick.Invoke();
            Assert.Equal("Dear Marie,", ReaderText);

            Click("ReadNote/NextPage");
            Assert.Equal("Yours.", ReaderText);
            // From the letter's last page, next page moves to the diary's first page. The diary
            // has one page, so no next page remains.
            Click("ReadNote/NextPage");
            Assert.Equal("Day one", ReaderText);
            Assert.False(Open("ReadNote/NextPage"));
            // Going back from the diary lands on the letter's first page "Dear Marie," rather than
            // its last page.
            Click("ReadNote/PreviousPage");
            Assert.Equal("Dear Marie,", ReaderText);
        }

        [Fact]
        public void TheHintZoneShowsItsHintsWhileThePlayerIsInItAndRevealUnlocksTheNext()
        {
            var garden = Hints("Garden", "Hints/Garden/1", "Hints/Garden/2");
            World();
            // The zone sits at the origin with a 4-unit box, half-extent 2, so the player at the
            // origin stands inside it. Run gives the trigger time to register.
            var zone = Zone<HintZone>(Vector3.zero);
            zone.GetComponent<HintZone>().HintData = garden;
            zone.GetComponent<BoxCollider>().size = Vector3.one * 4f;
            Run(0.1f);

            Tap("Hints");
            Assert.True(Open("Notebook/Hints"));
            Assert.Equal("Location: Garden", Ui.HintScreen.LocationText.text);
            // Hints start hidden. Each Reveal shows the next one and posts the unlock sound.
            Assert.False(Open("Notebook/Hints/Hint0"));
            Click("Notebook/Hints/Reveal");
            Assert.Equal("Look up.", Ui.HintScreen.HintTexts[0].text);
            Assert.True(Open("Notebook/Hints/Hint0") && !Open("Notebook/Hints/Hint1"));
            Assert.True(Posted("UI/HintUnlock"));
            Click("Notebook/Hints/Reveal");
            Assert.Equal("Climb the tree.", Ui.HintScreen.HintTexts[1].text);
            // Once both hints are shown, the Reveal button is hidden.
            Assert.False(Open("Notebook/Hints/Reveal"));

            // The first tap closes the notebook. At (20, 0, 20) the player is far outside the
            // zone's box.
            Tap("Hints");
            global::Characters.Player.PlayerCamera.Instance.Teleport(new Vector3(20f, 0f, 20f), Quaternion.identity);
            Run(0.1f);
            Tap("Hints");
            Assert.Equal("No hints here", Ui.HintScreen.LocationText.text);
            Assert.False(Open("Notebook/Hints/Hint0") || Open("Notebook/Hints/Reveal"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ANewZoneResetsTheRevealedHintsAndLeavingTheOldZoneKeepsTheNewOne()
        {
            var garden = Hints("Garden", "Hints/Garden/1");
            var lake = Hints("Lake", "Hints/Garden/2");
            World();
            var screen = Ui.HintScreen;
            // Entering the lake zone while still in the garden resets the revealed hints. Leaving
            // the garden afterwards does not clear the lake, so Lake stays shown with its hint
            // hidden.
            screen.EnterZone(garden);
            screen.UnlockHint();
            screen.EnterZone(lake);
            screen.ExitZone(garden);
            Tap("Hints");
            Assert.Equal("Location: Lake", screen.LocationText.text);
            Assert.False(Open("Notebook/Hints/Hint0"));
            Assert.True(Open("Notebook/Hints/Reveal"));
        }
    }
}
