/*
 * Wraps the first Rewired player behind static methods so any script can read axes and buttons
 * without holding a reference. OnEnable stores the enabled component in a static field and fetches
 * player 0. Every query first checks that field and returns a neutral value (false, 0, an empty
 * string or None) while no instance is live. Two further queries turn the element maps bound to an
 * action into display data: a slash-joined list of non-joystick element names, or a controller
 * button enum for icon lookup.
 */
using System.Collections;
using System.Collections.Generic;
using Director;
using Director.Story;
using UnityEngine;
using Rewired;

namespace Game
{
    public class LRInput : MonoBehaviour
    {
        /// <summary>
        /// Holds whichever instance was enabled last; the static methods read the player through
        /// it, and Unity's null check also treats a destroyed instance as absent.
        /// </summary>
        private static LRInput _instance;
        private Rewired.Player _player;
        /// <summary>
        /// Its Text is returned by GetAssignButtonTo when the action has no non-joystick binding.
        /// </summary>
        public StoryLine UnassignedText;

        /// <summary>
        /// Result of GetAssignControllerButtonTo; None means no joystick element of the action
        /// matched a known name.
        /// </summary>
        public enum ControllerButtonType
        {
            XboxA,
            XboxB,
            XboxX,
            XboxY,
            Triangle,
            Square,
            Circle,
            Cross,
            DPadUp,
            DPadDown,
            DPadRight,
            DPadLeft,
            Start,
            Back,
            RightTrigger,
            LeftTrigger,
            RightShoulder,
            LeftShoulder,
            R1,
            R2,
            L1,
            L2,
            None
        }

        /// <summary>
        /// A Rewired action named through a constant; Name is the string that GetButton and the
        /// other queries take, the same one other callers pass as a literal.
        /// </summary>
        public struct InputAction
        {
            public readonly string Name;

            public InputAction(string name)
            {
                Name = name;
            }
        }

        /// <summary>
        /// Actions of the Player map category.
        /// </summary>
        public static class Player
        {
            public static readonly InputAction Interact = new InputAction("Interact");
            public static readonly InputAction Crouch = new InputAction("Crouch");
            public static readonly InputAction Sprint = new InputAction("Sprint");
            public static readonly InputAction Back = new InputAction("Back");
        }

        /// <summary>
        /// Actions of the Menu map category.
        /// </summary>
        public static class Menu
        {
            public static readonly InputAction Cancel = new InputAction("Cancel");
        }

        // Use this for initialization
        public void OnEnable()
        {
            _instance = this;

            // Index 0 is the only player read, so every query answers for this one player.
            _player = Rewired.ReInput.players.GetPlayer(0);
        }

        /// <summary>
        /// True while player 0 has at least one joystick assigned; false when no instance exists.
        /// </summary>
        public static bool HasController()
        {
            if (!_instance)
                return false;

            return _instance._player.controllers.joystickCount > 0;
        }

        public static float GetAxis(string axisName)
        {
            if (!_instance)
                return 0;

            return _instance._player.GetAxis(axisName);
        }

        /// <summary>
        /// GetKey, GetKeyUp and GetKeyDown forward to the same Rewired button queries as GetButton,
        /// GetButtonUp and GetButtonDown, so both naming sets give identical results for one action
        /// name.
        /// </summary>
        public static bool GetKey(string keyName)
        {
            if (!_instance)
                return false;

            return _instance._player.GetButton(keyName);
        }

        public static bool GetKeyUp(string keyName)
        {
            if (!_instance)
                return false;

            return _instance._player.GetButtonUp(keyName);
        }

        public static bool GetKeyDown(string keyName)
        {
            if (!_instance)
                return false;

            return _instance._player.GetButtonDown(keyName);
        }

        public static bool GetButton(string keyName)
        {
            if (!_instance)
                return false;

            return _instance._player.GetButton(keyName);
        }

        public static bool GetButtonDown(string keyName)
        {
            if (!_instance)
                return false;

            return _instance._player.GetButtonDown(keyName);
        }

        public static bool GetButtonUp(string keyName)
        {
            if (!_instance)
                return false;

            return _instance._player.GetButtonUp(keyName);
        }

