// Stand-in for UnityEngine.Debug: each message is one line on standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        /// <summary>A release build: not a development build.</summary>
        public static bool isDebugBuild
        {
            get { return false; }
        }

        public static void LogException(Exception exception)
        {
            Write("Error: ", exception.GetType().Name + ": " + exception.Message);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>Lines are drawn in the editor's scene view only: nothing to draw here.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + (message ?? "Null").ToString().Replace('\n', ' ').Replace("\r", ""));
        }
    }
}
