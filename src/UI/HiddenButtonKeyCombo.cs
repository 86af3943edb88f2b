/*
 * Keeps a developer-only button hidden except while ShowButton, F8 by default, is held. Outside
 * developer builds, OnEnable disables this component, the Button and the first child for good.
 * Otherwise Update switches them on and off each frame to follow the key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HiddenButtonKeyCombo : MonoBehaviour
    {
        public KeyCode ShowButton = KeyCode.F8;

        private Button _button;
        private GameObject _child;

        public void OnEnable()
        {
            _button = GetComponent<Button>();
            _child = transform.GetChild(0).gameObject;
            if (!Build.Developer.IsDeveloper)
            {
                enabled = false;
                _button.enabled = false;
                _child.SetActive(false);
            }
        }

        public void Update()
        {
            var active = Input.GetKey(ShowButton);
            _button.enabled = active;
            _child.SetActive(active);
        }
    }
}
