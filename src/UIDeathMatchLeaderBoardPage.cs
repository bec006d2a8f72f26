/// <summary>
/// Post-match leaderboard buttons: exit and new game mark the match rules dirty, then go to the
/// main menu or the place selection. Restart reopens class selection with the rules unchanged.
/// </summary>
public class UIDeathMatchLeaderBoardPage : UIPage
{
	public void OnExitButtonPressed()
	{
		GlobalGameManager.areMatchRulesDirty = true;
		ShowPage("MainMenu", Global.FPSMainSceneName);
	}

	public void OnRestartButtonPressed()
	{
		ShowPage("ClassSelectionDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
	}

	public void OnNewGameButtonPressed()
	{
		GlobalGameManager.areMatchRulesDirty = true;
		ShowPage("IndoorOutdoorSelectionPage", Global.FPSMatchConfigurationSceneName);
	}
}
