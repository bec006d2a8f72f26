using UnityEngine;

namespace DrasaNia
{
    /// <summary>
    /// The game's log: each line goes to Unity's log with its kind in front, e.g. "[WWW] Login".
    /// </summary>
    public static class Console
    {
        public static void Log(ConsoleMessageType type, string message, Object context = null)
        {
            Debug.Log("[" + type + "] " + message);
        }

        public static void LogWarning(ConsoleMessageType type, string message)
        {
            Debug.LogWarning("[" + type + "] " + message);
        }

        public static void LogError(ConsoleMessageType type, string message)
        {
            Debug.LogError("[" + type + "] " + message);
        }
    }
}
