/*
 * Shows on-screen help lines that pair each instruction with its assigned input for whatever
 * interactions are currently active. Callers switch a category on or off through the static
 * SetText, which reaches the instance stored in Start. Each category's lines are merged into or
 * removed from a shared current list. UpdateLines then hides every Text and controller-button slot
 * and re-shows one per current entry, in list order. Start must run before SetText, because
 * _instance, _helpTexts and _controllerButtons are assigned there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Director.Story;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI
{
    public class HelpTextScreen : MonoBehaviour
    {
        /// <summary>
        /// Parent whose child Text components are the help-text slots; each current instruction
        /// uses the slot at its own index.
        /// </summary>
        public GameObject TextParent;

        /// <summary>
        /// Per-category instruction lists; SetText picks one by ScreenHelpTextType.
        /// </summary>
        public List<InstructionAndButton> CogInstructions, CogPlaceInstructions, PipeInstructions,
            PipePlaceInstructions, CanonInstructions, PuzzleModeInstructions, PickupablesInstructions,
            PlankInstructions, PuzzleBoxInstructions;

        /// <summary>
        /// Instructions shown now, in the order they were added. An entry's index selects both its
        /// Text slot and its controller-button slot. The capacity 6 only presizes the list.
        /// </summary>
        private readonly List<InstructionAndButton> _currentInstructions = new List<InstructionAndButton>(6);
        private List<Text> _helpTexts;

        /// <summary>
        /// Assigned in Start. Every static SetText call goes to the instance that started last.
        /// </summary>
        private static HelpTextScreen _instance;

        /// <summary>
        /// Controller-icon slots, matched by index with _helpTexts.
        /// </summary>
        private List<MultipleControllerHelpButton>  _controllerButtons;

        public enum ScreenHelpTextType
        {
            CogPuzzle,
            CogPlace,
            PipePuzzle,
            PipePlace,
            CanonPuzzle,
            PuzzleMode,
            Pickupable,
            Plank,
            PuzzleBox
        }

        /// <summary>
        /// Pairs an input action name with the story line whose Text is displayed. The action name
        /// is used both to look up the assigned key text and to set a controller button's Action.
        /// </summary>
        [Serializable]
        public class InstructionAndButton
        {
            public string ButtonName;
            public StoryLine InstructionLine;
        }

        /// <summary>
        /// Collects the text and controller-button slots and hides them all, so nothing shows until
        /// SetText adds instructions.
        /// </summary>
        private void Start()
        {
            _instance = this;
            _helpTexts = TextParent.GetComponentsInChildren<Text>().ToList();
            foreach (var helpText in _helpTexts)
            {
                helpText.gameObject.SetActive(false);
            }

            _controllerButtons = GetComponentsInChildren<MultipleControllerHelpButton>().ToList();
            foreach (var controllerButton in _controllerButtons)
            {
                controllerButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// When show is true, the category's lines are merged into the current list; when false,
        /// they are removed. The display is rebuilt either way. An enum value outside the named
        /// cases throws ArgumentOutOfRangeException.
        /// </summary>
        public static void SetText(ScreenHelpTextType type, bool show)
        {
            if (show)
            {
                switch (type)
                {
                    case ScreenHelpTextType.CogPuzzle:
                        _instance.AddLines(_instance.CogInstructions);
                        break;
                    case ScreenHelpTextType.CogPlace:
                        _instance.AddLines(_instance.CogPlaceInstructions);
                        break;
                    case ScreenHelpTextType.PipePuzzle:
                        _instance.AddLines(_instance.PipeInstructions);
                        break;
                    case ScreenHelpTextType.PipePlace:
                        _instance.AddLines(_instance.PipePlaceInstructions);
                        break;
                    case ScreenHelpTextType.CanonPuzzle:
                        _instance.AddLines(_instance.CanonInstructions);
                        break;
                    case ScreenHelpTextType.PuzzleMode:
                        _instance.AddLines(_instance.PuzzleModeInstructions);
                        break;
                    case ScreenHelpTextType.Pickupable:
                        _instance.AddLines(_instance.PickupablesInstructions);
                        break;
                    case ScreenHelpTextType.Plank:
                        _instance.AddLines(_instance.PlankInstructions);
                        break;
                    case ScreenHelpTextType.PuzzleBox:
                        _instance.AddLines(_instance.PuzzleBoxInstructions);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
            else
            {
                switch (type)
                {
                    case ScreenHelpTextType.CogPuzzle:
                        _instance.RemoveLines(_instance.CogInstructions);
                        break;
                    case ScreenHelpTextType.CogPlace:
                        _instance.RemoveLines(_instance.CogPlaceInstructions);
                        break;
                    case ScreenHelpTextType.PipePuzzle:
                        _instance.RemoveLines(_instance.PipeInstructions);
                        break;
                    case ScreenHelpTextType.PipePlace:
                        _instance.RemoveLines(_instance.PipePlaceInstructions);
                        break;
                    case ScreenHelpTextType.CanonPuzzle:
                        _instance.RemoveLines(_instance.CanonInstructions);
                        break;
                    case ScreenHelpTextType.PuzzleMode:
                        _instance.RemoveLines(_instance.PuzzleModeInstructions);
                        break;
                    case ScreenHelpTextType.Pickupable:
                        _instance.RemoveLines(_instance.PickupablesInstructions);
                        break;
                    case ScreenHelpTextType.Plank:
                        _instance.RemoveLines(_instance.PlankInstructions);
                        break;
                    case ScreenHelpTextType.PuzzleBox:
                        _instance.RemoveLines(_instance.PuzzleBoxInstructions);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("type", type, null);
                }
            }
        }

        /// <summary>
        /// Skips a line whose LinePath already appears among the current instructions. For example,
        /// if CogInstructions and CogPlaceInstructions share a line with the same LinePath,
        /// enabling both leaves one entry, placed where the first category put it.
        /// </summary>
        private void AddLines(List<InstructionAndButton> helpLines)
        {
            foreach (var helpLine in helpLines)
            {
                if (_currentInstructions.Find(l => l.InstructionLine.LinePath.Equals(helpLine.InstructionLine.LinePath)) == null)
                {
                    _currentInstructions.Add(helpLine);
                }
            }

            UpdateLines();
        }

        /// <summary>
        /// Remove matches by reference, not by LinePath, so only the exact object that AddLines
        /// stored is taken out. Entries not in the list are ignored.
        /// </summary>
        private void RemoveLines(List<InstructionAndButton> helpLines)
        {
            foreach (var helpLine in helpLines)
            {
                _currentInstructions.Remove(helpLine);
            }

            UpdateLines();
        }

        /// <summary>
        /// Hides every slot, then re-shows the first N, where N is the current instruction count,
        /// so remaining entries shift up after a removal. For example, with three current
        /// instructions, Texts 0 to 2 are filled and shown and slots 3 and up stay hidden.
        /// </summary>
        private void UpdateLines()
        {
            foreach (var helpText in _helpTexts)
            {
                helpText.gameObject.SetActive(false);
            }

            foreach (var controllerButton in _controllerButtons)
            {
                controllerButton.gameObject.SetActive(false);
            }


            for (var i = 0; i < _currentInstructions.Count; i++)
            {
                // Displayed as the instruction text, then ": ", then the key or button currently
                // assigned to the action.
                _helpTexts[i].text = _currentInstructions[i].InstructionLine.Text + ": " + LRInput.GetAssignButtonTo(_currentInstructions[i].ButtonName);
                _helpTexts[i].gameObject.SetActive(true);

                // Controller icons appear only when a controller is connected. Setting Action
                // before activation lets the button's OnEnable check pick up the new action.
                if (LRInput.HasController())
                {
                    _controllerButtons[i].Action = _currentInstructions[i].ButtonName;
                    _controllerButtons[i].gameObject.SetActive(true);
                }
            }
        }
    }
}
