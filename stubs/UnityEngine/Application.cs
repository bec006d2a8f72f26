// Stand-in for UnityEngine.Application, Screen, Input and XR settings: values the host sets.
namespace UnityEngine
{
    public static class Application
    {
        public static string version { get; } = "1.0";

        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        public static int width { get; } = 1080;
    }

    public enum KeyCode
    {
        Space = 32
    }

    public static class Input
    {
        /// <summary>The host has no keyboard: no key is ever pressed.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