        /// <summary>
        /// Builds a label from the action's bindings. Joystick maps are skipped, and each other
        /// element name is appended with a slash before all but the first. Example: two keyboard
        /// bindings named Q and Tab give "Q/Tab". A joystick-only action yields the empty string,
        /// which is then replaced by UnassignedText.
        /// </summary>
        public static string GetAssignButtonTo(string buttonAction)
        {
            if (!_instance)
                return string.Empty;

            string assignedButtons = string.Empty;

            // Counts the names already written so the separator goes only between them.
            int assignedElementMapsIndex = 0;
            IEnumerable<ActionElementMap> assignedElementMaps = _instance._player.controllers.maps.ElementMapsWithAction(buttonAction, true);
            foreach (var map in assignedElementMaps)
            {
                if (map.controllerMap.controllerType == ControllerType.Joystick)
                    continue;

                if (assignedElementMapsIndex > 0)
                    assignedButtons += "/";

                assignedButtons += map.elementIdentifierName;

                assignedElementMapsIndex++;
            }

            // UnassignedText must be assigned whenever this path is reached, as its Text is read
            // without a check.
            if (assignedButtons.Length == 0)
                assignedButtons = _instance.UnassignedText.Text;

            return assignedButtons;
        }

        /// <summary>
        /// Scans the action's bindings for the first joystick element whose name matches one of the
        /// listed strings and returns its enum value. A name that matches none is logged and stored
        /// in unknownButtonName, and the scan goes on, so the out value holds the last unmatched
        /// name seen. Example: bindings "Select" then "A" return XboxA with unknownButtonName
        /// "Select". With no joystick binding the result is None with an empty string.
        /// </summary>
        public static ControllerButtonType GetAssignControllerButtonTo(string buttonAction, out string unknownButtonName)
        {
            // Assigned before the instance check because an out parameter must be set on every
            // return path.
            unknownButtonName = string.Empty;
            if (!_instance)
                return ControllerButtonType.None;

            IEnumerable<ActionElementMap> assignedElementMaps = _instance._player.controllers.maps.ElementMapsWithAction(buttonAction, true);
            foreach (var map in assignedElementMaps)
            {
                if (map.controllerMap.controllerType != ControllerType.Joystick)
                    continue;

                // The comparisons are exact and case-sensitive, and the first equal string decides
                // the result.
                if (map.elementIdentifierName.Equals("A")) return ControllerButtonType.XboxA;
                if (map.elementIdentifierName.Equals("B")) return ControllerButtonType.XboxB;
                if (map.elementIdentifierName.Equals("X")) return ControllerButtonType.XboxX;
                if (map.elementIdentifierName.Equals("Y")) return ControllerButtonType.XboxY;

                if (map.elementIdentifierName.Equals("Triangle")) return ControllerButtonType.Triangle;
                if (map.elementIdentifierName.Equals("Cross")) return ControllerButtonType.Cross;
                if (map.elementIdentifierName.Equals("Square")) return ControllerButtonType.Square;
                if (map.elementIdentifierName.Equals("Circle")) return ControllerButtonType.Circle;

                if (map.elementIdentifierName.Equals("D-Pad Up")) return ControllerButtonType.DPadUp;
                if (map.elementIdentifierName.Equals("D-Pad Down")) return ControllerButtonType.DPadDown;
                if (map.elementIdentifierName.Equals("D-Pad Right")) return ControllerButtonType.DPadRight;
                if (map.elementIdentifierName.Equals("D-Pad Left")) return ControllerButtonType.DPadLeft;

                if (map.elementIdentifierName.Equals("Start")) return ControllerButtonType.Start;
                if (map.elementIdentifierName.Equals("Back")) return ControllerButtonType.Back;

                if (map.elementIdentifierName.Equals("Left Trigger")) return ControllerButtonType.LeftTrigger;
                if (map.elementIdentifierName.Equals("Right Trigger")) return ControllerButtonType.RightTrigger;
                if (map.elementIdentifierName.Equals("R1")) return ControllerButtonType.R1;
                if (map.elementIdentifierName.Equals("L1")) return ControllerButtonType.L1;
                if (map.elementIdentifierName.Equals("Left Shoulder")) return ControllerButtonType.LeftShoulder;
                if (map.elementIdentifierName.Equals("Right Shoulder")) return ControllerButtonType.RightShoulder;
                if (map.elementIdentifierName.Equals("R2")) return ControllerButtonType.R2;
                if (map.elementIdentifierName.Equals("L2")) return ControllerButtonType.L2;

                unknownButtonName = map.elementIdentifierName;
                Debug.Log("Button '" + map.elementIdentifierName + "' not handled!");
            }

            return ControllerButtonType.None;
        }
    }
}
