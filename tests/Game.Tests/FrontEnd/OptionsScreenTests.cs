// The main menu's options page: each control bound to its OptionsManager field, the quality presets, the monitor and
// resolution pickers, the reboot notice, and leaving the page saving the options for the next launch.
using System.IO;
using System.Linq;
using Game.Options;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Scenes = Host.Scenes;

namespace Game.Tests.FrontEnd
{
    /// <summary>
    /// Each test launches the game, opens the options page from the start page and drives its
    /// controls with Do. The option values live in OptionsManager's static fields, so the tests
    /// read them there as well as on the controls.
    /// </summary>
    public class OptionsScreenTests : FrontEndTest
    {
        /// <summary>
        /// Looks up a dropdown by its name under the options page, as each picker check needs.
        /// </summary>
        static Dropdown Picker(string name) => At<Dropdown>(OptionsPage + name);

        [Fact]
        public void EachControlSetsItsOptionAndLeavingThePageKeepsThemForTheNextLaunch()
        {
            Launch();
            Do("click", StartPage + "Options");
            var master = At<Slider>(OptionsPage + "MasterVolume");
            // The master volume slider runs from 0 to 1 and starts at full volume.
            Assert.Equal((0f, 1f, 1f), (master.minValue, master.maxValue, master.value));
            Assert.False(At<Toggle>(OptionsPage + "InvertMouse").isOn);
            Assert.False(At<Text>(OptionsPage + "RebootNotice").enabled);
            Assert.False(Active(OptionsPage + "Hidden")); // the hidden options have no control

            Do("set", OptionsPage + "MasterVolume", "0.5");
            Do("set", OptionsPage + "ViewDistance", "2.4");
            Do("click", OptionsPage + "InvertMouse");
            Assert.Equal(0.5f, OptionsManager.MasterVolume.Value);
            // Setting the slider also sets the mixer in decibels: 0.5 linear is 20 × log10(0.5) ≈
            // -6.02 dB, checked to two decimal places.
            Scenes.Mixer.GetFloat("MasterVolume", out var db);
            Assert.Equal(-6.02f, db, 2);
            // The view distance is kept as a whole number, so the 2.4 set on the slider is stored
            // as 2.
            Assert.Equal(2, OptionsManager.ViewDistance.Value);
            Assert.Equal(2.1f, QualitySettings.lodBias);
            Assert.True(OptionsManager.InvertMouse.Value);

            // Cancel leaves the page and returns to the start menu, and the options are on disk in
            // prefs.txt in the data path at that point.
            Do("press", "Cancel");
            Assert.False(Active("/MainMenu/Options"));
            Assert.True(Active("/MainMenu/StartInMenu"));
            Assert.Contains("InvertMouse", File.ReadAllText(Path.Combine(DataPath, "prefs.txt")));

            // Resetting the engine and launching again reads the options back from that file, so
            // the controls show the values set before the reset.
            Engine.Reset();
            Launch();
            Do("click", StartPage + "Options");
            Assert.Equal(0.5f, At<Slider>(OptionsPage + "MasterVolume").value);
            Assert.Equal(2f, At<Slider>(OptionsPage + "ViewDistance").value);
            Assert.True(At<Toggle>(OptionsPage + "InvertMouse").isOn);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheQualityPickerNamesTheMatchingPresetAndAPresetSetsItsFourOptions()
        {
            Launch();
            Do("click", StartPage + "Options");
            // The captions the test checks put Low at index 0, Medium at 1, High at 2 and Custom
            // at 3; a new launch starts on Medium.
            var quality = Picker("Quality");
            Assert.Equal((1, "Medium"), (quality.value, quality.captionText.text));

            Do("set", OptionsPage + "Quality", "0");
            // Picking Low turns the high-res texture, high-res shadow and ambient occlusion
            // options off and sets view distance 0.
            Assert.Equal((false, false, false, 0), (OptionsManager.UseHighResTextures.Value, OptionsManager.UseHighResShadows.Value,
                OptionsManager.AmbientOcclusion.Value, OptionsManager.ViewDistance.Value));
            Assert.Equal("Low", quality.captionText.text);

            // A mix of no preset stays as it is when Custom is picked; picking Custom on a preset's mix names that preset.
            Do("set", OptionsPage + "ViewDistance", "2");
            Do("set", OptionsPage + "Quality", "3");
            // View distance 2 with Low's other three options matches no preset, so picking Custom
            // leaves view distance at 2 and the caption reads Custom.
            Assert.Equal(2, OptionsManager.ViewDistance.Value);
            Assert.Equal((3, "Custom"), (quality.value, quality.captionText.text));
            Do("set", OptionsPage + "Quality", "2");
            Do("set", OptionsPage + "Quality", "3");
            // High sets the four options to on, on, on and 2, and picking Custom right after finds
            // that mix and names High at index 2.
            Assert.Equal((2, "High"), (quality.value, quality.captionText.text));
            Assert.Equal((true, true, true, 2), (OptionsManager.UseHighResTextures.Value, OptionsManager.UseHighResShadows.Value,
                OptionsManager.AmbientOcclusion.Value, OptionsManager.ViewDistance.Value));
        }

        [Fact]
        public void TheMonitorAndResolutionPickersOfferWhatTheScreenHasAndSwitchToThePickedOne()
        {
            // Display.displays and the screen size are static engine state. They are kept here and
            // put back in the finally block so later tests start again on one 1920x1080 screen.
            var displays = Display.displays;
            try
            {
                Launch();
                Do("click", StartPage + "Options");
                Assert.Equal(new[] { "#0" }, Picker("Display").options.Select(o => o.text));
                // With one display the monitor picker lists only "#0" and cannot be changed.
                Assert.False(Picker("Display").interactable);
                var resolution = Picker("Resolution");
                Assert.Equal(new[] { "1920x1080 (60 hz)", "1280x720 (60 hz)" }, resolution.options.Select(o => o.text));
                Assert.Equal(0, resolution.value);
                Do("set", OptionsPage + "Resolution", "1");
                // The new resolution shows on Screen only after a frame has run.
                Engine.Frame();
                Assert.Equal((1280, 720), (Screen.width, Screen.height));
                Assert.Equal(1280, OptionsManager.ScreenWidth.Value);

                // A second 2560x1440 display is added before a fresh launch, so the monitor picker
                // is built with two entries and can be used.
                Display.displays = new[] { displays[0], new Display(2560, 1440) };
                Engine.Reset();
                Launch();
                Do("click", StartPage + "Options");
                Assert.True(Picker("Display").interactable);
                Do("set", OptionsPage + "Display", "1");
                // The switch to the second monitor is checked only after 0.3 s of running, after
                // which the screen takes that display's size.
                Run(0.3f);
                Assert.Equal(1, OptionsManager.CurrentDisplay);
                Assert.Equal((2560, 1440), (Screen.width, Screen.height));
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                Display.displays = displays;
                Screen.SetResolution(1920, 1080, true);
            }
        }
    }
}
