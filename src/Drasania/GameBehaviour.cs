/*
 * A base MonoBehaviour that gives subclasses static shortcuts to the shared managers. Each
 * property reads through to the matching member of Managers, except MainMenuManager, which reads
 * MainMenuManagers. Nothing is cached here, so each access returns whatever those holders point to
 * at that moment.
 */
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
    public class GameBehaviour : GLMonoBehaviour {
        public static GameManager GameManager
        {
            get{ return Managers.GameManager ;}
        }

        public static GUIManager GUIManager
        {
            get{ return Managers.GUIManager ;}
        }
        public static AudioManager AudioManager
        {
            get { return Managers.AudioManager; }
        }
        public static WWWManager WWWManager
        {
            get { return Managers.WWWManager; }
        }
        public static Game Game
        {
            get { return Managers.Game; }
        }
        public static TutorialManager TutorialManager
        {
            get { return Managers.TutorialManager; }
        }
        public static PubnubManager PubnubManager
        {
            get { return Managers.PubnubManager; }
        }
        public static MainMenuManager MainMenuManager
        {
            get { return MainMenuManagers.MainMenuManager; }
        }

        /// <summary>
        /// Both overloads have empty bodies, so calling either with or without a bool has no
        /// effect.
        /// </summary>
        public void DoNothing()
        {
        }

        public void DoNothing(bool ok)
        {
        }
    }
}
