/*
 * Offers Low, Medium, High and Custom graphics presets in a Dropdown whose entries sit at indexes
 * 0 to 3. Each preset is a fixed combination of four options: high-res textures, high-res shadows,
 * ambient occlusion and view distance. On enable, the current settings are compared with each
 * preset to select the matching entry, falling back to Custom. Picking Low, Medium or High writes
 * that preset's values; picking Custom re-derives the index from the current settings. Entry
 * labels come from the four StoryLine fields and are reapplied after every change.
 */
using Director.Story;
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    [RequireComponent(typeof(Dropdown))]
    class OptionsPresetDropdown : MonoBehaviour
    {
        /// <summary>
        /// Fixed preset values; ViewDistance goes 0, 1, 2 from Low to High.
        /// </summary>
        static PresetOption Low  = new PresetOption { HighResTexture = false,  HighResShadows = false,  AmbientOclusion = false, ViewDistance = 0};
        static PresetOption Medium  = new PresetOption { HighResTexture = true, HighResShadows = false, AmbientOclusion = true, ViewDistance = 1 };
        static PresetOption High = new PresetOption { HighResTexture = true, HighResShadows = true, AmbientOclusion = true, ViewDistance = 2 };

        /// <summary>
        /// Labels for entries 3, 0, 1 and 2 respectively. UpdateCurrentLine expects the Dropdown to
        /// already have at least four options.
        /// </summary>
        public StoryLine TextLineCustom;
        public StoryLine TextLineLow;
        public StoryLine TextLineMedium;
        public StoryLine TextLineHigh;

        /// <summary>
        /// A snapshot of the four preset-controlled settings. Match compares all four, so a
        /// difference in any one of them fails the match.
        /// </summary>
        private class PresetOption
        {
            public bool HighResTexture { get; set; }
            public bool HighResShadows { get; set; }
            public bool AmbientOclusion { get; set; }
            public int ViewDistance { get; set; }

            public bool Match(PresetOption other)
            {
                return other.HighResTexture == HighResTexture
                       && other.HighResShadows == HighResShadows
                       && other.AmbientOclusion == AmbientOclusion
                       && other.ViewDistance == ViewDistance;
            }
        }

        private Dropdown _dropDown;

        public void OnEnable()
        {
            _dropDown = GetComponent<Dropdown>();
            UpdateCurrentPreset();
            UpdateCurrentLine();
        }

        private void UpdateCurrentPreset()
        {
            var settings = new PresetOption
            {
                HighResTexture = OptionsManager.UseHighResTextures.Value,
                HighResShadows = OptionsManager.UseHighResShadows.Value,
                AmbientOclusion = OptionsManager.AmbientOcclusion.Value,
                ViewDistance = OptionsManager.ViewDistance.Value
            };

            // Checked in Low, Medium, High order. For example, textures on, shadows off, occlusion
            // on and view distance 1 match Medium and select index 1. The same settings with view
            // distance 2 match nothing and select Custom, index 3.
            if (settings.Match(Low))
            {
                _dropDown.value = 0;
            }
            else if (settings.Match(Medium))
            {
                _dropDown.value = 1;
            }
            else if (settings.Match(High))
            {
                _dropDown.value = 2;
            }
            else
            {
                _dropDown.value = 3;
            }
        }

        private void UpdateCurrentLine()
        {
            _dropDown.options[0].text = TextLineLow.Text;
            _dropDown.options[1].text = TextLineMedium.Text;
            _dropDown.options[2].text = TextLineHigh.Text;
            _dropDown.options[3].text = TextLineCustom.Text;
            // The caption is set by hand because the option labels were changed after the value
            // was chosen.
            _dropDown.captionText.text = _dropDown.options[_dropDown.value].text;
        }

        /// <summary>
        /// Choosing Custom writes no settings. UpdateCurrentPreset reselects whichever preset the
        /// current settings match, so Custom stays selected only when they match none.
        /// </summary>
        public void OnValueChanged()
        {
            if (_dropDown.value >= 0)
            {
                if (_dropDown.value == 0)
                {
                    SetPreset(Low);
                }
                else if (_dropDown.value == 1)
                {
                    SetPreset(Medium);
                }
                else if (_dropDown.value == 2)
                {
                    SetPreset(High);
                }
                else if(_dropDown.value == 3)
                {
                    UpdateCurrentPreset();
                }
            }

            UpdateCurrentLine();
        }

        /// <summary>
        /// Writes all four preset-controlled settings and nothing else.
        /// </summary>
        private void SetPreset(PresetOption preset)
        {
            OptionsManager.UseHighResTextures.Value = preset.HighResTexture;
            OptionsManager.UseHighResShadows.Value = preset.HighResShadows;
            OptionsManager.AmbientOcclusion.Value = preset.AmbientOclusion;
            OptionsManager.ViewDistance.Value = preset.ViewDistance;
        }
    }
}
