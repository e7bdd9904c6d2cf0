// Plain stand-in for the Unity engine, written from what the game calls.
using System;

namespace UnityEngine
{
    /// <summary>Writes the game's log to the console.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(Text(message));
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("Error: " + Text(message));
        }

        /// <summary>Draws nothing: there is no screen.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        internal static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Exception: " + exception);
        }

        private static string Text(object message) => message?.ToString() ?? "Null";
    }
}
