/*
 * Shows up to six dialog choices and turns keyboard keys, a controller pick or a timeout into a
 * chosen index. The owner calls SetDialogOption to fill the lines, then calls CheckClose each
 * frame until it returns something other than -1. CheckClose also stamps the time that Update
 * watches, so the panel hides itself if polling stops for over a second. With a controller
 * present, Update highlights the first option a few frames after the panel opens or a controller
 * connects, and ChooseOption records the controller's pick for CheckClose to return. Rewired
 * connect and disconnect events are subscribed only while the panel is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;
using Director.Manuscript.Actions;

namespace Game.Dialog
{
    public class DialogInput : MonoBehaviour
    {
        public Text[] OptionText;
        public Image ProgressImage;
        /// <summary>
        /// Seconds before a default option is picked, and the time over which the progress bar
        /// fills.
        /// </summary>
        public float MaxOptionTime = 12f;

        private DefaultConversationOption _defaultConversation;
        private string[] _optionLines;
        private float _startTime;
        private float _timeLastUpdate;
        /// <summary>
        /// -1 means the controller has not picked yet.
        /// </summary>
        private int _controllerChosenOption;
        /// <summary>
        /// Counts down frames before the first option is highlighted, then rests at -1 so the
        /// highlight runs once per countdown.
        /// </summary>
        private int _framesBeforeControllerSelect;

        private const int ControllerFramesBeforeSelect = 5;

        public void Update()
        {
            // Polling has stopped: CheckClose has not run for more than a second.
            if (_timeLastUpdate + 1.0f < Time.time)
            {
                gameObject.SetActive(false);
            }

            if (LRInput.HasController())
            {
                if (_framesBeforeControllerSelect > 0)
                {
                    _framesBeforeControllerSelect--;
                }
                else if (_framesBeforeControllerSelect == 0)
                {
                    // Selects the Text object of the first non-empty line; SetDialogOption must
                    // already have filled _optionLines.
                    for (int i = 0; i < _optionLines.Length; i++)
                    {
                        if (_optionLines[i].Length > 0)
                        {
                            GameObject eventSystemObject = GameObject.Find("/EventSystem");
                            if (eventSystemObject)
                            {
                                EventSystem eventSystem = eventSystemObject.GetComponent<EventSystem>();
                                if (eventSystem)
                                {
                                    eventSystem.SetSelectedGameObject(OptionText[i].gameObject);
                                }
                            }
                            break;
                        }

                    }
                    
                    Cursor.visible = false;
                    // Drops to -1 so neither branch runs again until OnEnable or a controller
                    // connect resets the count.
                    _framesBeforeControllerSelect--;
                }
            }
        }

        private void OnEnable()
        {
            _controllerChosenOption = -1;
            _timeLastUpdate = Time.time;
            _framesBeforeControllerSelect = ControllerFramesBeforeSelect;
            if (LRInput.HasController())
            {
                GameObject eventSystemObject = GameObject.Find("/EventSystem");
                if (eventSystemObject)
                {
                    EventSystem eventSystem = eventSystemObject.GetComponent<EventSystem>();
                    if (eventSystem)
                    {
                        // Clears any old selection so nothing is highlighted until the countdown
                        // ends.
                        eventSystem.SetSelectedGameObject(null);
                    }
                }
            }

            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        }

        private void OnDisable()
        {
            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        }
        
        /// <summary>
        /// Option strings must not be null. Slots 1 to 3 get their number as a prefix and slots 4
        /// to 6 as a suffix: "Yes" in slot 1 shows as "1 - Yes", in slot 4 as "Yes - 4". An empty
        /// option leaves an empty line and a hidden Text, and lines past the end of OptionText are
        /// not shown.
        /// </summary>
        public void SetDialogOption(string option1, string option2, string option3, string option4, string option5, string option6, DefaultConversationOption defaultConversation)
        {
            _defaultConversation = defaultConversation;
            _optionLines = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            if (option1.Length > 0)
            {
                _optionLines[0] = "1 - " + option1;
            }
            if (option2.Length > 0)
            {
                _optionLines[1] = "2 - " + option2;
            }
            if (option3.Length > 0)
            {
                _optionLines[2] = "3 - " + option3;
            }
            if (option4.Length > 0)
            {
                _optionLines[3] = option4 + " - 4";
            }
            if (option5.Length > 0)
            {
                _optionLines[4] = option5 + " - 5";
            }
            if (option6.Length > 0)
            {
                _optionLines[5] = option6 + " - 6";
            }

            for(int i = 0; i < _optionLines.Length; i++)
            {
                if(i < OptionText.Length)
                {
                    Text text = OptionText[i];
                    text.text = _optionLines[i];
                    text.gameObject.SetActive(text.text.Length > 0);
                }
            }
            
            // Restarts the default-option timer and empties the progress bar.
            _startTime = Time.time;
            ProgressImage.fillAmount = 0.0f;
        }

        public int CheckClose()
        {
            _timeLastUpdate = Time.time;
            if(_defaultConversation != DefaultConversationOption.None)
            {
                // Fraction of the timeout used so far: after 6 of 12 seconds this is 0.5.
                ProgressImage.fillAmount = (Time.time - _startTime) / MaxOptionTime;
            }

            int optionChosen = -1;
            // Keys are checked in order from 1 to 6, and the first key pressed whose line is
            // non-empty wins; a key for an empty line is ignored.
            if (Input.GetKeyDown(KeyCode.Alpha1) && _optionLines[0].Length != 0)
            {
                optionChosen = 0;
            }
            else if(Input.GetKeyDown(KeyCode.Alpha2) && _optionLines[1].Length != 0)
            {
                optionChosen = 1;
            }
            else if(Input.GetKeyDown(KeyCode.Alpha3) && _optionLines[2].Length != 0)
            {
                optionChosen = 2;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4) && _optionLines[3].Length != 0)
            {
                optionChosen = 3;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5) && _optionLines[4].Length != 0)
            {
                optionChosen = 4;
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6) && _optionLines[5].Length != 0)
            {
                optionChosen = 5;
            }
            else if (_defaultConversation != DefaultConversationOption.None && _startTime + MaxOptionTime < Time.time)
            {
                if (_defaultConversation == DefaultConversationOption.TopRight)
                {
                    optionChosen = 0;
                }
                else if (_defaultConversation == DefaultConversationOption.BottomRight)
                {
                    optionChosen = 2;
                }
                else
                {
                    optionChosen = 1;
                }

                if(String.IsNullOrEmpty(_optionLines[optionChosen]))
                {
                    optionChosen = -1;
                }
            }

            // Check if controller has chosen an option
            if (optionChosen == -1 && LRInput.HasController() && _controllerChosenOption != -1)
            {
                optionChosen = _controllerChosenOption;
            }

            if(optionChosen != -1)
            {
                // Hiding the panel also runs OnDisable, which removes the Rewired handlers.
                gameObject.SetActive(false);
            }
            return optionChosen;
        }

        /// <summary>
        /// Ignored when no controller is connected; the pick lasts until OnEnable resets it.
        /// </summary>
        public void ChooseOption(int number)
        {
            if (LRInput.HasController())
            {
                _controllerChosenOption = number;
            }
        }

        private void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            // Restarts the countdown so the first option is highlighted again for the new
            // controller.
            _framesBeforeControllerSelect = ControllerFramesBeforeSelect;
        }

        private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            // The selection is cleared only when the last controller is gone.
            if (!LRInput.HasController())
            {
                GameObject eventSystemObject = GameObject.Find("/EventSystem");
                eventSystemObject.GetComponent<EventSystem>().SetSelectedGameObject(null);
            }
        }
    }
}
