/*
 * Binds a Slider to an integer option. OnEnable copies the option's Min, Max and current value
 * into a whole-number slider, and OnValueChanged writes the slider value back as an int.
 */
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    public class OptionIntSlider : MonoBehaviour
    {
        public OptionsManager.Options Option;
        private CachedIntField _sliderValue;
        private Slider _slider;

        public void OnEnable()
        {
            _sliderValue = OptionsManager.GetIntField(Option);
            _slider = GetComponent<Slider>();
            _slider.minValue = _sliderValue.Min;
            _slider.maxValue = _sliderValue.Max;
            // The range is set before the value so the value is clamped against the option's
            // range, not the slider's old one.
            _slider.value = _sliderValue.Value;
            _slider.wholeNumbers = true;
        }

        public void OnValueChanged()
        {
            _sliderValue.Value = (int) _slider.value;
        }
    }
}
