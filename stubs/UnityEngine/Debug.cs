// Stand-in for the Unity engine (UnityEngine): Debug (writes to standard output; errors are kept in Host.Errors).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_lock = new object();

        public static bool isDebugBuild => true;

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));

        public static void LogError(object message) => Error(ToText(message) + Environment.NewLine + new System.Diagnostics.StackTrace(1, true));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) => Error(exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }

        static string ToText(object message) => message == null ? "Null" : message.ToString();

        static void Write(string prefix, object message)
        {
            lock (s_lock) Console.WriteLine(prefix + ToText(message));
        }

        static void Error(string text)
        {
            lock (s_lock)
            {
                Console.WriteLine("Error: " + text);
                Host.AddError(text);
            }
        }
    }
}
