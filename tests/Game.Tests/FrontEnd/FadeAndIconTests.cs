// Fades and icons in a game started from the menu: the black screen that the game opens out of and that a fade
// caller brings back, the story's colour fade, the loading icon while a scene streams in, and the save icon with the
// developers' save-block notice.
using Director;
using Director.Manuscript.Actions;
using Host;
using SaveGame;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Scenes = Host.Scenes;

namespace Game.Tests.FrontEnd
{
    public class FadeAndIconTests : FrontEndTest
    {
        [Fact]
        public void TheGameOpensOutOfBlackAndAFadeCallerBringsTheBlackBack()
        {
            // A new game opens with the black screen mostly opaque (alpha between 0.75 and 0.95).
            // Within 4.9 s it is fully clear and the image is switched off.
            NewGame();
            var black = At<Image>("/UI/Canvas/BlackScreen");
            Assert.True(black.enabled);
            Assert.InRange(black.color.a, 0.75f, 0.95f);
            Run(4.9f);
            Assert.Equal(0f, black.color.a);
            Assert.False(black.enabled);

            // A caller aiming at 1 brings the black back. Alpha is 0.5 to one decimal after 2.5 s
            // and full by 5.1 s, so the fade takes about 5 s.
            Engine.Build(() => Scenes.Make("EndOfChapter", null, typeof(BlackScreenFadeCaller)).GetComponent<BlackScreenFadeCaller>()
                .Target = 1f);
            Run(2.5f);
            Assert.Equal(0.5f, black.color.a, 1);
            Run(2.6f);
            Assert.Equal(1f, black.color.a);
            Assert.True(black.enabled);

            // A fade asked for while another still runs takes over from it.
            Engine.Build(() => Scenes.Make("Dawn", null, typeof(BlackScreenFadeCaller)));
            // Dawn is left at its default target and runs for 1 s before Dusk asks for 1. 5.1 s
            // later the screen is fully black, with Dusk's target in force.
            Run(1f);
            Engine.Build(() => Scenes.Make("Dusk", null, typeof(BlackScreenFadeCaller)).GetComponent<BlackScreenFadeCaller>().Target = 1f);
            Run(5.1f);
            Assert.Equal(1f, black.color.a);
        }

        [Fact]
        public void TheStorysFadeCoversTheScreenInItsColourAlongAnEasedCurveAndClearsItAtOnce()
        {
            // Over a 1 s fade, alpha is about 0.1 at 0.25 s and about 0.9 at 0.75 s. It moves
            // slowly at both ends and fastest in the middle.
            var fadeOut = Scenes.Node<ScreenFadeNode>(n => { n.FadeGoal = ScreenFader.FadeGoal.FadeOut; n.FadeTime = 1f; n.FadeColor = Color.red; });
            var fadeIn = Scenes.Node<ScreenFadeNode>(n => { n.FadeGoal = ScreenFader.FadeGoal.FadeIn; n.FadeTime = 0f; });
            // Output 1 of each fade node fires only when its fade ends, which is why dark is unset
            // at 0.75 s and set after 1.1 s.
            var chapter = Chapter().Connect(On("Out"), fadeOut).Connect(fadeOut, SetFlag("dark"), 1).Connect(On("In"), fadeIn).Connect(fadeIn, SetFlag("light"), 1);
            NewGame(chapter);
            var screen = At<Image>("/UI/Canvas/ScreenFade");
            Assert.False(screen.enabled);
            Manuscriptor.RunEvent("Out");
            Run(0.25f);
            Assert.Equal(0.1f, screen.color.a, 1);
            // The fade colour's red, green and blue are applied as given; only alpha changes over
            // time.
            Assert.Equal((1f, 0f, 0f), (screen.color.r, screen.color.g, screen.color.b));
            Run(0.5f);
            Assert.Equal(0.9f, screen.color.a, 1);
            Assert.False(Manuscriptor.GetFlag("dark"));
            Run(0.35f);
            Assert.Equal(1f, screen.color.a);
            Assert.True(Manuscriptor.GetFlag("dark"));

            // A fade time of 0 clears the screen and switches the image off within one 0.05 s run,
            // and its done output fires too.
            Manuscriptor.RunEvent("In");
            Run(0.05f);
            Assert.False(screen.enabled);
            Assert.True(Manuscriptor.GetFlag("light"));
        }

        [Fact]
        public void TheLoadingIconTurnsOnlyWhileAStreamedSceneLoads()
        {
            // Loading "cellar" turns the loading icon and its Animator on in the frame after the
            // event, and both are off again within 0.1 s.
            NewGame(Chapter().Connect(On("Enter"), Scenes.Node<LoadSceneNode>(n => n.SceneName = "cellar")));
            var icon = At<Image>("/UI/Canvas/LoadingIcon");
            Assert.False(icon.enabled || icon.GetComponent<Animator>().enabled);
            Manuscriptor.RunEvent("Enter");
            Engine.Frame();
            Assert.True(icon.enabled && icon.GetComponent<Animator>().enabled);
            Run(0.1f);
            Assert.False(icon.enabled || icon.GetComponent<Animator>().enabled);
        }

        [Fact]
        public void ADevelopersBuildNamesBlockedSavesAndTheSaveIconTurnsWhenTheUnblockedGameSaves()
        {
            // In a debug build, SaveBlockDebugText shows its notice while saves are blocked.
            Debug.isDebugBuild = true;
            NewGame(Chapter().Connect(On("Unblock"), Scenes.Node<UnblockSaveNode>()));
            Text notice = null;
            Engine.Build(() => notice = Scenes.Make("SaveBlocked", GameObject.Find("/UI/Canvas").transform, typeof(Text), typeof(SaveBlockDebugText)).GetComponent<Text>());
            Engine.Frame();
            Assert.False(notice.enabled);
            SaveGameManager.BlockSaves(true);
            Engine.Frame();
            Assert.True(notice.enabled);
            var icon = At<Animation>("/UI/Canvas/SaveIcon");
            Assert.False(icon.isPlaying);
            // Unblocking hides the notice and starts a save, shown by the save icon's animation
            // playing; WaitForSave then waits for the file to be written.
            Manuscriptor.RunEvent("Unblock");
            Engine.Frame();
            Assert.False(notice.enabled);
            Assert.True(icon.isPlaying);
            WaitForSave();
            Assert.True(SaveGameManager.SaveFileExist);
        }
    }
}
