namespace DrasaNia                    
{                                       
	using Gamelogic;                    
	using UnityEngine;                  

	/// <summary>
	/// Static accessors go through Instance, so a MainMenuManagers object must exist in the scene
	/// before they are used.
	/// </summary>
	public class MainMenuManagers : Singleton<MainMenuManagers>
	{
    public MainMenuManager mainMenuManager;  //Handle the logic for the main menu
    public WWWManager wwwManager;            //Handle communication with the server

    //Properties are convenient shorthands so you don't have to access some sub-component on a manager.
    public static WWWManager WWWManager { get { return Instance.wwwManager; } }
    public static MainMenuManager MainMenuManager { get { return Instance.mainMenuManager; } }
	}
}
