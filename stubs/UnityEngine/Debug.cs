// Stand-in for the Unity engine (UnityEngine): Debug (writes to standard output; errors are kept in Host.Errors).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_lock = new object();

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);

        public static void LogError(object message) => Error(ToText(message) + Environment.NewLine + new System.Diagnostics.StackTrace(1, true));

        public static void LogException(Exception exception) => Error(exception.ToString());
        /// <summary>
        /// The context argument is ignored here; in Unity it ties the console entry to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);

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
