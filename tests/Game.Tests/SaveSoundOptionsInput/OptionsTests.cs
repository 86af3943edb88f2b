/*
 * Checks the options manager: each option value is clamped to its range, applied to the mixer,
 * quality settings or post-processing, saved to the preferences file and read back when a new
 * manager starts after Engine.Reset. Options adds an OptionsManager bound to the given mixer, or
 * to a fresh one when the test does not read it, and Db reads a mixer parameter in decibels.
 * Sliders, toggles and chapter buttons are wired to their option components so that the tests run
 * through the same change handlers.
 */
using System.IO;
using Director.Manuscript.Actions;
using Game.Options;
using UI;
using UI.Options;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class OptionsTests : GameWorldTest
    {
        static AudioMixer Options(AudioMixer mixer = null)
        {
            mixer ??= new AudioMixer();
            Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = mixer;
            return mixer;
        }

        /// <summary>
        /// GetFloat returns false when the parameter is not set, and NaN then fails any equality
        /// check instead of passing on a default 0.
        /// </summary>
        static float Db(AudioMixer mixer, string parameter) => mixer.GetFloat(parameter, out var db) ? db : float.NaN;

        [Fact]
        public void VolumeSliderSetsTheMixerAndIsKeptForTheNextLaunch()
        {
            Register();
            SceneManager.LoadScene("eventSystem", LoadSceneMode.Additive);
            Slider slider = null;
            GameObject screen = null, menu = null;
            Engine.Build(() =>
            {
                Options(Mixer);
                menu = Make("StartInMenu");
                screen = Make("OptionsScreen");
                var stack = screen.AddComponent<SwitchScreenStack>();
                stack.SaveOnExit = true;
                stack.OtherScreen = menu;
                slider = Make("MasterVolume", screen.transform, typeof(Slider)).GetComponent<Slider>();
                var option = slider.gameObject.AddComponent<OptionSlider>();
                option.Option = OptionsManager.Options.MasterVolume;
                slider.onValueChanged.AddListener(_ => option.OnValueChanged());
            });
            Run(0.1f);
            slider.value = 0.5f;
            // The mixer takes decibels: 20 · log10(0.5) ≈ -6.02.
            Assert.Equal(-6.02f, Db(Mixer, "MasterVolume"), 2);

            // Cancel leaves the screen; with SaveOnExit the stack goes back to the other screen
            // and writes prefs.txt, where each entry is a name, a type letter and a value
            // separated by tabs.
            Rewired.ReInput.SetButton("Cancel", true);
            Run(0.1f);
            Assert.False(screen.activeSelf);
            Assert.True(menu.activeSelf);
            Assert.Contains("MasterVolume\tf\t0.5", File.ReadAllText(Path.Combine(DataPath, "prefs.txt")));

            Engine.Reset();
            AudioMixer next = null;
            Engine.Build(() => next = Options());
            // A fresh manager on a fresh mixer must set the volume from prefs.txt alone.
            Assert.Equal(-6.02f, Db(next, "MasterVolume"), 2);
            Assert.Equal(0.5f, OptionsManager.MasterVolume.Value);
        }

        [Theory]
        [InlineData(OptionsManager.Options.Brightness, 0.8f, 0.5f)]
        [InlineData(OptionsManager.Options.Brightness, -1f, -0.5f)]
        [InlineData(OptionsManager.Options.MouseSensitivity, 0f, 0.01f)]
        [InlineData(OptionsManager.Options.SfxVolume, 1.5f, 1f)]
        public void FloatOptionsAreClampedToTheirRange(OptionsManager.Options option, float asked, float kept)
        {
            Engine.Build(() => Options());
            var field = OptionsManager.GetFloatField(option);
            field.Value = asked;
            // Brightness keeps to -0.5..0.5, mouse sensitivity has a floor of 0.01 and SFX volume
            // a ceiling of 1.
            Assert.Equal(kept, field.Value);
            // A second manager built afterwards leaves the clamped value as it is.
            Engine.Build(() => Options());
            Assert.Equal(kept, field.Value);
        }

        [Theory]
        [InlineData(5, 2, 2.1f)]
        [InlineData(-3, 0, 1f)]
        public void ViewDistanceIsClampedAndSetsTheLodBias(int asked, int kept, float lodBias)
        {
            Engine.Build(() => Options());
            // 5 is cut to 2 and -3 raised to 0; the LOD bias follows the kept value, 2.1 for 2 and
            // 1 for 0, and 2 for 1 as the first-launch test shows.
            OptionsManager.ViewDistance.Value = asked;
            Assert.Equal(kept, OptionsManager.ViewDistance.Value);
            Assert.Equal(lodBias, QualitySettings.lodBias);
        }

        [Fact]
        public void FirstLaunchPicksQualityFromGraphicsMemoryAndLaterLaunchesKeepTheChoice()
        {
            // Starting from a limit of 1 shows that the first launch changes it: high-res textures
            // on means a limit of 0.
            QualitySettings.masterTextureLimit = 1;
            Engine.Build(() => Options());
            Assert.True(OptionsManager.UseHighResTextures.Value);
            Assert.Equal(0, QualitySettings.masterTextureLimit);
            Assert.Equal(1, OptionsManager.ViewDistance.Value);
            Assert.Equal(2f, QualitySettings.lodBias);
            Assert.Equal(ShadowResolution.Medium, QualitySettings.shadowResolution);
            Assert.False(UniStormWeatherSystem_C.ShowMoonLight);

            OptionsManager.UseHighResTextures.Value = false;
            OptionsManager.UseHighResShadows.Value = true;
            // After the reset, the choices made above, not a fresh pick, must drive textures,
            // shadows and the moon light.
            Engine.Reset();
            Engine.Build(() => Options());
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            Assert.True(UniStormWeatherSystem_C.ShowMoonLight);
        }

        [Theory]
        [InlineData(OptionsManager.Options.VSync)]
        [InlineData(OptionsManager.Options.AntiAliasing)]
        [InlineData(OptionsManager.Options.AmbientOcclusion)]
        [InlineData(OptionsManager.Options.Fullscreen)]
        public void ToggleOptionsApplyTheirSetting(OptionsManager.Options option)
        {
            Toggle toggle = null;
            Engine.Build(() =>
            {
                Options();
                toggle = Make("Toggle", null, typeof(Toggle)).GetComponent<Toggle>();
                var bound = toggle.gameObject.AddComponent<OptionToggle>();
                bound.Option = option;
                toggle.onValueChanged.AddListener(_ => bound.OnChange());
            });
            // Maps each option to the engine setting it drives; anti-aliasing needs both TAA and
            // FXAA allowed, and any other case reads fullscreen.
            bool Applied() => option switch
            {
                OptionsManager.Options.VSync => QualitySettings.vSyncCount == 1,
                OptionsManager.Options.AntiAliasing => TaaComponent.Allow && FxaaComponent.Allow,
                OptionsManager.Options.AmbientOcclusion => AmbientOcclusionComponent.Allow,
                _ => Screen.fullScreen,
            };
            // The setting must match the toggle at the start and after flipping, and the option
            // field must hold the same value.
            Assert.Equal(toggle.isOn, Applied());
            toggle.isOn = !toggle.isOn;
            Assert.Equal(toggle.isOn, Applied());
            Assert.Equal(toggle.isOn, OptionsManager.GetBoolField(option).Value);
        }

        [Fact]
        public void UnlockChapterNodeUnlocksChapterButtonsOnLaterLaunches()
        {
            // Linked after the start node, so it runs as soon as NewGame starts the chapter.
            var unlock = Node<UnlockChapterNode>(StartNode);
            unlock.ChapterToUnlock = 3;
            NewGame();
            Assert.Equal(3, OptionsManager.UnlockedChapter.Value);

            Engine.Reset();
            Button third = null, fourth = null;
            GameObject label = null;
            Engine.Build(() =>
            {
                Options();
                third = Make("Chapter3", null, typeof(Button)).GetComponent<Button>();
                third.gameObject.AddComponent<UnlockForChapter>().UnlocksWithChapter = 3;
                fourth = Make("Chapter4", null, typeof(Button)).GetComponent<Button>();
                fourth.gameObject.AddComponent<UnlockForChapter>().UnlocksWithChapter = 4;
                label = Make("Chapter4Label");
                label.AddComponent<UnlockForChapter>().UnlocksWithChapter = 4;
            });
            // On the next launch, buttons for chapters up to the unlocked one can be clicked; a
            // later chapter's button is disabled, and a non-button object with the same marker is
            // hidden instead.
            Assert.True(third.interactable);
            Assert.False(fourth.interactable);
            Assert.False(label.activeSelf);
        }
    }
}
