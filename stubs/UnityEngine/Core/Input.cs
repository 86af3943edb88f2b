// Stand-in for UnityEngine.Input (Unity engine, legacy input): keys, buttons, axes and the mouse read a state
// that the host or a test sets (SetKey, SetButton, SetAxis, mousePosition); "down" and "up" last one frame. A locked
// cursor reports the centre of the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        static Vector3 _mousePosition;
        /// <summary>The mouse in screen pixels; a locked cursor stays at the centre of the view, as Unity reports it.</summary>
        public static Vector3 mousePosition
        {
            get => Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : _mousePosition;
            set => _mousePosition = value;
        }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static string inputString { get; set; } = "";
        public static bool anyKeyDown => _down.Count > 0;

        static void Set(string id, bool pressed)
        {
            if (pressed && _held.Add(id)) _down.Add(id);
            else if (!pressed && _held.Remove(id)) _up.Add(id);
        }
        /// <summary>Presses or releases a key (the host's or a test's input).</summary>
        public static void SetKey(KeyCode key, bool pressed) => Set("key:" + key, pressed);
        public static void SetButton(string buttonName, bool pressed) => Set("button:" + buttonName, pressed);
        public static void SetMouseButton(int button, bool pressed) => Set("key:Mouse" + button, pressed);
        public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

        public static bool GetKey(KeyCode key) => _held.Contains("key:" + key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains("key:" + key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains("key:" + key);
        public static bool GetButton(string buttonName) => _held.Contains("button:" + buttonName);
        public static bool GetButtonDown(string buttonName) => _down.Contains("button:" + buttonName);
        public static bool GetMouseButton(int button) => _held.Contains("key:Mouse" + button);
        public static bool GetMouseButtonDown(int button) => _down.Contains("key:Mouse" + button);
        public static bool GetMouseButtonUp(int button) => _up.Contains("key:Mouse" + button);
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static string[] GetJoystickNames() => new string[0];

        internal static void EndFrame() { _down.Clear(); _up.Clear(); inputString = ""; }
        internal static void Reset() { _held.Clear(); EndFrame(); _axes.Clear(); mousePosition = Vector3.zero; Cursor.lockState = CursorLockMode.None; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
