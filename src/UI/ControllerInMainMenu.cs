/*
 * Switches the main menu between controller and mouse navigation. After enabling, it waits
 * FramesBeforeUpdate frames and then checks once. With a controller, it hides the cursor, turns
 * off UI raycasts, and selects Continue if that is interactable, otherwise Start. Without one,
 * raycasts stay on. In controller mode, moving the mouse more than MinMouseMovement shows the
 * cursor and clears the selection, and UI stick or interact input after that asks for a new check.
 * A connect event also asks for a check, and a disconnect that leaves no controller returns to
 * mouse mode.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ControllerInMainMenu : MonoBehaviour
    {
        public int                FramesBeforeUpdate = 2;
        public GraphicRaycaster GraphicRaycaster;
        public Button ContinueButton;
        public Button StartButton;

        private Vector3   _previousMousePosition;
        private bool      _visibleMouse;
        private bool      _hasController;
        /// <summary>
        /// Counts down to 0, runs CheckController on the frame it reaches 0, then stays at -1;
        /// setting it to 0 elsewhere asks for a check on the next Update. With FramesBeforeUpdate
        /// 2, the check runs on the third Update after enabling.
        /// </summary>
        private int       _framesBeforeCheck;

        private const float MinMouseMovement = 0.5f;

        void Start()
        {
        }

        private void OnEnable()
        {
            _framesBeforeCheck = FramesBeforeUpdate;

            ReInput.ControllerConnectedEvent    += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        private void OnDisable()
        {
            ReInput.ControllerConnectedEvent    -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        }

        private void CheckController()
        {
            if (Game.LRInput.HasController())
            {
                if (Input.mousePresent)
                {
                    Cursor.visible     = false;
                    // Mouse movement is measured from where the mouse was when controller mode
                    // began.
                    _previousMousePosition = Input.mousePosition;
                }

                GraphicRaycaster.enabled = false;
                var eventSystemGameObject = GameObject.Find("/EventSystem");
                if (eventSystemGameObject)
                {
                    var eventSystem = eventSystemGameObject.GetComponent<UnityEngine.EventSystems.EventSystem>();

                    if (eventSystem) {
                        eventSystem.SetSelectedGameObject(null);
                    }
                }

                if (ContinueButton.IsInteractable()) {
                    ContinueButton.Select();
                }
                else {
                    StartButton.Select();
                }

                _visibleMouse = false;
                _hasController           = true;
            }
            else
            {
                _hasController = false;
                GraphicRaycaster.enabled   = true;
            }
        }

        private void Update()
        {
            if (_framesBeforeCheck > 0) {
                _framesBeforeCheck--;
            }
            else if (_framesBeforeCheck == 0) {
                _framesBeforeCheck = -1;
                CheckController();
            }
            else if (_hasController)
            {
                if (_visibleMouse)
                {
                    if (Mathf.Abs(Game.LRInput.GetAxis("UIHorizontal")) > 0.0001f ||
                        Mathf.Abs(Game.LRInput.GetAxis("UIVertical")) > 0.0001f ||
                        Game.LRInput.GetButtonUp("UIInteract")) {
                        _framesBeforeCheck = 0;
                        // Returning here skips the mouse test for this frame. The next Update's
                        // check returns to controller mode if a controller is still connected.
                        return;
                    }
                }

                if (!_visibleMouse && Vector3.Distance(Input.mousePosition, _previousMousePosition) > MinMouseMovement) {
                    Cursor.visible = true;
                    _visibleMouse        = true;

                    GameObject eventSystemGameObject = GameObject.Find("/EventSystem");
                    UnityEngine.EventSystems.EventSystem eventSystem = eventSystemGameObject.GetComponent<UnityEngine.EventSystems.EventSystem>();
                    eventSystem.SetSelectedGameObject(null);
                    GraphicRaycaster.enabled = true;
                }
            }
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            _framesBeforeCheck = 0;
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            if (!Game.LRInput.HasController())
            {
                Cursor.visible = true;
                _visibleMouse        = true;

                GameObject eventSystemGameObject = GameObject.Find("/EventSystem");
                UnityEngine.EventSystems.EventSystem eventSystem = eventSystemGameObject.GetComponent<UnityEngine.EventSystems.EventSystem>();
                eventSystem.SetSelectedGameObject(null);
                GraphicRaycaster.enabled = true;
            }
        }
    }
}
