// Stand-in for the Gamelogic Extensions library's GLDebug: an assertion that logs an error when
// its condition fails.
namespace Gamelogic.Diagnostics
{
    public static class GLDebug
    {
        public static void Assert(bool condition, string message)
        {
            if (!condition)
                UnityEngine.Debug.LogError("Assertion failed: " + message);
        }
    }
}
