/*
 * Lists every display as "#index" in a Dropdown, selects the stored current display, and applies a
 * new choice through OptionsManager.SetDisplay. Update rebuilds the list whenever the last active
 * display found differs from Display.main. _lastValue stops a repeated selection from applying the
 * same display again.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    public class OptionSelectScreen : MonoBehaviour
    {
        private Dropdown _dropdown;
        private int _lastValue;
        /// <summary>
        /// The last display in the list reported active during RefreshList; Update compares it by
        /// reference with Display.main each frame.
        /// </summary>
        private Display _lastActive;

        public void OnEnable()
        {
            _dropdown = GetComponent<Dropdown>();
            RefreshList();
        }

        private void RefreshList()
        {
            _dropdown.ClearOptions();
            var displays = new List<string>();
            for (var i = 0; i < Display.displays.Length; i++)
            {
                var d = Display.displays[i];
                if (d.active)
                {
                    _lastActive = d;
                }
                displays.Add($"#{i}");
            }
            _dropdown.AddOptions(displays);
            _dropdown.value = OptionsManager.CurrentDisplay;
            if (displays.Count < 2)
            {
                _dropdown.interactable = false;
            }

            _lastValue = _dropdown.value;
        }

        public void Update()
        {
            if (ReferenceEquals(_lastActive, Display.main) == false)
            {
                RefreshList();
            }
        }

        public void OnValueChanged()
        {
            // The length check skips an index beyond the current display count, for example index
            // 2 when only two displays remain.
            if (_dropdown.value != _lastValue && _dropdown.value < Display.displays.Length)
            {
                _lastValue = _dropdown.value;
                OptionsManager.SetDisplay(_dropdown.value);
            }
        }
    }
}
