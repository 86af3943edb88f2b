/*
 * Shows the controller icon for the action named in Action. With a controller present, the sprite
 * whose ControllerButtonType matches the button assigned to Action goes on the Image. If no sprite
 * matches, the Image is hidden and a child Text can show the unmatched button name in brackets.
 * The check runs on enable and again on each Rewired controller connect or disconnect. The
 * handlers are subscribed in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections.Generic;
using Game;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MultipleControllerHelpButton : MonoBehaviour
    {
        [Serializable]
        public class ControllerImage
        {
            public Sprite Image;
            public LRInput.ControllerButtonType Button;
        }

        /// <summary>
        /// HelpTextScreen sets this, then deactivates and reactivates the object, so OnEnable
        /// rechecks with the new action.
        /// </summary>
        public string Action;
        public List<ControllerImage> ControllerImages;

        private void OnEnable()
        {
            CheckController();
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        private void OnDisable()
        {
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;

        }

        private void CheckController()
        {
            if (LRInput.HasController())
            {
                string unknownButtonName = string.Empty;
                var image = GetComponent<Image>();
                var text = GetComponentInChildren<Text>();
                // The lookup runs inside the predicate, once per element until a match is found,
                // so unknownButtonName holds the value from the last call. With an empty
                // ControllerImages list it is never called and the name stays empty.
                var key = ControllerImages.Find(c => c.Button == LRInput.GetAssignControllerButtonTo(Action, out unknownButtonName));
                if (key != null)
                {
                    image.sprite = key.Image;
                    image.enabled = true;
                    if (text != null)
                    {
                        text.enabled = false;
                    }
                }
                else
                {
                    image.enabled = false;
                    // The Text is shown only when a non-empty name came back; otherwise it is left
                    // as it was.
                    if (unknownButtonName.Length > 0 && text != null)
                    {
                        text.enabled = true;
                        text.text = "[" + unknownButtonName + "]";
                    }
                }
            }
            else
            {
                // Without a controller, only the Image is hidden; the Text is left unchanged.
                GetComponent<Image>().enabled = false;
            }
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            CheckController();
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            CheckController();
        }
    }
}
