namespace DrasaNia
{
	using Gamelogic;
	using UnityEngine;
	using UnityEngine.UI;

	//A component for the MainMenu
	public class MainMenuBehaviour : GLMonoBehaviour
	{
		#region Properties

		/** Provides access to the <see cref="WWWManager"/>.*/
		public static WWWManager WWWManager { get { return MainMenuManagers.WWWManager; } }

		/** Provides access to <see cref="MainMenuManager"/>.*/
		public static MainMenuManager MainMenuManager { get { return MainMenuManagers.MainMenuManager; } }

		#endregion
	}
}
