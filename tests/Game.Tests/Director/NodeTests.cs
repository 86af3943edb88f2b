// The action nodes that do not act on the player. The in-game windows are not built here: /UI holds a disabled
// GUIWindowHandler with only the parts that the node under test reaches.
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Sound;
using Director;
using Director.Journal;
using Director.Manuscript.Actions;
using Director.Story;
using Fabric;
using Game.Dialog;
using Game.Options;
using Host;
using SaveGame;
using Sound;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Director
{
    /// <summary>
    /// Each test wires a chapter with Connect: an On(name) entry is started by
    /// Manuscriptor.RunEvent, and SetFlag nodes on a node's outputs record which output ran. The
    /// optional third argument of Connect picks the output, so a flag on output 1 shows when a node
    /// finished rather than when it started.
    /// </summary>
    public class NodeTests : StoryTest
    {
        /// <summary>A receiver for Send Message (scene objects carry such scripts).</summary>
        public class Bell : MonoBehaviour
        {
            /// <summary>
            /// Counts calls, so a test can check that each receiver was reached exactly once.
            /// </summary>
            public int Rung;
            /// <summary>
            /// Private and never called directly here, so only a message sent by method name can
            /// reach it, which is the path a Send Message node takes.
            /// </summary>
            void Ring() => Rung++;
        }

        /// <summary>
        /// Builds a story database from alternating path and text arguments, each text becoming a
        /// one-entry Value list. For example Lines("Q/1", "Yes") gives one line keyed Q/1 with
        /// Value ["Yes"]. An odd argument count throws when it reads the missing text at
        /// pathsAndTexts[i + 1].
        /// </summary>
        static StoryDatabase Lines(params string[] pathsAndTexts)
        {
            var db = ScriptableObject.CreateInstance<StoryDatabase>();
            db.Lines = new List<StoryDatabase.TextValue>();
            for (int i = 0; i < pathsAndTexts.Length; i += 2)
                db.Lines.Add(new StoryDatabase.TextValue { Key = pathsAndTexts[i], Value = new List<string> { pathsAndTexts[i + 1] } });
            return db;
        }

        /// <summary>
        /// Disabled so Unity calls none of its per-frame methods. Tests hang the windows a node
        /// needs, such as dialog options, credits or the notebook, under this object or under the
        /// Canvas made here.
        /// </summary>
        static GUIWindowHandler Ui()
        {
            var ui = Scenes.Make("UI");
            var window = ui.AddComponent<GUIWindowHandler>();
            window.enabled = false;
            // The Canvas is a child of UI, so a test can place screen-wide images such as the fade
            // image under window.Canvas.
            window.Canvas = Scenes.Make("Canvas", ui.transform, typeof(Canvas)).GetComponent<Canvas>();
            return window;
        }

        /// <summary>
        /// The Text goes on before T, so T finds a Text on its own object. The test then reads that
        /// Text to see what the node put on screen.
        /// </summary>
        static T Screen<T>(string name) where T : MonoBehaviour
        {
            var screen = Scenes.Make(name, null, typeof(Text));
            return screen.AddComponent<T>();
        }

        /// <summary>
        /// Holds the key for one frame and releases it on the next, so input code sees one press
        /// followed by one release.
        /// </summary>
        static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
            Engine.Frame();
        }

        [Fact]
        public void DialogueLineIsHeardAndSubtitledThenWaitsItsDelayAndAPuzzleBoxLineCancelsWithNoNoteOpen()
        {
            // Marie's node and the puzzle-box node share the Lake/Marie1 line, while the
            // screen-text node uses Lake/Hint.
            var db = Lines("Lake/Marie1", "Where am I?", "Lake/Hint", "Look up.");
            var line = new StoryLine { StoryDB = db, LinePath = "Lake/Marie1" };
            // Delay = 1 holds the node after the line starts. Across the 0.8 s and 0.3 s runs
            // below, Said is still unset at 0.8 s and set by 1.1 s.
            var marie = Node<ShowDialogNode>(n => { n.Speaker = DialogSpeaker.Marie; n.Text = line; n.Delay = 1; });
            var box = Node<ShowDialogNode>(n => { n.Speaker = DialogSpeaker.PuzzleBox; n.Text = line; });
            // Marie's node continues through output 0. The puzzle-box node's output 1 sets
            // Cancelled, the path it takes here with no note open. The hint stays on screen for
            // Time = 2.
            var chapter = Scenes.Chapter("One")
                .Connect(On("Talk"), marie).Connect(marie, SetFlag("Said"))
                .Connect(On("Box"), box).Connect(box, SetFlag("Cancelled"), 1)
                .Connect(On("Hint"), Node<ShowScreenTextNode>(n => { n.Text = new StoryLine { StoryDB = db, LinePath = "Lake/Hint" }; n.Time = 2; }));
            Story(chapter);
            Text subtitle = null, hint = null;
            // The audio manager lets the spoken line be played. The two screens capture the
            // subtitle text and the screen text.
            Engine.Build(() =>
            {
                Scenes.Make("AudioManager", null, typeof(AudioManager));
                subtitle = Screen<SubTitles>("Subtitles").GetComponent<Text>();
                hint = Screen<ScreenText>("ScreenText").GetComponent<Text>();
                Ui();
            });
            // One frame passes before the first event so that the built objects have started.
            Engine.Frame();

            Manuscriptor.RunEvent("Talk");
            Engine.Frame();
            // The line is played under its path as the event name and subtitled with its database
            // text.
            Assert.Contains(EventManager.Instance.Playing, p => p.Name == "Lake/Marie1");
            Assert.Equal("Where am I?", subtitle.text);
            Run(0.8f);
            Assert.False(Manuscriptor.GetFlag("Said"));
            Run(0.3f);
            Assert.True(Manuscriptor.GetFlag("Said"));

            // With no note open, the puzzle-box line ends within this frame through output 1
            // instead of showing anything.
            Manuscriptor.RunEvent("Box");
            Engine.Frame();
            Assert.True(Manuscriptor.GetFlag("Cancelled"));
            Manuscriptor.RunEvent("Hint");
            Engine.Frame();
            Assert.Equal("Look up.", hint.text);
            // No exception may have been recorded during any frame of the test.
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>Each of the six options, picked by its number key, takes its own output; with a default set,
        /// running out of time picks it.</summary>
        [Fact]
        public void OptionsDialogTakesTheOutputOfThePickedOptionOrTheDefaultOnTimeout()
        {
            // Six distinct texts, so each of the six option slots can be matched to its line.
            var db = Lines("Q/1", "Yes", "Q/2", "No", "Q/3", "Maybe", "Q/4", "Run", "Q/5", "Hide", "Q/6", "Wait");
            var options = Node<ShowOptionsDialogNode>(n =>
            {
                // The six StoryLines Q/1 to Q/6 fill Line1 to Line6 in order.
                var lines = Enumerable.Range(1, 6).Select(i => new StoryLine { StoryDB = db, LinePath = "Q/" + i }).ToArray();
                (n.Line1, n.Line2, n.Line3, n.Line4, n.Line5, n.Line6) = (lines[0], lines[1], lines[2], lines[3], lines[4], lines[5]);
                // The timeout check at the end expects this BottomRight default to take output 2.
                n.DefaultConversation = DefaultConversationOption.BottomRight;
            });
            var chapter = Scenes.Chapter("One").Connect(On("Ask"), options);
            // Output i sets flag Option i, so the flag that is set names the option taken.
            for (int i = 0; i < 6; i++) chapter.Connect(options, SetFlag("Option" + i), i);
            Story(chapter);
            Text[] texts = null;
            Engine.Build(() =>
            {
                var window = Ui();
                // The dialog is a child of the window and registered as DialogOptionsWindow. It is
                // then deactivated, so the node must open it.
                var dialog = Scenes.Make("DialogOptions", window.transform);
                window.DialogOptionsWindow = dialog.transform;
                var input = dialog.AddComponent<DialogInput>();
                // A limit of 1 s: the check at the end finds nothing picked at 0.9 s and the
                // default picked by 1.2 s.
                input.MaxOptionTime = 1;
                input.ProgressImage = Scenes.Make("Progress", dialog.transform, typeof(Image)).GetComponent<Image>();
                // One Text per option, kept in texts for the label checks.
                input.OptionText = texts = Enumerable.Range(1, 6).Select(i => Scenes.Make("Option" + i, dialog.transform, typeof(Text)).GetComponent<Text>()).ToArray();
                dialog.SetActive(false);
            });

            // Each round opens the dialog again, checks slot i's label and presses number key i +
            // 1. It then clears the flag, so the timeout check starts with every OptionN flag
            // unset.
            for (int i = 0; i < 6; i++)
            {
                Manuscriptor.RunEvent("Ask");
                Engine.Frame();
                // The first three labels put the number first and the others put it last. Slot 0
                // reads "1 - Yes" and slot 3 reads "Run - 4".
                Assert.Equal(i < 3 ? $"{i + 1} - {db.Lines[i].Value[0]}" : $"{db.Lines[i].Value[0]} - {i + 1}", texts[i].text);
                // KeyCode.Alpha1 + i steps through the number keys 1 to 6.
                Press(KeyCode.Alpha1 + i);
                Assert.True(Manuscriptor.GetFlag("Option" + i));
                Manuscriptor.SetFlag("Option" + i, false);
            }
            // No key is pressed, so the 1 s limit runs out. Option2 is unset after 0.9 s and set
            // after 1.2 s, which makes output 2 the BottomRight default.
            Manuscriptor.RunEvent("Ask");
            Run(0.9f);
            Assert.False(Manuscriptor.GetFlag("Option2"));
            Run(0.3f);
            Assert.True(Manuscriptor.GetFlag("Option2"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WorldNodesMoveAnimateMessageFadeAndShowCredits()
        {
            // Moves /Crate to (0, 0, 1) and turns it to a y angle of -1 at Speed 2. Moving is set
            // when it starts and Moved, on output 1, when it ends.
            var move = Node<SetTransformNode>(n => { n.ObjectName = "/Crate"; n.SetPosition = true; n.WorldPosition = new Vector3(0, 0, 1); n.SetRotation = true; n.LocalEulerAngles = new Vector3(0, -1, 0); n.Speed = 2; });
            var play = Node<PlayAnimationNode>(n => { n.ObjectPath = "/Gate"; n.AnimationName = "open"; });
            // Fades out over 0.5 s, the same length as the Gate's clip, so the 0.6 s run below
            // covers both.
            var fade = Node<ScreenFadeNode>(n => { n.FadeGoal = ScreenFader.FadeGoal.FadeOut; n.FadeTime = 0.5f; });
            // Has no FadeTime and runs only after the fade image has been destroyed.
            var clear = Node<ScreenFadeNode>(n => n.FadeGoal = ScreenFader.FadeGoal.FadeIn);
            var time = Node<SetTimeNode>(n => n.TimeOfDay = 18);
            // Every Go entry runs in the same frame. The two SetAnimatorParameter nodes set a bool
            // and a float on Door's Animator. The send-message list mixes /Door, the name Bell
            // without a leading slash, a method Bell lacks and an empty entry.
            var chapter = Scenes.Chapter("One")
                .Connect(On("Go"), move).Connect(move, SetFlag("Moving")).Connect(move, SetFlag("Moved"), 1)
                .Connect(On("Go"), play).Connect(play, SetFlag("Opening")).Connect(play, SetFlag("Opened"), 1)
                .Connect(On("Go"), fade).Connect(fade, SetFlag("Fading")).Connect(fade, SetFlag("Faded"), 1)
                .Connect(On("Clear"), clear).Connect(clear, SetFlag("Cleared"), 1)
                .Connect(On("Go"), Node<SetAnimatorParameter>(n => { n.TargetName = "/Door"; n.ParameterName = "Open"; n.BoolValue = true; }))
                .Connect(On("Go"), Node<SetAnimatorParameter>(n => { n.TargetName = "/Door"; n.ParamterType = SetAnimatorParameter.AnimationParamaterType.Float; n.ParameterName = "Speed"; n.FloatValue = 2; }))
                .Connect(On("Go"), Node<SendMessageNode>(n => n.SendMessageNodes.AddRange(new[]
                {
                    new SendMessageInfo { ObjectName = "/Door", Method = "Ring" }, new SendMessageInfo { ObjectName = "Bell", Method = "Ring" },
                    new SendMessageInfo { ObjectName = "Bell", Method = "Missing" }, new SendMessageInfo(),
                })))
                .Connect(On("Go"), Node<ShowCreditsNode>(n => n.Show = true))
                .Connect(On("Go"), time).Connect(time, SetFlag("TimeSet"));
            Story(chapter);
            GameObject crate = null, credits = null;
            Animator door = null;
            Image screenFade = null;
            var bells = new List<Bell>();
            Engine.Build(() =>
            {
                crate = Scenes.Make("Crate");
                // A legacy 0.5 s clip, added to the Gate's Animation under the name the node
                // plays.
                var clip = new AnimationClip { name = "open", length = 0.5f, legacy = true };
                Scenes.Make("Gate", null, typeof(Animation)).GetComponent<Animation>().AddClip(clip, "open");
                door = Scenes.Make("Door", null, typeof(Animator)).GetComponent<Animator>();
                // A Bell on Door, reached through the /Door entry.
                bells.Add(door.gameObject.AddComponent<Bell>());
                // Two objects are named Bell, one at the root and one under Crate. The check that
                // every bell rang exactly once shows that the name Bell reaches both, and that the
                // missing method and the empty entry add no calls.
                bells.Add(Scenes.Make("Bell", null, typeof(Bell)).GetComponent<Bell>());
                bells.Add(Scenes.Make("Bell", crate.transform, typeof(Bell)).GetComponent<Bell>());
                var window = Ui();
                credits = Scenes.Make("Credits", window.transform);
                // Credits start inactive, so activeSelf shows that the credits node turned them
                // on.
                credits.SetActive(false);
                window.CreditsWindow = credits.transform;
                // The fade image sits under the Canvas with a FadeControl, and its alpha is read
                // after the fade out.
                screenFade = Scenes.Make("ScreenFade", window.Canvas.transform, typeof(Image), typeof(FadeControl)).GetComponent<Image>();
            });

            Manuscriptor.RunEvent("Go");
            Engine.Frame();
            // After one frame the starting flags and TimeSet are set, but none of the finishing
            // flags are.
            Assert.True(new[] { "Moving", "Opening", "Fading", "TimeSet" }.All(Manuscriptor.GetFlag));
            Assert.False(new[] { "Moved", "Opened", "Faded" }.Any(Manuscriptor.GetFlag));
            Assert.True(door.GetBool("Open"));
            Assert.Equal(2, door.GetFloat("Speed"));
            Assert.All(bells, b => Assert.Equal(1, b.Rung));
            Assert.True(credits.activeSelf);
            // 0.6 s outlasts the 0.5 s clip and the 0.5 s fade.
            Run(0.6f);
            Assert.True(new[] { "Moved", "Opened", "Faded" }.All(Manuscriptor.GetFlag));
            Assert.True(Vector3.Distance(new Vector3(0, 0, 1), crate.transform.position) <= 0.1f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, -1, 0), crate.transform.localRotation) <= 0.1f);
            // The fade out leaves the image fully opaque, to three decimal places.
            Assert.Equal(1, screenFade.color.a, 3);

            // With the fade object gone, a fade finishes at once.
            Object.Destroy(screenFade.gameObject);
            // Unity destroys objects at the end of the frame, so a frame passes before Clear runs.
            Engine.Frame();
            Manuscriptor.RunEvent("Clear");
            Run(0.1f);
            Assert.True(Manuscriptor.GetFlag("Cleared"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ReturnToMenuNodeLoadsTheMainMenu()
        {
            Story(Scenes.Chapter("One").Connect(On("Quit"), Node<ReturnToMenuNode>()));
            Engine.Build(() => Ui());
            Scenes.Register();
            // The cursor is hidden first, so the last assert shows that the node made it visible.
            Cursor.visible = false;
            Manuscriptor.RunEvent("Quit");
            Run(0.2f);
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            // Leaving for the menu also removes the /Director object.
            Assert.Null(GameObject.Find("/Director"));
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void RandomNodeNeverPicksTheSameOutputTwiceInARowAndCanPickTheFirstOutputFirst()
        {
            // A fixed seed gives the same rolls on every run.
            Random.InitState(5);
            // Twelve nodes with three outputs each and PreventTwoInARow. The first roll makes
            // twelve picks, and at least one of them must be output 0.
            var randoms = Enumerable.Range(0, 12).Select(_ => Node<RandomNode>(n => { n.NumberOfConnections = 3; n.PreventTwoInARow = true; })).ToArray();
            var chapter = Scenes.Chapter("One");
            foreach (var random in randoms)
            {
                chapter.Connect(On("Roll"), random);
                for (int i = 0; i < 3; i++) chapter.Connect(random, SetFlag("Out" + i), i);
            }
            Story(chapter);
            Manuscriptor.RunEvent("Roll");
            Engine.Frame();
            // ActiveOutput holds the output each node took on its latest roll.
            Assert.Contains(0, randoms.Select(r => r.ActiveOutput));
            // Over five more rolls, each node must take an output other than the one it took on
            // the roll before.
            for (int roll = 0; roll < 5; roll++)
            {
                var last = randoms.Select(r => r.ActiveOutput).ToArray();
                Manuscriptor.RunEvent("Roll");
                Engine.Frame();
                Assert.All(randoms.Select((r, i) => (r.ActiveOutput, last[i])), p => Assert.NotEqual(p.Item2, p.Item1));
            }
            // Over all the rolls, each of the three outputs was taken at least once.
            Assert.True(new[] { "Out0", "Out1", "Out2" }.All(Manuscriptor.GetFlag));
        }

        [Fact]
        public void AudioNodesPlayAndResetTheMusicFadeEffectsAndResetLevels()
        {
            // Music posts Music/Lake at level 2 with no volume fade. Zone resets the music, Quiet
            // fades the sound effects and Reset undoes any muffling.
            var chapter = Scenes.Chapter("One")
                .Connect(On("Music"), Node<PlayMusicNode>(n => { n.Theme = new MusicTheme { ThemeName = "Music/Lake" }; n.Level = 2; n.Volume = new MusicVolume(); n.FadeVolume = false; }))
                .Connect(On("Zone"), Node<ResetMusicNode>())
                .Connect(On("Quiet"), Node<SoundEffectFaderNode>(n => n.Fade = SoundEffectFaderNode.SoundFade.FadeOut))
                .Connect(On("Reset"), Node<MuffleBackgroundSound>(n => n.Action = MuffleBackgroundSound.MuffleAction.Reset));
            Story(chapter);
            AudioMixer mixer = null;
            Engine.Build(() =>
            {
                // One mixer is shared by the options and audio managers, so the effect fade can be
                // read back from it.
                Scenes.Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = mixer = new AudioMixer();
                Scenes.Make("AudioManager", null, typeof(AudioManager)).GetComponent<AudioManager>().MasterMixer = mixer;
                Scenes.Make("MusicManager", null, typeof(MusicManager));
            });
            Manuscriptor.RunEvent("Music");
            Engine.Frame();
            // Playing a theme sets IgnoreMusicZones, and the Reset Music node clears it again.
            Assert.True(MusicManager.Instance.IgnoreMusicZones);
            // The posted play event carries level 2 as its parameter.
            Assert.Contains(EventManager.Instance.Posted, e => e.EventName == "Music/Lake" && e.EventAction == EventAction.PlaySound && 2.Equals(e.Parameter));
            Manuscriptor.RunEvent("Zone");
            Engine.Frame();
            Assert.False(MusicManager.Instance.IgnoreMusicZones);

            Manuscriptor.RunEvent("Quiet");
            Run(3f);
            Assert.True(mixer.GetFloat("SoundEffectsVolume", out var sfx));
            // After 3 s of fading, SoundEffectsVolume is -79 or lower.
            Assert.True(sfx <= -79);
            // Mute is set first, so the assert shows that the Reset action cleared it.
            AudioManager.Mute = true;
            Manuscriptor.RunEvent("Reset");
            Engine.Frame();
            Assert.False(AudioManager.Mute);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SaveNodesUnblockAndSaveAndUnlockChaptersOnlyUpwards()
        {
            var chapter = Scenes.Chapter("One")
                .Connect(On("Free"), Node<UnblockSaveNode>())
                .Connect(On("Unlock"), Node<UnlockChapterNode>(n => n.ChapterToUnlock = 3))
                .Connect(On("Older"), Node<UnlockChapterNode>(n => n.ChapterToUnlock = 2));
            Story(chapter);
            Engine.Build(() => Scenes.Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = new AudioMixer());
            Engine.Frame();
            // Saves are blocked first, so CanSave being true shows that the node unblocked them.
            SaveGameManager.BlockSaves(true);
            Manuscriptor.RunEvent("Free");
            Engine.Frame();
            Assert.True(SaveGameManager.CanSave);
            // The node also saves: the test waits for the file to appear at SavePath.
            WaitFor(() => System.IO.File.Exists(SaveGameManager.SavePath));

            // Starts at 1, then unlocks 3 and then 2 in one frame. The later request for 2 must
            // not lower the value, which stays 3 in both the option and the stored UnlockedChapter
            // preference.
            OptionsManager.UnlockedChapter.Value = 1;
            Manuscriptor.RunEvent("Unlock");
            Manuscriptor.RunEvent("Older");
            Engine.Frame();
            Assert.Equal(3, OptionsManager.UnlockedChapter.Value);
            Assert.Equal(3, PlayerPrefs.GetInt("UnlockedChapter", 0));
        }

        [Fact]
        public void ItemAndJournalNodesGiveAndTakeItemsAddNotesAndSetObjectives()
        {
            // global:: is needed because inside Game.Tests.Director the name Director would
            // resolve to Game.Tests.Director.
            var key = ScriptableObject.CreateInstance<global::Director.Inventory.ItemData>();
            // Lines for the note's name, the objective, its area and the headline word.
            var db = Lines("Notes/Letter", "A letter", "Obj/Find", "Find the key", "Area/Garden", "Garden", "Obj/Title", "Objective");
            var note = ScriptableObject.CreateInstance<NoteData>();
            note.Name = new StoryLine { StoryDB = db, LinePath = "Notes/Letter" };
            var chapter = Scenes.Chapter("One")
                .Connect(On("Give"), Node<AddItemNode>(n => n.Item = key))
                .Connect(On("Take"), Node<RemoveItemNode>(n => n.Item = key))
                .Connect(On("Note"), Node<AddNoteNode>(n => n.NoteData = note))
                .Connect(On("Goal"), Node<SetObjectivesNode>(n => { n.Objective = new StoryLine { StoryDB = db, LinePath = "Obj/Find" }; n.Area = new StoryLine { StoryDB = db, LinePath = "Area/Garden" }; }))
                .Connect(On("Done"), Node<SetObjectivesNode>(n => { n.Objective = new StoryLine { StoryDB = db, LinePath = "Obj/Find" }; n.IsComplete = true; }));
            Story(chapter);
            global::Director.Inventory.Inventory inventory = null;
            NotesScreen notes = null;
            ObjectivesScreen objectives = null;
            Engine.Build(() =>
            {
                // The inventory goes on /Director, the object the story created.
                inventory = GameObject.Find("/Director").AddComponent<global::Director.Inventory.Inventory>();
                inventory.TextOnPickup = new StoryLine();
                var window = Ui();
                var notebook = Scenes.Make("Notebook", window.transform);
                notes = window.NoteScreen = Scenes.Make("Notes", notebook.transform).AddComponent<NotesScreen>();
                notes.NoteButtons = Scenes.Make("NoteButtons", notes.transform);
                notes.NoteCategoryButtons = Scenes.Make("CategoryButtons", notes.transform);
                notes.NoEntriesText = Scenes.Make("NoEntries", notes.transform).AddComponent<TextMeshProUGUI>();
                notes.NoEntriesLine = new StoryLine();
                objectives = window.ObjectivesScreen = Scenes.Make("Objectives", notebook.transform).AddComponent<ObjectivesScreen>();
                objectives.ObjectiveLine = new StoryLine { StoryDB = db, LinePath = "Obj/Title" };
                objectives.HeadlineText = Scenes.Make("Headline", objectives.transform, typeof(Text)).GetComponent<Text>();
                objectives.Objectives = new List<TextMeshProUGUI> { Scenes.Make("Slot", objectives.transform).AddComponent<TextMeshProUGUI>() };
                // The notebook starts inactive, so its screens are updated while closed.
                notebook.SetActive(false);
            });
            Engine.Frame();
            // A frame, then Load from a new SaveData, sets the objectives screen up before any
            // node runs.
            objectives.Load(new SaveData());

            Manuscriptor.RunEvent("Give");
            Engine.Frame();
            Assert.Equal(new[] { key }, inventory.PickedUpItems);
            // Take, Note and Goal all run before the next frame.
            Manuscriptor.RunEvent("Take");
            Manuscriptor.RunEvent("Note");
            Manuscriptor.RunEvent("Goal");
            Engine.Frame();
            Assert.Empty(inventory.PickedUpItems);
            Assert.True(notes.HasFoundNote(note));
            // The headline joins the area text with the ObjectiveLine text and a colon: "Garden" +
            // " " + "Objective" + ":" gives "Garden Objective:".
            Assert.Equal("Garden Objective:", objectives.HeadlineText.text);
            Assert.Equal("Find the key", objectives.Objectives[0].text);
            Manuscriptor.RunEvent("Done");
            Engine.Frame();
            // Completing the same objective strikes through its slot instead of removing it.
            Assert.Equal(FontStyles.Strikethrough, objectives.Objectives[0].fontStyle);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
