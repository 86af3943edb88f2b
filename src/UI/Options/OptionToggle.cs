/*
 * Binds a Toggle to a boolean option, loading the stored value into isOn when enabled and writing
 * isOn back whenever OnChange is invoked.
 */
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    public class OptionToggle : MonoBehaviour
    {
        public OptionsManager.Options Option;
        private CachedBoolField _boolValue;
        private Toggle _toggle;

        public void OnEnable()
        {
            _boolValue = OptionsManager.GetBoolField(Option);
            _toggle = GetComponent<Toggle>();
            _toggle.isOn = _boolValue.Value;
        }

        public void OnChange()
        {
            _boolValue.Value = _toggle.isOn;
        }
    }
}
