/*
 * Tests for the sound layer: monster roars started by animator states, queued sound commands on
 * one object, pause-menu and mute mixer levels, a reverb zone that follows the player, and nested
 * ambient sound zones. Each test builds a scene with Engine.Build, usually including SoundEngines,
 * and advances time with Run. It then checks which events Playing reports, on an object or
 * anywhere, and the mixer levels that MixerLinear reads. The Action alias shortens
 * AudioManager.SoundEffectAction in the command test.
 */
using System.Collections.Generic;
using Assets.Scripts.Sound.SoundTrigger;
using Characters.Monster.BehaviourStates;
using Sound;
using UI;
using UnityEngine;
using Xunit;
using static Host.Scenes;
using Action = Sound.AudioManager.SoundEffectAction;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class SoundTests : GameWorldTest
    {
        /// <summary>
        /// Builds an animator object whose "Roar" state carries a MonsterSoundState that plays
        /// "Monster/Roar" on this object after delay seconds.
        /// </summary>
        static GameObject Monster(string name, float delay)
        {
            var monster = Make(name, null, typeof(Animator));
            var state = ScriptableObject.CreateInstance<MonsterSoundState>();
            state.SoundEvent = new SoundEvent { EventName = "Monster/Roar" };
            state.Delay = delay;
            monster.GetComponent<Animator>().AddBehaviour(state, "Roar");
            return monster;
        }

        [Fact]
        public void MonsterSoundStatePlaysOnTheMonsterAtOnceOrAfterItsDelay()
        {
            GameObject near = null, far = null;
            Engine.Build(() => { SoundEngines(); near = Monster("Near", 0f); far = Monster("Far", 0.5f); });
            near.GetComponent<Animator>().Play("Roar");
            far.GetComponent<Animator>().Play("Roar");
            // After 0.1 s only the zero-delay monster roars; the far one's 0.5 s delay has passed
            // once 0.6 s have run in total.
            Run(0.1f);
            Assert.NotNull(Playing("Monster/Roar", near));
            Assert.Null(Playing("Monster/Roar", far));
            Run(0.5f);
            Assert.NotNull(Playing("Monster/Roar", far));
        }

        [Fact]
        public void SoundCommandsPlayPauseResumeTuneAndStopOnTheNamedObject()
        {
            Engine.Build(SoundEngines);
            var radio = new GameObject("Radio");
            // Each command is queued for "Radio/Song" on the radio object, and the asserts follow
            // straight after each Send, with no frame run in between.
            void Send(Action action, float value = 0) =>
                AudioManager.QueueEvent(new SoundCommand { EventName = "Radio/Song", Action = action, Value = value }, radio);

            Send(Action.Play);
            Assert.False(Playing("Radio/Song", radio).Paused);
            Send(Action.Pause);
            Assert.True(Playing("Radio/Song", radio).Paused);
            Send(Action.Unpause);
            Assert.False(Playing("Radio/Song", radio).Paused);
            // Volume and pitch are set on the playing instance, which keeps them until it stops.
            Send(Action.SetVolume, 0.4f);
            Send(Action.SetPitch, 1.2f);
            Assert.Equal(0.4f, Playing("Radio/Song", radio).Volume);
            Assert.Equal(1.2f, Playing("Radio/Song", radio).Pitch);
            Send(Action.Stop);
            // After Stop, no instance of the event is playing on any object.
            Assert.Null(Playing("Radio/Song"));
        }

        [Fact]
        public void PauseMenuLowersSoundsOverItsFadeTimeAndRestoresThem()
        {
            GameObject pause = null;
            Engine.Build(() =>
            {
                SoundEngines();
                pause = Make("InGameMenu");
                pause.AddComponent<InGameMenu>().FadeVolumeOverTime = 0.5f;
                pause.SetActive(false);
            });
            // Ten seconds pass first, and the check below confirms the effects level reads 1
            // before the menu opens.
            Run(10.1f);
            Assert.Equal(1f, MixerLinear("SoundEffectsVolume"), 3);

            // Opening the menu lowers effects and dialogue over FadeVolumeOverTime = 0.5 s, ending
            // near 0.3, and sets timeScale to 0. The fade still progresses while time is frozen.
            pause.SetActive(true);
            Run(0.2f);
            // Partway through the 0.5 s fade, the level sits between the start value and the end
            // value.
            Assert.InRange(MixerLinear("SoundEffectsVolume"), 0.5f, 0.7f);
            Run(0.3f);
            Assert.Equal(0.3f, MixerLinear("SoundEffectsVolume"), 1);
            Assert.Equal(0.3f, MixerLinear("DialogueVolume"), 1);
            Assert.Equal(0f, Time.timeScale);

            // Closing the menu brings the levels and timeScale back to 1 within the same 0.5 s.
            pause.SetActive(false);
            Run(0.5f);
            Assert.Equal(1f, MixerLinear("SoundEffectsVolume"), 1);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void MuteSilencesEffectsAndDialogueUntilReset()
        {
            Engine.Build(SoundEngines);
            Run(10.1f);
            // LowerVolume is called after MuteSounds, yet both levels stay at 0; ResetSounds puts
            // effects and dialogue back to 1.
            AudioManager.MuteSounds();
            AudioManager.LowerVolume();
            Assert.Equal(0f, MixerLinear("SoundEffectsVolume"));
            Assert.Equal(0f, MixerLinear("DialogueVolume"));
            AudioManager.ResetSounds();
            Assert.Equal(1f, MixerLinear("SoundEffectsVolume"));
            Assert.Equal(1f, MixerLinear("DialogueVolume"));
        }

        [Fact]
        public void ReverbZoneIsOnOnlyWhileThePlayerIsInside()
        {
            AudioReverbZone reverb = null;
            Transform player = null;
            Engine.Build(() =>
            {
                // A 4-unit region centred at x = 10. The player starts at the origin, outside it,
                // so the reverb starts disabled.
                reverb = Volume("Cellar", new Vector3(10, 0, 0), 4, typeof(AudioReverbZone), typeof(TogglableReverbZone)).GetComponent<AudioReverbZone>();
                player = Player();
            });
            Run(0.1f);
            Assert.False(reverb.enabled);
            player.position = new Vector3(10, 0, 0);
            Run(0.1f);
            Assert.True(reverb.enabled);
            player.position = Vector3.zero;
            Run(0.1f);
            Assert.False(reverb.enabled);
        }

        /// <summary>
        /// Builds zone data with a single command. SetVolume is true only when volume &gt; 0, so
        /// the default of 0 leaves the event's own volume alone.
        /// </summary>
        static SoundZoneData Zone(string sound, bool additive, float volume = 0)
        {
            var data = ScriptableObject.CreateInstance<SoundZoneData>();
            // With Additative false, entering this zone stops the sounds of the zone the player
            // came from, as the Forest and Cave steps show.
            data.Additative = additive;
            data.SoundCommands = new List<SoundZoneData.SoundZoneCommand>
            {
                new SoundZoneData.SoundZoneCommand { SoundEvent = new SoundEvent { EventName = sound }, SetVolume = volume > 0, Volume = volume }
            };
            return data;
        }

        [Fact]
        public void SoundZonesPlayTheirSoundsAndANestedZoneTakesOverUntilLeft()
        {
            Transform player = null;
            Engine.Build(() =>
            {
                SoundEngines();
                Volume("Forest", new Vector3(10, 0, 0), 20, typeof(SoundZone)).GetComponent<SoundZone>().SoundZoneData = Zone("Amb/Forest", false);
                // The Cave zone at x = 15 lies inside the 20-unit Forest zone centred at x = 10.
                Volume("Cave", new Vector3(15, 0, 0), 4, typeof(SoundZone)).GetComponent<SoundZone>().SoundZoneData = Zone("Amb/Cave", false, 0.5f);
                player = Player();
                player.position = new Vector3(-20, 0, 0);
            });
            void WalkTo(float x) { player.position = new Vector3(x, 0, 0); Run(0.1f); }

            // Walking to x = 8 starts the forest. At x = 15 the cave takes over at volume 0.5 and
            // the forest stops. Back at x = 8 the forest plays again, and at x = -20 nothing
            // plays.
            WalkTo(8);
            Assert.NotNull(Playing("Amb/Forest"));
            WalkTo(15);
            Assert.Null(Playing("Amb/Forest"));
            Assert.Equal(0.5f, Playing("Amb/Cave").Volume);
            WalkTo(8);
            Assert.Null(Playing("Amb/Cave"));
            Assert.NotNull(Playing("Amb/Forest"));
            WalkTo(-20);
            Assert.Null(Playing("Amb/Forest"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
