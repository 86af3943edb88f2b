// The notebook's tab bar, the objectives and the audio journal, and what the save keeps of the notebook.
using System.Linq;
using Director;
using Director.Journal;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Game.Tests.Characters;
using Host;
using TMPro;
using UnityEngine;
using Xunit;
using Area = Director.Journal.NotesScreen.NoteCategory;

namespace Game.Tests.Windows
{
    /// <summary>
    /// The tests build a world with World, reach notebook parts through UiPart, Tap and Click, and
    /// read the screens through Ui; SaveAndContinue checks what a save brings back.
    /// </summary>
    public class NotebookTests : WindowTest
    {
        /// <summary>
        /// Checks that the part is active in the hierarchy, so a page inside a closed notebook
        /// counts as not open.
        /// </summary>
        bool Open(string path) => UiPart(path).gameObject.activeInHierarchy;

        /// <summary>
        /// Builds a chapter in which each named event runs a SetObjectivesNode with its line, the
        /// Garden area, whether it is done, and whether to clear the earlier objectives.
        /// </summary>
        static ManuscriptData Objectives(params (string name, string line, bool done, bool clean)[] events)
        {
            var chapter = Scenes.Chapter("One");
            foreach (var (name, line, done, clean) in events)
                chapter.Connect(On(name), Node<SetObjectivesNode>(n =>
                {
                    n.Objective = Line(line);
                    n.Area = Line("Area/Garden");
                    n.IsComplete = done;
                    n.CleanPrevious = clean;
                }));
            return chapter;
        }

        /// <summary>
        /// Lists the texts of the active slots in order; with struck set, only those in
        /// strikethrough.
        /// </summary>
        string[] Slots(bool struck = false) => Ui.ObjectivesScreen.Objectives
            .Where(o => o.gameObject.activeSelf && (!struck || o.fontStyle == FontStyles.Strikethrough)).Select(o => o.text).ToArray();

