// Stand-in for Rewired.Player (Guavaman Enterprises): reads the input state set on ReInput by action name, and the
// keys of its enabled keyboard and mouse maps through UnityEngine.Input (a key gives an axis its pole; nothing while
// not isPlaying); holds its joysticks and controller maps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        public int id { get; }
        public bool isPlaying { get; set; } = true;
        public ControllerHelper controllers { get; }

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public bool GetButton(string actionName) => isPlaying && (ReInput.Held(actionName) || Keys(actionName).Any(Input.GetKey));
        public bool GetButtonDown(string actionName) => isPlaying && (ReInput.Down(actionName) || Keys(actionName).Any(Input.GetKeyDown));
        public bool GetButtonUp(string actionName) => isPlaying && (ReInput.Up(actionName) || Keys(actionName).Any(Input.GetKeyUp));
        // A held key adds its pole to the axis.
        public float GetAxis(string actionName) => isPlaying
            ? ReInput.Axis(actionName) + KeyMaps(actionName).Where(m => Input.GetKey(m.keyCode)).Sum(m => m.axisContribution == Pole.Positive ? 1f : -1f)
            : 0f;

        IEnumerable<KeyCode> Keys(string actionName) => KeyMaps(actionName).Select(m => m.keyCode);

        IEnumerable<ActionElementMap> KeyMaps(string actionName) =>
            controllers.maps.ElementMapsWithAction(actionName, true)
                .Where(m => m.controllerMap.controllerType != ControllerType.Joystick && m.keyCode != KeyCode.None);

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> joysticksList = new List<Joystick>();

            public int joystickCount => joysticksList.Count;
            public MapHelper maps { get; }

            internal ControllerHelper(Player player) { maps = new MapHelper(player); }

            public sealed class MapHelper
            {
                readonly Player _player;
                /// <summary>
                /// This stub keeps one map per controller type for each player, and
                /// ElementMapsWithAction counts the joystick map while any joystick is assigned;
                /// Rewired keeps maps per controller, by category and layout, so each joystick has
                /// maps of its own.
                /// </summary>
                readonly Dictionary<ControllerType, ControllerMap> _maps = new Dictionary<ControllerType, ControllerMap>();

                internal MapHelper(Player player) { _player = player; }

                internal IEnumerable<ControllerMap> All => _maps.Values;

                public ControllerMap GetMap(ControllerType controllerType)
                {
                    if (!_maps.TryGetValue(controllerType, out var map)) _maps[controllerType] = map = new ControllerMap(controllerType);
                    return map;
                }

                public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName, bool skipDisabledMaps)
                {
                    var id = ReInput.ActionId(actionName);
                    return _maps.Values
                        .Where(m => (!skipDisabledMaps || m.enabled) && (m.controllerType != ControllerType.Joystick || _player.controllers.joystickCount > 0))
                        .SelectMany(m => m.AllMaps.Where(e => e.actionId == id))
                        .ToList();
                }
            }
        }
    }
}
