using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenteVel.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DataEntities;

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
    /// What the player chose in the lobby: the class (ClassSelectionManager's buttons) and the
    /// team (TeamSwipe, through ChangeTeam).
    /// </summary>
    public PlayerClassType selectedClassType = PlayerClassType.ASSAULT;
    public Team selectedTeam = Team.HUMAN;

    /// <summary>
    /// Seconds left in the lobby before the match starts (below zero once it has started).
    /// </summary>
    public float startMatchRemainingTime;

    /// <summary>
    /// Seconds of the pre-match countdown in the match scene.
    /// </summary>
    public float preMatchCountdown = 11f;

    /// <summary>
    /// The classes and weapons of the match: the lobby's length (matchCountdown) and the match's
    /// (matchDuration), in seconds.
    /// </summary>
    public FPSDefaults fpsDefaults;

    /// <summary>
    /// Seconds the match has been running.
    /// </summary>
    public float mTime;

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

    /// <summary>
    /// Opens the lobby: takes the rules of the match joined or created, makes the local player
    /// (PlayerManager asks the match for a player id) and starts ClassSelectionManager's lobby.
    /// The lobby lasts matchCountdown seconds from the match's creation, so every player of the
    /// match starts at the same time.
    /// </summary>
    public void InitGMLobby()
    {
        createDefaultEntities();
        matchRules = GlobalGameManager.matchRules;
        gameState = GameStates.LOADING;
        PlayerList.Clear();
        float lobbyTime = matchRules.lobbyCountDownTime > 0 ? matchRules.lobbyCountDownTime : fpsDefaults.matchCountdown;
        startMatchRemainingTime = lobbyTime - (DataConnection.ServerTimestamp - matchRules.matchStartTime) / 1000f;
        // The local player's manager is made now; it asks the match for a player id.
        _ = playerManager;
        IZSingleton<ClassSelectionManager>.Instance.StartLobby();
    }

    /// <summary>
    /// Runs the lobby once the local player has its id: the player is marked as in the lobby,
    /// the rosters count the players by team and class every second, and when the time is up the
    /// match scene loads.
    /// </summary>
    public void startCountingHumans()
    {
        playerManager.LobbyStarted();
        StartCoroutine(LobbyCountdown());
    }

    private IEnumerator LobbyCountdown()
    {
        float nextCount = 0;
        while (startMatchRemainingTime >= 0)
        {
            if (Time.time >= nextCount)
            {
                nextCount = Time.time + 1;
                CountHumans();
            }
            startMatchRemainingTime -= Time.deltaTime;
            yield return null;
        }
        playerManager.LobbyEnded();
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(Global.FPSQuickMatchSceneName);
            StartCoroutine(StartMatch());
        }, 1, false);
    }

    /// <summary>
    /// Lists the lobby's players in their team's roster and counts them by class.
    /// </summary>
    private void CountHumans()
    {
        ClassSelectionManager lobby = IZSingleton<ClassSelectionManager>.Instance;
        foreach (Team team in new[] { Team.HUMAN, Team.EVOLVED })
        {
            TeamManager roster = team == Team.HUMAN ? lobby.humanListManager : lobby.evolvedListManager;
            List<Person> players = PlayerList.Values.Where(p => p != null && !p.hasLeft && p.team == team).ToList();
            foreach (int gone in (roster.users ?? new Dictionary<int, LobbyUser>()).Keys.Where(id => !players.Any(p => p.id == id)).ToList())
                roster.RemoveUser(gone);
            foreach (Person player in players)
                roster.AddUser(player.id, player.username, player.thumbnail, player.playerClassType, player.team);
            roster.UpdateCount(players.Count, players.Count(p => p.playerClassType == PlayerClassType.ASSAULT), players.Count(p => p.playerClassType == PlayerClassType.SNIPER),
                players.Count(p => p.playerClassType == PlayerClassType.MEDIC), players.Count(p => p.playerClassType == PlayerClassType.ENGINEER));
        }
    }

    public void ChangeTeam(Team team)
    {
        selectedTeam = team;
        playerManager.MainPlayer.team = team;
        playerManager.UpdatePlayer();
    }

    /// <summary>
    /// The match scene: the class's weapons and ability, the blaster's config and its hits, the
    /// pre-match countdown, then PLAYING until matchDuration is over.
    /// </summary>
    private IEnumerator StartMatch()
    {
        yield return null;
        PlayerClass playerClass = fpsDefaults.playerClasses.First(c => c.playerClassType == selectedClassType);
        playerManager.setupPlayerWeaponInventory(fpsDefaults.playerWeapons
            .Where(w => w.WeaponType == playerClass.primaryWeapon || w.WeaponType == playerClass.secondaryWeapon)
            .ToDictionary(w => w.WeaponType));
        playerManager.setupPlayerAbilityInventory(fpsDefaults.playerAbility.Where(a => a.abilityType == playerClass.primaryAbility).ToDictionary(a => a.abilityType));
        Person player = playerManager.MainPlayer;
        InceptorManagerv2 blaster = IZSingleton<InceptorManagerv2>.Instance;
        blaster.OnHitInceptor = OnBlasterHit;
        blaster.Suscribe();
        blaster.Config(player.id, gameID, (int)player.team, player.GetDeathCount(), player.GetHealth(), () => setPlayerInceptorLedColor());
        IngameHud hud = IZSingleton<IngameHud>.Instance;
        playerManager.UpdateLifeStats();
        playerManager.UpdateWeaponStats();
        hud.countdownHud.InitTimer();
        hud.CountdownSFX();
        for (float time = preMatchCountdown; time > 0; time -= Time.deltaTime)
        {
            hud.CountdownUpdate(Mathf.Clamp(time, 0f, 20f));
            yield return null;
        }
        hud.countdownHud.HideInitHud();
        if (ownerId == IZSingleton<Auth>.Instance.UserId)
            IZSingleton<QuickMatchDataConnection>.Instance.SetGameplayStartTime();
        gameState = GameStates.PLAYING;
        blaster.Play(() => { });
        playerManager.MatchStarted();
        IZSingleton<SoundManager>.Instance.BattleStart();
        for (mTime = 0; gameState == GameStates.PLAYING && mTime < fpsDefaults.matchDuration; mTime += Time.deltaTime)
        {
            hud.UpdateTimer(fpsDefaults.matchDuration - mTime);
            yield return null;
        }
        EndGame();
    }

    /// <summary>
    /// A HIT notification of the blaster: shooter, target, match, team, deaths and life, one byte
    /// each, in DataHit's order.
    /// </summary>
    private void OnBlasterHit(string peripheralId, string service, string characteristic, byte[] data)
    {
        playerManager.HitNotification(new DataHit(data.Select(b => (int)b).ToArray()), true);
    }

    /// <summary>
    /// The player leaves the running match: its record is removed from the match, the blaster
    /// stops, and the game goes back to the menu.
    /// </summary>
    public void LeaveMatch()
    {
        gameState = GameStates.GAMEOVER;
        Person player = playerManager.MainPlayer;
        if (player != null)
        {
            player.hasLeft = true;
            playerManager.stopShoot();
            IZSingleton<DataConnection>.Instance.DeleteValue(new string[] { IZSingleton<QuickMatchDataConnection>.Instance.currentMatchPath, "players", "playerID-" + player.id });
        }
        IZSingleton<InceptorManagerv2>.Instance.PlayEnd(() => { });
        IZSingleton<FadeManager>.Instance.FadeOut(() => { ResetManagerIZ.ResetGame(); }, 1);
    }

    /// <summary>
    /// The four classes, each with its primary weapon and the hand gun and its ability, and the
    /// weapons' and abilities' stats.
    /// </summary>
    private void createDefaultEntities()
    {
        fpsDefaults = new FPSDefaults();
        fpsDefaults.matchCountdown = 30;
        fpsDefaults.matchDuration = 600;
        fpsDefaults.playerClasses = new List<PlayerClass>();
        foreach (PlayerClassType type in new[] { PlayerClassType.ASSAULT, PlayerClassType.ENGINEER, PlayerClassType.MEDIC, PlayerClassType.SNIPER })
        {
            PlayerClass playerClass = new PlayerClass();
            playerClass.maxArmor = 10;
            playerClass.maxHP = 100;
            playerClass.playerClassType = type;
            playerClass.playerClassName = type.ToString();
            playerClass.primaryWeapon = type == PlayerClassType.ENGINEER ? WeaponType.SHOTGUN : type == PlayerClassType.MEDIC ? WeaponType.SMG : type == PlayerClassType.SNIPER ? WeaponType.SNIPER : WeaponType.ASSAULT_RIFLE;
            playerClass.secondaryWeapon = WeaponType.HAND_GUN;
            playerClass.primaryAbility = type == PlayerClassType.ENGINEER ? AbilityType.EMP : type == PlayerClassType.MEDIC ? AbilityType.MEDIKIT : type == PlayerClassType.SNIPER ? AbilityType.CLAYMORE : AbilityType.AMMOKIT;
            fpsDefaults.playerClasses.Add(playerClass);
        }
        // Name, type, damage, LED intensity, magazine, most ammo.
        object[][] weapons =
        {
            new object[] { "Assault Rifle", WeaponType.ASSAULT_RIFLE, 2, 10, 30, 180 },
            new object[] { "Sniper Rifle", WeaponType.SNIPER, 4, 10, 5, 50 },
            new object[] { "Shotgun", WeaponType.SHOTGUN, 1, 8, 60, 300 },
            new object[] { "SMG", WeaponType.SMG, 1, 8, 60, 300 },
            new object[] { "Hand Gun", WeaponType.HAND_GUN, 2, 8, 15, 150 },
        };
        // Type, seconds on the ground, reach in metres, value (life, damage), cool-down in seconds.
        object[][] abilities =
        {
            new object[] { AbilityType.AMMOKIT, 60, 3f, 1, 30 },
            new object[] { AbilityType.MEDIKIT, 60, 3f, 50, 30 },
            new object[] { AbilityType.CLAYMORE, 60, 3f, 100, 30 },
            new object[] { AbilityType.EMP, 60, 5f, 0, 30 },
        };
        fpsDefaults.playerAbility = abilities.Select(a => new PlayerAbility { abilityType = (AbilityType)a[0], abilityName = a[0].ToString(), duration = (int)a[1], radius = (float)a[2], value = (int)a[3], coolDown = (int)a[4] }).ToList();
        fpsDefaults.playerWeapons = weapons.Select(w => new WeaponData { WeaponName = (string)w[0], WeaponType = (WeaponType)w[1], Damage = (int)w[2], LedIntensity = (int)w[3], MagazineCapacity = (int)w[4], MaxAmmoCount = (int)w[5] }).ToList();
    }

    /// <summary>
    /// A manager asked for outside a match goes with its scene, unless the lobby is next, so the
    /// next scenes don't take it for a match.
    /// </summary>
    public override void OnAwake()
    {
        SceneManager.activeSceneChanged += LeaveWithoutMatch;
    }

    private void LeaveWithoutMatch(Scene previous, Scene next)
    {
        if (matchRules == null && next.name != Global.FPSLobbyConfigurationSceneName && this != null)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= LeaveWithoutMatch;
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
        bool teams = matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || matchType == MatchType.TEAM_DEATHMATCH_RESPAWN;
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(teams ? Global.teamLeaderboardsSceneName : Global.leaderboardsSceneName);
            StartCoroutine(PrintResults(teams));
        }, 1, false);
    }

    /// <summary>
    /// Once the results scene is there, hands it the match's players, best score first.
    /// </summary>
    private IEnumerator PrintResults(bool teams)
    {
        yield return null;
        List<Person> players = PlayerList.Values.Where(p => p != null).OrderByDescending(p => p.score).ToList();
        if (teams)
            IZSingleton<TDMatchResultManager>.Instance.PrintTDLeaderBoard(players.Where(p => p.team == Team.HUMAN).ToList(), players.Where(p => p.team == Team.EVOLVED).ToList());
        else
            IZSingleton<FFAMatchResultManager>.Instance.PrintLeaderBoard(players);
        IZSingleton<FadeManager>.Instance.FadeIn();
    }

    /// <summary>
    /// Lights the blaster in the local player's colour: the team's in team matches, else one of
    /// the colours by player id (red is kept for a dead player).
    /// </summary>
    public void setPlayerInceptorLedColor()
    {
        Person player = playerManager.MainPlayer;
        bool teams = matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || matchType == MatchType.TEAM_DEATHMATCH_RESPAWN;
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
