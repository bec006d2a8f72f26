/*
 * Indoor match-type picker. Respawn or elimination comes from the swipe slider, and the death
 * match or team death match button turns it into a MatchType on the global match rules. Death
 * match reserves a game id before opening class selection. The `once` flag blocks further button
 * presses while that request is running and is restored on error or cancel.
 */
using System;



public class UIIndoorMatchSelectionPage : Page
{
	private bool once;
    public MatchTypeSwipe slider;
	/// <summary>
	/// Starts false, so matches are respawn until the slider is toggled.
	/// </summary>
	private bool isElimination = false;

	public void Start()
	{
		once = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Re-armed on every enable, so returning to this page unlocks the buttons again.
		once = true;
	}

    public void OnDeathMatchButtonPressed()
    {
        if (once)
        {
			if(isElimination)
				GlobalGameManager.matchRules.matchType = MatchType.DEATHMATCH_ELIMINATION;
            else
				GlobalGameManager.matchRules.matchType = MatchType.DEATHMATCH_RESPAWN;

            // Cleared before the request so repeated taps cannot send a second request. The
            // success path leaves it cleared because the page changes.
            once = false;
            IZSingleton<QuickMatchDataConnection>.Instance.RequestGameID(GlobalGameManager.matchRules, delegate (int gameId)
            {
                UnityEngine.Debug.Log("[561] OnDeathMatchButtonPressed 4  callback success");
                this.ShowPage("ClassSelectionDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
            }, delegate (Exception exception)
            {
                once = true;
                UnityEngine.Debug.Log("[561] OnDeathMatchButtonPressed 4  callback error");
            }, delegate (FirebaseCanceledType cancelled)
            {
                once = true;
                UnityEngine.Debug.Log("[561] OnDeathMatchButtonPressed 4  callback cancelled " + cancelled);
            });
        }
    }

    public void OnTeamDeathMatchButtonPressed()
    {
        if (once)
        {
			if(isElimination)
				GlobalGameManager.matchRules.matchType = MatchType.TEAM_DEATHMATCH_ELIMINATION;
            else
				GlobalGameManager.matchRules.matchType = MatchType.TEAM_DEATHMATCH_RESPAWN;
            // No game id is requested here, and `once` is left set. Team selection comes next.
            this.ShowPage("TeamSelectionPage");
        }
    }

	public void OnSwitchRespawnEliminationPressed()
	{
		// Inverted: RespawnMode true gives isElimination false and the respawn variants.
		isElimination = !slider.RespawnMode;
	}

    public void OnOptionButtonPressed()
	{
		if (once)
		{
			this.ShowPage("OptionPage");
		}
	}

	public void OnBackButtonPressed()
	{
		if (once)
		{
			this.ShowPage("IndoorOutdoorSelectionPage");
		}
	}
}
