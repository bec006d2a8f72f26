/*
 * Runs the local player's side of a multiplayer match: it asks the match connection for a player
 * id, registers the returned Person in GameManager.PlayerList, subscribes to join, leave, hit,
 * ability, player-update and location notifications, and writes the local Person back to the
 * match's "players" node through UpdatePlayer. Hits arrive by two routes, Bluetooth and server;
 * Bluetooth hits the local player lands are kept in ShotsGiven so the later server copy of the
 * same hit is not scored a second time. Weapons and abilities are prefabs instantiated from
 * Resources under the game camera, and dropped abilities from all players are polled about once a
 * second from Update for expiry and proximity. Death, respawn, kill streaks, headshot streaks,
 * damage grouping and heartbeats run as coroutines that share flags such as mainPlayerDead,
 * lastTarget, newTarget and killStreakStarted. Most methods use mainPlayer without a null check,
 * so they rely on onPlayerIdRetrieved having run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static DataEntities;
using Mapbox.Utils;
using Mapbox.Unity.Location;
using FenteVel.Entities;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class PlayerManager : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of changeWeapon, right after activeWeapon is reassigned and before the
    /// delayed object swap in DeactivateWeapon; it is skipped when no handler is attached.
    /// </summary>
    public System.Action OnWeaponChange;
    /// <summary>
    /// One manager per inventory entry, in the dictionary's enumeration order; setupWeapons stores
    /// each array index as that weapon's WeaponPriority, and setupPlayerWeaponInventory destroys
    /// and rebuilds the whole array.
    /// </summary>
    protected WeaponManager[] weaponManagers;
    /// <summary>
    /// setupPlayerAbilityInventory overwrites this once per inventory entry, so after setup it
    /// refers to the last ability prefab instantiated.
    /// </summary>
    protected AbilityManager abilityManager;

    /// <summary>
    /// changeWeapon reassigns this at once, while the previous weapon's GameObject stays visible
    /// for another 0.2 seconds until DeactivateWeapon runs.
    /// </summary>
    protected WeaponManager activeWeapon;

    /// <summary>
    /// Advanced with wrap-around by equipNextWeapon; changeWeapon itself does not touch it, so a
    /// direct changeWeapon call leaves it pointing at the earlier slot.
    /// </summary>
    protected int activeWeaponIndex;
    /// <summary>
    /// While true, Reload, CanReload and dropPrimaryAbility refuse to act, DeathAnimation plays on
    /// the ability manager instead of the weapon, and OnChangeWeaponComplete hands control to the
    /// drop animation.
    /// </summary>
    protected bool isDroppingAbility = false;
    protected bool isChangingWeapon = false;

    /// <summary>
    /// Abilities on the map from any player: appended by AbilityDropNotification and removed by
    /// removeDroppedAbility when they expire or when a claymore or EMP is set off.
    /// </summary>
    protected List<PlayerAbility> playersDroppedAbilities;
    /// <summary>
    /// Set in mainPlayerDeath and cleared in mainPlayerRespawnEnd; it blocks ability pickup, ends
    /// the KillStreak loop and keeps checkRespawnPoints polling.
    /// </summary>
    protected bool mainPlayerDead;

    protected bool lockActions = false;

    /// <summary>
    /// Time.time of the most recent death; checkRespawnPoints waits until more than 10 seconds have
    /// passed since it.
    /// </summary>
    protected float mainPlayerLastDeath;


    /// <summary>
    /// Hits the local player landed that were reported over Bluetooth. ServerHitNotification
    /// matches and removes them when the server echoes them, and mainPlayerDeath clears the list.
    /// </summary>
    private List<DataHit> ShotsGiven = new List<DataHit>();
    /// <summary>
    /// Maps a target's player id to the damage figure from the local player's last non-lethal hit
    /// on that target; filled only in team modes and read once per kill by checkAssistance.
    /// </summary>
    private Dictionary<int, int> AssistanceList = new Dictionary<int, int>();
    
    /// <summary>
    /// Together with abilitiesPickupTimeInterval this throttles checkAbilityPickup: Update runs it
    /// only once more than 1 second of Time.time has passed since the last run.
    /// </summary>
    private float lastTimeCheckedAbilitiesPickup = 0;
    private float abilitiesPickupTimeInterval = 1;

    /// <summary>
    /// From the local player's side: myTeamKills counts deaths of players on other teams,
    /// otherTeamKills counts deaths on the local player's team. Both are updated by
    /// ServerHitNotification and otherPlayerDead.
    /// </summary>
    public int myTeamKills = 0;
    public int otherTeamKills = 0;

    /// <summary>
    /// Looked up in Start when it was not assigned beforehand.
    /// </summary>
    private RdarButton radarB;


    // fields for dummy test
    string[] dummyUsers = new string[] { "Cthulhu", "R'lye", "Azathoth", "Ghroth", "Xexanoth", "Yog-Sothoth", "Abhoth", "Nyctelios", "Kassogtha", "Sebek", "Thasaidon", "Uitzilcapac", "Vhuzompha", "Yorith", "Zushakon", "Mynoghra", "Klosmiebhyx" };

    /// <summary>
    /// Null until onPlayerIdRetrieved stores the Person returned by the id request.
    /// </summary>
    protected Person mainPlayer;
    

    /// <summary>
    /// Found lazily in Update once the game is PLAYING; while it is null, no location updates are
    /// subscribed.
    /// </summary>
    private Mapbox.Unity.Location.AbstractLocationProvider locator;

    /// <summary>
    /// Set by both unsubscribe methods so that OnDestroy does not unsubscribe a second time;
    /// OnDestroy clears it again when it finds it set.
    /// </summary>
    private bool hasUnsubscribedAlready = false;

    #region ping/pong stuff
    /// <summary>
    /// Headshot kills counted inside the window of the HeadshotStreak coroutine, which resets it to
    /// 0 on both of its exits.
    /// </summary>
    private int headkills = 0;


    /// <summary>
    /// newTarget and lastTarget are shared between ShootGiven and checkDamageInLastAction:
    /// ShootGiven sets them on each hit, and the coroutine ends early when newTarget is raised and
    /// clears lastTarget once its 1.5 second window runs out.
    /// </summary>
    public bool newTarget = false;
    public Person lastTarget = null;
    /// <summary>
    /// Id of the player who last killed the local player, or -1 when none is pending; killing that
    /// player earns Revenge and resets it to -1.
    /// </summary>
    private int lastKiller = -1;


    /// <summary>
    /// Damage figure of the latest hit, passed to mainPlayerShotSomeone for display and compared
    /// with 50 for the Brutal Kill bonus.
    /// </summary>
    private int DamageinLastAction = 0;

    /// <summary>
    /// Keeps ShootGiven from starting a second checkDamageInLastAction while one is still polling.
    /// </summary>
    private bool isCheckLastRunning = false;

    /// <summary>
    /// Update turns these into MainPlayer.accuracy. ShootGiven caps totalRoundsOnTarget at
    /// totalRoundsFired, so the percentage cannot go above 100.
    /// </summary>
    public int totalRoundsFired = 0;
    public int totalRoundsOnTarget = 0;

    // temporal number of death for PlayerData
    int tempdeath = 0;
    #endregion
    #region ability vars

    private PlayerAbility lastAbilityTriggered;

    #endregion
    #region kill stuff
    /// <summary>
    /// kills and deaths are running totals; spawnKills is reset to 0 in mainPlayerDeath, so it
    /// counts kills since the last death.
    /// </summary>
    private int kills = 0;
    private int spawnKills = 0;
    private int deaths = 0;

    /// <summary>
    /// Seconds given to KillStreak as the window between kills for Double Kill and Triple Kill.
    /// </summary>
    public int killStreakDuration = 5;
    /// <summary>
    /// killStreakStarted stops a second KillStreak from starting while one runs; killStreakCount is
    /// raised on each kill in ShootGiven and set back to 0 only when that coroutine ends after a
    /// death.
    /// </summary>
    private bool killStreakStarted;
    private int killStreakCount;


    /// <summary>
    /// headshotStreak is true while the HeadshotStreak coroutine runs; headshotTimeout is its
    /// remaining poll count and is set back to 4 on exit.
    /// </summary>
    private bool headshotStreak = false;
    private float headshotTimeout = 4;
    #endregion

    /// <summary>
    /// Tracks whether the near-death effect is active, so UpdateLifeStats calls activate and
    /// deactivate only when the state actually changes.
    /// </summary>
    private bool isDying = false;


    #region Properties
    public WeaponManager[] mWeaponManager
    {
        get
        {
            return weaponManagers;
        }
    }

    public WeaponManager CurrentWeapon
    {
        get
        {
            return activeWeapon;
        }
    }

    /// <summary>
    /// Returns the slot last chosen through equipNextWeapon, which can differ from CurrentWeapon
    /// after a direct changeWeapon call.
    /// </summary>
    public int currentWeaponIndex
    {
        get
        {
            return activeWeaponIndex;
        }
    }

    public AbilityManager CurrentAbility
    {
        get
        {
            return abilityManager;
        }
    }

    public Person MainPlayer
    {
        get { return mainPlayer; }
        // Assigning here does not add or update the player in GameManager.PlayerList;
        // onPlayerIdRetrieved does that.
        set { mainPlayer = value; }
    }

    public bool isMainPlayerDead
    {
        get
        {
            return mainPlayerDead;
        }
    }
    #endregion

    void Start()
    {
        // Created before the id request is sent; drop notifications can only arrive after
        // onPlayerIdRetrieved has subscribed to them.
        playersDroppedAbilities = new List<PlayerAbility>();

        if (radarB == null)
        {
            radarB = FindObjectOfType<RdarButton>();
        }

        // This Person is sent with RequestPlayerId, and the Person handed to the callback becomes
        // mainPlayer, so the id used for the rest of the match comes from that reply.
        Person tempPlayer = new Person(0, IZSingleton<Auth>.Instance.DisplayName, Team.HUMAN);
        



        tempPlayer.userID = IZSingleton<Auth>.Instance.UserId;

        Debug.Log("[tam] GGM player is null"+(GlobalGameManager.player==null));

        if(GlobalGameManager.player!=null)
            Debug.Log("[tam] GGM player username is" + GlobalGameManager.player.playerData.username);

        // The username and thumbnail come from the GlobalGameManager profile when one exists with
        // a non-empty username; otherwise a name is drawn from dummyUsers.
        if (GlobalGameManager.player != null && !string.IsNullOrEmpty(GlobalGameManager.player.playerData.username))
        {
            tempPlayer.username = GlobalGameManager.player.playerData.username;
            tempPlayer.thumbnail = GlobalGameManager.player.playerData.thumbnailAddress;
            Debug.Log("[tam] username is " + tempPlayer.username);
        }
        else
        {
            // The int overload of Random.Range excludes its upper bound, so the index stays within
            // 0 to Length - 1.
            tempPlayer.username = dummyUsers[Random.Range(0, dummyUsers.Length)];
            Debug.Log("[tam] random user was generated and username is " + tempPlayer.username);
        }


        
        // The request completes later; until onPlayerIdRetrieved runs, mainPlayer is null and
        // MatchStarted and LobbyStarted do nothing.
        IZSingleton<QuickMatchDataConnection>.Instance.RequestPlayerId(tempPlayer, onPlayerIdRetrieved);
        activeWeaponIndex = 0;
    }

    public void MatchStarted()
    {
        if (mainPlayer != null)
        {
            // The heartbeat is started before the flags are set, but its first write happens only
            // after its one second wait, by which time matchStarted is already true.
            StartCoroutine(ImAlive());
            mainPlayer.matchStarted = true;
            MainPlayer.matchEnd = false;
            UpdatePlayer();
        }
    }

    public void LobbyStarted()
    {
        if (mainPlayer != null)
        {
            // ImAliveInLobby has no initial wait, so setting lobbyStarted before the first write
            // matters; the coroutine runs up to its first yield inside this call.
            StartCoroutine(ImAliveInLobby());
            mainPlayer.lobbyStarted = true;
            UpdatePlayer();
        }
    }

    public void LobbyEnded()
    {
        if (mainPlayer != null)
        {
            StopCoroutine(ImAliveInLobby());
            // Once lobbyStarted is false, ImAliveInLobby leaves its loop at its next check, about
            // one second later.
            mainPlayer.lobbyStarted = false;
            UpdatePlayer();
        }
    }



    private void onPlayerIdRetrieved(Person person)
    {
        Debug.Log("[Rud] onPlayerIdRetrieved mainPlayer ID " + person.id);
        mainPlayer = person;
        

        // Replaces an existing entry with the same id instead of adding a duplicate key, which
        // Dictionary.Add would reject.
        if (IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(mainPlayer.id))
        {
            IZSingleton<GameManager>.Instance.PlayerList[mainPlayer.id] = mainPlayer;
        }
        else
        {
            IZSingleton<GameManager>.Instance.PlayerList.Add(mainPlayer.id, mainPlayer);
            IZSingleton<GameManager>.Instance.printPlayerList();
        }

        // Handlers are attached only now because most of them compare incoming ids with
        // mainPlayer.id; SubscribeToNodes is called after they are all attached.
        IZSingleton<QuickMatchDataConnection>.Instance.SomeoneJoinedGameNotification += SomeoneJoinedGameNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.SomeoneLeftGameNotification += SomeoneLeftGameNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.HitNotification += HitNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.AbilityHitNotification += AbilityHitNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.AbilityDropNotification += AbilityDropNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.UpdatePlayerNotification += UpdatePlayerNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.PlayerLocationNotification += UpdatePlayerLocationNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.OnMatchDeleted += onMatchDeleted;
        IZSingleton<QuickMatchDataConnection>.Instance.SubscribeToNodes();

        //Initial location update to firebase;
        Location temp;

        // Seeds the first location write from LocationManager. Accuracy keeps the default of a new
        // Location, and UpdateLocation writes it if mainPlayer has no coordinates yet or they
        // differ by at least 1 meter.
        temp = new Location();
        temp.LatitudeLongitude = new Vector2d(IZSingleton<LocationManager>.Instance.playerLocation.latitude, IZSingleton<LocationManager>.Instance.playerLocation.longitude);
        UpdateLocation(temp);
    }

    private void onMatchDeleted()
    {
        // Reacts only by logging an analytics event; unsubscribing for a deleted match is done in
        // UnsubcribeOnDeletedMatch.
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("match", "deleted");

        AdvancedLogger.LogEvent("match_status", param);
    }

    void OnDestroy()
    {


        Debug.Log("OnDestroy playermanager");
        // If one of the unsubscribe methods already ran, the flag is consumed here and nothing is
        // unsubscribed a second time; otherwise the node listeners are removed before the event
        // handlers.
        if (!hasUnsubscribedAlready)
        {

            IZSingleton<QuickMatchDataConnection>.Instance.UnsubscribeToNodes();
            SoftUnsubcribe();
        }
        else
        {
            hasUnsubscribedAlready = false;
           
        }


        
    }

    // this function must be called when the match was deleted before starting the match
    private void UnsubcribeOnDeletedMatch()
    {
        // Same handler removal as SoftUnsubcribe, followed by a one second fade and a full game
        // reset.
        StopCoroutine(ImAlive());

        IZSingleton<QuickMatchDataConnection>.Instance.SomeoneJoinedGameNotification -= SomeoneJoinedGameNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.SomeoneLeftGameNotification -= SomeoneLeftGameNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.HitNotification -= HitNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.AbilityHitNotification -= AbilityHitNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.AbilityDropNotification -= AbilityDropNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.UpdatePlayerNotification -= UpdatePlayerNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.PlayerLocationNotification -= UpdatePlayerLocationNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.OnMatchDeleted -= onMatchDeleted;
        if (locator != null)
        {
            locator.OnLocationUpdated -= UpdateLocation;
        }

        Debug.LogWarning("[TAM] Unsubscribe on deletedMatch");

        // Set before the fade starts so that an OnDestroy during the reset skips the second
        // unsubscribe.
        hasUnsubscribedAlready = true;
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            ResetManagerIZ.ResetGame();
        }, 1);
    }

    private void SoftUnsubcribe()
    {
        // Removes the event handlers and the location subscription but leaves the node listeners
        // alone; OnDestroy calls UnsubscribeToNodes before this.
        StopCoroutine(ImAlive());

        IZSingleton<QuickMatchDataConnection>.Instance.SomeoneJoinedGameNotification -= SomeoneJoinedGameNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.SomeoneLeftGameNotification -= SomeoneLeftGameNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.HitNotification -= HitNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.AbilityHitNotification -= AbilityHitNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.AbilityDropNotification -= AbilityDropNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.UpdatePlayerNotification -= UpdatePlayerNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.PlayerLocationNotification -= UpdatePlayerLocationNotification;
        IZSingleton<QuickMatchDataConnection>.Instance.OnMatchDeleted -= onMatchDeleted;
        if (locator != null)
        {
            locator.OnLocationUpdated -= UpdateLocation;
        }

        Debug.LogWarning("[TAM] SoftUnsubcribe");

        hasUnsubscribedAlready = true;

    }

    private void UpdateLocation(Location coord)
    {
        // Accuracy is carried into the Coordinates so it is stored with the position.
        Coordinates temp = new Coordinates(coord.LatitudeLongitude.x, coord.LatitudeLongitude.y, coord.Accuracy);

        // A write is sent only when the new fix is at least 1 meter from the stored one. The
        // stored position changes only on a write, so small drifts add up: two moves of 0.6 meters
        // in one direction give no write after the first and a write after the second, at 1.2
        // meters.
        if (mainPlayer.coordinates == null || mainPlayer.coordinates.DistanceInMetersFromPoint(temp) >= 1)
        {
            mainPlayer.coordinates = temp;
            Debug.Log(Time.timeSinceLevelLoad + " location update");
            UpdatePlayer();
        }
        
    }

    public void UpdatePlayer()
    {
        // Writes the whole Person under currentMatchPath/players/playerID-<id>; for id 7 the last
        // path segment is "playerID-7". Score, kills, life and coordinates reach the server only
        // through calls like this one.
        IZSingleton<DataConnection>.Instance.UpdateChildren(
            mainPlayer,
            new string[] { IZSingleton<QuickMatchDataConnection>.Instance.currentMatchPath, "players", "playerID-" + mainPlayer.id }
        );
    }

    #region Notification Callbacks
    private void UpdatePlayerNotification(Person person)
    {
        // The local player's own updates echo back from the server and are ignored here, so they
        // cannot overwrite the local Person object.
        if (person.id != mainPlayer.id)
        {
            Debug.Log("[Match] [Rud] UpdatePlayerNotification " + person.id + " " + person.userID);
            if (!IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(person.id))
            {
                IZSingleton<GameManager>.Instance.PlayerList.Add(person.id, person);
                IZSingleton<GameManager>.Instance.printPlayerList();
            }
            else
            {
                IZSingleton<GameManager>.Instance.PlayerList[person.id] = person;
            }


            // Each remote player update during PLAYING re-runs the game-over check, so a death
            // reported by another client can end the match on this device.
            if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING)
            {
                if (IZSingleton<GameManager>.Instance.GameOverCheck())
                {
                    IZSingleton<GameManager>.Instance.EndGame();
                }
            }
        }
    }

    private void UpdatePlayerLocationNotification(PlayerLocationData playerLocationData)
    {
        if (playerLocationData.playerID != mainPlayer.id)
        {

            // Coordinates are stored only for players already in PlayerList, while the radar
            // receives every remote location update whether or not the player is listed.
            if (IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(playerLocationData.playerID))
            {
                IZSingleton<GameManager>.Instance.PlayerList[playerLocationData.playerID].coordinates = playerLocationData.coordinates;
            }


            IZSingleton<RadarManagerMapBox>.Instance.UpdatePlayerLocation(playerLocationData);
        }
    }

    private void SomeoneJoinedGameNotification(Person person)
    {
        // Accepts the join even when mainPlayer is null. It uses Add, so the id must not already
        // be in PlayerList.
        if (mainPlayer == null || person.id != mainPlayer.id)
        {
            IZSingleton<GameManager>.Instance.PlayerList.Add(person.id, person);
            IZSingleton<GameManager>.Instance.printPlayerList();
        }

    }

    private void SomeoneLeftGameNotification(Person person)
    {
        if (person.id != mainPlayer.id)
        {
            // Removing an id that is not in the list has no effect.
            IZSingleton<GameManager>.Instance.PlayerList.Remove(person.id);
            IZSingleton<GameManager>.Instance.printPlayerList();
        }
    }

    public void HitNotification(DataHit dataHit, bool bluetoothNotification)
    {
        
        Debug.Log("[Match] HitNotification ble: "+bluetoothNotification+"   datahit"+dataHit.getShooterID());

        // A hit is processed only when both shooter and target are in PlayerList and the hit
        // carries the current gameID; any other hit is dropped without a log.
        if (IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(dataHit.getTargetID()) && IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(dataHit.getShooterID()) && IZSingleton<GameManager>.Instance.gameID == dataHit.getGameID())
        {
            Person target = IZSingleton<GameManager>.Instance.PlayerList[dataHit.getTargetID()];
            Person shooter = IZSingleton<GameManager>.Instance.PlayerList[dataHit.getShooterID()];
            if (bluetoothNotification)
            {
                BleHitNotification(dataHit, target, shooter);
            }
            else
            {
                ServerHitNotification(dataHit);
            }
        }



    }


    private void BleHitNotification(DataHit dataHit, Person target, Person shooter)
    {
        Debug.Log("[Match ble] (" + mainPlayer.id + ") BleHitNotification: " + shooter.id + " VS " + target.id);



        // The Bluetooth hit is handled locally when the local player is the target or the shooter;
        // hits between two other players are ignored on this route.
        if (target.id == mainPlayer.id)
        {
            Debug.Log("[Match ble] ShootReceived: " + shooter.id + " -> " + target.id);

            IZSingleton<SoundManager>.Instance.Pain();
            IZSingleton<EffectManager>.Instance.Hit();
            
            


            // Damage is computed before ShootReceived lowers life and armor. If GetTotalHealth is
            // 100 and the hit reports 70 remaining, damage is 30; computed after ShootReceived it
            // would come out as 0.
            int damage = mainPlayer.GetTotalHealth() - dataHit.getTargetLife();

            ShootReceived(dataHit.getTargetLife(), dataHit.getTargetDeathCount(), shooter, target);

            dataHit.setDamage(damage);
            
            // The local player's client publishes the damage it received to the game node, which
            // is the server copy that the shooter later gets through ServerHitNotification.
            IZSingleton<QuickMatchDataConnection>.Instance.PublishHitToGameNode(dataHit);




        }
        else if (shooter.id == mainPlayer.id)
        {

            Debug.Log("[Match Ble] ShootGiven: " + shooter.id + " -> " + target.id);
            // Kept so that the server echo of the same hit can be found by checkShoots and not
            // scored twice; the headshot state is read from the camera handler at this moment.
            ShotsGiven.Add(dataHit);
            ShootGiven(dataHit.getTargetLife(), dataHit.getTargetDeathCount(), shooter, target, IZSingleton<NativeCameraHandler>.Instance.IsHeadShot());
        }

    
    }

    private void ServerHitNotification(DataHit dataHit)
    {

        // Looks for a Bluetooth record of this same hit among the local player's given shots; null
        // means the hit was not seen over Bluetooth.
        DataHit btHit = checkShoots(ShotsGiven, dataHit);

        if (btHit == null)
        {
            Debug.Log("[match Server] ####### -> no BT hit found");
        }



        // Kill bookkeeping runs for every lethal server hit, whoever the shooter is: team
        // counters, HUD score in team modes, the assist check and the kill feed.
        if (dataHit.getTargetLife() <= 0) // player target is dead
        {
            if (dataHit.getTargetTeam() == (int)mainPlayer.team)
            {
                otherTeamKills += 1;
            }
            else
            {
                myTeamKills += 1;
            }

            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
            {
                IZSingleton<IngameHud>.Instance.UpdateScore(myTeamKills, otherTeamKills);
            }

            checkAssistance(dataHit.getShooterID(), dataHit.getTargetID());


            // Both lookups succeed because HitNotification only calls this when shooter and target
            // are in PlayerList.
            IZSingleton<IngameHud>.Instance.KillNotification(IZSingleton<GameManager>.Instance.PlayerList[dataHit.getShooterID()].username, IZSingleton<GameManager>.Instance.PlayerList[dataHit.getTargetID()].username);

            Debug.Log("[match Server] Player target is dead");


            // A lethal hit already scored through Bluetooth is removed from ShotsGiven and
            // processing stops, so the shooter scoring below is not repeated.
            if (btHit != null)
            {
                Debug.Log("[match Server] this hit notification was already submitted by bluetooth");
                ShotsGiven.Remove(btHit);
                return;
            }
        }

        // Hits that the server reports between other players, or against the local player, end
        // here; damage to the local player is applied on the Bluetooth route.
        if (dataHit.getShooterID() == mainPlayer.id)
        {

            Debug.Log("[match Server] main player Shoot someone");
            // The non-lethal hit was already scored through Bluetooth; its record is consumed and
            // nothing else happens.
            if (btHit != null)
            {
                ShotsGiven.Remove(btHit);
                return;
            }
            Person target = IZSingleton<GameManager>.Instance.PlayerList[dataHit.getTargetID()];
            Person shooter = IZSingleton<GameManager>.Instance.PlayerList[dataHit.getShooterID()];
            Debug.Log("[Match Server] ShootGiven: " + shooter.id + " -> " + target.id);


            // With isServer true, ShootGiven reads its first argument as damage rather than
            // remaining health, so lethality is passed separately through isTargetDead.
            ShootGiven(dataHit.getDamage(), dataHit.getTargetDeathCount(), shooter, target, IZSingleton<NativeCameraHandler>.Instance.IsHeadShot(), true, dataHit.getTargetLife() <= 0);
        }
    }


    static DataHit checkShoots(List<DataHit> hits, DataHit hit)
    {
        // Returns the first record with the same shooter, target and remaining life, or null. A
        // Bluetooth record of shooter 3 hitting target 5 down to 40 matches a server hit with
        // those three values.
        foreach (DataHit iHit in hits)
        {
            if (iHit.getShooterID() == hit.getShooterID() && iHit.getTargetID() == hit.getTargetID() && iHit.getTargetLife() == hit.getTargetLife())
            {

                Debug.Log("-> hits: " + iHit.getShooterID() + "/" + hit.getShooterID() + " | " + iHit.getTargetLife() + "/" + hit.getTargetLife());

                return iHit;
            }
        }
        return null;
    }


    private IEnumerator HeadshotStreak()
    {
        // Waits 0.5 seconds and then polls once a second while headshotTimeout is above 0.
        // Starting at 4, the polls fall at about 0.5, 1.5, 2.5 and 3.5 seconds and the window
        // closes near 4.5 seconds.
        headshotStreak = true;
        yield return new WaitForSeconds(.5f);
        while (headshotTimeout > 0)
        {

            // A second headshot kill within the window closes it early; both exits reset
            // headkills, the flag and the timeout.
            if (headkills >= 2)
            {
                headkills = 0;
                headshotStreak = false;
                headshotTimeout = 4;
                yield break;
            }

            headshotTimeout--;
            yield return new WaitForSeconds(1);
        }

        headkills = 0;
        headshotStreak = false;
        headshotTimeout = 4;
        yield break;
    }

    // this method check if more than one hit was done in the same target in a time frame
    private IEnumerator checkDamageInLastAction()
    {

        // StartCoroutine runs this body up to its first yield at once, so newTarget is cleared
        // within the ShootGiven call that starts it.
        isCheckLastRunning = true;
        float timer = 1.5f;
        newTarget = false;

        // Polls at 0, 0.5 and 1.0 seconds and gives up at 1.5. If newTarget is raised meanwhile,
        // it zeroes the damage and exits without clearing lastTarget; at timeout it also clears
        // lastTarget, so the next hit counts as a first hit.
        while (timer > 0)
        {

            if (newTarget)
            {

                DamageinLastAction = 0;
                isCheckLastRunning = false;
                yield break;
            }

            timer -= .5f;
            yield return new WaitForSeconds(.5f);
        }

        DamageinLastAction = 0;
        isCheckLastRunning = false;
        lastTarget = null;
        yield break;

    }

    /// <summary>
    /// Scores a hit the local player landed. The meaning of targetHealth depends on isServer:
    /// Bluetooth callers pass the target's remaining health and server callers pass the damage
    /// dealt.
    /// </summary>
    private void ShootGiven(int targetHealth, int targetDeathCount, Person shooter, Person target, bool isHeadShot = false, bool isServer = false, bool isTargetDead = false)
    {

        // Counts a round on target but never above the rounds fired: with 3 fired and 3 already on
        // target, the count stays 3.
        totalRoundsOnTarget = Mathf.Clamp(totalRoundsOnTarget + 1, 0, totalRoundsFired);
        Debug.Log("[MATCH LOG]:" + Time.timeSinceLevelLoad + " -> targetHealt:" + targetHealth + "/" + target.GetTotalHealth() + " | isServer:" + isServer);

        // Three cases: no current target, the same target as before, or a switch to another
        // target. Off the server route the damage is total health minus remaining, so 100 total
        // and 70 remaining gives 30.
        if (lastTarget == null)
        {

            Debug.Log("[MATCH LOG]: a new target being hit ->" + target.GetName());
            lastTarget = target;
            newTarget = true;
            if (isServer)
            {
                // On the server route the first argument already holds the damage, so it is used
                // directly.
                DamageinLastAction = targetHealth;
            }
            else
            {
                DamageinLastAction = target.GetTotalHealth() - targetHealth;
            }

            if (!isCheckLastRunning)
            {
                StartCoroutine(checkDamageInLastAction());
            }
        }
        else if (lastTarget.id == target.id)
        {
            Debug.Log("[MATCH LOG]: hit same target as before -> " + target.GetName());
            if (!isCheckLastRunning)
            {
                StartCoroutine(checkDamageInLastAction());
            }
            newTarget = false;
            if (isServer)
            {
                DamageinLastAction = targetHealth;
            }
            else
            {
                DamageinLastAction = target.GetTotalHealth() - targetHealth;
            }
        }
        else
        {
            Debug.Log("[MATCH LOG]: a new target being hit ->" + target.GetName());
            // Switching targets restarts the grouping window and resets the HUD's running damage
            // value before the new hit is shown.
            StopCoroutine(checkDamageInLastAction());
            lastTarget = target;
            newTarget = true;
            if (isServer)
            {
                DamageinLastAction = targetHealth;
            }
            else
            {
                DamageinLastAction = target.GetTotalHealth() - targetHealth;
            }

            IZSingleton<IngameHud>.Instance.ResetDamageValue();
            StartCoroutine(checkDamageInLastAction());
        }

        if (DamageinLastAction <= 0)
        {
            Debug.Log("[MATCH LOG]:" + Time.timeSinceLevelLoad + " less than zero -> " + DamageinLastAction);
        }

        // Only positive values reach the HUD; a zero or negative figure is logged above and then
        // dropped by mainPlayerShotSomeone.
        mainPlayerShotSomeone(DamageinLastAction);

        Debug.Log("[MATCH LOG]: shoot given, Damage: " + DamageinLastAction);

        // On the Bluetooth route a kill is detected from remaining health at 0 or below; on the
        // server route it comes from isTargetDead.
        if (targetHealth <= 0 || isTargetDead)
        {

            Debug.Log("[MATCH LOG]: Target is being killed -> " + target.GetName());

            #region bonus stuff

            // First Blood needs a non-empty PlayerList in which nobody has a kill yet. The local
            // player's own killCount is increased only further down, so this kill is not yet
            // counted.
            bool firstBlood = false;
            foreach (KeyValuePair<int, Person> person in IZSingleton<GameManager>.Instance.PlayerList)
            {
                firstBlood = true;
                if (person.Value.killCount > 0)
                {
                    firstBlood = false;
                    break;
                }
            }

            if (firstBlood)
            {
                firstBlood = false;
                IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("First Blood", 15, "Lobby_Firstblood");

                MainPlayer.score += 15;

                Debug.Log("[MATCH LOG]: first blood");
            }

            // Brutal Kill needs at least 50 damage in the last grouped action and no target switch
            // flagged. For example, a 60 damage finishing hit on the target already being shot
            // earns 15 points.
            if (DamageinLastAction >= 50 && !newTarget)
            {
                DamageinLastAction = 0;
                StopCoroutine(checkDamageInLastAction());
                IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Brutal Kill", 15, "Lobby_BrutalKill");
                MainPlayer.score += 15;

                Debug.Log("[MATCH LOG]: brutal kill");
            }

            kills++;
            killStreakCount++;
            spawnKills++;

            // A headshot kill earns 30 points and counts toward the headshot streak; any other
            // kill earns 15, and about 30 percent of the time adds a taunt vocalization.
            if (isHeadShot)
            {
                IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Headshot", 30, "Lobby_Headshot");
                MainPlayer.score += 30;
                headkills++;

                Debug.Log("[MATCH LOG]: headshot");

                if (!headshotStreak)
                {
                    StartCoroutine(HeadshotStreak());
                }
            }
            else
            {
                MainPlayer.score += 15;

                string vocalizationReference = string.Empty;

                Debug.Log("[MATCH LOG]: Eliminated");

                // The float overload of Random.Range includes both ends, so the roll is in [0, 1]
                // and passes when it is 0.3 or lower.
                if (Random.Range(0f, 1f) <= 0.3f)
                {
                    vocalizationReference = IZSingleton<SoundManager>.Instance.prefixEvent + "Taunt";
                }

                IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Eliminated", 15, vocalizationReference);


            }

            // Killing the player who last killed the local player earns Revenge once; lastKiller
            // is reset so the bonus cannot repeat until the next death.
            if (lastKiller == target.id)
            {

                Debug.Log("[MATCH LOG]: revenge");
                IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Revenge", 10, "Lobby_Revenge");
                MainPlayer.score += 10;
                lastKiller = -1;
            }

            // KillStreak is started once and then tracks increases of killStreakCount by itself;
            // since the count was raised above first, the coroutine takes this kill as its
            // baseline.
            if (!killStreakStarted)
            {
                StartCoroutine(KillStreak(killStreakDuration));
            }

            // The kill is recorded on the local Person before UpdatePlayer sends the new score,
            // kill list and kill count.
            mainPlayer.killed.Add(target.id);
            mainPlayer.killCount++;
            #region update user data


            UpdatePlayer();


            #endregion
            #endregion
        }
        else
        {
            Debug.Log("[Tam] a non lethal shot was given");

            // Assist data is kept only in team modes. The stored figure is the target's total
            // health minus the remaining health from this hit, and it replaces any earlier figure
            // for that target.
            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
            {
                if (!AssistanceList.ContainsKey(target.id))
                {

                    Debug.Log("[Tam] new assist added to list");
                    AssistanceList.Add(target.id, target.GetTotalHealth() - targetHealth);

                }
                else
                {
                    Debug.Log("[Tam] Damage increase value for existing value");
                    AssistanceList[target.id] = target.GetTotalHealth() - targetHealth;
                }

            }
        }

    }


    public void clearAssistanceList()
    {
        Debug.Log("[Tam] Clear Assistance Dictionary");
        AssistanceList.Clear();
    }

    /// <summary>
    /// Awards an assist for a kill the local player was not part of but had damaged. A stored 60
    /// gives Critical Assistance for 10 points, a stored 30 gives Assistance for 5, and the entry
    /// is then removed so one kill yields one bonus.
    /// </summary>
    public void checkAssistance(int shooterId, int targetId)
    {
        if (mainPlayer.id != targetId && MainPlayer.id != shooterId)
        {

            Debug.Log("[Tam] main player is neither the target or the shooter");

            if (AssistanceList.ContainsKey(targetId))
            {
                if (AssistanceList[targetId] >= 50)
                {

                    Debug.Log("[Tam] Critical assist");
                    IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Critical Assistance", 10, "Lobby_Critical_Assist");
                    MainPlayer.score += 10;
                    UpdatePlayer();
                }
                else
                {

                    Debug.Log("[Tam] assist");
                    IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Assistance", 5, "Lobby_Assist");
                    MainPlayer.score += 5;
                    UpdatePlayer();
                }
                AssistanceList.Remove(targetId);
            }
            else
            {
                Debug.Log("[Tam] main player did not damaged target on round");
            }
        }
    }
    #endregion


    #region AbilityManagement
    private void AbilityDropNotification(PlayerAbility playerAbility)
    {
        Log("**************Ability drop Notification****************");
        // Every drop is listed and shown on the radar, whoever owns it; the owner and type decide
        // effects later in checkAbilityPickup.
        playersDroppedAbilities.Add(playerAbility);

        IZSingleton<RadarManagerMapBox>.Instance.OnAbilityDrop(playerAbility);
    }

    private void AbilityHitNotification(DataHitAbility dataHitAbility)
    {
        Log("**************Ability Hit Notification****************");

        if (dataHitAbility.playerAbility.abilityType == AbilityType.EMP || dataHitAbility.playerAbility.abilityType == AbilityType.CLAYMORE)
        {
            // Setting duration to 0 makes the next checkAbilityPickup treat the set-off claymore
            // or EMP as expired, since any positive time since spawn exceeds 0, and removes it
            // there.
            for (var i = 0; i < playersDroppedAbilities.Count; i++)
            {
                if (playersDroppedAbilities[i].id == dataHitAbility.playerAbility.id)
                {
                    playersDroppedAbilities[i].duration = 0;
                }
            }
        }

        // A claymore set off by another player is damaged locally so the radar and team counters
        // stay in step; the local player's own claymore hits are applied in manageClaymoreEffects.
        if (dataHitAbility.playerAbility.abilityType == AbilityType.CLAYMORE && IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(dataHitAbility.targetID) && IZSingleton<GameManager>.Instance.PlayerList.ContainsKey(dataHitAbility.playerAbility.ownerID) && dataHitAbility.targetID != mainPlayer.id)
        {
            OtherPlayerTriggerAbility(dataHitAbility);
        }
    }

    #endregion
    #region WeaponManagement
    public void setupPlayerWeaponInventory(Dictionary<WeaponType, WeaponData> inventory)
    {
        // activeWeapon is cleared and the old weapons are destroyed first, so when setupWeapons
        // calls changeWeapon, ResetActiveWeapon finds nothing active and the new first weapon is
        // activated directly.
        activeWeapon = null;
        Debug.Log("[561] setup weapon inventory  " + inventory.Count);
        if (weaponManagers != null)
        {
            for (int i = 0; i < weaponManagers.Length; i++)
            {
                if (weaponManagers[i] != null)
                    Object.Destroy(weaponManagers[i].gameObject);
            }

            weaponManagers = null;
        }

        weaponManagers = new WeaponManager[inventory.Count];
        int j = 0;
        foreach (KeyValuePair<WeaponType, WeaponData> pair in inventory)
        {
            // Loads the prefab named after the weapon type from Resources/Weapons and parents it
            // to the game camera so it renders with the view.
            GameObject weaponObj = Instantiate(Resources.Load("Weapons/" + EnumsUtility.GetWeponName(pair.Key))) as GameObject;
            weaponManagers[j] = weaponObj.GetComponent<WeaponManager>();
            weaponManagers[j].updateWeaponStats(pair.Value);
            weaponObj.transform.parent = IZSingleton<GameManager>.Instance.gameCamera.transform;
            j++;
        }
        setupWeapons();
    }

    public void setupWeapons()
    {
        // Every weapon gets the camera, its priority and a full clip, and is hidden; the first one
        // is then equipped, so the array must hold at least one weapon.
        for (int i = 0; i < weaponManagers.Length; i++)
        {
            weaponManagers[i].setGameCamera(IZSingleton<GameManager>.Instance.gameCamera);
            weaponManagers[i].WeaponPriority = i;
            setupWeaponAmmo(weaponManagers[i]);
            weaponManagers[i].gameObject.SetActive(false);
        }
        changeWeapon(weaponManagers[0]);
    }

    private void setupWeaponAmmo(WeaponManager weaponToSetup, bool resetClip = true)
    {
        // Moves one clip's worth out of the reserve. With reserve 90 and capacity 30, resetClip
        // gives clip 30 and reserve 60; without resetClip, the current clip is subtracted from the
        // reserve as it stands.
        if (resetClip)
            weaponToSetup.CurrentAmmoCount = weaponToSetup.MagazineCapacity;
        weaponToSetup.TotalAmmoCount = weaponToSetup.TotalAmmoCount - weaponToSetup.CurrentAmmoCount;
    }

    public void equipNextWeapon()
    {
        if (activeWeapon.CanSwitch())
        {
            // Cycles through the weapons with wrap-around: with 3 weapons, slot 2 goes back to 0.
            // It is skipped when the current weapon reports it cannot switch.
            activeWeaponIndex = (activeWeaponIndex + 1) % weaponManagers.Length;
            changeWeapon(weaponManagers[activeWeaponIndex]);
        }
    }

    public void changeWeapon(WeaponManager new_weapon)
    {
        // With a weapon active, Switch is called on it and activeWeapon points at the new weapon
        // at once, while the objects are swapped 0.2 seconds later; with none active, the new one
        // is shown immediately.
        activeWeapon = getActiveWeapon();
        if (activeWeapon!=null) Debug.Log(activeWeapon.name+new_weapon.name);
        if (activeWeapon != null)
        {
            Debug.Log("switching");
            activeWeapon.Switch();
            GameObject previousWeapon = activeWeapon.gameObject;
            activeWeapon = new_weapon;
            StartCoroutine(DeactivateWeapon(previousWeapon));
        }
        else
        {
            activeWeapon = new_weapon;
            activeWeapon.gameObject.SetActive(true);
        }


        if (OnWeaponChange != null)
            OnWeaponChange();

    }

    IEnumerator DeactivateWeapon(GameObject lastWeapon)
    {
        // Activates whatever activeWeapon is after the wait, so if the weapon changes again within
        // 0.2 seconds the latest choice is the one shown.
        yield return new WaitForSeconds(0.2f);
        Debug.Log(activeWeapon.name + " " + lastWeapon.name);
        activeWeapon.gameObject.SetActive(true);
        activeWeapon.SpawnSFX();
        lastWeapon.SetActive(false);
    }

    public void OnChangeWeaponComplete()
    {
        // During an ability drop the weapon stays hidden and the drop animation plays; otherwise
        // the weapon change is completed and the weapon shown.
        if (isDroppingAbility)
        {
            abilityManager.playDropAbilityAnimation();
        }
        else
        {
            isChangingWeapon = false;
            activeWeapon.gameObject.SetActive(true);
        }
    }

    public WeaponManager getActiveWeapon()
    {
        // Falls back to the first weapon in array order whose GameObject is active, or null when
        // none is active or the array was never built.
        if (activeWeapon != null)
            return activeWeapon;

        activeWeapon = ResetActiveWeapon();
        return activeWeapon;
    }

    public WeaponManager ResetActiveWeapon()
    {
        if (weaponManagers != null)
        {
            for (int i = 0; i < weaponManagers.Length; i++)
            {
                if (weaponManagers[i].gameObject.activeSelf)
                {
                    return weaponManagers[i];
                }
            }
        }
        return null;
    }

    public void startShoot()
    {
        // The shot timestamp is written to the lastShootAt field under the player node after
        // mainPlayer.Shoot(), and the write result is ignored.
        activeWeapon.StartShoot();
        mainPlayer.Shoot();

        // sends last shoot timestamp
        IZSingleton<DataConnection>.Instance.SetValue(mainPlayer.lastShootAt,
               new string[] { IZSingleton<QuickMatchDataConnection>.Instance.currentMatchPath, "players", "playerID-" + mainPlayer.id, "lastShootAt" },
               (bool res) =>
               {
                   // We don't need to know the results
               });
    }

    public void stopShoot()
    {

    }

    public void Reload()
    {
        if (!isChangingWeapon && !isDroppingAbility)
        {
            activeWeapon.Reload();
        }
    }

    public bool CanReload()
    {
        // Reloading also needs reserve ammunition above 0 and the weapon's own permission to play
        // the reload animation.
        return (!isChangingWeapon && !isDroppingAbility && activeWeapon.canPlayReloadAnim() && activeWeapon.TotalAmmoCount > 0);
    }

    #endregion

    #region player / ability methods
    public void DeathAnimation()
    {
        // The death animation plays on whichever object is in hand: the ability during a drop, the
        // weapon otherwise.
        if (!isDroppingAbility)
        {
            activeWeapon.playDeathAnim();
        }
        else
        {
            abilityManager.playDeathAnim();
        }

        IZSingleton<IngameHud>.Instance.GoOffline();

        StartCoroutine(EliminatedFade());

    }

    public IEnumerator EliminatedFade()
    {
        // The eliminated animation starts 2.5 seconds after the death animation.
        yield return new WaitForSeconds(2.5f);
        IZSingleton<IngameHud>.Instance.EliminatedAnim();

    }


    public void ShootReceived(int targetHealth, int targetDeathCount, Person shooter, Person target)
    {

        Debug.Log("--> shoot received. Shooter: " + shooter.id + " Target: " + target.id);
        // Remaining health is clamped to 0 to 255 before the damage is computed, so a negative
        // report counts as 0.
        targetHealth = Mathf.Clamp(targetHealth, 0, 255);

        int getDamageTemp = target.GetTotalHealth() - targetHealth;

        // vibrate handheld when damage is received
        if (getDamageTemp > 0)
        {
            // Armor absorbs damage first. With armor 10 and 30 damage, armor drops to 0 and life
            // loses the remaining 20.
            if (target.armor > 0)
            {
                int armorConsumed = System.Math.Min(target.armor, getDamageTemp);
                target.armor -= armorConsumed;
                getDamageTemp -= armorConsumed;
            }
            target.life -= getDamageTemp;

            Handheld.Vibrate();

            // mainPlayerDead is checked before any death handling below, so this closes the map
            // only for a hit taken while already dead in an outdoor respawn mode.
            if (mainPlayerDead && IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
            {
                if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
                {
                    IZSingleton<IngameHud>.Instance.CloseMap();
                    Debug.Log("  >>>>>>>>>>>>>>>>>>>>* closing map!");
                }
            }

            UpdateLifeStats();
        }

        // A death is recognised when the hit's death count is above the local one; the local count
        // rises by exactly one per such hit.
        if (targetDeathCount > target.deathCount)
        {
            target.deathCount++;
            target.killers.Add(shooter.id);

            if (target.id == mainPlayer.id)
            {
                mainPlayerDeath(shooter);
            }

        }

        UpdatePlayer();
    }

    private void OtherPlayerTriggerAbility(DataHitAbility hitAbility)
    {
        Person target = IZSingleton<GameManager>.Instance.PlayerList[hitAbility.targetID];
        Person shooter = IZSingleton<GameManager>.Instance.PlayerList[hitAbility.playerAbility.ownerID];
        // Applies an ability hit between other players to the local copies. With life 80, armor 10
        // and 30 damage: total 90, remaining 60, armor 0, life 60. With 5 damage: remaining 85,
        // armor 5, life 80.
        int damage = hitAbility.playerAbility.value;
        if (damage > 0)
        {
            int totalHealth = target.life + target.armor;
            int targetHealth = Mathf.Clamp(totalHealth - damage, 0, 255);
            target.armor = Mathf.Max(target.armor - damage, 0);
            target.life = targetHealth - target.armor;

            // A lethal ability hit updates the team counters and radar through otherPlayerDead;
            // nothing is written to the server here.
            if (target.life <= 0)
            {
                otherPlayerDead(target, shooter);
            }

            if (shooter.id == mainPlayer.id)
            {
                mainPlayerShotSomeone(damage);
            }
        }

    }

    private void manageHitAbilityEvent(DataHitAbility hitAbility)
    {

        Person target = IZSingleton<GameManager>.Instance.PlayerList[hitAbility.targetID];
        Person shooter = IZSingleton<GameManager>.Instance.PlayerList[hitAbility.playerAbility.ownerID];
        int damage = hitAbility.playerAbility.value;
        if (damage > 0)
        {
            Debug.Log(">>>>>>>>>>>>>>>>>>>> hit from " + shooter.id + " to " + target.id);

            // Armor absorbs first, then life is clamped to 0 to 1000, so a lethal hit leaves life
            // at exactly 0.
            if (target.armor > 0)
            {
                int armorConsumed = System.Math.Min(target.armor, damage);
                target.armor -= armorConsumed;
                damage -= armorConsumed;
            }
            target.life -= damage;
            target.life = Mathf.Clamp(target.life, 0, 1000);

            // Only the local player's own life changes update the HUD and the map; a hit the local
            // player dealt only shows the damage number.
            if (target.id == mainPlayer.id)
            {
                Debug.Log(" >>>>>>>>>>>>>>>>>>>> trying to close map!");
                if (IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
                {
                    if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
                    {
                        IZSingleton<IngameHud>.Instance.CloseMap();
                        Debug.Log("  >>>>>>>>>>>>>>>>>>>> closing map!");
                    }
                }

                UpdateLifeStats();
            }
            else if (shooter.id == mainPlayer.id)
            {
                mainPlayerShotSomeone(damage);
            }
        }

        // Death bookkeeping is written on both Person objects here, without the kill bonuses that
        // ShootGiven awards.
        if (target.life <= 0)
        {
            shooter.killCount++;
            shooter.killed.Add(target.id);
            target.deathCount++;
            target.killers.Add(shooter.id);

            if (target.id == mainPlayer.id)
                mainPlayerDeath(shooter);
        }

        UpdatePlayer();
    }


    public void setupPlayerAbilityInventory(Dictionary<AbilityType, PlayerAbility> inventory)
    {
        int i = 0;
        foreach (KeyValuePair<AbilityType, PlayerAbility> pair in inventory)
        {
            // Each entry instantiates its own prefab from Resources/Abilities under the game
            // camera, but only the last one stays referenced by abilityManager.
            GameObject abilityObj = Instantiate(Resources.Load("Abilities/" + EnumsUtility.GetAbilityPrefabName(pair.Key))) as GameObject;
            abilityManager = abilityObj.GetComponent<AbilityManager>();
            abilityManager.updateAbilityStats(pair.Value);
            abilityObj.transform.parent =IZSingleton<GameManager>.Instance.gameCamera.transform;
            i++;
        }
    }

    public void onFinishDroppingAbility()
    {
        // Clears the drop state, shows the weapon again and then announces the drop to the other
        // players.
        isDroppingAbility = false;
        activeWeapon.gameObject.SetActive(true);
        notifyServerAbilityDrop();
    }

    public void dropPrimaryAbility()
    {
        if (!isChangingWeapon && !isDroppingAbility)
        {
            // The weapon starts its switch at once, and the coroutine takes over after one second;
            // isDroppingAbility is set only once the weapon object has gone inactive.
            StartCoroutine(DropAbility());
            activeWeapon.Switch();
        }
    }

    IEnumerator DropAbility()
    {
        yield return new WaitForSeconds(1);
        activeWeapon.gameObject.SetActive(false);
        // Waits frame by frame until the weapon is also inactive in the hierarchy before the drop
        // animation begins.
        while (activeWeapon.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        Debug.Log("dropping ability...");

        isDroppingAbility = true;
        abilityManager.playDropAbilityAnimation();
    }

    private void notifyServerAbilityDrop()
    {
        // Works on the result of Clone so the manager's playerAbilityData itself is not stamped
        // with location, owner and spawn time; the spawn time later drives expiry in
        // checkAbilityPickup.
        PlayerAbility playerAbilityData = (PlayerAbility)abilityManager.playerAbilityData.Clone();
        playerAbilityData.location = mainPlayer.coordinates;
        playerAbilityData.ownerID = mainPlayer.id;
        playerAbilityData.spawnTime = DataConnection.ServerTimestamp;

        IZSingleton<QuickMatchDataConnection>.Instance.PublishAbilityDropToGameNode(playerAbilityData);
    }

    void manageAmmoKitEffects(PlayerAbility takenAbility)
    {
        bool canReceivePerks = false;
        // In team modes any teammate's kit counts, own kits included; in other modes only the
        // local player's own kits do, and a dead player gets nothing. The owner must be in
        // PlayerList in team modes.
        if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION)
        {
            if (IZSingleton<GameManager>.Instance.PlayerList[takenAbility.ownerID].team == mainPlayer.team)
            {
                canReceivePerks = true;
            }
        }
        else
        {
            if (takenAbility.ownerID == mainPlayer.id)
            {
                canReceivePerks = true;
            }
        }

        if (mainPlayer.life <= 0)
        {
            canReceivePerks = false;
        }

        if (canReceivePerks)
        {
            Debug.Log("[ABILITY] manageAmmoKitEffects triggered for " + takenAbility.abilityName + takenAbility.id);
            Debug.Log("[ABILITY] totalammocount was " + CurrentWeapon.TotalAmmoCount);
            // An ammo kit adds one magazine to the reserve, with clip and reserve together capped at
            // MaxAmmoCount. The clip is counted in because the ammo setup, called without refilling
            // the clip, takes it out of the reserve again.
            CurrentWeapon.TotalAmmoCount = Mathf.Clamp((CurrentWeapon.TotalAmmoCount + CurrentWeapon.CurrentAmmoCount + CurrentWeapon.MagazineCapacity), 0, CurrentWeapon.MaxAmmoCount);
            // With reserve 40, clip 10, capacity 30 and maximum 90, the clamp gives 80 and
            // setupWeaponAmmo then subtracts the clip, leaving 70. That is one magazine more, and
            // it repeats on each pickup check while the player stays in range.
            Debug.Log("[ABILITY] totalammocount is now " + CurrentWeapon.TotalAmmoCount);

            setupWeaponAmmo(CurrentWeapon, false);
            UpdateWeaponStats();
            IZSingleton<IngameHud>.Instance.AmmocrateUpdateAudio();
        }
        else
        {
            // An ineligible kit only hides the ammo overlay that checkAbilityPickup may have
            // shown.
            IZSingleton<IngameHud>.Instance.AmmocrateOverlayDectivation();
        }
    }
    void manageMediKitEffects(PlayerAbility takenAbility)
    {
        bool canReceivePerks = false;
        // Eligibility follows the same team and owner rules as the ammo kit, and additionally
        // requires life below maxLife.
        if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION)
        {
            if (IZSingleton<GameManager>.Instance.PlayerList[takenAbility.ownerID].team == mainPlayer.team)
            {
                canReceivePerks = true;
            }
            else
            {
                canReceivePerks = false;
            }
        }
        else
        {
            if (takenAbility.ownerID == mainPlayer.id)
            {
                canReceivePerks = true;
            }
            else
            {
                canReceivePerks = false;
            }
        }

        if (mainPlayer.life <= 0)
        {
            canReceivePerks = false;
        }

        if (mainPlayer.life >= mainPlayer.maxLife)
        {
            canReceivePerks = false;
        }
        if (canReceivePerks)
        {
            Debug.Log("[ABILITY] manageMediKitEffects triggered for " + takenAbility.abilityName + takenAbility.id);
            // Heals 5 per pickup check, about once a second while in range, clamped to 1 to
            // maxLife: life 97 of 100 becomes 100, after which the full-health rule stops further
            // healing.
            mainPlayer.life = Mathf.Clamp((mainPlayer.life + 5), 1, mainPlayer.maxLife);
            IZSingleton<IngameHud>.Instance.MedkitUpdateHealth();

            UpdateLifeStats();
            IZSingleton<InceptorManagerv2>.Instance.SetInceptorConfigData(mainPlayer.deathCount, mainPlayer.life);
            IZSingleton<GameManager>.Instance.setPlayerInceptorLedColor();
        }
        else
        {
            IZSingleton<IngameHud>.Instance.HudHealthOverlayDectivation();
        }
    }

    void manageClaymoreEffects(PlayerAbility takenAbility)
    {
        bool canTriggerAbility = false;
        // A claymore fires for enemies only: players on another team in team modes, anyone but its
        // owner otherwise.
        if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION)
        {
            if (IZSingleton<GameManager>.Instance.PlayerList[takenAbility.ownerID].team != mainPlayer.team)
            {
                canTriggerAbility = true;
            }
        }
        else
        {
            if (takenAbility.ownerID != mainPlayer.id)
            {
                canTriggerAbility = true;
            }
        }

        if (canTriggerAbility)
        {
            Debug.Log("[ABILITY] manageClaymoreEffects triggered for " + takenAbility.abilityName + takenAbility.id);
            // Damage is applied locally first so the Inceptor data sent next already reflects it;
            // the hit is then published and the claymore removed so it cannot fire twice.
            DataHitAbility hitAbility = new DataHitAbility(takenAbility, mainPlayer.id);
            manageHitAbilityEvent(hitAbility);
            IZSingleton<InceptorManagerv2>.Instance.SetInceptorConfigData(mainPlayer.GetDeathCount(), mainPlayer.GetTotalHealth());
            IZSingleton<QuickMatchDataConnection>.Instance.PublishHitAbilityToGameNode(hitAbility);
            removeDroppedAbility(takenAbility);
            IZSingleton<EffectManager>.Instance.FireClaymore();
        }
    }


    void manageEMPEffects(PlayerAbility takenAbility)
    {

        bool canTriggerAbility = false;

        // Uses the same enemy rule as the claymore but applies no local damage; it only publishes
        // the hit, removes the EMP and plays its effect.
        if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION)
        {
            if (IZSingleton<GameManager>.Instance.PlayerList[takenAbility.ownerID].team != mainPlayer.team)
            {
                canTriggerAbility = true;
            }
        }
        else
        {
            if (takenAbility.ownerID != mainPlayer.id)
            {

                canTriggerAbility = true;

            }
        }

        if (canTriggerAbility)
        {
            Debug.Log("[ABILITY] manageEMPEffects triggered for " + takenAbility.abilityName + takenAbility.id);
            DataHitAbility hitAbility = new DataHitAbility(takenAbility, mainPlayer.id);
            IZSingleton<QuickMatchDataConnection>.Instance.PublishHitAbilityToGameNode(hitAbility);
            removeDroppedAbility(takenAbility);
            IZSingleton<EffectManager>.Instance.FireEmp();
        }
    }

    private void removeDroppedAbility(PlayerAbility droppedAbility)
    {
        // Removes the ability from the list and tells the radar it has expired; an ability not in
        // the list is only passed to the radar.
        playersDroppedAbilities.Remove(droppedAbility);

        IZSingleton<RadarManagerMapBox>.Instance.OnAbilityExpired(droppedAbility);

    }
    #endregion

    #region Per Frame
    void Update()
    {
        // Nothing here runs outside the PLAYING state: no accuracy, no location subscription and
        // no ability pickup.
        if (IZSingleton<GameManager>.Instance.gameState == GameStates.PLAYING)
        {
            if (totalRoundsFired > 0)
            {
                // Accuracy as a rounded percentage: 7 rounds on target out of 10 fired gives 70.
                // It is skipped while nothing has been fired, avoiding a division by zero.
                MainPlayer.accuracy = Mathf.RoundToInt(100 * ((float)totalRoundsOnTarget / (float)totalRoundsFired));
            }

            if (locator == null)
            {
                // Searched for each frame until found; once found it is subscribed and its current
                // location is pushed at once.
                locator = FindObjectOfType<DeviceLocationProvider>() as DeviceLocationProvider;
                if (locator != null)
                {
                    locator.OnLocationUpdated += UpdateLocation;
                    UpdateLocation(locator.CurrentLocation);
                }
            }

            if (Time.time - lastTimeCheckedAbilitiesPickup > abilitiesPickupTimeInterval)
            {
                lastTimeCheckedAbilitiesPickup = Time.time;
                checkAbilityPickup();
            }
        }
    }

    public void StopPlayerManager()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// check if player are close to the current ability and if that do it the action
    /// </summary>
    void checkAbilityPickup()
    {
        // Dropped abilities have no effect in the shooting range.
        if (IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.SHOOTING_RANGE)
        {
            return;
        }

        // Iterates backwards because removeDroppedAbility can delete the current entry during the
        // loop.
        for (int i = playersDroppedAbilities.Count - 1; i >= 0; i--)
        {

            // Server timestamps are in milliseconds and durations in seconds: an ability spawned
            // at 1,000,000 with duration 30 expires once the server time passes 1,030,000.
            if (DataConnection.ServerTimestamp - playersDroppedAbilities[i].spawnTime > playersDroppedAbilities[i].duration * 1000) //expired ability
            {
                // An expiring ammo kit or medikit that currently owns the overlay turns it off
                // before removal.
                if (lastAbilityTriggered != null && lastAbilityTriggered == playersDroppedAbilities[i])
                {//if the expired ability is the triggered ability from the player

                    switch (playersDroppedAbilities[i].abilityType)
                    {
                        case AbilityType.AMMOKIT:
                            IZSingleton<IngameHud>.Instance.AmmocrateOverlayDectivation();
                            lastAbilityTriggered = null;
                            break;
                        case AbilityType.MEDIKIT:
                            IZSingleton<IngameHud>.Instance.HudHealthOverlayDectivation();
                            lastAbilityTriggered = null;
                            break;
                    }
                }


                //remove expired ability


                Debug.Log("REMOVING ABILITY " + playersDroppedAbilities[i].abilityName + " from " + playersDroppedAbilities[i].ownerID);
                removeDroppedAbility(playersDroppedAbilities[i]);
            }
            else if (mainPlayer.coordinates.DistanceFromPoint(playersDroppedAbilities[i].location) <= playersDroppedAbilities[i].radius && !mainPlayerDead)
            {
                // The local player is alive and within the ability's radius; ammo kits and
                // medikits apply on every check while in range, and claymores and EMPs remove
                // themselves once set off.
                Debug.Log("ABILITY IN RANGE: " + playersDroppedAbilities[i].abilityName + " from " + playersDroppedAbilities[i].ownerID);
                switch (playersDroppedAbilities[i].abilityType)
                {
                    case AbilityType.AMMOKIT:
                        // The overlay appears only when the reserve is below maximum, but the
                        // effect is attempted regardless and can still be refused by its own
                        // eligibility check.
                        if (CurrentWeapon.TotalAmmoCount < CurrentWeapon.MaxAmmoCount)
                        {
                            IZSingleton<IngameHud>.Instance.AmmocrateOverlayActivation();
                        }

                        manageAmmoKitEffects(playersDroppedAbilities[i]);

                        if (lastAbilityTriggered == null)
                        {
                            lastAbilityTriggered = playersDroppedAbilities[i];
                        }

                        break;
                    case AbilityType.CLAYMORE:
                        manageClaymoreEffects(playersDroppedAbilities[i]);
                        break;
                    case AbilityType.EMP:
                        manageEMPEffects(playersDroppedAbilities[i]);
                        break;
                    case AbilityType.MEDIKIT:
                        if (mainPlayer.life < mainPlayer.maxLife)
                        {
                            IZSingleton<IngameHud>.Instance.HudHealthOverlayActivation();
                        }

                        manageMediKitEffects(playersDroppedAbilities[i]);

                        if (lastAbilityTriggered == null)
                        {
                            lastAbilityTriggered = playersDroppedAbilities[i];
                        }

                        break;
                }
            }
            else
            { // abilities not triggered in main player

                // Leaving the radius of the ability that owns the overlay turns the overlay off
                // and frees lastAbilityTriggered for the next kit.
                if (lastAbilityTriggered != null && lastAbilityTriggered == playersDroppedAbilities[i])
                {
                    //close ability overlay if is active
                    switch (playersDroppedAbilities[i].abilityType)
                    {
                        case AbilityType.AMMOKIT:
                            IZSingleton<IngameHud>.Instance.AmmocrateOverlayDectivation();
                            lastAbilityTriggered = null;
                            break;
                        case AbilityType.MEDIKIT:
                            IZSingleton<IngameHud>.Instance.HudHealthOverlayDectivation();
                            lastAbilityTriggered = null;
                            break;
                    }
                }
            }

        }
    }

    private IEnumerator checkRespawnPoints()
    {
        // Polls every frame while dead. Outside the respawn modes it ends at once; inside them,
        // after more than 10 seconds, being within respawnRadius of any respawn point triggers the
        // respawn.
        while (mainPlayerDead)
        {
            if (mainPlayerDead)
            {
                if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
                {
                    // For a death at Time.time 100, a player standing inside a respawn point's
                    // radius starts the respawn at the first frame after time 110.
                    if (Time.time - mainPlayerLastDeath > 10)
                    {
                        for (int i = 0; i < IZSingleton<GameManager>.Instance.matchRules.respawnPoints.Count; i++)
                        {
                            if (IZSingleton<GameManager>.Instance.matchRules.respawnPoints[i].DistanceFromPoint(mainPlayer.coordinates) <= IZSingleton<GameManager>.Instance.matchRules.respawnRadius)
                            {
                                mainPlayerRespawn();
                                yield break;
                            }
                        }
                    }
                }
                else
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }

            yield return null;
        }
    }

    #endregion

    #region player death/shooting managerment
    public void mainPlayerDeath(Person killer)
    {
        // Records the killer for Revenge and sets mainPlayerDead before anything else, so
        // KillStreak ends at its next poll and ability pickup stops.
        deaths++;
        spawnKills = 0;
        lastKiller = killer.id;
        mainPlayerDead = true;
        mainPlayerLastDeath = Time.time;

        IZSingleton<InceptorManagerv2>.Instance.SetLedColor("RED", () =>{

        });

        stopShoot();
        // Any aim in progress is cancelled and the field of view restored, with sniper aiming
        // interrupted separately.
        if (CurrentWeapon.isAiming())
        {
            if (mainPlayer.playerClassType == PlayerClassType.SNIPER && CurrentWeapon.isSniperRifle)
            {
                IZSingleton<SniperManager>.Instance.InterruptAim();
            }
            CurrentWeapon.ResetFOV();
        }

        // In outdoor respawn modes the map is closed, the death animation plays, respawn polling
        // starts and the map reopens after 5 seconds.
        if (mainPlayerDead && IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
        {
            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
            {
                IZSingleton<IngameHud>.Instance.CloseMap();
            }
        }

        DeathAnimation();

        if (mainPlayerDead && IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
        {
            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
            {
                StartCoroutine(checkRespawnPoints());
            }
        }

        IZSingleton<SoundManager>.Instance.playDeathSound();

        if (mainPlayerDead && IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
        {
            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
            {
                StartCoroutine(openMap());
            }
        }
        stopShoot();

        // Pending Bluetooth records are discarded so server echoes arriving after death no longer
        // match them.
        ShotsGiven.Clear();
    }

    private IEnumerator openMap()
    {
        // Opens the map 5 seconds after death and calls the HUD respawn step half a second later.
        yield return new WaitForSeconds(5);
        IZSingleton<IngameHud>.Instance.OpenMap(true);
        yield return new WaitForSeconds(.5f);
        IZSingleton<IngameHud>.Instance.Respawn();
    }

    public void mainPlayerShotSomeone(int deltaHealth)
    {
        Debug.Log("[Match] mainPlayerShotSomeone launched");

        // Zero or negative damage shows no notification.
        if (deltaHealth > 0)
        {
            IZSingleton<IngameHud>.Instance.ShowDamageNotification(deltaHealth);
        }
    }

    public void mainPlayerStartWeapon()
    {
        // Disabling and re-enabling the same GameObject makes Unity call its disable and enable
        // callbacks again.
        CurrentWeapon.gameObject.SetActive(false);
        CurrentWeapon.gameObject.SetActive(true);
    }

    public void mainPlayerRespawnEnd()
    {
        // Assist records are cleared, life is restored to maxLife and each weapon is refilled;
        // armor is not changed here.
        clearAssistanceList();

        mainPlayerDead = false;
        mainPlayer.life = mainPlayer.maxLife;

        for (int i = 0; i < weaponManagers.Length; i++)
        {
            // The clip is emptied and the reserve set to maximum before setupWeaponAmmo moves a
            // full clip out: maximum 120 and capacity 30 give clip 30 and reserve 90.
            weaponManagers[i].CurrentAmmoCount = 0;
            weaponManagers[i].TotalAmmoCount = weaponManagers[i].MaxAmmoCount;
            setupWeaponAmmo(weaponManagers[i]);
        }

        UpdatePlayer();

        UpdateLifeStats();
        UpdateWeaponStats();

        Debug.Log(" -> RESPAWN!!!");
        // The Inceptor configuration is reset with the new death count and health, and then the
        // LED colour is set again.
        IZSingleton<InceptorManagerv2>.Instance.ResetInceptorConfigData(mainPlayer.GetDeathCount(), mainPlayer.GetHealth());
        IZSingleton<GameManager>.Instance.setPlayerInceptorLedColor();

        
    }

    public void mainPlayerRespawn()
    {
        // Only starts the countdown and closes the map; mainPlayerDead, life and ammo are reset in
        // mainPlayerRespawnEnd.
        IZSingleton<GameManager>.Instance.StartRespawnCountdown();

        if (mainPlayerDead && IZSingleton<GameManager>.Instance.matchRules.placeType == PlaceType.OUTDOOR)
        {
            if (IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.DEATHMATCH_RESPAWN || IZSingleton<GameManager>.Instance.matchRules.matchType == MatchType.SINGLE_TEAM_DEATHMATCH)
            {
                IZSingleton<IngameHud>.Instance.CloseMap();
            }
        }
    }

    public void otherPlayerDead(Person target, Person shooter = null)
    {
        Debug.Log(target.id + " killed by " + shooter.id);

        Debug.Log("[Rud] team: " + target.team + " loosed a player");

        // A death on the local player's team is a point for the other team, and vice versa; the
        // radar is then told the player died.
        if (target.team == mainPlayer.team)
        {
            otherTeamKills += 1;
        }
        else
        {
            myTeamKills += 1;
        }

        IZSingleton<RadarManagerMapBox>.Instance.OnPlayerDeath(target.id);
    }


    public void otherPlayerRespawn(Person target)
    {
        Debug.Log(target.id + " respawned ");
        IZSingleton<RadarManagerMapBox>.Instance.OnPlayerRespawn(target.id);
    }
    #endregion

    #region Time/Messages and GameData Refreshers
    private IEnumerator ImAlive()
    {

        int test = 0;

        // Waits one second, then writes the lastSteen value to the player's lastSeen field about
        // once a second while matchStarted is true.
        yield return new WaitForSeconds(1);
        while (true)
        {
            if (mainPlayer.matchStarted)
            {
                IZSingleton<DataConnection>.Instance.SetValue(mainPlayer.lastSteen,
                               new string[] { IZSingleton<QuickMatchDataConnection>.Instance.currentMatchPath, "players", "playerID-" + mainPlayer.id, "lastSeen" },
                               (bool res) =>
                               {
                               });
                test++;
            }

            yield return new WaitForSeconds(1);

            // The heartbeat ends when the match is no longer started, the player has left, or the
            // game enters GHOSTMODE.
            if (!mainPlayer.matchStarted)
            {
                yield break;
            }

            if (mainPlayer.hasLeft)
            {
                yield break;
            }

            if (IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
            {
                yield break;
            }
        }
    }



    void RecursiveAlive(int test)
    {
        // Performs the same lastSeen write as ImAlive, but each write's completion callback starts
        // the next one with no delay, until the player is null, the match is no longer started,
        // the player has left or the game is in GHOSTMODE.
        if (mainPlayer == null)
        {
            Debug.Log(test + " Last Alive check -> mainplayer null");
            return;
        }

        if (!mainPlayer.matchStarted)
        {
            Debug.Log(test + " Last Alive check -> matchend");
            return;
        }

        if (mainPlayer.hasLeft)
        {
            Debug.Log(test + " Last Alive check -> hasleft");
            return;
        }

        if (IZSingleton<GameManager>.Instance.gameState == GameStates.GHOSTMODE)
        {
            Debug.Log(test + " Last Alive check -> ghostmode");
            return;
        }

        if (mainPlayer.matchStarted)
        {
            IZSingleton<DataConnection>.Instance.SetValue(mainPlayer.lastSteen,
                   new string[] { IZSingleton<QuickMatchDataConnection>.Instance.currentMatchPath, "players", "playerID-" + mainPlayer.id, "lastSeen" },
                   
                   (bool res) =>
                   {
                       Debug.Log("result for test " + test + " -> " + res);
                       test++;
                       RecursiveAlive(test);
                   });

        }
    }

    // keeps changing the lobbyLastseen players variable
    private IEnumerator ImAliveInLobby()
    {
        while (true)
        {
            // Unlike ImAlive this runs without an initial wait and also writes the whole Person
            // every second while lobbyStarted is true.
            if (mainPlayer.lobbyStarted)
            {
                IZSingleton<DataConnection>.Instance.SetValue(mainPlayer.lobbyLastSeen,
                                   new string[] { IZSingleton<QuickMatchDataConnection>.Instance.currentMatchPath, "players", "playerID-" + mainPlayer.id, "lobbyLastSeen" });
                UpdatePlayer();
            }

            yield return new WaitForSeconds(1);

            if (!mainPlayer.lobbyStarted)
            {
                yield break;
            }

            if (mainPlayer.hasLeft)
            {
                yield break;
            }
        }
    }
    #endregion
    #region indicators
    private IEnumerator KillStreak(int Seconds)
    {
        // Started by the first kill after killStreakCount was raised, so that kill is the baseline
        // and only later kills are detected here.
        float Timer = Seconds;
        int oldKillStreak = killStreakCount;
        int Sequence = 0;

        killStreakStarted = true;

        // Polls every 0.25 seconds until the player dies; killStreakCount counts kills since the
        // last death and is reset only when this loop ends.
        while (mainPlayerDead == false)
        {
            if (killStreakCount > oldKillStreak)
            {
                // Multi Kill appears when the count rose by more than one between two polls.
                if (killStreakCount - oldKillStreak > 1)
                {
                    IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Multi Kill", 50, "Lobby_MultiKill");
                }
                // Timer starts at Seconds and is reset after each kill, so Double and Triple Kill
                // need the next kill within that window: with 5 seconds, a second kill 3 seconds
                // after the first earns Double Kill, one after 6 seconds does not.
                if (Timer > 0)
                {
                    if (killStreakCount == 2)
                    {
                        IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Double Kill", 20, "Lobby_DoubleKill");

                        MainPlayer.score += 20;

                        Timer = Seconds;
                    }
                    else if (killStreakCount == 3)
                    {
                        IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Triple Kill", 30, "Lobby_TripleKill");

                        MainPlayer.score += 30;
                    }
                }

                // Spree milestones at 5, 7 and 10 kills are awarded regardless of the timer.
                if (killStreakCount == 5)
                {
                    IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Killing spree", 50, "Lobby_Killingspree");

                    MainPlayer.score += 50;
                }
                else if (killStreakCount == 7)
                {
                    IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Unstoppable", 70, "Lobby_Unstoppable");

                    MainPlayer.score += 70;
                }
                else if (killStreakCount == 10)
                {
                    IZSingleton<BonusScoreNotificationController>.Instance.AddBonusNotification("Rampage", 100, "Lobby_Rampage");

                    MainPlayer.score += 100;
                }

                Sequence++;
                Timer = Seconds;

                oldKillStreak = killStreakCount;

                UpdatePlayer();
            }

            Timer -= .25f;

            yield return new WaitForSeconds(.25f);
        }

        killStreakCount = 0;
        oldKillStreak = killStreakCount;

        killStreakStarted = false;
        yield break;
    }
    #endregion

    #region UI
    public void UpdateLifeStats()
    {
        // With health above 0, the effect turns on at 15 or below and off once health goes above
        // 15; at 0 or below it is turned off.
        if (mainPlayer.GetHealth() > 0)
        {
            if (!isDying)
            {
                if (mainPlayer.GetHealth() <= 15)
                {
                    IZSingleton<EffectManager>.Instance.NearToDeathActivate();
                    isDying = true;
                }
            }
            else
            {
                if (mainPlayer.GetHealth() > 15)
                {
                    IZSingleton<EffectManager>.Instance.NearToDeathDeactivate();
                    isDying = false;
                }
            }
        }
        else
        {
            if (isDying)
            {
                IZSingleton<EffectManager>.Instance.NearToDeathDeactivate();
                isDying = false;
            }
        }

        // The HUD receives health and armor on every call, whether or not the effect state
        // changed.
        IZSingleton<IngameHud>.Instance.InitLife(mainPlayer.GetHealth(), mainPlayer.GetArmor());
    }

    public void UpdateWeaponStats()
    {
        activeWeapon.updateWeaponUI();
    }
    #endregion

    #region Debbugin
    private void Log(string msg)
    {

    }
    #endregion

    /// <summary>
    /// method called for changing player classes
    /// </summary>
    #region new Player class feature
    public void playerUpdateClass(PlayerClassType pct)
    {
        // Every class gets the same limits, 10 armor and 100 HP; only the class type differs.
        PlayerClass temppc = new PlayerClass();
        temppc.maxArmor = 10;
        temppc.maxHP = 100;
        temppc.playerClassType = pct;

        MainPlayer.playerClassType = pct;
        MainPlayer.setPlayerClass(temppc);
    }
    #endregion


}
