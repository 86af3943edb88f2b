/*
 * Shows this object's Image only while a controller is connected. It checks once on enable and
 * again on each Rewired connect or disconnect event for as long as it stays enabled.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ControllerHelpButton : MonoBehaviour
    {
        private void OnEnable()
        {
            UpdateImage();

            ReInput.ControllerConnectedEvent    += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        private void OnDisable()
        {
            // Unsubscribing here stops the static Rewired events from calling into a disabled or
            // destroyed component.
            ReInput.ControllerConnectedEvent    -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        }

        private void UpdateImage()
        {
            GetComponent<Image>().enabled = Game.LRInput.HasController();
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            UpdateImage();
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
			UpdateImage();
        }
    }
}
