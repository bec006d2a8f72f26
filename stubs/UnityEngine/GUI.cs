// Stand-in for Unity's immediate-mode GUI (GUIStyle, GUILayout): nothing here draws it.
namespace UnityEngine
{
    public class GUIStyle
    {
    }
}

namespace UnityEngine
{
    /// <summary>Nothing is drawn, so no immediate-mode button is ever pressed.</summary>
    public static class GUILayout
    {
        public static bool Button(string text)
        {
            return false;
        }
    }
}
