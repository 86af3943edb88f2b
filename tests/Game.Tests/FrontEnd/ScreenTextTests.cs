// On-screen texts in a game started from the menu: the screen text of a new item with its button, the help lines and
// the candle's help, the subtitles by speaker (standing still while the pause menu is open), the typey conversation
// typing in its time, the credits, and the TextMesh Pro fade typing letter by letter.
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Director.Manuscript.Actions;
using Director.Story;
using Game.Courtyard;
using Game.Tests.Characters;
using Host;
using Rewired;
using Sound;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Scenes = Host.Scenes;

namespace Game.Tests.FrontEnd
{
    /// <summary>
    /// Each test starts a game with NewGame, builds its story chapter from nodes tied to events
    /// with On, and moves time on with Run and Engine.Frame. The texts are read from the named
    /// parts under /UI/Canvas.
    /// </summary>
    public class ScreenTextTests : FrontEndTest
    {
        /// <summary>
        /// One story database is shared by all the tests; the static constructor fills it once with
        /// en-us lines keyed by path.
        /// </summary>
        static readonly StoryDatabase Db = ScriptableObject.CreateInstance<StoryDatabase>();

        static ScreenTextTests()
        {
            Db.Lines = new List<StoryDatabase.TextValue>();
            foreach (var (key, line) in new[] { ("Marie/1", "Where am I?"), ("Speaky/1", "Over here."), ("Box/1", "Open me."), ("Old/1", "Long ago."),
                ("Typey/1", "HELLO MARIE. I HAVE WAITED A LONG TIME, SO LONG.\nCOME CLOSER."), ("Typey/2", " ARE YOU THERE?") })
                Db.AddLocale("en-us", key, line);
        }

        /// <summary>
        /// Returns the raw StoryLine that the story nodes take; Db.GetLine gives the plain text the
        /// assertions compare against.
        /// </summary>
        static StoryLine Line(string path) => Db.GetLineRaw(path);
        static Text Text(string name) => At<Text>("/UI/Canvas/" + name);
        /// <summary>
        /// Rewired's controller map of player 0 for the given controller type, where the help test
        /// adds a joystick binding.
        /// </summary>
        static ControllerMap Map(ControllerType type) => ReInput.players.GetPlayer(0).controllers.maps.GetMap(type);

        [Fact]
        public void ANewItemsLineFadesInHoldsAndFadesOutWithItsButtonShownMeanwhile()
        {
            // The Give event adds a new, blank item to the inventory.
            var chapter = Chapter().Connect(On("Give"), Scenes.Node<AddItemNode>(n => n.Item = ScriptableObject.CreateInstance<ItemData>()));
            NewGame(chapter);
            Manuscriptor.RunEvent("Give");
            // After 0.15 s the line is partway through fading in, with alpha between 0.3 and 0.7,
            // and its button already shows.
            Run(0.15f);
            var line = Text("ScreenText");
            Assert.Equal("New item [I]", line.text);
            Assert.InRange(line.color.a, 0.3f, 0.7f);
            Assert.True(Active("/UI/Canvas/ScreenText/Button"));
            // After 2 s more the line is at full alpha and still active; after 5 s more both the
            // line and its button are gone.
            Run(2f);
            Assert.Equal(1f, line.color.a);
            Assert.True(ScreenText.Active);
            Run(5f);
            Assert.False(line.enabled || ScreenText.Active);
            Assert.False(Active("/UI/Canvas/ScreenText/Button"));
        }

