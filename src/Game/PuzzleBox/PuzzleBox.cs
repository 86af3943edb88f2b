/*
 * Runs a sliding-button grid puzzle: pressing a visible button flips its four orthogonal
 * neighbours, and the puzzle is solved once every visible button is down. OnEnable maps the child
 * buttons onto grid coordinates and records their starting states so ResetPuzzle can restore them.
 * The shared CanPressButton flag is cleared while any button is rotating and set again when a
 * rotation ends, which gates presses, resets and the opening animation. Completion is saved
 * through ISaveble, and exiting a solved puzzle hides the box and triggers a save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Characters.Player.MovementState;
using Director.Inventory;
using Fabric;
using SaveGame;
using Sound;
using UI;
using UnityEngine;

namespace Game.PuzzleBox
{
    public class PuzzleBox : MonoBehaviour, IInteractable, ISaveble
    {
        /// <summary>
        /// Grid width and height. OnEnable reads NumberInX * NumberInY buttons, so BricksParent
        /// needs at least that many PuzzleBoxButton children.
        /// </summary>
        public int NumberInX = 4;
        public int NumberInY = 3;
        public Transform PlayerTarget;
        public GameObject BricksParent;

        public float RotationSpeed = 50f;
        public Vector3 PressedRotationAngles;

        public Animation OpenAnimation;

        public SoundEvent ButtonClickSound;
        public SoundEvent OpenSound;

        private List<PuzzleBoxButton> _buttons;
        /// <summary>
        /// Pressed state of each button as set up in OnEnable, stored in the same row-major order
        /// as _buttons; ResetPuzzle restores these values.
        /// </summary>
        private List<bool> _buttonSwitches;
        private Collider _collider;

        public bool CanPressButton { get; set; }
        public bool IsDone { get; private set; }

        private void OnEnable()
        {
            _collider = GetComponent<Collider>();
            // The child order is taken as row-major: for a 4x3 grid, the first four children form
            // row 0, the next four form row 1, and so on.
            _buttons = BricksParent.GetComponentsInChildren<PuzzleBoxButton>().ToList();
            _buttonSwitches = new List<bool>(_buttons.Count);
            for (int y = 0; y < NumberInY; y++)
            {
                for (int x = 0; x < NumberInX; x++)
                {
                    PuzzleBoxButton button = _buttons[GetIndex(x, y)];
                    button.IndexX = x;
                    button.IndexY = y;
                    button.CanSwitch = true;
                    // SwitchButtonDown clears CanPressButton and starts a rotation, which is why
                    // the flag is set to true again after the loop.
                    if (button.StartAsPressed) button.SwitchButtonDown();
                    
                    _buttonSwitches.Add(button.IsPressedDown);
                }
            }
            
            CanPressButton = true;
        }

        /// <summary>
        /// Row-major index: (2, 1) on a 4-wide grid gives 1 * 4 + 2 = 6.
        /// </summary>
        private int GetIndex(int indexX, int indexY)
        {
            return indexY * NumberInX + indexX;
        }

        /// <summary>
        /// Interaction is open only with empty hands and only until the puzzle is solved.
        /// </summary>
        public bool CanInteract(ItemData item)
        {
            return item == null && !IsDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                PlayerCamera.Instance.SetMovementState( PlayerMovementState.MovementState.PuzzleBox, this);
            }

            // Returns true even when the hands are not empty or the puzzle is done, in which case
            // nothing happens.
            return true;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        /// <summary>
        /// Presses are ignored while any button is still rotating. The pressed button itself is not
        /// flipped, only its neighbours.
        /// </summary>
        public void PressButton(PuzzleBoxButton puzzleBoxButton)
        {
            if (CanPressButton)
            {
                AudioManager.QueueEvent(ButtonClickSound, EventAction.PlaySound, puzzleBoxButton.gameObject);
                
                int indexX = puzzleBoxButton.IndexX;
                int indexY = puzzleBoxButton.IndexY;

                // On the 4x3 grid, pressing (0, 0) flips (1, 0) and (0, 1); IndexExists rejects
                // (-1, 0) and (0, -1).
                SwitchButtonIfExists(indexX + 1, indexY);
                SwitchButtonIfExists(indexX - 1, indexY);
                SwitchButtonIfExists(indexX, indexY + 1);
                SwitchButtonIfExists(indexX, indexY - 1);
            
                if (CheckIfPuzzleIsDone())
                {
                    // The check runs right after the flips start, so CompletePuzzle has to wait
                    // for them to finish.
                    StartCoroutine(CompletePuzzle());
                }
            }
        }

        private IEnumerator CompletePuzzle()
        {
            IsDone = true;
            // Stops the player leaving the puzzle view while the box opens.
            PlayerCamera.Instance.PlayerPuzzleBoxMovement.CanExit = false;
            
            foreach (PuzzleBoxButton puzzleBoxButton in _buttons)
            {
                puzzleBoxButton.CanSwitch = false;
            }

            // Waits until a button rotation resets CanPressButton to true, so the opening plays
            // after the final flip animation.
            while (!CanPressButton)
            {
                yield return null;
            }
            
            OpenAnimation.Play();
            AudioManager.QueueEvent(OpenSound, EventAction.PlaySound, OpenAnimation.gameObject);
        }

        /// <summary>
        /// Invisible buttons never count against completion, whatever their state.
        /// </summary>
        private bool CheckIfPuzzleIsDone()
        {
            foreach (PuzzleBoxButton puzzleBoxButton in _buttons)
            {
                if (!puzzleBoxButton.IsPressedDown && !puzzleBoxButton.Invisible)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Out-of-range coordinates are silently skipped, so edge and corner buttons flip fewer
        /// neighbours.
        /// </summary>
        private void SwitchButtonIfExists(int indexX, int indexY)
        {
            if (IndexExists(indexX, indexY))
            {
                PuzzleBoxButton puzzleBoxButton = _buttons[GetIndex(indexX, indexY)];
                if (puzzleBoxButton.IsPressedDown)
                {
                    puzzleBoxButton.SwitchButtonUp();
                }
                else
                {
                    puzzleBoxButton.SwitchButtonDown();
                }
              
            }
        }

        private bool IndexExists(int indexX, int indexY)
        {
            return indexX < NumberInX && indexX >= 0 && indexY < NumberInY && indexY >= 0;
        }
        
        /// <summary>
        /// The box's collider stays disabled while the puzzle is in use; OnPuzzleExit turns it back
        /// on only if the puzzle is unsolved.
        /// </summary>
        public void OnPuzzleStart()
        {
            CanPressButton = true;
            _collider.enabled = false;
        }

        public void OnPuzzleExit()
        {
            if (!IsDone)
            {
                _collider.enabled = true;
            }
            else
            {
                // A solved box is deactivated and the game is saved so that completion persists.
                gameObject.SetActive(false);
                SaveGameManager.SaveGame(string.Empty);
            }
            
           
        }

        /// <summary>
        /// Does nothing while a rotation is running. At most one click plays, triggered by the
        /// first button found pressed; SwitchTo leaves buttons that already match their starting
        /// state untouched.
        /// </summary>
        public void ResetPuzzle()
        {
            if (CanPressButton)
            {
                bool playedAudio = false;
                for (int i = 0; i < _buttons.Count; i++)
                {
                    if (!playedAudio && _buttons[i].IsPressedDown)
                    {
                        AudioManager.QueueEvent(ButtonClickSound, EventAction.PlaySound, gameObject);
                        playedAudio = true;
                    }

                    _buttons[i].SwitchTo(_buttonSwitches[i]);
                }   
            }
           
        }

        public void Save(SaveData saveData)
        {
            // Only completion is saved, not the individual button states.
            saveData.Put("PuzzleBox_IsDone", IsDone);   
        }

        public void Load(SaveData saveData)
        {
            // If the key is absent, the current IsDone value is kept.
            IsDone = saveData.GetBool("PuzzleBox_IsDone", IsDone);
            if (IsDone)
            {
                // A loaded solved puzzle shows every button pressed, invisible ones included.
                for (int i = 0; i < _buttons.Count; i++)
                {
                    _buttons[i].SwitchTo(true);
                }   
            }

          
        }
    }
}
