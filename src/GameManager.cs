using System.Collections;
using System.Collections.Generic;
using FenteVel.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manager of the multiplayer match, beside HeadshotGameManager and DroneGameManager.
/// </summary>
public class GameManager : IZSingleton<GameManager>
{
    private PlayerManager m_PlayerManager;

    /// <summary>
    /// The local player's PlayerManager: the one on this object, added on first use, as
    /// DroneGameManager and HeadshotGameManager do.
    /// </summary>
    public static PlayerManager playerManager
    {
        get
        {
            if (Instance.m_PlayerManager == null)
                Instance.m_PlayerManager = Instance.gameObject.GetComponent<PlayerManager>();
            if (Instance.m_PlayerManager == null)
                Instance.m_PlayerManager = Instance.gameObject.AddComponent<PlayerManager>();
            return Instance.m_PlayerManager;
        }
    }

    public GameStates gameState;
    public DataEntities.MatchRules matchRules;
    public string ownerId;

    /// <summary>
    /// The match's players by player id, the local player among them.
    /// </summary>
    public Dictionary<int, Person> PlayerList = new Dictionary<int, Person>();

    /// <summary>
    /// How often, at most, the damage of a burst is sent to the blaster, and after how many
    /// shots it is sent anyway (WeaponManager).
    /// </summary>
    public float inceptorMaxFireRatePerSecond = 4f;
    public int maxShootCountForBurst = 5;

    /// <summary>
    /// Seconds from the match's end to its leaderboard.
    /// </summary>
    public float leaderboardDelay = 3f;

    private Camera m_GameCamera;

    /// <summary>
    /// The camera the weapons hang from: the scene's "GameCamera", looked up on first use.
    /// </summary>
    public Camera gameCamera
    {
        get
        {
            if (m_GameCamera == null)
                m_GameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
            return m_GameCamera;
        }
    }

    public PlaceType placeType
    {
        get { return matchRules != null ? matchRules.placeType : default(PlaceType); }
    }

    public MatchType matchType
    {
        get { return matchRules != null ? matchRules.matchType : default(MatchType); }
    }

    /// <summary>
    /// The match's id, which every hit carries (-1 before the rules are known).
    /// </summary>
    public int gameID
    {
        get { return matchRules != null ? matchRules.gameID : -1; }
    }

    public void printPlayerList()
    {
        string list = "";
        foreach (KeyValuePair<int, Person> player in PlayerList)
            list += " " + player.Key + ":" + (player.Value != null ? player.Value.username : "null");
        Debug.Log("[Match] players (" + PlayerList.Count + "):" + list);
    }

    /// <summary>
    /// Whether an elimination match is decided: in free-for-all one player at most is alive, in a
    /// team match the living players are all of one team. Players who left don't count. Other
    /// match types end with their time.
    /// </summary>
    public bool GameOverCheck()
    {
        if (matchRules == null)
            return false;
        int alive = 0;
        HashSet<Team> aliveTeams = new HashSet<Team>();
        foreach (Person player in PlayerList.Values)
        {
            if (player == null || player.hasLeft || player.life <= 0)
                continue;
            alive++;
            aliveTeams.Add(player.team);
        }
        switch (matchRules.matchType)
        {
            case MatchType.DEATHMATCH_ELIMINATION:
                return alive <= 1;
            case MatchType.TEAM_DEATHMATCH_ELIMINATION:
                return aliveTeams.Count <= 1;
            default:
                return false;
        }
    }

    /// <summary>
    /// Ends the match once: the local player stops shooting and is marked as finished, the HUD
    /// goes off, and the leaderboard (the team one in team matches) follows.
    /// </summary>
    public void EndGame()
    {
        if (gameState == GameStates.GAMEOVER)
            return;
        gameState = GameStates.GAMEOVER;
        if (playerManager.MainPlayer != null)
        {
            playerManager.stopShoot();
            playerManager.MainPlayer.matchEnd = true;
            playerManager.UpdatePlayer();
        }
        IZSingleton<IngameHud>.Instance.ExitAnimation();
        IZSingleton<IngameHud>.Instance.isShootingButtonPressed = false;
        StartCoroutine(ShowLeaderboard());
    }

    private IEnumerator ShowLeaderboard()
    {
        yield return new WaitForSeconds(leaderboardDelay);
        bool teams = matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || matchType == MatchType.TEAM_DEATHMATCH_RESPAWN || matchType == MatchType.SINGLE_TEAM_DEATHMATCH;
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(teams ? Global.teamLeaderboardsSceneName : Global.leaderboardsSceneName);
        }, 1, false);
    }

    /// <summary>
    /// Lights the blaster in the local player's colour: the team's in team matches, else one of
    /// the colours by player id (red is kept for a dead player).
    /// </summary>
    public void setPlayerInceptorLedColor()
    {
        Person player = playerManager.MainPlayer;
        bool teams = matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || matchType == MatchType.TEAM_DEATHMATCH_RESPAWN || matchType == MatchType.SINGLE_TEAM_DEATHMATCH;
        IZSingleton<InceptorManagerv2>.Instance.SetLedColor(teams ? (int)player.team : player.id, () => { });
    }

    /// <summary>
    /// The eliminated player's respawn: the HUD counts down, then the player is back with full
    /// life and ammo.
    /// </summary>
    public void StartRespawnCountdown()
    {
        StartCoroutine(RespawnCountdown());
    }

    private IEnumerator RespawnCountdown()
    {
        IngameHud hud = IZSingleton<IngameHud>.Instance;
        hud.eliminatedHUD.StartRespawnCountdown();
        yield return new WaitForSeconds(hud.eliminatedHUD.cdown.mDuration);
        hud.eliminatedHUD.DeactivateMe();
        playerManager.mainPlayerRespawnEnd();
        hud.QuickRespawn();
    }
}
