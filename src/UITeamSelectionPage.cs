/*
 * Team choice for a team deathmatch. Both team buttons store the team in GlobalGameManager.
 * Outdoor respawn matches then fade to the respawn point page; other matches request a game ID now
 * and load the lobby scene when it arrives. The once flag blocks repeated presses and the back
 * button while a choice is in progress; it is restored on request error, cancellation or when the
 * page is re-enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UITeamSelectionPage : Page
{
    /// <summary>
    /// False from the first team press until an error, a cancellation or OnEnable; a successful
    /// choice leaves it false.
    /// </summary>
    private bool once;
    public RadarManagerMapBox radarManager;


    
    public void Start()
    {
        once = true;
    }

    protected override void OnEnable()
    {
        
        base.OnEnable();
        once = true;
    }

    public void OnHumanButtonPressed()
    {

        if (once)
        {
            once = false;
            // Set before any branch, so every path out of this page carries the chosen team.
            GlobalGameManager.playerTeamForCurrentMatch = Team.HUMAN;
            // Outdoor respawn matches skip the ID request here; the respawn page asks for it after
            // a spawn point is accepted.
            if (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN && GlobalGameManager.matchRules.placeType == PlaceType.OUTDOOR)
            {
                FadeManager.Instance.FadeOut(() =>
                {
                    ShowPage("RespawnPointSelectionPage");
                    FadeManager.Instance.FadeIn();
                });
            }
            else
            {
                // Indoor matches and outdoor elimination go to the lobby scene once the ID
                // arrives. After an ID error once is set back to true, so the buttons can be
                // used again.
                QuickMatchDataConnection.Instance.RequestGameID(GlobalGameManager.matchRules, (gameId) =>
                {

                    if (GlobalGameManager.matchRules.placeType == PlaceType.INDOOR)
                    {
                        // Indoor matches load the lobby scene directly with SceneManager after the
                        // fade-out, instead of going through ShowPage.
                        FadeManager.Instance.FadeOut(() =>
                        {
                            SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
                        });
                    }
                    else if (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN)
                    {
                        ShowPage("RespawnPointSelectionPage");
                    }
                    else if (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION)
                    {
                        FadeManager.Instance.FadeOut(() =>
                        {
                            SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
                        });
                    }
                }, (exception) =>
                {
                    once = true;
                    Debug.LogError("Teamselection  game ID request failed: " + exception);
                }, (cancelled) =>
                {
                    once = true;
                    Debug.Log("Teamselection  callback cancelled");
                });
            }
        }


    }

    /// <summary>
    /// Same flow as OnHumanButtonPressed, with Team.EVOLVED; keep the two methods in step when
    /// changing either.
    /// </summary>
    public void OnEvolvedButtonPressed()
    {
        if (once)
        {
            once = false;
            GlobalGameManager.playerTeamForCurrentMatch = Team.EVOLVED;
            if (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN && GlobalGameManager.matchRules.placeType == PlaceType.OUTDOOR)
            {
                FadeManager.Instance.FadeOut(() =>
                {
                    ShowPage("RespawnPointSelectionPage");
                    FadeManager.Instance.FadeIn();
                });
            }
            else
            {
                QuickMatchDataConnection.Instance.RequestGameID(GlobalGameManager.matchRules, (gameId) =>
                {

                    if (GlobalGameManager.matchRules.placeType == PlaceType.INDOOR)
                    {
                        FadeManager.Instance.FadeOut(() =>
                        {
                            SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
                        });
                    }
                    else if (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN)
                    {
                        ShowPage("RespawnPointSelectionPage");
                    }
                    else if (GlobalGameManager.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION)
                    {
                        FadeManager.Instance.FadeOut(() =>
                        {
                            SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
                        });
                    }
                }, (exception) =>
                {
                    once = true;
                    Debug.LogError("TeamSelectionPage  game ID request failed: " + exception);
                }, (cancelled) =>
                {
                    once = true;
                    Debug.Log("TeamSelectionPage  cancelled" + cancelled);
                });
            }
        }


    }

    /// <summary>
    /// Checks once but does not clear it. Returns to the match selection page for the current place
    /// type and does nothing for any other.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if (once)
        {
            if (GlobalGameManager.matchRules.placeType == PlaceType.INDOOR)
            {
                ShowPage("IndoorMatchSelectionPage");
            }
            else if (GlobalGameManager.matchRules.placeType == PlaceType.OUTDOOR)
            {
                ShowPage("OutdoorMatchSelectionPage");
            }
        }
    }
}
