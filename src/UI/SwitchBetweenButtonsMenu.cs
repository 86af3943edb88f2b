/*
 * Moves focus through a list of Buttons using the forward/back axis of PlayerCamera's movement
 * direction. After each step it selects the new button and then blocks further steps for
 * InputInterval seconds through a coroutine. Enabling the object resets focus to the first button.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SwitchBetweenButtonsMenu : MonoBehaviour
    {
        //Fields
        private int _currentButton;

        /// <summary>
        /// Cleared on each step and set again by WaitForInput, so holding the stick steps once per
        /// interval.
        /// </summary>
        private bool _canSwitch;

        public List<Button> Buttons;

        public bool Loop = true;

        public float InputInterval = 0.5f;

        //Methods

        private void OnEnable()
        {
            _canSwitch = true;
            _currentButton = 0;
            // Buttons needs at least one entry, because the first one is selected on enable.
            Buttons[_currentButton].Select();
        }

        private void Update()
        {
            if (_canSwitch)
            {
                Vector3 movementDirection = PlayerCamera.Instance.GetMovementDirection();

                // Positive z moves to the previous button and negative z to the next; the 0.001
                // margin ignores an axis at rest.
                if (movementDirection.z > 0.001f)
                {
                    _canSwitch = false;
                    SetPreviousButton();
                    Buttons[_currentButton].Select();
                    StartCoroutine(WaitForInput());
                }
                else if (movementDirection.z < -0.001f)
                {
                    _canSwitch = false;
                    SetNextButton();
                    Buttons[_currentButton].Select();
                    StartCoroutine(WaitForInput());
                }
            }
        }

        /// <summary>
        /// Past the end, Loop wraps to 0; otherwise the step is undone so the last button stays
        /// selected. Example: with 3 buttons at index 2, the result is 0, or 2 without Loop.
        /// </summary>
        private void SetNextButton()
        {
            _currentButton++;
            if (_currentButton >= Buttons.Count)
            {
                if (Loop)
                {
                    _currentButton = 0;
                }
                else
                {
                    _currentButton--;
                }
            }
        }

        /// <summary>
        /// Mirrors SetNextButton at the start of the list: index 0 wraps to the last button, or
        /// stays at 0 without Loop.
        /// </summary>
        private void SetPreviousButton()
        {
            _currentButton--;
            if (_currentButton < 0)
            {
                if (Loop)
                {
                    _currentButton = Buttons.Count - 1;
                }
                else
                {
                    _currentButton++;
                }
            }
        }

        private IEnumerator WaitForInput()
        {
            _canSwitch = false;
            yield return new WaitForSeconds(InputInterval);
            _canSwitch = true;
        }
    }
}
