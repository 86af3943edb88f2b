// Stand-in for Rewired's controllers and maps (Guavaman Enterprises): a joystick is a plain named device; a player's
// ControllerMap per controller type binds actions to elements (by name, and for keys also by KeyCode, with the
// pole that a key gives an axis action).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        public int id { get; }
        public string name { get; }
        public ControllerType type { get; }
        protected Controller(int id, string name, ControllerType type) { this.id = id; this.name = name; this.type = type; }
    }

    public sealed class Joystick : Controller
    {
        /// <summary>
        /// This stub's joystick is only an id and a name, with no axes or buttons to read, unlike
        /// Rewired's joystick, which reports the state of its elements.
        /// </summary>
        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick) { }
    }

    public sealed class ControllerMap
    {
        readonly List<ActionElementMap> _elements = new List<ActionElementMap>();

        public ControllerType controllerType { get; }
        public bool enabled { get; set; } = true;
        public IList<ActionElementMap> AllMaps => _elements.AsReadOnly();

        internal ControllerMap(ControllerType controllerType) { this.controllerType = controllerType; }

        public ActionElementMap CreateElementMap(string actionName, string elementIdentifierName, KeyCode keyCode = KeyCode.None,
            Pole axisContribution = Pole.Positive)
        {
            var element = new ActionElementMap(this, ReInput.ActionId(actionName), actionName, elementIdentifierName, keyCode, axisContribution);
            _elements.Add(element);
            return element;
        }

        public void ClearElementMaps() => _elements.Clear();
    }

    public sealed class ActionElementMap
    {
        public ControllerMap controllerMap { get; }
        public int actionId { get; }
        public string actionName { get; }
        public string elementIdentifierName { get; }
        public KeyCode keyCode { get; }
        public Pole axisContribution { get; }

        internal ActionElementMap(ControllerMap map, int actionId, string actionName, string elementIdentifierName, KeyCode keyCode, Pole axisContribution)
        {
            controllerMap = map; this.actionId = actionId; this.actionName = actionName; this.elementIdentifierName = elementIdentifierName; this.keyCode = keyCode;
            this.axisContribution = axisContribution;
        }
    }

    public enum Pole { Positive, Negative }
}