        [Fact]
        public void HelpLinesShowEachInstructionOnceWithItsKeyAndTheControllersGlyphs()
        {
            NewGame();
            var help = At<HelpTextScreen>("/UI/Canvas/HelpText");
            // Reads the text of every help line under TextParent, in order.
            string[] Shown() => help.TextParent.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
            // Interact is bound to the joystick's A button, and every controller slot, active or
            // not, gets the same glyph for the Xbox A button, so only slots whose action is bound
            // can show it.
            Map(ControllerType.Joystick).CreateElementMap("Interact", "A");
            var glyph = Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero);
            foreach (var slot in help.GetComponentsInChildren<MultipleControllerHelpButton>(true))
                slot.ControllerImages.Add(new MultipleControllerHelpButton.ControllerImage { Button = Game.LRInput.ControllerButtonType.XboxA, Image = glyph });

            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Pickupable, true);
            string[] carrying = { "Hold to throw: E/Left Mouse Button", "Hold to rotate: Q/Right Mouse Button" };
            Assert.Equal(carrying, Shown());
            // No joystick is connected yet, so no controller button slots show beside the lines.
            Assert.Empty(help.GetComponentsInChildren<MultipleControllerHelpButton>());
            ReInput.ConnectJoystick("Xbox Controller");
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PuzzleMode, true);
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PuzzleBox, true); // its Use and Leave lines are shown already
            Assert.Equal(carrying.Concat(new[] { "Use: E/Left Mouse Button", "Leave: Q/Right Mouse Button", "Start over: R" }), Shown());
            var slots = help.GetComponentsInChildren<MultipleControllerHelpButton>();
            // The slots follow the lines in order: Use and Leave map to Interact and Back, and
            // Start over maps to RotateReset.
            Assert.Equal(new[] { "Interact", "Back", "Interact", "Back", "RotateReset" }, slots.Select(b => b.Action));
            // Only the Interact slots show an image, as only Interact is bound, and the first of
            // them shows the added glyph.
            Assert.Equal(new[] { true, false, true, false, false }, slots.Select(b => b.GetComponent<Image>().enabled));
            Assert.Same(glyph, slots[0].GetComponent<Image>().sprite);
            // Taking off the two puzzle types leaves only the carrying lines, and taking off
            // Pickupable leaves none, so each type removes only its own lines.
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PuzzleBox, false);
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.PuzzleMode, false);
            Assert.Equal(carrying, Shown());
            HelpTextScreen.SetText(HelpTextScreen.ScreenHelpTextType.Pickupable, false);
            Assert.Empty(Shown());
        }

        [Fact]
        public void TheCandlesHelpFadesInStaysItsTimeAndFadesOutOrLeavesEarlyWhenTheCandleIsDropped()
        {
            NewGame();
            var line = At<Text>("/UI/Canvas/CandleHelpText/Lines/Line0");
            // The candle line stays invisible until ShowText is called.
            Assert.Equal(0f, line.color.a);
            CandleHelpTextScreen.ShowText();
            // After 0.25 s the line has faded in fully, checked to three decimal places, with the
            // F key and its button shown.
            Run(0.25f);
            Assert.Equal(1f, line.color.a, 3);
            Assert.Equal("Light: F", line.text);
            Assert.True(Active("/UI/Canvas/CandleHelpText/Button"));
            // After a further 10.2 s the line has faded out by itself and its button is hidden.
            Run(10.2f);
            Assert.Equal(0f, line.color.a);
            Assert.False(Active("/UI/Canvas/CandleHelpText/Button"));

            CandleHelpTextScreen.ShowText();
            Run(1f);
            // RemoveText, called 1 s after showing, ends the help early, and the line has faded
            // out 0.25 s later.
            CandleHelpTextScreen.RemoveText();
            Run(0.25f);
            Assert.Equal(0f, line.color.a);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SubtitlesShowInTheSpeakersColourAndStandStillWhileThePauseMenuIsOpen()
        {
            // Makes a dialog node for the speaker and line with a Delay of 3.
            ShowDialogNode Say(DialogSpeaker speaker, string line) => Scenes.Node<ShowDialogNode>(n => { n.Speaker = speaker; n.Text = Line(line); n.Delay = 3; });
            var chapter = Chapter().Connect(On("Marie"), Say(DialogSpeaker.Marie, "Marie/1")).Connect(On("Speaky"), Say(DialogSpeaker.Speaky, "Speaky/1"))
                .Connect(On("Old"), Say(DialogSpeaker.MarieRetrospec, "Old/1"));
            NewGame(chapter);
            Run(1f);
            var subtitles = At<SubTitles>("/UI/Canvas/SubTitles");
            // Speaky speaks first, then Marie. Each line is checked in its speaker's colour at
            // full alpha, so the text left showing is Marie's.
            foreach (var (speaker, colour) in new[] { ("Speaky", subtitles.SpeakyLinesColor), ("Marie", subtitles.MarieLinesColor) })
            {
                Manuscriptor.RunEvent(speaker);
                Run(1f);
                Assert.Equal((colour.r, colour.g, colour.b, 1f), (Text("SubTitles").color.r, Text("SubTitles").color.g, Text("SubTitles").color.b, Text("SubTitles").color.a));
            }
            Assert.Equal("Where am I?", Text("SubTitles").text);
            // Cancel opens the pause menu. After 3 s, longer than the line's delay, the subtitle
            // still shows, so its time stands still while the menu is open.
            Do("press", "Cancel");
            Run(3f);
            Assert.True(Text("SubTitles").enabled && SubTitles.Active);
            // A second Cancel closes the menu and time runs again; 2.5 s later the line is gone.
            Do("press", "Cancel");
            Run(2.5f);
            Assert.False(Text("SubTitles").enabled || SubTitles.Active);

            // Lines spoken as MarieRetrospec go to their own RetrospectSubtitles text, in white.
            Manuscriptor.RunEvent("Old");
            Run(1f);
            Assert.Equal(("Long ago.", Color.white), (Text("RetrospectSubtitles").text, Text("RetrospectSubtitles").color));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheTypeyConversationTypesItsLineInTheTimeGivenAndJumpShowsTheRestAtOnce()
        {
            // The first line is typed over 0.5 s and clears earlier text; output 1 of its node
            // leads to the "typed" flag and to EndTypeyTextNode.
            var write = Scenes.Node<WriteTypeyTextNode>(n => { n.Text = Line("Typey/1"); n.Time = 0.5f; n.CleanPrevious = true; });
            var more = Scenes.Node<WriteTypeyTextNode>(n => { n.Text = Line("Typey/2"); n.Time = 10f; });
            var chapter = Chapter().Connect(On("Talk"), write).Connect(write, SetFlag("typed"), 1).Connect(write, Scenes.Node<EndTypeyTextNode>(), 1)
                .Connect(On("More"), more);
            var text = TalkToTypey(chapter);
            // At 0.3 s some, but not all, of the line is typed.
            Run(0.3f);
            Assert.InRange(text.text.Length, 1, Db.GetLine("Typey/1").Length - 1);
            Assert.False(Active("/UI/Canvas/TypeyConversation/Exit"));
            // At 0.55 s the whole line is there, output 1 has set the flag, the Exit button shows
            // and the notebook is disabled.
            Run(0.25f);
            Assert.Equal(Db.GetLine("Typey/1"), text.text);
            Assert.True(Manuscriptor.GetFlag("typed"));
            Assert.True(Active("/UI/Canvas/TypeyConversation/Exit"));
            Assert.True(PlayerCamera.Instance.DisableNotebook);

            // The second line, without CleanPrevious, is added after the first over 10 s; Jump 0.5
            // s in shows all of it at once.
            Manuscriptor.RunEvent("More");
            Run(0.5f);
            Do("press", "Jump");
            Assert.Equal(Db.GetLine("Typey/1") + Db.GetLine("Typey/2"), text.text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALineWrittenWhileTheLastStillTypesFollowsItInItsOwnTime()
        {
            // Both lines take 1 s each; the second node runs through a 0.5 s DelayNode after the
            // first.
            var first = Scenes.Node<WriteTypeyTextNode>(n => { n.Text = Line("Typey/1"); n.Time = 1f; n.CleanPrevious = true; });
            var pause = Scenes.Node<DelayNode>(n => n.Delay = 0.5f);
            var second = Scenes.Node<WriteTypeyTextNode>(n => { n.Text = Line("Typey/2"); n.Time = 1f; });
            var text = TalkToTypey(Chapter().Connect(On("Talk"), first).Connect(first, pause).Connect(pause, second).Connect(second, SetFlag("typed"), 1));
            // At 1.2 s the text holds all of the first line and only part of the second, so the
            // second is typed after the first and not over it.
            Run(1.2f);
            Assert.InRange(text.text.Length, Db.GetLine("Typey/1").Length + 1, Db.GetLine("Typey/1").Length + Db.GetLine("Typey/2").Length - 1);
            // By 1.8 s both lines are complete, and the second node's output 1 has set the flag.
            Run(0.6f);
            Assert.Equal(Db.GetLine("Typey/1") + Db.GetLine("Typey/2"), text.text);
            Assert.True(Manuscriptor.GetFlag("typed"));
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>A new game with this chapter, whose "Talk" event the player starts at Typey; the conversation's text.</summary>
        static Text TalkToTypey(global::Director.Manuscript.ManuscriptData chapter)
        {
            NewGame(chapter);
            // Builds Typey on the PlayerInteract layer, 1.6 high and 1.5 ahead, and sets its
            // conversation event to Talk so interacting runs the chapter's Talk event.
            Engine.Build(() =>
            {
                var typey = Scenes.Make("Typey", null, typeof(MeshRenderer), typeof(MeshFilter), typeof(BoxCollider), typeof(TypeyInteraction));
                typey.layer = LayerMask.NameToLayer("PlayerInteract");
                typey.transform.position = new Vector3(0f, 1.6f, 1.5f);
                typey.GetComponent<TypeyInteraction>().TypeyConversationEvent = "Talk";
            });
            // A second passes before the player aims at Typey's position and interacts.
            Run(1f);
            PlayerRig.AimAndInteract(new Vector3(0f, 1.6f, 1.5f));
            return At<TypeyConversationScreen>("/UI/Canvas/TypeyConversation").Text;
        }

        [Fact]
        public void TheCreditsScrollAndFadeTheirImageThenCloseOnTheirTimeOrRunTheLettersEvent()
        {
            // The Credits event shows the credits and the Letter event sets a flag.
            var chapter = Chapter().Connect(On("Credits"), Scenes.Node<ShowCreditsNode>(n => n.Show = true)).Connect(On("Letter"), SetFlag("letter"));
            NewGame(chapter);
            Manuscriptor.RunEvent("Credits");
            // A frame lets the credits screen open before the start position of its scrolling text
            // is read.
            Engine.Frame();
            var credits = At<CreditsScreen>("/UI/Canvas/Credits");
            var start = credits.ScrollingText.position;
            // After 1.5 s the text has risen 1.5 units, checked to one decimal place, and the fade
            // image is at half alpha. It is still at half 7 s later, and 1.6 s after that the
            // screen has closed itself.
            Run(1.5f);
            Assert.Equal(start.y + 1.5f, credits.ScrollingText.position.y, 1);
            Assert.Equal(0.5f, credits.FadeImage.color.a, 1);
            Run(7f);
            Assert.Equal(0.5f, credits.FadeImage.color.a, 1);
            Run(1.6f);
            Assert.False(credits.gameObject.activeSelf);

            // With CloseOnQuit off and a letter event set, the credits start again from the first
            // position, and Jump runs the Letter event while the screen stays open.
            credits.CloseOnQuit = false;
            credits.TypeyLetterEvent = "Letter";
            Manuscriptor.RunEvent("Credits");
            Engine.Frame();
            Assert.Equal(start, credits.ScrollingText.position);
            Do("press", "Jump");
            Assert.True(Manuscriptor.GetFlag("letter"));
            Assert.True(credits.gameObject.activeSelf);
        }

        [Fact]
        public void TheTextMeshProFadeMeasuresForTwoFramesThenTypesItsLettersBetweenTheFades()
        {
            TextMeshProUGUI label = null;
            // The label is made inside Engine.Build, in the scene, before FadeText is given it.
            Engine.Build(() => label = Scenes.Make("Label", null, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            var fade = new FadeText(label);
            // Six letters are shown over 3.6 s and typed one at a time.
            fade.ActivateText(3.6f, "abcdef", Vector2.zero, TextAlignmentOptions.Center, Color.white, letterByLetter: true);
            // The first two updates return true but leave the label empty while the text is
            // measured.
            Assert.True(fade.Update(1f) && fade.Update(1f));
            Assert.Equal("", label.text);
            // After that each 0.5 s update adds one letter, so six updates type "abcdef" and the
            // seventh keeps it whole. After all eight the label is disabled, and a further update
            // returns false because the fade is over.
            var typed = Enumerable.Range(0, 8).Select(_ => { fade.Update(0.5f); return label.text; }).ToArray();
            Assert.Equal(new[] { "a", "ab", "abc", "abcd", "abcde", "abcdef", "abcdef" }, typed.Take(7));
            Assert.False(label.enabled);
            Assert.False(fade.Update(0.1f));
        }
    }
}
