/*
 * Outdoor mode selection. The swipe control chooses elimination or respawn, and the deathmatch and
 * team buttons write the matching type into the static GlobalGameManager.matchRules. Elimination
 * deathmatch then requests a game id and loads the lobby scene, while respawn deathmatch and team
 * modes open their selection pages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIOutdoorMatchSelectionPage : Page
{
    public GameObject radarManager;
    public MatchTypeSwipe slider;
    bool isElimination = true;
    /// <summary>
    /// Press guard, reset to true on every enable. Only the elimination deathmatch request clears
    /// it, and it is restored if that request fails or is cancelled.
    /// </summary>
    private bool once;
    bool isFirst = true;
    public void Start()
    {
        once = true;
    }

    protected override void OnEnable()
    {

        // InitMap runs on the first enable only.
        if (isFirst)
        {
            InitMap();
            isFirst = false;
        }


        base.OnEnable();
        once = true;

    }

    public void InitMap()
    {



    }

    public void OnDeathMatchButtonPressed()
    {
        if (once)
        {
            if (isElimination)
            {
                once = false;
                GlobalGameManager.matchRules.matchType = MatchType.DEATHMATCH_ELIMINATION;
                // The lobby scene loads only after a game id arrives and the fade-out completes.
                IZSingleton<QuickMatchDataConnection>.Instance.RequestGameID(GlobalGameManager.matchRules, (int gameId) =>
                {
                    IZSingleton<FadeManager>.Instance.FadeOut(() =>
                       {
                           SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
                       }, 1f, false);
                },
                (System.Exception exception) =>
                {
                    once = true;
                },
                (FirebaseCanceledType cancelled) =>
                {
                    once = true;
                    Debug.Log("Outdoor OnDeathMatchButtonPressed 4  callback cancelled");
                });
            }
            else
            {
                GlobalGameManager.matchRules.matchType = MatchType.DEATHMATCH_RESPAWN;
                // Respawn mode fades out, switches page, then fades back in over 1 second.
                IZSingleton<FadeManager>.Instance.FadeOut(() =>
                {
                    ShowPage("RespawnPointSelectionPage");
                    IZSingleton<FadeManager>.Instance.FadeIn(1f, false);
                }, 1f, false);
            }
        }
	}

	public void OnTeamDeathMatchButtonPressed()
	{
        if (once)
        {
            if (isElimination)
            {
                GlobalGameManager.matchRules.matchType = MatchType.TEAM_DEATHMATCH_ELIMINATION;
            }
            else
            {
                GlobalGameManager.matchRules.matchType = MatchType.TEAM_DEATHMATCH_RESPAWN;
            }

            ShowPage("TeamSelectionPage");
        }
	}

	public void OnOptionButtonPressed()
	{
		ShowPage("OptionPage");
	}

    public void OnSwitchRespawnEliminationPressed()
    {
        // Elimination is the opposite of the slider's respawn mode, and it starts true before any
        // swipe.
        isElimination = !slider.RespawnMode;
    }

    

	public void OnInfoButtonPressed()
	{
		ShowPage("OutdoorInfoPage");
	}

	public void OnBackButtonPressed()
	{
		ShowPage("IndoorOutdoorSelectionPage");
	}
}
