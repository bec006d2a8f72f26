
/*
 * Gives subclasses short static access to the managers and the Game instance exposed by Managers,
 * reading them on every access.
 */
namespace DrasaNia
{
    public class FIOGameObject
    {
        public static GameManager GameManager { get { return Managers.GameManager; } }
        public static GUIManager GUIManager { get { return Managers.GUIManager; } }
        public static AudioManager AudioManager { get { return Managers.AudioManager; } }
        public static WWWManager WWWManager { get { return Managers.WWWManager; } }
        public static Game Game { get { return Managers.Game; } }
    }
}
