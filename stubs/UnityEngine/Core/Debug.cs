// Stand-in for UnityEngine.Debug (Unity engine): the log calls write to the console; draw calls do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>True in a development build: false unless the host or a test says so.</summary>
        public static bool isDebugBuild { get; set; }
        /// <summary>When false the log goes nowhere (tests may quiet it).</summary>
        public static bool Enabled = true;
        static void Write(string kind, object message)
        {
            if (Enabled) Console.WriteLine(kind == null ? $"{message}" : $"{kind}: {message}");
        }
        public static void Log(object message) => Write(null, message);
        public static void Log(object message, Object context) => Write(null, message);
        public static void LogFormat(string format, params object[] args) => Write(null, string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void Assert(bool condition, object message = null) { if (!condition) Write("Assert", message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }
}
