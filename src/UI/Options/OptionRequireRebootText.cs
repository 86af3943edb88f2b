/*
 * Shows its Text only if OptionsManager reports that a reboot is required. This is checked once in
 * Start, after OnEnable has fetched the Text.
 */
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    public class OptionRequireRebootText : MonoBehaviour
    {
        private Text _text;

        public void OnEnable()
        {
            _text = GetComponent<Text>();
        }

        public void Start()
        {
            RefreshVisibility();
        }

        private void RefreshVisibility()
        {
            _text.enabled = OptionsManager.RequireReboot();
        }
    }
}
