/*
 * Confirms the player's respawn point before a deathmatch. A two-button popup asks for
 * confirmation; accepting requests a game ID and then moves to a class selection page in the lobby
 * scene. The once flag is cleared when the popup opens and set again on refusal, request error,
 * cancellation or re-enable, so the popup cannot reopen while it is showing or a request is
 * pending. The background camera is turned off shortly after the page appears and back on when the
 * player goes back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIRespawnPointSelectionPage : Page
{
    public GameObject map;
    public GameObject wait;
    public GameObject BgCam;
    public PopupComposer respawnPointPopup;
    /// <summary>
    /// True when the confirmation popup may be opened; the back button also requires it.
    /// </summary>
    private bool once;


    public void Start()
    {
        once = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        once = true;
        Debug.Log("onEnable UIRespawnPointSelectionPage");
        StartCoroutine(SetCameraBG(false));
    }

    /// <summary>
    /// Waits a fixed 0.125 seconds and then sets BgCam active or inactive.
    /// </summary>
    IEnumerator SetCameraBG(bool show)
    {
        yield return new WaitForSeconds(0.125f);
        BgCam.SetActive(show);
    }

    protected override void OnDisable()
    {
        Debug.Log("onDisable UIRespawnPointSelectionPage");
    }

    /// <summary>
    /// Closes the popup, then requests a game ID for the current match rules. Deathmatch types go
    /// to ClassSelectionDeathMatchPage and team types to ClassSelectionTeamDeathMatchPage, both in
    /// the lobby scene. An error or cancellation sets once back to true so the player can confirm
    /// again; on success once stays false. Any other match type sends no request.
    /// </summary>
    public void AcceptSpawnPoint()
    {
        PopupManager.Instance.HidePopupOnScreen();

        switch (GlobalGameManager.matchRules.matchType)
        {
            case MatchType.DEATHMATCH_RESPAWN:
                QuickMatchDataConnection.Instance.RequestGameID(GlobalGameManager.matchRules,
                    (int gameId) =>
                    {
                        ShowPage("ClassSelectionDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
                    },
                    (exception) =>
                    {
                        once = true;
                        //error callback
                    },
                        (cancelled) =>
                        {
                            Debug.Log("UIRespawnPoint selection requestgameid " + cancelled);
                            once = true;
                        }
                );
                break;

            case MatchType.DEATHMATCH_ELIMINATION:
                QuickMatchDataConnection.Instance.RequestGameID(GlobalGameManager.matchRules,
                    (int gameId) =>
                    {
                        ShowPage("ClassSelectionDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
                    },
                    (exception) =>
                    {
                        once = true;
                        //error callback
                    },
                        (cancelled) =>
                        {
                            Debug.Log("UIRespawnPoint selection requestgameid " + cancelled);
                            once = true;
                        }
                );
                break;


            case MatchType.TEAM_DEATHMATCH_RESPAWN:
                QuickMatchDataConnection.Instance.RequestGameID(GlobalGameManager.matchRules,
                    (int gameId) =>
                    {
                        ShowPage("ClassSelectionTeamDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
                    },
                    (exception) =>
                    {
                        once = true;
                        //error callback
                    },
                        (cancelled) =>
                        {
                            Debug.Log("UIRespawnPoint selection requestgameid " + cancelled);
                            once = true;
                        }
                );
                break;
            case MatchType.TEAM_DEATHMATCH_ELIMINATION:
                QuickMatchDataConnection.Instance.RequestGameID(GlobalGameManager.matchRules,
                    (int gameId) =>
                    {
                        ShowPage("ClassSelectionTeamDeathMatchPage", Global.FPSLobbyConfigurationSceneName);
                    },
                    (exception) =>
                    {
                        once = true;
                        //error callback
                    }, (cancelled) =>
                    {
                        once = true;
                    });
                break;


        }
    }

    /// <summary>
    /// Declining only closes the popup and re-arms once, leaving the player on this page to pick
    /// again.
    /// </summary>
    public void RefuseSpawnPoint()
    {
        PopupManager.Instance.HidePopupOnScreen();
        once = true;
    }

    /// <summary>
    /// once is cleared before the popup opens, so a second tap while it is showing does nothing;
    /// the popup's buttons route to AcceptSpawnPoint and RefuseSpawnPoint.
    /// </summary>
    public void OnRespawnPointConfirmation()
    {
        if (once)
        {
            once = false;
            PopupManager.Instance.ShowMessageBox2Buttons(respawnPointPopup,
                new UnityAction(() =>
                {
                    AcceptSpawnPoint();
                }),
                new UnityAction(() =>
                {
                    RefuseSpawnPoint();
                })
            );
        }
    }

    /// <summary>
    /// Works only while no confirmation is pending. Inside the fade-out, BgCam is enabled at once
    /// and again by a delayed coroutine: if back is pressed within 0.125 s of enabling, the pending
    /// SetCameraBG(false) from OnEnable finishes first, and the later SetCameraBG(true) leaves the
    /// camera on.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if (once)
        {
            FadeManager.Instance.FadeOut(() =>
            {
                BgCam.SetActive(true);
                StartCoroutine(SetCameraBG(true));
                // Only the respawn types have a page to return to; for other types no page is
                // shown, but the fade-in still runs.
                switch (GlobalGameManager.matchRules.matchType)
                {
                    case MatchType.DEATHMATCH_RESPAWN:
                        ShowPage("OutdoorMatchSelectionPage");
                        break;
                    case MatchType.TEAM_DEATHMATCH_RESPAWN:
                        ShowPage("TeamSelectionPage");
                        break;
                }
                FadeManager.Instance.FadeIn();
            });
        }
    }

}
