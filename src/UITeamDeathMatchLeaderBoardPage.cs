/*
 * End-of-match buttons for team deathmatch. Each leaves for another scene through UIPage.ShowPage,
 * which fades out for one second, then loads the scene and ignores further presses. Exit and new
 * game mark the match rules dirty; restart keeps them.
 */
using UnityEngine;

public class UITeamDeathMatchLeaderBoardPage : UIPage
{
    public void OnExitButtonPressed()
    {
        GlobalGameManager.areMatchRulesDirty = true;
        ShowPage("MainMenu", Global.FPSMainSceneName);
    }

    public void OnRestartButtonPressed()
    {
        ShowPage("ClassSelectionTeamDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
    }

    public void OnNewGameButtonPressed()
    {
        GlobalGameManager.areMatchRulesDirty = true;
        ShowPage("IndoorOutdoorSelectionPage", Global.FPSMatchConfigurationSceneName);
    }
}