        [Fact]
        public void TheStorySetsTheObjectivesUnderTheirHeadlineAndStrikesThroughACompletedOne()
        {
            // Key clears the list and sets the first objective, Gate adds the second, and GotKey
            // sets Obj/Key again as done.
            World(Objectives(("Key", "Obj/Key", false, true), ("Gate", "Obj/Gate", false, false), ("GotKey", "Obj/Key", true, false)));
            Manuscriptor.RunEvent("Key");
            Manuscriptor.RunEvent("Gate");
            Engine.Frame();
            Tap("Objectives");
            Assert.True(Open("Notebook/Objectives"));
            // The headline is built from the area line.
            Assert.Equal("Garden Objectives:", Ui.ObjectivesScreen.HeadlineText.text);
            Assert.Equal(new[] { "Find the key", "Open the gate" }, Slots());
            Assert.Empty(Slots(struck: true));

            Manuscriptor.RunEvent("GotKey");
            Engine.Frame();
            // Marking Obj/Key done strikes its slot instead of adding a new one.
            Assert.Equal(new[] { "Find the key" }, Slots(struck: true));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ObjectiveSlotsAreReusedInTurnAndTheNextOneFollowsTheLoadedOnes()
        {
            World();
            var objectives = Ui.ObjectivesScreen;
            var garden = Line("Area/Garden");
            // Six objectives go into the slots. The save then records five lines with slot 0
            // holding Obj/5, so the sixth objective took slot 0 again, and marking Obj/5 done
            // strikes that slot.
            for (int i = 0; i < 6; i++) objectives.SetNewObjective(Line("Obj/" + i), garden, false, false);
            objectives.SetNewObjective(Line("Obj/5"), garden, true, false);
            Assert.Equal(FontStyles.Strikethrough, objectives.Objectives[0].fontStyle);
            var save = new SaveGame.SaveData();
            objectives.Save(save);
            Assert.Equal(5, save.GetInt("ObjectivesScreen_ObjectivesLineCount", 0));
            Assert.Equal("Obj/5", save.GetString("ObjectivesScreen_ObjectivesLine0LinePath", ""));
            Assert.True(save.GetBool("ObjectivesScreen_ObjectivesLine0Done", false));

            // CleanPrevious empties the slots before Key, so only Key and Gate are saved.
            objectives.SetNewObjective(Line("Obj/Key"), garden, false, true);
            objectives.SetNewObjective(Line("Obj/Gate"), garden, false, false);
            SaveAndContinue();
            objectives = Ui.ObjectivesScreen;
            // After loading, Door goes into the slot after the two loaded ones, and marking Gate
            // done strikes its loaded slot.
            objectives.SetNewObjective(Line("Obj/Door"), garden, false, false);
            objectives.SetNewObjective(Line("Obj/Gate"), garden, true, false);
            Assert.Equal(new[] { "Find the key", "Open the gate", "Open the door" }, Slots());
            Assert.Equal(new[] { "Open the gate" }, Slots(struck: true));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheTabBarSwitchesTabsByClickAndControllerAndTheSoundIsLoweredWhileTheNotebookIsOpen()
        {
            World();
            Tap("Notes");
            Run(1.5f);
            // The sound effects fade in over the game's first seconds; the dialogue shows the lowering.
            Assert.True(MixerLinear("DialogueVolume") < 0.35f);
            // The open tab's button is hidden and its "Shown" version is active instead.
            Assert.False(Open("Notebook/NotesTab"));
            Assert.True(Open("Notebook/NotesTabShown"));

            // Clicking the hints tab shows the hints page, hides the notes, swaps the tab buttons
            // and posts the click sound.
            Click("Notebook/HintsTab");
            Assert.True(Open("Notebook/Hints") && !Open("Notebook/Notes"));
            Assert.False(Open("Notebook/HintsTab"));
            Assert.True(Open("Notebook/NotesTab") && Open("Notebook/ObjectivesTab"));
            Assert.True(Posted("UI/NotebookClick"));

            var pad = Rewired.ReInput.ConnectJoystick("Pad");
            // With a pad connected, NextPage moves to the next tab. On Objectives it stays put,
            // and two PreviousPage taps reach Notes.
            Tap("NextPage");
            Assert.True(Open("Notebook/Objectives") && !Open("Notebook/Hints"));
            Tap("NextPage");
            Assert.True(Open("Notebook/Objectives"));
            Tap("PreviousPage");
            Tap("PreviousPage");
            Assert.True(Open("Notebook/Notes") && !Open("Notebook/Hints"));
            Rewired.ReInput.DisconnectJoystick(pad);

            // Cancel closes the notebook, and 1.5 s later the dialogue volume is back above 0.95.
            Tap("Cancel");
            Run(1.5f);
            Assert.False(Open("Notebook"));
            Assert.True(MixerLinear("DialogueVolume") > 0.95f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AJournalEntryFromTheStoryIsPlayedOnOpeningPagesTurnBothWaysAndLinesReplayAndStop()
        {
            var chapter = Scenes.Chapter("One");
            // The one event adds three journal entries in order.
            foreach (var i in new[] { 1, 2, 3 })
                chapter.Connect(On("Entry"), Node<AddJournalEntryNode>(n => n.StoryLine = Line("Journal/" + i)));
            World(chapter);
            Manuscriptor.RunEvent("Entry");
            Engine.Frame();

            Tap("Notes");
            Click("Notebook/Notes/Journal");
            // Opening the journal plays the newest entry, shown alone on page 3 with its Stop
            // button, and there is no next page or second entry.
            Assert.True(Open("Notebook/Journal") && !Open("Notebook/Notes"));
            Assert.True(Playing("Journal/3"));
            Assert.Equal("3", Journal.PageNumberOne.text);
            Assert.True(Open("Notebook/Journal/StopOne") && !Open("Notebook/Journal/ListenAgainOne"));
            Assert.False(Open("Notebook/Journal/NextPage") || Open("Notebook/Journal/ListenAgainTwo"));

            // PreviousPage shows entries 1 and 2 together on page 1, both with Listen again.
            Tap("PreviousPage");
            Assert.Equal("1", Journal.PageNumberOne.text);
            Assert.True(Open("Notebook/Journal/ListenAgainOne") && Open("Notebook/Journal/ListenAgainTwo"));
            Tap("ClearText");
            Assert.Equal("I woke up.", Journal.TextEntryOne.text);
            Assert.Equal("The lake.", Journal.TextEntryTwo.text);
            // Listen again plays entry 2 after 0.6 s and shows its Stop button; Stop ends it and
            // brings Listen again back.
            Click("Notebook/Journal/ListenAgainTwo");
            Run(0.6f);
            Assert.True(Playing("Journal/2"));
            Assert.True(Open("Notebook/Journal/StopTwo"));
            Click("Notebook/Journal/StopTwo");
            Assert.False(Playing("Journal/2"));
            Assert.True(Open("Notebook/Journal/ListenAgainTwo"));

            // NextPage returns to page 3 with the third entry.
            Tap("NextPage");
            Assert.Equal("3", Journal.PageNumberOne.text);
            Assert.Equal("The house.", Journal.TextEntryOne.text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSaveKeepsTheNotesTheRevealedHintsAndTheObjectives()
        {
            // The letter is filed under the Garden category and the diary under None.
            var letter = Note("Letter", Area.Garden, "Notes/Letter/1");
            var loose = Note("Diary", Area.None, "Notes/Diary/1");
            var garden = Hints("Garden", "Hints/Garden/1", "Hints/Garden/2");
            var chapter = Objectives(("Key", "Obj/Key", true, true));
            World(chapter);
            Ui.NoteScreen.AddNote(loose);
            Ui.NoteScreen.AddNote(letter);
            // Entering the garden zone and unlocking one hint reveals the first of its two hints.
            Ui.HintScreen.EnterZone(garden);
            Ui.HintScreen.UnlockHint();
            Manuscriptor.RunEvent("Key");
            Engine.Frame();

            // After saving and continuing, both notes are found, the note buttons list only Diary,
            // and there are two category buttons. Only Hint0 is open under the Garden location,
            // and the key objective is struck through.
            SaveAndContinue(chapter);
            Assert.True(Ui.NoteScreen.HasFoundNote(letter) && Ui.NoteScreen.HasFoundNote(loose));
            Tap("Notes");
            Assert.Equal(new[] { "Diary" }, UiPart("Notebook/Notes/NoteButtons").GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
            Assert.Equal(2, UiPart("Notebook/Notes/CategoryButtons").GetComponentsInChildren<UnityEngine.UI.Button>().Length);
            Tap("Hints");
            Assert.Equal("Location: Garden", Ui.HintScreen.LocationText.text);
            Assert.True(Open("Notebook/Hints/Hint0") && !Open("Notebook/Hints/Hint1"));
            Tap("Objectives");
            Assert.Equal(new[] { "Find the key" }, Slots(struck: true));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
