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

        static void Write(string kind, object message)
        {
            Console.Out.WriteLine(kind + (message ?? "Null").ToString().Replace('\n', ' ').Replace("\r", ""));
        }
    }
}
