/*
 * Binds a Slider to a float option. OnEnable loads the option's Min, Max and value into the
 * slider, and OnValueChanged writes the slider's value back to the cached field.
 */
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    public class OptionSlider : MonoBehaviour
    {
        public OptionsManager.Options Option;
        private CachedFloatField _sliderValue;
        private Slider _slider;

        public void OnEnable()
        {
            _sliderValue = OptionsManager.GetFloatField(Option);
            _slider = GetComponent<Slider>();
            _slider.minValue = _sliderValue.Min;
            _slider.maxValue = _sliderValue.Max;
            // The value is assigned after Min and Max so the slider clamps it against the option's
            // own range.
            _slider.value = _sliderValue.Value;
        }

        public void OnValueChanged()
        {
            _sliderValue.Value = _slider.value;
        }
    }
}
