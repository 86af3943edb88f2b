// Stand-in for Rewired's ReInput (Guavaman Enterprises): the players, the joysticks a host or a test connects and
// disconnects (raising the connect events), the user data store, and the input state that the host or a test sets
// (SetButton / SetAxis by action name). "Down" and "up" hold for the whole of the next frame that Engine.Frame runs
// (stamped with Time.frameCount, so no end-of-frame hook is needed); Reset clears it all (call it with Engine.Reset).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        public ControllerStatusChangedEventArgs(Controller controller)
        {
            name = controller.name; controllerId = controller.id; controllerType = controller.type;
        }
    }

    public static class ReInput
    {
        static readonly HashSet<string> _held = new HashSet<string>();
        static readonly Dictionary<string, int> _downFrame = new Dictionary<string, int>(), _upFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> _actionIds = new Dictionary<string, int>();
        static readonly List<Joystick> _joysticks = new List<Joystick>();
        static int _nextJoystickId;

        static ReInput() => Engine.Resetting += Reset;

        public static bool isReady { get; internal set; }
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static UserDataStore userDataStore { get; } = new UserDataStore();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static void SetButton(string actionName, bool pressed)
        {
            if (pressed && _held.Add(actionName)) _downFrame[actionName] = Time.frameCount + 1;
            else if (!pressed && _held.Remove(actionName)) _upFrame[actionName] = Time.frameCount + 1;
        }
        public static void SetAxis(string actionName, float value) => _axes[actionName] = value;

        public static Joystick ConnectJoystick(string name, int playerId = 0)
        {
            var joystick = new Joystick(_nextJoystickId++, name);
            _joysticks.Add(joystick);
            players.GetPlayer(playerId).controllers.joysticksList.Add(joystick);
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
            return joystick;
        }

        public static void DisconnectJoystick(Joystick joystick)
        {
            if (!_joysticks.Remove(joystick)) return;
            foreach (var p in players.AllPlayers) p.controllers.joysticksList.Remove(joystick);
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(joystick));
        }

        public static void Reset()
        {
            _held.Clear(); _downFrame.Clear(); _upFrame.Clear(); _axes.Clear();
            _joysticks.Clear();
            players.Clear();
        }

        internal static int ActionId(string actionName)
        {
            if (!_actionIds.TryGetValue(actionName, out var id)) _actionIds[actionName] = id = _actionIds.Count;
            return id;
        }
        internal static bool Held(string actionName) => _held.Contains(actionName);
        internal static bool Down(string actionName) => _downFrame.TryGetValue(actionName, out var f) && f == Time.frameCount;
        internal static bool Up(string actionName) => _upFrame.TryGetValue(actionName, out var f) && f == Time.frameCount;
        internal static float Axis(string actionName) => _axes.TryGetValue(actionName, out var v) ? v : 0f;

        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public IList<Player> AllPlayers => _players.Values.OrderBy(p => p.id).ToList();

            /// <summary>
            /// Any id of 0 or more makes a new player the first time it is asked for. In Rewired,
            /// the players are the fixed set defined in the input manager's data.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                if (playerId < 0) throw new ArgumentOutOfRangeException(nameof(playerId));
                if (!_players.TryGetValue(playerId, out var p)) _players[playerId] = p = new Player(playerId);
                return p;
            }

            internal void Clear() => _players.Clear();
        }
    }
}
