/*
 * Drives the dialog and music managers through manuscript nodes and direct calls, and checks them
 * through the sound engine's playing and posted events. A dialog line pauses while the in-game
 * menu is open, and the line linked after it waits until it ends. Requests made during a volume
 * fade keep only the newest. A manuscript music node takes over from a zone's theme until a reset
 * node hands it back.
 */
using System.Linq;
using Assets.Scripts.Sound;
using Director;
using Director.Manuscript.Actions;
using Director.Story;
using Fabric;
using Sound;
using UI;
using UnityEngine;
using Xunit;
using static Host.Scenes;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class DialogMusicTests : GameWorldTest
    {
        [Fact]
        public void DialogLinesPauseWithTheMenuAndTheNextLineFadesTheLastOut()
        {
            var hello = Node<ShowDialogNode>(OnEvent("Talk"));
            hello.Text = new StoryLine { LinePath = "Marie/Hello" };
            hello.Delay = 1;
            // Bye is linked after hello, so it may start only once hello finishes; with the menu
            // open for 2 seconds it must still be absent.
            var bye = Node<ShowDialogNode>(hello);
            bye.Text = new StoryLine { LinePath = "Marie/Bye" };
            NewGame();
            GameObject pause = null;
            Engine.Build(() => { pause = Make("InGameMenu", null, typeof(InGameMenu)); pause.SetActive(false); });

            Manuscriptor.RunEvent("Talk");
            Run(0.1f);
            Assert.False(Playing("Marie/Hello").Paused);
            Assert.True(DialogManager.IsPlayingMarieLine("Marie/Hello"));

            pause.SetActive(true);
            Run(2f);
            Assert.True(Playing("Marie/Hello").Paused);
            Assert.Null(Playing("Marie/Bye"));

            pause.SetActive(false);
            Run(0.2f);
            Assert.False(Playing("Marie/Hello").Paused);
            Run(1.5f);
            // After 0.2 plus 1.5 seconds of unpaused time, hello has ended and bye has taken its
            // place.
            Assert.Null(Playing("Marie/Hello"));
            Assert.NotNull(Playing("Marie/Bye"));

            DialogManager.StopDialog(DialogSpeaker.Marie);
            Assert.Null(Playing("Marie/Bye"));
            Assert.False(DialogManager.IsPlayingMarieLine("Marie/Bye"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALineAskedForDuringAFadeReplacesTheOneWaiting()
        {
            Engine.Build(SoundEngines);
            Assert.True(DialogManager.PlayDialog(DialogSpeaker.Speaky, "Speaky/A"));
            // Once A starts, the volume is fading, so later requests return false and wait; C
            // replaces B, which is never posted, and once the 0.6-second fade ends A is gone and C
            // plays.
            Assert.False(DialogManager.PlayDialog(DialogSpeaker.Speaky, "Speaky/B"));
            Assert.False(DialogManager.PlayDialog(DialogSpeaker.Speaky, "Speaky/C"));
            Assert.True(DialogManager.IsFadingVolume);
            Run(0.6f);
            Assert.False(DialogManager.IsFadingVolume);
            Assert.Null(Playing("Speaky/A"));
            Assert.DoesNotContain(EventManager.Instance.Posted, e => e.EventName == "Speaky/B");
            Assert.NotNull(Playing("Speaky/C"));
        }

        [Fact]
        public void ManuscriptMusicOverridesTheZoneUntilResetMusic()
        {
            var chase = Node<PlayMusicNode>(OnEvent("Chase"));
            chase.Theme = new MusicTheme { ThemeName = "Music/Chase" };
            chase.Level = 2;
            chase.Volume = new MusicVolume();
            Node<ResetMusicNode>(OnEvent("Calm"));
            NewGame();
            Transform player = null;
            Engine.Build(() =>
            {
                // The zone's trigger box is 20 wide around x = 10, so it spans x from 0 to 20; x =
                // -30 lies outside it and x = 10 inside.
                Volume("GardenMusic", new Vector3(10, 0, 0), 20, typeof(MusicZone)).GetComponent<MusicZone>().Theme = new MusicTheme { ThemeName = "Music/Garden" };
                player = Player();
            });
            var music = GameObject.Find("/MusicManager");
            void WalkTo(float x, float seconds) { player.position = new Vector3(x, 0, 0); Run(seconds); }

            WalkTo(10, 3.1f);
            Assert.Equal(1f, Playing("Music/Garden", music).Volume, 2);

            Manuscriptor.RunEvent("Chase");
            Run(6.2f);
            // Leaving and re-entering the zone after Chase must not bring the garden theme back;
            // Chase keeps full volume and was posted with its Level, 2, as the play parameter.
            WalkTo(-30, 0.1f);
            WalkTo(10, 3.1f);
            Assert.Null(Playing("Music/Garden"));
            Assert.Equal(1f, Playing("Music/Chase", music).Volume, 2);
            Assert.Equal(2, EventManager.Instance.Posted.Last(e => e.EventName == "Music/Chase" && e.EventAction == EventAction.PlaySound).Parameter);

            Manuscriptor.RunEvent("Calm");
            Run(6.2f);
            Assert.Null(Playing("Music/Chase"));
            Assert.Equal(1f, Playing("Music/Garden", music).Volume, 2);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
