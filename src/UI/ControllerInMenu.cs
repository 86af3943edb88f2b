/*
 * Switches an in-game menu between controller and mouse navigation, driven by the _isEnabled flag.
 * Enabling, a controller connecting, RegainFocus on an active object, or UI input while the cursor
 * shows each set the flag. The next Update then runs CheckController once and clears the flag. In
 * controller mode, the ControllerBack button invokes ReturnButton's click when that button is
 * active and interactable.
 */
namespace UI {
    using Rewired;
    using UnityEngine;
    using UnityEngine.UI;

    public class ControllerInMenu : MonoBehaviour {
        public GraphicRaycaster GraphicRaycaster;
        public Button FirstButton;
        public Button ReturnButton;

        private Vector3 _previousMousePosition;
        private bool _visibleMouse;
        private bool _hasController;
        private bool _isEnabled;

        private const float MinMouseMovement = 0.5f;

        void Start() {
        }

        private void OnEnable() {
            _isEnabled = true;
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        private void OnDisable() {
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        }

        public void CheckController() {
            if (Game.LRInput.HasController()) {
                if (Input.mousePresent) {
                    Cursor.visible = false;
                    _previousMousePosition = Input.mousePosition;
                }

                GraphicRaycaster.enabled = false;
                var eventSystemGameObject = GameObject.Find("/EventSystem");
                if (eventSystemGameObject) {
                    var eventSystem = eventSystemGameObject.GetComponent<UnityEngine.EventSystems.EventSystem>();

                    if (eventSystem) {
                        eventSystem.SetSelectedGameObject(null);
                    }
                }

                // FirstButton is selected only if it is set, active in the hierarchy and
                // interactable; otherwise nothing is selected.
                if (FirstButton != null && FirstButton.gameObject.activeInHierarchy && FirstButton.interactable) {
                    FirstButton.Select();
                }

                _visibleMouse = false;
                _hasController = true;
            } else {
                _hasController = false;
                GraphicRaycaster.enabled = true;
            }
        }

        /// <summary>
        /// The flag is set only while this object is active in the hierarchy, since Update does not
        /// run on an inactive object.
        /// </summary>
        public void RegainFocus() {
            if (gameObject.activeInHierarchy) {
                _isEnabled = true;
            }
        }

        private void Update() {
            if (_isEnabled) {
                CheckController();
                _isEnabled = false;
            } else if (_hasController) {
                if (_visibleMouse) {
                    if (Mathf.Abs(Game.LRInput.GetAxis("UIHorizontal")) > 0.0001f ||
                        Mathf.Abs(Game.LRInput.GetAxis("UIVertical")) > 0.0001f ||
                        Game.LRInput.GetButtonUp("UIInteract")) {
                        _isEnabled = true;
                    }
                } else if (Vector3.Distance(Input.mousePosition, _previousMousePosition) > MinMouseMovement) {
                    Cursor.visible = true;
                    _visibleMouse = true;

                    GameObject eventSystemGameObject = GameObject.Find("/EventSystem");
                    UnityEngine.EventSystems.EventSystem eventSystem = eventSystemGameObject.GetComponent<UnityEngine.EventSystems.EventSystem>();
                    eventSystem.SetSelectedGameObject(null);
                    GraphicRaycaster.enabled = true;
                }

                // The back button is read whenever the last check found a controller, whether or
                // not the cursor is showing.
                if (Game.LRInput.GetButtonUp("ControllerBack") && ReturnButton != null &&
                    ReturnButton.gameObject.activeInHierarchy && ReturnButton.interactable) {
                    ReturnButton.onClick.Invoke();
                }
            }
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
            _isEnabled = true;
        }

        /// <summary>
        /// Any disconnect shows the cursor and clears the selection, even if another controller is
        /// still connected. _hasController keeps its value, so later UI input still leads to a new
        /// check.
        /// </summary>
        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
            Cursor.visible = true;
            _visibleMouse = true;

            GameObject eventSystemGameObject = GameObject.Find("/EventSystem");
            UnityEngine.EventSystems.EventSystem eventSystem =
                eventSystemGameObject.GetComponent<UnityEngine.EventSystems.EventSystem>();
            eventSystem.SetSelectedGameObject(null);
            GraphicRaycaster.enabled = true;
        }
    }
}
