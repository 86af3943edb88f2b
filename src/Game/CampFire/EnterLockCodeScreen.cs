/*
 * Lets the player enter a numeric code of Size digits, either by typing digits on the keyboard or
 * through per-digit up and down calls, and shows each digit in TextNumbers. Every change re-checks
 * the digits against CorrectNumbers. On a match, Update tells the NewGateLock on GateLock, plays
 * the unlock sound and deactivates the screen.
 */
using System;
using System.Collections.Generic;
using Fabric;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Game.CampFire
{
    public class EnterLockCodeScreen : MonoBehaviour
    {
        /// <summary>
        /// Must be set before a correct code is entered, because Update reads its NewGateLock
        /// component.
        /// </summary>
        public GameObject GateLock { get; set; }
        public SoundEvent ClickSoundEvent;
        public SoundEvent UnlockSoundEvent;

        public int Size = 4;
        public List<Text> TextNumbers;
        public int[] CorrectNumbers;

        private int[] _currentNumbers;

        void Awake()
        {
            // The array is allocated once from Size, so later changes to Size are not reflected
            // here. TextNumbers and CorrectNumbers each need at least Size entries.
            _currentNumbers = new int[Size];
        }

        void Update()
        {
            if (_isCorrectNumber)
            {
                GateLock.GetComponent<NewGateLock>().OnCorrectNumber();
                AudioManager.QueueEvent(UnlockSoundEvent, EventAction.PlaySound);
                Close();
            }
            else
            {
                CheckNumericInput();
            }
        }

        void CheckNumericInput()
        {
            if (Input.anyKeyDown)
            {
                string input = Input.inputString;
                foreach (char c in input)
                {
                    if (c >= '0' && c <= '9')
                    {
                        _currentNumbers[_keyboardOnNumber] = (int)Char.GetNumericValue(c);
                        UpdateText();

                        // Typed digits fill the slots from left to right and wrap back to the
                        // first one: with Size 4, typing "12345" leaves 5,2,3,4.
                        _keyboardOnNumber++;
                        AudioManager.QueueEvent(ClickSoundEvent, EventAction.PlaySound);

                        if (_keyboardOnNumber > Size - 1)
                        {
                            _keyboardOnNumber = 0;
                        }
                    }
                }
            }
        }

        private int _keyboardOnNumber;

        void OnEnable()
        {
            // Only the cursor resets; digits entered earlier stay and are re-checked at once.
            _keyboardOnNumber = 0;
            UpdateText();
        }

        private void UpdateText()
        {
            for (int i = 0; i < Size; i++)
            {
                TextNumbers[i].text = _currentNumbers[i].ToString();
            }

            _isCorrectNumber = IsCorrectNumber();
        }

        private bool _isCorrectNumber;
        private bool IsCorrectNumber()
        {
            bool correctCheck = true;
            for (int i = 0; i < Size; i++)
            {
                if (_currentNumbers[i] != CorrectNumbers[i])
                {
                    correctCheck = false;
                    break;
                }
            }

            return correctCheck;
        }

        void OnValidate()
        {
            if (CorrectNumbers.Length != Size)
            {
                // In the editor this keeps the answer the same length as Size, truncating it or
                // padding it with zeros.
                Array.Resize(ref CorrectNumbers, Size);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void NextNumberOn(int number)
        {
            AudioManager.QueueEvent(ClickSoundEvent, EventAction.PlaySound);
            // Digits wrap in both directions: 9 goes to 0 here, and 0 goes to 9 below.
            _currentNumbers[number]++;

            if (_currentNumbers[number] > 9)
                _currentNumbers[number] = 0;

            UpdateText();
        }

        public void PreviousNumberOn(int number)
        {
            AudioManager.QueueEvent(ClickSoundEvent, EventAction.PlaySound);
            _currentNumbers[number]--;

            if (_currentNumbers[number] < 0)
                _currentNumbers[number] = 9;

            UpdateText();
        }
    }
}
