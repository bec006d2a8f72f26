/*
 * Connects the client to quick matches stored in the Firebase Realtime Database under
 * matches/<quad key>. As the player moves, fpsInvitationSubscriptionCheck keeps listeners on the
 * games and taken nodes of the tiles around the position, so new games nearby arrive as
 * invitations and tile bookings are tracked. A host books the tile, runs a counter transaction for
 * a game id, then writes the match rules and its owner id; a joiner runs a second counter
 * transaction for a player id and writes its player node. Once currentMatchPath points at a match,
 * SubscribeToNodes turns database child events into the public Action notifications, and the
 * Publish methods write hits, ability events, player state and locations back. It also stores
 * location data under usersPrivate, sends nearby-user requests and loads public user profiles.
 */
using Firebase;
using Firebase.Database;
using FenteVel.Entities;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using static DataEntities;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public sealed class QuickMatchDataConnection : IZSingleton<QuickMatchDataConnection>
{
    /// <summary>
    /// The database handlers below invoke several of these Action fields after converting the
    /// snapshot JSON with JsonUtility, skipping any field that is null.
    /// </summary>
    public System.Action<Person> SomeoneJoinedGameNotification;
    public System.Action<Person> SomeoneLeftGameNotification;
    public System.Action<DataHit,bool> HitNotification;
    public System.Action<PlayerAbility> AbilityDropNotification;
    public System.Action<DataHitAbility> AbilityHitNotification;

    public System.Action<int, int> DeathNotification;
    public System.Action<Person> UpdatePlayerNotification;
    public System.Action<PlayerLocationData> PlayerLocationNotification;

    /// <summary>
    /// reset() sets InvitationRecievedNotification and OnMatchDeleted to null, so listeners on
    /// these two must attach again after each reset.
    /// </summary>
    public System.Action InvitationRecievedNotification;
    public System.Action<string> OnOwnerIDChange;
    public System.Action OnMatchDeleted;

    /// <summary>
    /// Stored by the first Init call only; onInitFailureAction is reached only through
    /// onInitFailure.
    /// </summary>
    private Action onInitSuccessAction;
    private Action<string> onInitFailureAction;

    /// <summary>
    /// Tile key of the last position handled by fpsInvitationSubscriptionCheck. It names the
    /// matches node used for booking and for new games. It starts empty, so the first check always
    /// sees a change and subscribes.
    /// </summary>
    public string currentQuadKey = string.Empty;

    /// <summary>
    /// Static and set by every subscribeAllQuadKeys call, so CanBeInvited resubscribes around the
    /// last centre that was used.
    /// </summary>
    public static Coordinates lastCoords;

    /// <summary>
    /// Database path of the active match or booked tile, with a leading slash, such as
    /// /matches/&lt;quad key&gt;/games/gameID-4 for a host or a slash plus the invite path for a
    /// joiner. Most reads, writes and subscriptions append to it.
    /// </summary>
    public string currentMatchPath;
    /// <summary>
    /// Child node names under a match; each hit, ability drop or ability hit is pushed under these
    /// as its own keyed child.
    /// </summary>
    public const string HitNotificationNodeDatabase = "notificationHit";
    public const string AbilityDropNotificationNodeDatabase = "notificationAbilityDrop";
    public const string AbilityHitNotificationNodeDatabase = "notificationAbilityHit";
    /// <summary>
    /// Quad keys that currently have listeners. It is checked before adding, so a key reached by
    /// several of the nine samples is subscribed only once.
    /// </summary>
    private List<string> quadkeySubscribed;

    /// <summary>
    /// Set by OnFPSQKTaken from the taken node's username child, and cleared by OnFPSQKFreed and
    /// unsubscribeAllQuadKeys; deleteReservation reads both fields.
    /// </summary>
    public bool quadKeyReserved;
    public string quadKeyReservedBy;
    public PopupComposer invitationPopUp;

    /// <summary>
    /// Id chosen by the last run of CalculateId. The transaction success handlers read it to build
    /// the gameID-N or playerID-N key, so game and player requests share this one field.
    /// </summary>
    private int tempIDRequest;

    private bool isInitialized;
    /// <summary>
    /// Counts invitation popups shown; JoinMatch sets it back to 0.
    /// </summary>
    private int notificationReceived;
    /// <summary>
    /// False until the first subscription, so the first tile change subscribes without
    /// unsubscribing first.
    /// </summary>
    private bool firstQuadKeySetted;
    /// <summary>
    /// Cleared by RequestGameID and OnFpsInvitationAccepted, so no popup appears once this client
    /// hosts or joins; reset() sets it back to true.
    /// </summary>
    private bool canAcceptGameInvitation = true;
    /// <summary>
    /// When true, fpsInvitationSubscriptionCheck still runs the location routines but skips quad
    /// key subscriptions, and OnFpsInvitationAccepted returns without joining.
    /// </summary>
    private bool doNotInviteMe;
    /// <summary>
    /// Guard flags for the two location coroutines. Each is cleared as soon as its write is issued,
    /// not when the write completes.
    /// </summary>
    private bool isSaveFirstLocationRoutineRunning;
    private bool isSetLastKnownLoactionRunning;
    /// <summary>
    /// Quad key of the game this client requested or joined; together with gameID it lets
    /// OnFPSInvitationRecieved skip this client's own game.
    /// </summary>
    private string fpsGameQuadkey;
    private int gameID;

    public QuickMatchDataConnection() { }
    public DatabaseReference RootDatabase { get; private set; }
    public string TasksDatabase { get; private set; }
    public string TaskResponsesDatabase { get; private set; }
    public string MatchesDatabase { get; private set; }

    public int GameID
    {
        get
        {
            return gameID;
        }
    }

    /// <summary>
    /// The first call stores the callbacks and invokes onSuccess at once. It then hooks the
    /// location events, names the database paths and runs a first subscription check at the current
    /// centre coordinates.
    /// </summary>
    public void Init(System.Action onSuccess, Action<string> onFailure)
    {
        // A repeat call does not repeat setup. It re-enables invitations, attaches the location
        // handlers once more (delegate += adds a further copy each time) and clears
        // LocationManager.IsOriginSet, then returns.
        if (isInitialized)
        {
            Debug.Log("[dev-a] do not invite me");
            doNotInviteMe = false;
            IZSingleton<LocationManager>.Instance.onOriginSet += fpsInvitationSubscriptionCheck;
            IZSingleton<LocationManager>.Instance.onPlayerLocationChanged += fpsInvitationSubscriptionCheck;
            LocationManager.IsOriginSet = false;
            return;
        }

        isInitialized = true;

        this.onInitSuccessAction = onSuccess;
        this.onInitFailureAction = onFailure;

        // onSuccess runs before RootDatabase and the path names below are assigned, so it cannot
        // rely on them.
        if (onInitSuccessAction != null)
        {
            onInitSuccessAction.Invoke();
        }


       IZSingleton<LocationManager>.Instance.onOriginSet += fpsInvitationSubscriptionCheck;
       IZSingleton<LocationManager>.Instance.onPlayerLocationChanged += fpsInvitationSubscriptionCheck;


        // These must be assigned before fpsInvitationSubscriptionCheck runs, because
        // subscribeAllQuadKeys builds its references from RootDatabase and MatchesDatabase.
        RootDatabase                = DataConnection.DbRoot;
        TasksDatabase               = "queue/tasks";
        TaskResponsesDatabase       = "taskResponses";
        MatchesDatabase             = "matches";
        fpsInvitationSubscriptionCheck(LocationManager.CenterWorldCoordinates);
        Analytics.enabled = true;
        Analytics.deviceStatsEnabled = true;
        AdvancedLogger.LogHeaderEvent();
    }

    /// <summary>
    /// Drops every quad key listener, so no invitations or reservation updates arrive; the location
    /// routines started by fpsInvitationSubscriptionCheck keep running.
    /// </summary>
    public void CannotBeInvited()
    {
        doNotInviteMe = true;
        unsubscribeAllQuadKeys();
    }

    /// <summary>
    /// Resubscribes around lastCoords, the centre passed to the last subscribeAllQuadKeys call.
    /// </summary>
    public void CanBeInvited()
    {
        doNotInviteMe = false;
        subscribeAllQuadKeys(lastCoords);
    }

    /// <summary>
    /// Listens on a 3x3 grid of sample points around coords, so invitations from neighbouring tiles
    /// also arrive. For example, offsets i=-1 and j=1 give the sample (latitude - 0.000452,
    /// longitude + 0.00063). A sample that lands in a tile already listed adds nothing.
    /// </summary>
    private void subscribeAllQuadKeys(Coordinates coords)
    {
        lastCoords = coords;
        Coordinates actualCellSize = new Coordinates(0.000452, 0.00063);

        if (quadkeySubscribed == null)
        {
            quadkeySubscribed = new List<string>();
        }

        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                Coordinates searchCoords = new Coordinates(coords.latitude + i * actualCellSize.latitude, coords.longitude + j * actualCellSize.longitude);

                // Converts the sample point to its tile key, which is the node name used under
                // matches.
                String quadkey = searchCoords.TilePath(17);

                if (!quadkeySubscribed.Contains(quadkey))
                {
                    Debug.Log("subscribing to: " + quadkey);
                    quadkeySubscribed.Add(quadkey);
                    // Each tile gets three listeners. New games become invitations, and adds and
                    // removals under taken track whether the tile is booked.
                    RootDatabase.Child(MatchesDatabase).Child(quadkey).Child("games").ChildAdded += OnFPSInvitationRecieved;
                    RootDatabase.Child(MatchesDatabase).Child(quadkey).Child("taken").ChildAdded += OnFPSQKTaken;
                    RootDatabase.Child(MatchesDatabase).Child(quadkey).Child("taken").ChildRemoved += OnFPSQKFreed;

                }
            }
        }
    }

    /// <summary>
    /// Detaches every listener added by subscribeAllQuadKeys and forgets any reservation seen.
    /// </summary>
    private void unsubscribeAllQuadKeys()
    {
        if (quadkeySubscribed != null)
        {
            foreach (var quad in quadkeySubscribed)
            {
                RootDatabase.Child(MatchesDatabase).Child(quad).Child("games").ChildAdded -= OnFPSInvitationRecieved;
                RootDatabase.Child(MatchesDatabase).Child(quad).Child("taken").ChildAdded -= OnFPSQKTaken;
                RootDatabase.Child(MatchesDatabase).Child(quad).Child("taken").ChildRemoved -= OnFPSQKFreed;
                quadKeyReservedBy = null;
                quadKeyReserved = false;

            }
            // Clearing the list lets the next subscribeAllQuadKeys attach all its samples afresh.
            quadkeySubscribed.Clear();
        }
        else
        {
            // When no list exists yet, only the listeners of currentQuadKey are detached.
            RootDatabase.Child(MatchesDatabase).Child(currentQuadKey).Child("games").ChildAdded -= OnFPSInvitationRecieved;
            RootDatabase.Child(MatchesDatabase).Child(currentQuadKey).Child("taken").ChildAdded -= OnFPSQKTaken;
            RootDatabase.Child(MatchesDatabase).Child(currentQuadKey).Child("taken").ChildRemoved -= OnFPSQKFreed;
            quadKeyReservedBy = null;
            quadKeyReserved = false;
        }
    }

    /// <summary>
    /// Runs on every origin set and every player location change. It first starts any location
    /// routine that is not already running. Then, unless invitations are off, it moves the
    /// listeners when the player enters a new tile.
    /// </summary>
    public void fpsInvitationSubscriptionCheck(Coordinates coords)
    {
        if (!isSaveFirstLocationRoutineRunning)
        {
            // FirstLocation is set only after a successful write, so once the first location is
            // stored this routine is not started again.
            if (!PlayerPrefs.HasKey("FirstLocation"))
            {
                StartCoroutine(checkInceptorConnectionRoutine(coords));
            }
        }
        if (!isSetLastKnownLoactionRunning)
        {
            // This routine has no preference check, so each location change that finds no routine
            // waiting writes lastLocation again.
            StartCoroutine(SetLastKnownLocation(coords));
        }

        if (doNotInviteMe)
        {
            return;
        }

        // Listeners move only when the tile key changes; moving within one tile does nothing here.
        if (coords.TilePath(17) != currentQuadKey)
        {
            // On the very first tile there is nothing to detach yet.
            if (firstQuadKeySetted)
            {

                unsubscribeAllQuadKeys();
            }

            subscribeAllQuadKeys(coords);
            currentQuadKey = coords.TilePath(17);
            firstQuadKeySetted = true;
        }
    }

    /// <summary>
    /// Waits, polling once a second, until the Inceptor manager is ready. It then stores the
    /// activation location under usersPrivate and retries the whole routine, a second later, if the
    /// write fails.
    /// </summary>
    IEnumerator checkInceptorConnectionRoutine(Coordinates coords, bool retry = false)
    {
        // The flag blocks new starts only while this routine waits; it is cleared right after the
        // write is issued.
        isSaveFirstLocationRoutineRunning = true;
        if (retry)
        {
            yield return new WaitForSeconds(1);
        }
        while (!IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady)
        {
            yield return new WaitForSeconds(1);
        }

        // Writes coords to usersPrivate/<user id>/activation/location. The callback runs later,
        // after the running flag has already been cleared.
        IZSingleton<DataConnection>.Instance.SetValue(coords, new string[] { "usersPrivate", IZSingleton<Auth>.Instance.UserId, "activation", "location" }, (s) =>
        {
            if (s)
            {
                PlayerPrefs.SetInt("FirstLocation", 1);
            }
            else
            {
                // The retry sets the running flag again at its start, so
                // fpsInvitationSubscriptionCheck does not start a parallel copy while the retry
                // waits.
                StartCoroutine(checkInceptorConnectionRoutine(coords, true));
            }

        });
        isSaveFirstLocationRoutineRunning = false;
        yield return null;
    }

    /// <summary>
    /// Waits until GPS is running, then stores the last known location. A failed write starts the
    /// routine again with the same coordinates, a second later.
    /// </summary>
    IEnumerator SetLastKnownLocation(Coordinates coords, bool retry = false)
    {

        // Each call receives the coords current at its start, so the value written is that
        // position, not the latest one reached during the wait.
        isSetLastKnownLoactionRunning = true;
        if (retry)
        {
            yield return new WaitForSeconds(1);
        }
        while (IZSingleton<LocationManager>.Instance.gpsStatus != LocationManager.GPSStatus.Running)
        {
            yield return new WaitForSeconds(1);
        }

        IZSingleton<DataConnection>.Instance.SetValue(coords, new string[] { "usersPrivate", IZSingleton<Auth>.Instance.UserId, "lastLocation" }, (s) =>
        {
            if (s)
            {
                // KnownLocation is stored here, but this routine runs whether or not it is set.
                PlayerPrefs.SetInt("KnownLocation", 1);
            }
            else
            {
                StartCoroutine(SetLastKnownLocation(coords, true));
            }

        });
        isSetLastKnownLoactionRunning = false;
        yield return null;
    }

    private void onInitFailure(string message)
    {
        if (onInitFailureAction != null)
        {
            onInitFailureAction.Invoke(message);
        }
    }

    public bool IsConnectionInit()
    {
        return isInitialized;
    }

    /// <summary>
    /// Transaction body that advances a counter node by one and wraps back to 1 past its limit,
    /// which is 7 for games and 63 for players. For a game, a stored 3 becomes 4, a stored 7
    /// becomes 1, and a missing node becomes 1. The chosen value is also kept in tempIDRequest for
    /// the success handler.
    /// </summary>
    public TransactionResult CalculateId(MutableData mutable, bool game)
    {
        Debug.Log("before calculate id");
        if (mutable.Value != null)
        {
            // Convert.ToInt16 accepts any numeric boxed value, whichever integer type the database
            // returns.
            int newIdNumber = Convert.ToInt16(mutable.Value);
            int limit = game ? 7 : 63;
            if (newIdNumber >= limit)
            {
                newIdNumber = 1;
            }
            else
            {
                newIdNumber++;
            }
            tempIDRequest = newIdNumber;

            mutable.Value = newIdNumber;
            Debug.Log("Mutable Data *******************************   " + mutable.Value.GetType().Name);
        }
        else
        {
            tempIDRequest = 1;
            mutable.Value = 1;
        }
        Debug.Log("after calculate id -> " + mutable.Value);
        // Always commits. The Firebase SDK can run this function more than once when the node
        // changes meanwhile, and tempIDRequest keeps the value from the last run.
        return TransactionResult.Success(mutable);
    }

    /// <summary>
    /// Starts hosting a game in currentQuadKey. It logs the request, stamps matchStartTime with the
    /// server timestamp (invitees measure their join window from it), blocks incoming invitations
    /// and runs the id transaction on matches/&lt;quad key&gt;/gameIDs. Success continues in
    /// onGameIDTransactionSuccess and SetNewGameId; a failed transaction goes straight to
    /// onFailure.
    /// </summary>
    public void RequestGameID(MatchRules matchRules, Action<int> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {

        Dictionary<string, object> parametersDictionary = new Dictionary<string, object>();
        parametersDictionary.Add("matchType", matchRules.matchType.ToString());
        parametersDictionary.Add("matchPlace", matchRules.placeType.ToString());
        parametersDictionary.Add("matchQuadKey", currentQuadKey);
        AdvancedLogger.LogEvent("Requesting_Game", parametersDictionary);
        matchRules.matchStartTime = DataConnection.ServerTimestamp;

        // Captured so that OnFPSInvitationRecieved recognises this client's own game while the
        // player stays in this tile.
        this.fpsGameQuadkey = currentQuadKey;

        canAcceptGameInvitation = false;
        DatabaseReference databaseRef = RootDatabase.Child(MatchesDatabase).Child(fpsGameQuadkey);
        DatabaseReference database = RootDatabase.Child(MatchesDatabase).Child(fpsGameQuadkey).Child("gameIDs");
        RunTransaction(database, (mutable) => CalculateId(mutable, true), (data) => onGameIDTransactionSuccess(databaseRef, matchRules, "gameID", onSuccess, onFailure, onCanceled), onFailure, onCanceled);
    }

    /// <summary>
    /// Builds the game key; for example, tempIDRequest 4 gives gameID-4.
    /// </summary>
    private void onGameIDTransactionSuccess(DatabaseReference database, MatchRules matchRules, string prefix, Action<int> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        SetNewGameId(database, prefix + "-" + tempIDRequest.ToString(), matchRules, onSuccess, onFailure, onCanceled);
    }

    /// <summary>
    /// Books the current tile by writing a Reservation (owner id, server timestamp, username) to
    /// matches/&lt;quad key&gt;/taken, and points currentMatchPath at the tile node. Other clients
    /// listening to the tile see the booking through OnFPSQKTaken. The write result is ignored.
    /// </summary>
    public void QKBooking()
    {
        currentMatchPath = "/" + MatchesDatabase + "/" + currentQuadKey;
        Debug.Log(" reserving quadkey: " + currentQuadKey);
        Debug.Log(" reserving currentMatchPath: " + currentMatchPath);
        Reservation reservation = new Reservation();
        reservation.ownerID = IZSingleton<Auth>.Instance.UserId;
        reservation.createdAt = DataConnection.ServerTimestamp;
        reservation.username = GlobalGameManager.player.playerData.username;
        IZSingleton<DataConnection>.Instance.SetValue(reservation, new[] { MatchesDatabase, currentQuadKey, "taken" }, success =>
        {

        });
    }


    /// <summary>
    /// Writes matchRules for newId under the tile's games node, which raises an invitation on every
    /// client listening to that tile. The number after the dash goes into matchRules.gameID before
    /// the write, so the stored rules carry their own id. After a successful write the owner id is
    /// stored and onSuccess receives the id.
    /// </summary>
    private void SetNewGameId(DatabaseReference database, string newId, MatchRules matchRules, Action<int> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        DatabaseReference databaseReference = database;

        Debug.Log("[561]  " + databaseReference);

        try
        {
            // For example, gameID-4 splits into gameID and 4. A key without exactly one dash
            // leaves matchRules.gameID unchanged.
            string[] s = newId.Split('-');
            if (s != null && s.Length == 2)
            {
                string ss = s[1];
                int id;
                if (int.TryParse(ss, out id))
                {
                    matchRules.gameID = id;
                }
            }
            // From here currentMatchPath names the game node, and every later match call uses it,
            // including SubscribeToNodes and RequestPlayerId.
            currentMatchPath = "/" + MatchesDatabase + "/" + currentQuadKey + "/games/" + newId;
            Debug.Log(" current quadkey is: " + fpsGameQuadkey);
            Debug.Log(" current match path is: " + currentMatchPath);
            IZSingleton<DataConnection>.Instance.SetValue(matchRules, new string[] { currentMatchPath, "matchRules" }, success =>
            {
                // A failed write ends here: onFailure gets an exception naming the key, and no
                // owner id or analytics event is written.
                if (!success)
                {
                    if (onFailure != null)
                    {
                        onFailure(new Exception("Could not write match rules for " + newId));
                    }
                    return;
                }
                // Runs before the success analytics, so the caller's onSuccess runs first.
                OnSuccessfulGameID("success", newId, onSuccess, onFailure, onCanceled);
                Dictionary<string, object> parametersDictionary = new Dictionary<string, object>();
                parametersDictionary.Add("matchType", matchRules.matchType.ToString());
                parametersDictionary.Add("matchPlace", matchRules.placeType.ToString());
                parametersDictionary.Add("matchQuadKey", fpsGameQuadkey);
                parametersDictionary.Add("matchID", newId);
                AdvancedLogger.LogEvent("Requesting_Game_success", parametersDictionary);
            });

        }
        catch (Exception e)
        {
            // Only exceptions thrown while preparing or issuing the write land here. They are
            // logged and reported to analytics, but onFailure is not called.
            Dictionary<string, object> parametersDictionary = new Dictionary<string, object>();
            parametersDictionary.Add("matchType", matchRules.matchType.ToString());
            parametersDictionary.Add("matchPlace", matchRules.placeType.ToString());
            parametersDictionary.Add("matchQuadKey", fpsGameQuadkey);
            parametersDictionary.Add("matchID", newId);
            AdvancedLogger.LogEvent("Requesting_Game_failed", parametersDictionary);
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Stores the owner id of the current match on GameManager. After a failed or empty read, the
    /// placeholder text is stored instead.
    /// </summary>
    public void readOwner()
    {
        Debug.Log("reading owner");
        readOwner(currentMatchPath, val =>
        {
            IZSingleton<GameManager>.Instance.ownerId = val;
        });

    }

    /// <summary>
    /// Reads &lt;matchPath&gt;/ownerID. The empty check runs before the success check, so a failed
    /// read that returns no value calls back twice: first with OWNERID IS EMPTY, then with FAILURE
    /// GETTING OWNERID.
    /// </summary>
    public void readOwner(string matchPath, Action<string> callback)
    {
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { matchPath, "ownerID" }, (success, owneridname) =>
        {
            if (!string.IsNullOrEmpty(owneridname))
            {
                Debug.Log("owner for " + matchPath + " is " + owneridname);
                callback.Invoke(owneridname);
            }
            else
            {
                callback.Invoke("OWNERID IS EMPTY");
            }

            if (!success)
            {
                callback.Invoke("FAILURE GETTING OWNERID");
            }
        });
    }

    //the first player in any game is the game owner, so the owner is always the one with ID 1
    public void readOwnerUserName(string matchPath, Action<string> callback)
    {
        Debug.Log(matchPath);
        StartCoroutine(waitForUserName(matchPath + "/players/playerID-1", callback));
    }
    /// <summary>
    /// Polls &lt;path&gt;/username. It waits 0.5 s first, then makes up to 17 reads 0.3 s apart
    /// (count runs from 0 to 16). If no read answers with a name, the Unknown User fallback is sent
    /// about 5.6 s after the start.
    /// </summary>
    private IEnumerator waitForUserName(string path, Action<string> callback)
    {
        int count = 0;
        bool found = false;
        yield return new WaitForSeconds(0.5f);
        //increasing the wait to give time to owner to load their player
        while ((count++ < 17) && (!found))
        {
            yield return new WaitForSeconds(0.3f);

            // Reads are async, so a late answer can arrive after the loop has ended. The found
            // flag, also set by the fallback below, keeps the callback to a single call.
            IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { path, "username" }, (success, ownername) =>
            {
                if (success)
                {
                    if (!string.IsNullOrEmpty(ownername))
                    {
                        if (!found)
                        {
                            callback.Invoke(ownername);
                            found = true;
                        }

                    }
                }
            });
        }

        if (!found)
        {
            found = true;
            callback.Invoke("Unknown User");
        }

    }

    /// <summary>
    /// Copies the stored gameplayStartTime into the GameManager match rules without checking
    /// whether the read succeeded.
    /// </summary>
    public void GetGameplayStartTime()
    {
        IZSingleton<DataConnection>.Instance.ReadValueAs<long>(new string[] { currentMatchPath, "matchRules", "gameplayStartTime" }, (success, gamestart) =>
        {
            IZSingleton<GameManager>.Instance.matchRules.gameplayStartTime = gamestart;
        });
    }


    /// <summary>
    /// Marks this user as owner at &lt;currentMatchPath&gt;/ownerID, then parses the number from
    /// the key into gameID and passes it to onSuccess. A key that does not parse leaves gameID
    /// unchanged, and onSuccess is not called. The owner write has no callback, so its result is
    /// not checked.
    /// </summary>
    private void OnSuccessfulGameID(string message, string lastGameIdSet, Action<int> onSuccess , Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        Debug.Log("OnSuccessfulGameID -> " + currentMatchPath);
        IZSingleton<DataConnection>.Instance.SetValue(IZSingleton<Auth>.Instance.UserId, new string[] { currentMatchPath, "ownerID" });
        string[] s = lastGameIdSet.Split('-');
        if (s != null && s.Length == 2)
        {
            string ss = s[1];
            int id;
            if (int.TryParse(ss, out id))
            {
                Debug.Log("OnSuccessfulGameID " + id);
                gameID = id;
                if (onSuccess != null)
                {
                    onSuccess(id);
                }
            }
        }
    }

    /// <summary>
    /// Sets both the local copy and the stored value of gameplayStartTime; clients calling
    /// GetGameplayStartTime read the stored value.
    /// </summary>
    public void SetGameplayStartTime()
    {
        IZSingleton<GameManager>.Instance.matchRules.gameplayStartTime = DataConnection.ServerTimestamp;
        IZSingleton<DataConnection>.Instance.SetValue(DataConnection.ServerTimestamp, new string[] { currentMatchPath, "matchRules", "gameplayStartTime" });
    }

    /// <summary>
    /// Retry helper for a failed game key write. An exception with an empty message waits 0.5 s and
    /// tries the next key (gameID-4 becomes gameID-5); any other exception goes to onFailure. A key
    /// that does not parse stops without calling anything.
    /// </summary>
    private IEnumerator onSetGameIDError(DatabaseReference database, System.Exception e, string lastGameIdSet, MatchRules matchRules, Action<int> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        if (e.Message == string.Empty)
        {
            yield return new WaitForSeconds(0.5f);
            string[] s = lastGameIdSet.Split('-');
            if (s != null && s.Length == 2)
            {
                string ss = s[1];
                int id;
                if (int.TryParse(ss, out id))
                {
                    SetNewGameId(database, s[0] + "-" + (id + 1), matchRules , onSuccess, onFailure, onCanceled);
                }
            }
        }
        else if (onFailure != null)
        {
            onFailure(e);
        }
    }

    /// <summary>
    /// Joins the match at currentMatchPath. It runs the player counter transaction on
    /// &lt;match&gt;/&lt;Global.playerIDs&gt;, where ids wrap after 63, and then writes the Person
    /// under players/playerID-N. currentMatchPath must already point at a match, set by
    /// SetNewGameId or by an accepted invitation.
    /// </summary>
    public void RequestPlayerId(Person playerData, Action<Person> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        Debug.Log("RequestPlayerId -> " + currentMatchPath);
        
        DatabaseReference databaseRef = RootDatabase.Child(currentMatchPath).Child("players");
        DatabaseReference database = RootDatabase.Child(currentMatchPath).Child(Global.playerIDs);
        RunTransaction(database, (mutable) => CalculateId(mutable, false),(data) => onPlayerIDTransactionSuccess(databaseRef,playerData, "playerID", onSuccess, onFailure, onCanceled), onFailure, onCanceled);
    }

    /// <summary>
    /// For example, tempIDRequest 5 gives playerID-5.
    /// </summary>
    private void onPlayerIDTransactionSuccess(DatabaseReference database, Person playerData, string prefix, Action<Person> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        Debug.Log("transaction success");
        SetNewPlayerId(database, prefix + "-" + tempIDRequest.ToString(), playerData, onSuccess, onFailure, onCanceled);
    }

    /// <summary>
    /// Writes a nearby-users request (position and radius) to nearbyUsers/&lt;user id&gt;, then
    /// listens to its results child once the write callback runs. The listener is attached whatever
    /// the write result, and each call attaches one more; OnNearbyResultsRetrieved detaches one
    /// after a successful parse.
    /// </summary>
    public void SetNearbyUid(Coordinates currentCoords,float radius)
    {
        Debug.Log("[dev-b] setting nearby coords and radius");
        var nuid = new nearbyUsers();
        nuid.latitude = currentCoords.latitude;
        nuid.longitude = currentCoords.longitude;
        nuid.radius = radius;
        Debug.Log(nuid.latitude.ToString());
        Debug.Log(nuid.longitude.ToString());
        Debug.Log(nuid.radius.ToString());

        IZSingleton<DataConnection>.Instance.SetValue(nuid, new string[] { "nearbyUsers", IZSingleton<Auth>.Instance.UserId }, success =>
        {
            Debug.Log("success? " + success);
            Debug.Log("[dev-b] nearby Success for " + IZSingleton<Auth>.Instance.UserId);
            RootDatabase.Child("nearbyUsers").Child(IZSingleton<Auth>.Instance.UserId).Child("results").ValueChanged += OnNearbyResultsRetrieved;
        });

    }

    /// <summary>
    /// Works like SetNewGameId but for players. It parses N from playerID-N into playerData.id,
    /// writes the Person to &lt;match&gt;/players/playerID-N, and passes playerData to onSuccess
    /// once the write succeeds. Unlike SetNewGameId, an exception thrown here also reaches
    /// onFailure.
    /// </summary>
    private void SetNewPlayerId(DatabaseReference database, string newId, Person playerData, Action<Person> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        DatabaseReference databaseReference = database;

        try
        {
            string[] s = newId.Split('-');
            if (s != null && s.Length == 2)
            {
                string ss = s[1];
                int id;
                if (int.TryParse(ss, out id))
                {
                    playerData.id = id;
                }
            }
            // This write raises ChildAdded on players for every subscriber, so other clients learn
            // of the join through OnSomeoneJoinedGame.
            IZSingleton<DataConnection>.Instance.SetValue<object>(playerData, new string[] { currentMatchPath, "players", newId }, success =>
            {
                if (!success)
                {
                    if (onFailure != null)
                    {
                        onFailure(new Exception("Could not write player node " + newId));
                    }
                    return;
                }
                onSuccessufulPlayerID("success", playerData, newId, databaseReference.Child(newId), onSuccess, onFailure, onCanceled);
            });
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
            if (onFailure != null)
            {
                onFailure(e);
            }

        }

    }

    /// <summary>
    /// Only forwards playerData to onSuccess; message, lastIdSet and database are not used.
    /// </summary>
    private void onSuccessufulPlayerID(string message,Person playerData, string lastIdSet, DatabaseReference database, Action<Person> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        if (onSuccess != null)
        {
            if (onSuccess != null)
            {
                onSuccess(playerData);
            }
        }

    }


    /// <summary>
    /// Uses the same retry scheme as onSetGameIDError, for player keys: when the message is empty,
    /// playerID-5 becomes playerID-6 after 0.5 s.
    /// </summary>
    private IEnumerator onSetPlayerIDError(DatabaseReference database, System.Exception e, string lastIdSet, Person playerData, Action<Person> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        if (e.Message == string.Empty)
        {
            yield return new WaitForSeconds(0.5f);
            string[] s = lastIdSet.Split('-');
            if (s != null && s.Length == 2)
            {
                string ss = s[1];
                int id;
                if (int.TryParse(ss, out id))
                {
                    SetNewPlayerId(database, s[0] + "-" + (id + 1), playerData, onSuccess, onFailure, onCanceled);
                }
            }
        }
        else if (onFailure != null)
        {
            onFailure(e);
        }
    }

    /// <summary>
    /// Reads &lt;match&gt;/matchRules as a snapshot. The success flag is ignored, and
    /// onGameRulesRetrieved handles the snapshot.
    /// </summary>
    public void getMatchRules(Action<MatchRules> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        IZSingleton<DataConnection>.Instance.ReadValueAs<DataSnapshot>(new string[] { currentMatchPath , "matchRules"}, (success, data) =>
        {
            onGameRulesRetrieved(data, onSuccess, onFailure, onCanceled);
        });
    }

    /// <summary>
    /// Converts the snapshot's raw JSON to MatchRules with JsonUtility. Errors, including a missing
    /// snapshot, are only logged; onFailure and onCanceled are not called from here.
    /// </summary>
    private void onGameRulesRetrieved(DataSnapshot snapshot, Action<MatchRules> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        try
        {
            MatchRules matchRules = JsonUtility.FromJson<MatchRules>(snapshot.GetRawJsonValue());

            if (matchRules != null && onSuccess != null)
            {
                onSuccess(matchRules);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }


    /// <summary>
    /// Has an empty body, so calling it changes nothing.
    /// </summary>
    public void PublishEndGameUpdateStats(Person person)
    {
    }

    /// <summary>
    /// Overwrites this player's node under the same playerID-N key that SetNewPlayerId created;
    /// subscribers see this as ChildChanged in OnUpdatePlayerNotification.
    /// </summary>
    public void PublishUpdatePlayerNode(Person person)
    {
        string playerID = person.id.ToString();
        IZSingleton<DataConnection>.Instance.SetValue<object>(person, new string[] {currentMatchPath , "players", "playerID-" + playerID}, success =>
        {
        });
    }

    /// <summary>
    /// Each hit goes under a fresh push key, so subscribers get one ChildAdded per hit. A target id
    /// of -1 is not published.
    /// </summary>
    public void PublishHitToGameNode(DataHit dataHit)
    {
        if (dataHit.getTargetID() != -1)
        {
            string key = IZSingleton<DataConnection>.Instance.GetPushKey(new string[] {currentMatchPath, HitNotificationNodeDatabase});
            IZSingleton<DataConnection>.Instance.SetValue<object>(dataHit, new string[] {currentMatchPath , HitNotificationNodeDatabase , key });
        }
    }

    public void PublishHitAbilityToGameNode(DataHitAbility dataHitAbility)
    {
        if (dataHitAbility != null)
        {
            string key = IZSingleton<DataConnection>.Instance.GetPushKey(new string[] { currentMatchPath, AbilityHitNotificationNodeDatabase});
            IZSingleton<DataConnection>.Instance.SetValue<object>(dataHitAbility, new string[] { currentMatchPath, AbilityHitNotificationNodeDatabase, key});
        }
    }

    public void PublishAbilityDropToGameNode(PlayerAbility ability)
    {
        if (ability != null)
        {
            string key = IZSingleton<DataConnection>.Instance.GetPushKey(new string[] { currentMatchPath, AbilityDropNotificationNodeDatabase });
            // The push key is stored as the ability's id before the write, so the stored object
            // carries its own key.
            ability.id = key;
            IZSingleton<DataConnection>.Instance.SetValue<object>(ability, new string[] { currentMatchPath, AbilityDropNotificationNodeDatabase, key }, data =>
            {

            });
        }
    }

    /// <summary>
    /// Overwrites playersLocation/playerID-N. Subscribers listen only for ChildChanged, so the
    /// first write for a player, which is an add, is not passed on.
    /// </summary>
    public void PublishPlayerLocationToGameNode(PlayerLocationData locationData)
    {
        string playerId = locationData.playerID.ToString();
        IZSingleton<DataConnection>.Instance.SetValue<object>(locationData, new string[] { currentMatchPath, "playersLocation", "playerID-" + playerId }, data =>
        {

        });
    }

    private void onPushNotificationSuccess(string data)
    {
    }

    /// <summary>
    /// Attaches the match listeners under the current currentMatchPath. Firebase raises ChildAdded
    /// once for each child already present, so subscribing also replays existing players, hits and
    /// ability events to the notifications.
    /// </summary>
    public void SubscribeToNodes()
    {
        Debug.Log("subscribing to match path: " + currentMatchPath);
        RootDatabase.Child(currentMatchPath).Child("matchRules").ChildRemoved += _OnMatchDeleted;
        RootDatabase.Child(currentMatchPath).Child("players").ChildAdded += OnSomeoneJoinedGame;
        RootDatabase.Child(currentMatchPath).Child("players").ChildChanged += OnUpdatePlayerNotification;
        RootDatabase.Child(currentMatchPath).Child("players").ChildRemoved += OnSomeoneLeftGame;
        RootDatabase.Child(currentMatchPath).Child("playersLocation").ChildChanged += OnUpdatePlayerLocationNotification;

        RootDatabase.Child(currentMatchPath).Child(HitNotificationNodeDatabase).ChildAdded += OnHitNotificationReceived;
        RootDatabase.Child(currentMatchPath).Child(AbilityDropNotificationNodeDatabase).ChildAdded += OnAbilityDropNotificationReceived;
        RootDatabase.Child(currentMatchPath).Child(AbilityHitNotificationNodeDatabase).ChildAdded += OnAbilityHitNotificationReceived;
        
        RootDatabase.Child(currentMatchPath).Child("ownerID").ValueChanged += RequestOwnerId;
    }

    /// <summary>
    /// Detaches using the present currentMatchPath, so it must run before reset() or anything else
    /// that changes that path; otherwise the listeners stay on the old nodes.
    /// </summary>
    public void UnsubscribeToNodes()
    {
        Debug.LogWarning("[dev-b] Unsubscribing to nodes in QMDC");
        if (RootDatabase == null)
        {
            return;
        }
        RootDatabase.Child(currentMatchPath).Child("matchRules").ChildRemoved -= _OnMatchDeleted;
        RootDatabase.Child(currentMatchPath).Child("players").ChildAdded -= OnSomeoneJoinedGame;
        RootDatabase.Child(currentMatchPath).Child("players").ChildChanged -= OnUpdatePlayerNotification;
        RootDatabase.Child(currentMatchPath).Child("players").ChildRemoved -= OnSomeoneLeftGame;
        RootDatabase.Child(currentMatchPath).Child("playersLocation").ChildChanged -= OnUpdatePlayerLocationNotification;

        RootDatabase.Child(currentMatchPath).Child(HitNotificationNodeDatabase).ChildAdded -= OnHitNotificationReceived;
        RootDatabase.Child(currentMatchPath).Child(AbilityDropNotificationNodeDatabase).ChildAdded -= OnAbilityDropNotificationReceived;
        RootDatabase.Child(currentMatchPath).Child(AbilityHitNotificationNodeDatabase).ChildAdded -= OnAbilityHitNotificationReceived;
        RootDatabase.Child(currentMatchPath).Child("ownerID").ValueChanged -= RequestOwnerId;
    }

    /// <summary>
    /// Fires when any child of matchRules is removed. Removing the whole match removes each rule
    /// child, so OnMatchDeleted can fire once per child.
    /// </summary>
    private void _OnMatchDeleted(object sender, ChildChangedEventArgs args)
    {

        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }
        if (OnMatchDeleted != null)
        {
            OnMatchDeleted();
        }
    }

    /// <summary>
    /// JSON errors are swallowed, so one malformed player node does not stop later updates from
    /// being delivered.
    /// </summary>
    private void OnUpdatePlayerNotification(object sender, ChildChangedEventArgs args)
    {
        if (UpdatePlayerNotification != null)
        {
            try
            {
                Person person = JsonUtility.FromJson<Person>(args.Snapshot.GetRawJsonValue());
                UpdatePlayerNotification(person);

            }
            catch (System.Exception)
            {
                Debug.Log("[dev-a] OnUpdatePlayerNotification error");
            }
        }
    }

    /// <summary>
    /// Only logs the new owner id; OnOwnerIDChange is not raised here.
    /// </summary>
    private void RequestOwnerId(object sender, ValueChangedEventArgs args)
    {
        Debug.Log("[dev-b] retrieved owner id:" + args.Snapshot.GetRawJsonValue());
    }



    private void OnUpdatePlayerLocationNotification(object sender, ChildChangedEventArgs args)
    {
        if (PlayerLocationNotification != null)
        {
            try
            {
                PlayerLocationData locationData = JsonUtility.FromJson<PlayerLocationData>(args.Snapshot.GetRawJsonValue());
                PlayerLocationNotification(locationData);
            }
            catch (System.Exception)
            {
            }
        }
    }

    /// <summary>
    /// Deletes the taken node of the current tile only when a reservation is known and its username
    /// matches this player's username. The comparison uses the username, not the user id.
    /// </summary>
    public void deleteReservation()
    {
        if (quadKeyReserved)
        {
            if (quadKeyReservedBy == GlobalGameManager.player.playerData.username)
            {
                currentMatchPath = "/" + MatchesDatabase + "/" + currentQuadKey;
                Debug.Log(" current match path is: " + currentMatchPath);
                IZSingleton<DataConnection>.Instance.DeleteValue(new string[] { MatchesDatabase, currentQuadKey, "taken" }, (success) =>
                {
                    Debug.Log("reservation deleted");
                });
            }
        }
    }


    /// <summary>
    /// Writing a Reservation adds several children under taken, and each raises this handler. Only
    /// the username child marks the tile as reserved and records who holds it.
    /// </summary>
    private void OnFPSQKTaken(object sender, ChildChangedEventArgs args)
    {
        Debug.Log(args.Snapshot.GetRawJsonValue());
        Debug.Log(args.Snapshot.Key);
        if (args.Snapshot.Key == "username")
        {
            Debug.Log("quad key is reserverd for match by " + args.Snapshot.Value);
            quadKeyReservedBy = args.Snapshot.Value as string;
            quadKeyReserved = true;
        }
    }

    /// <summary>
    /// Any child removed from taken clears the reservation, so deleting the taken node clears it on
    /// every listening client.
    /// </summary>
    private void OnFPSQKFreed(object sender, ChildChangedEventArgs args)
    {
        quadKeyReservedBy = null;
        quadKeyReserved = false;
    }

    #region USER ENTS
    /// <summary>
    /// Coroutine that loads a UserEnt and then calls success or failure. A uid containing tm_ is
    /// read from tacticalLocations as a name only; any other uid goes through GetUserPublicData.
    /// The coroutine waits until a read callback sets one of the two flags.
    /// </summary>
    public IEnumerator LoadUserEnt(string uid, Action<UserEnt> success, Action failure)
    {
        UserEnt newEnt = new UserEnt();
        bool publicDataLoaded = false;
        bool failed = false;

        if (uid.Contains("tm_")) //is tactical match
        {
            IZSingleton<DataConnection>.Instance.ReadValueAs<string>(new string[] { "tacticalLocations", uid, "username" }, (x, data) =>
            {
                if (x)
                {
                    newEnt.name = data;
                    newEnt.UserId = uid;
                    newEnt.isTacticalUser = true;
                    publicDataLoaded = true;
                }
            });
        }
        else
        {
            GetUserPublicData(uid, (suc, x) =>
            {
                if (suc)
                {
                    newEnt = x;
                    publicDataLoaded = true;
                }
                else
                {
                    failed = true;
                }
            });
        }
        yield return new WaitUntil(() => { return (publicDataLoaded) || (failed); });

        if (failed)
        {
            if (failure != null)
            {
                failure();
            }
            yield break;
        }

        if (success != null)
        {
            success(newEnt);
        }

    }

    /// <summary>
    /// Reads usersPublic/&lt;uId&gt; and builds a UserEnt with name, experience, derived level and,
    /// when it is non-empty, the thumbnail as urlImg. onComplete gets (false, null) when the read
    /// fails or returns nothing.
    /// </summary>
    public void GetUserPublicData(string uId, Action<bool, UserEnt> onComplete)
    {
        IZSingleton<DataConnection>.Instance.ReadValueAs<UserPublic>(new string[] { "usersPublic", uId }, (success, x) =>
        {
            UserEnt newEnt = new UserEnt();
            if (success && x != null)
            {
                newEnt.userPublic = x;
                newEnt.UserId = uId;
                newEnt.name = x.username;
                newEnt.exp = x.experience;
                newEnt.lvl = PlayerStatsPanelManager.CalculateCurrentLevelFromExp(x.experience);
                newEnt.isTacticalUser = false;

                if (!string.IsNullOrEmpty(x.thumbnail))
                {
                    newEnt.urlImg = x.thumbnail;
                }
                onComplete(true, newEnt);
            }
            else
            {
                onComplete(false, null);
            }
        });
    }

    /// <summary>
    /// Builds a UserEnt from raw JSON with SimpleJSON. On a failed task or a parse exception it
    /// calls failure(true) and returns null; publicDataLoaded is set through the ref parameter only
    /// on success.
    /// </summary>
    UserEnt RetrieveUserData(bool taskSuccess, string json, Action<bool> failure, ref bool publicDataLoaded, string uid)
    {
        UserEnt newEnt = new UserEnt();
        if (!taskSuccess)
        {
            Debug.Log("[auth] cannot read public data a");
            failure(true);
            return null;
        }

        Debug.Log("[auth] saving public data");
        try
        {
            JSONNode data = JSON.Parse(json);
            newEnt.UserId = uid;
            newEnt.name = (string)data["username"];
            newEnt.exp = data["experience"].AsInt;
            newEnt.lvl = PlayerStatsPanelManager.CalculateCurrentLevelFromExp(newEnt.exp);
            newEnt.isTacticalUser = false;
            if (data["thumbnail"] != null)
            {
                newEnt.urlImg = (string)data["thumbnail"];
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log("[auth] cannot read public data b ");
            Debug.Log("[Ex savepublic]" + ex.Message);
            Debug.Log("[auth] cannot read public data a");
            failure(true);
            return null;
        }
        Debug.Log("[auth]public data readen");
        publicDataLoaded = true;

        return newEnt;
    }
    #endregion


    #region nearby
    /// <summary>
    /// Turns the results node into user-to-value pairs sorted ascending by value and stores them on
    /// GlobalGameManager. For example, {u1: 3.5, u2: 1.2} is stored as u2, then u1. The listener is
    /// removed only after a successful parse, so an empty results node leaves it waiting for the
    /// next change.
    /// </summary>
    private void OnNearbyResultsRetrieved(object sender, ValueChangedEventArgs args)
    {
        DataSnapshot results = args.Snapshot;
        Debug.Log("[dev-b] reading results Node");
        Dictionary<string, float> users = new Dictionary<string, float>();
        if (results == null) return;
        if (!results.HasChildren) return;

        try
        {
            Debug.LogWarning(results.GetRawJsonValue());
            // Firebase returns a node with children as Dictionary<string, object>. Each value is
            // parsed through its string form, so a non-numeric value throws and lands in the
            // catch.
            Dictionary<string, object> dict = (Dictionary<string, object>)results.Value;
            foreach (KeyValuePair<string, object> pair in dict)
            {
                if (!users.ContainsKey(pair.Key))
                {
                    users.Add(pair.Key, float.Parse(pair.Value.ToString()));
                }
            }

            List<KeyValuePair<string, float>> myList = users.ToList();

            myList.Sort(
                delegate (KeyValuePair<string, float> pair1,
                KeyValuePair<string, float> pair2)
                {
                    return pair1.Value.CompareTo(pair2.Value);
                }
            );
            users = myList.ToDictionary(x => x.Key, x => x.Value);
            IZSingleton<GlobalGameManager>.Instance.nearbyUsers = users;
            RootDatabase.Child("nearbyUsers").Child(IZSingleton<Auth>.Instance.UserId).Child("results").ValueChanged -= OnNearbyResultsRetrieved;

        }
        catch (System.Exception e)
        {
            Debug.Log("something went very wrong:  " + e);
        }
    }
    #endregion

    /// <summary>
    /// Hides the popup and starts the fade; notificationReceived is reset and the invitation
    /// accepted only inside the fade callback.
    /// </summary>
    private void JoinMatch(MatchRules rules,string invitationMatchPath,PopupComposer popupObject)
    {
        IZSingleton<PopupManager>.Instance.HidePopup(popupObject);
        IZSingleton<FadeManager>.Instance.FadeOut(() =>
        {
            notificationReceived = 0;
            OnFpsInvitationAccepted(rules, invitationMatchPath);
        },1);
    }

    private void IgnoreMatch(PopupComposer popupObject)
    {
        IZSingleton<PopupManager>.Instance.HidePopup(popupObject);
    }

    /// <summary>
    /// Decides whether a new game in a subscribed tile becomes an invitation popup. It discards
    /// invites whose join window has closed, games this user owns, invites that arrive before
    /// Inceptor is ready, invites on low battery, this client's own requested game, and any invite
    /// after the client has hosted or joined. The popup text names the match type and the owner's
    /// username.
    /// </summary>
    private void OnFPSInvitationRecieved(object sender, ChildChangedEventArgs args)
    {
        Debug.Log("**************** Player Invitation ****************************");
        Debug.Log("-> "+(canAcceptGameInvitation? "canAcceptGameInvitation":"cannotAcceptGameInvitation"));
        Debug.Log(args.Snapshot.GetRawJsonValue());
        Debug.Log("gameID -> " + args.Snapshot.Key);
        Debug.Log("path -> " + args.Snapshot.Reference.GetPath());
        
        GameContainer container = JsonUtility.FromJson<GameContainer>(args.Snapshot.GetRawJsonValue());
        MatchRules rules = container.matchRules;
        // invitationMatchPath is only logged; the path used to join is completeMatchPath below.
        string invitationMatchPath = args.Snapshot.Reference.GetPath();
        string[] split = invitationMatchPath.Split('/');
        invitationMatchPath = split[2] + "/" + split[3] + "/" + split[4] + "/";
        Debug.Log(Time.time + " looking for "+invitationMatchPath);
        Debug.Log("RULES: " + rules.placeType);
        // Seconds left in a 20 s window after matchStartTime. For example, a read 5000 ms after
        // the start gives (20000 - 5000) / 1000 = 15.
        float timeLeft = (rules.matchStartTime + 20000 - DataConnection.ServerTimestamp) / 1000f;
        Debug.Log("REMAININGTIME: " + timeLeft);
        Debug.Log("MY gameID: " + gameID + " -> RULES gameID " + rules.gameID);

        // Below 1 s the invite is dropped. The popup itself needs more than 4 s, so only invites
        // seen within 16 s of the start are shown.
        if (timeLeft < 1)
        {
            Debug.Log("RULES: invite expired");
            return;
        }

        if (container.ownerID == IZSingleton<Auth>.Instance.UserId)
        {
            Debug.Log("[dev-b] this match was created by you!");
            return;
        }

        // Invites that arrive before Inceptor is ready are dropped, not queued.
        if (!IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady)
        {
            Debug.Log(" not IsInceptorReady : invite discarded ");
            return;
        }

        // Only levels strictly between 0 and 60 are filtered; a level of 0 or below passes.
        if (BatteryManager.batteryLevelValue < 60 && BatteryManager.batteryLevelValue > 0)
        {
            Debug.Log("BATTERY LEVEL LOW: invite discarded " + BatteryManager.batteryLevelValue);
            return;
        }

        if (rules!= null)
        {
            // Skips the game this client requested itself, matched by tile and game id.
            if (fpsGameQuadkey != currentQuadKey || gameID != rules.gameID)
            {
                if (canAcceptGameInvitation)
                {
                    string mtype = string.Empty;
                    // A match type not listed here leaves mtype empty, so the popup shows only the
                    // inviter line.
                    switch (rules.matchType)
                    {
                        case MatchType.DEATHMATCH_ELIMINATION:
                            mtype = "DEATHMATCH\nELIMINATION\n";
                            break;
                        case MatchType.DEATHMATCH_RESPAWN:
                            mtype = "DEATHMATCH\nRESPAWN\n";
                            break;
                        case MatchType.TEAM_DEATHMATCH_ELIMINATION:
                            mtype = "TEAM DEATHMATCH\nELIMINATION\n";
                            break;
                        case MatchType.TEAM_DEATHMATCH_RESPAWN:
                            mtype = "TEAM DEATHMATCH\nRESPAWN\n";
                            break;
                    }

                    if (timeLeft > 4) //if the invite was fired 4 seconds ago or more it is too late
                    {
                        // Joins the last six segments of the reference path. The result is the
                        // path for the owner lookup and, on accept, the basis of currentMatchPath.
                        string completeMatchPath = split[split.Length - 6] + "/" + split[split.Length - 5] + "/" + split[split.Length - 4] + "/" + split[split.Length - 3] + "/" + split[split.Length - 2] + "/" + split[split.Length - 1];
                        readOwnerUserName(completeMatchPath, (username) =>
                        {
                            Debug.Log("-> FIRING INVITE POPUP");
                            Dictionary<string, object> parametersDictionary = new Dictionary<string, object>();
                            parametersDictionary.Add("matchType", rules.matchType.ToString());
                            parametersDictionary.Add("matchPlace", rules.placeType.ToString());
                            parametersDictionary.Add("matchQuadKey", currentQuadKey);
                            parametersDictionary.Add("host", username);
                            AdvancedLogger.LogEvent("Invite_Received", parametersDictionary);
                            notificationReceived++;
                            string popupText = mtype + "\nINVITED BY\n" + username;
                            invitationPopUp.text = popupText;

                            IZSingleton<PopupManager>.Instance.ShowMessageBox2Buttons(invitationPopUp, () =>
                            {
                                JoinMatch(rules,completeMatchPath, invitationPopUp);
                            },() =>
                            {
                                IgnoreMatch(invitationPopUp);
                            });
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the active match state and two notification delegates, and allows invitations again.
    /// It leaves doNotInviteMe, the quad key subscriptions and the match listeners unchanged, so
    /// UnsubscribeToNodes has to run first.
    /// </summary>
    public void reset()
    {
        Debug.Log("RESETTING DATACONNECTION");
        fpsGameQuadkey = string.Empty;
        gameID = 0;
        currentMatchPath = string.Empty;
        GlobalGameManager.matchRules.gameID = 0;
        InvitationRecievedNotification = null;
        OnMatchDeleted = null;
        canAcceptGameInvitation = true;
    }

    /// <summary>
    /// Accepts only once: doNotInviteMe is set, so later accepts return early, and
    /// canAcceptGameInvitation blocks further popups. It copies the invite's rules into
    /// GlobalGameManager.matchRules, sets currentMatchPath to a slash plus the invite path, and
    /// loads the lobby scene on the class selection page for the match's type.
    /// </summary>
    private void OnFpsInvitationAccepted(MatchRules rules,string quadKeySubscribed)
    {
        if (doNotInviteMe)
        {
            return;
        }

        canAcceptGameInvitation = false;
        doNotInviteMe = true;
        RootDatabase.Child(MatchesDatabase).Child(quadKeySubscribed).ChildAdded -= OnFPSInvitationRecieved;

        Debug.Log("[quickmatchdataconnection] invitation accepted, game id: " + rules.gameID);

        this.fpsGameQuadkey = quadKeySubscribed;
        this.gameID = rules.gameID;
        currentMatchPath = "/"+ quadKeySubscribed;
        Debug.Log(" current match path is: " + currentMatchPath);
        GlobalGameManager.matchRules.gameID = rules.gameID;
        GlobalGameManager.matchRules.lobbyCountDownTime = rules.lobbyCountDownTime;
        GlobalGameManager.matchRules.matchStartTime = rules.matchStartTime;
        GlobalGameManager.matchRules.matchType = rules.matchType;
        GlobalGameManager.matchRules.placeType = rules.placeType;
        GlobalGameManager.matchRules.respawnPoints = rules.respawnPoints;
        GlobalGameManager.matchRules.respawnRadius = rules.respawnRadius;


        // A match type outside these four deathmatch types loads no scene but still raises the
        // notification below.
        if(rules.matchType == MatchType.TEAM_DEATHMATCH_ELIMINATION || rules.matchType == MatchType.TEAM_DEATHMATCH_RESPAWN)
        {
            GameUIManager.previousPageName = string.Empty;
            GameUIManager.temporaryTargetPageName = "ClassSelectionTeamDeathMatchPage";
            SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
        }else if(rules.matchType == MatchType.DEATHMATCH_ELIMINATION || rules.matchType == MatchType.DEATHMATCH_RESPAWN)
        {
            GameUIManager.previousPageName = string.Empty;
            GameUIManager.temporaryTargetPageName = "ClassSelectionDeathMatchPage";
            SceneManager.LoadScene(Global.FPSLobbyConfigurationSceneName);
        }
        // SceneManager.LoadScene completes in the next frame, so these listeners run while the old
        // scene is still loaded.
        if (InvitationRecievedNotification != null)
        {
            InvitationRecievedNotification();
        }
    }

    /// <summary>
    /// Raised for each player node added under players, including nodes already present when
    /// SubscribeToNodes ran.
    /// </summary>
    private void OnSomeoneJoinedGame(object sender, ChildChangedEventArgs args)
    {
        Person player = JsonUtility.FromJson<Person>(args.Snapshot.GetRawJsonValue());
        if (SomeoneJoinedGameNotification != null)
        {
            SomeoneJoinedGameNotification(player);
        }
    }

    private void OnSomeoneLeftGame(object sender, ChildChangedEventArgs args)
    {
        // The snapshot of a removed child holds its last value, so listeners receive the leaving
        // player's data.
        Person player = JsonUtility.FromJson<Person>(args.Snapshot.GetRawJsonValue());
        if (SomeoneLeftGameNotification != null)
        {
            SomeoneLeftGameNotification(player);
        }
    }

    private void OnHitNotificationReceived(object sender, ChildChangedEventArgs args)
    {
        Debug.Log("[dev-a] " + args.Snapshot.GetRawJsonValue());
        DataHit dataHit = JsonUtility.FromJson<DataHit>(args.Snapshot.GetRawJsonValue());
        if (HitNotification != null)
        {
            // This handler always passes false as the second argument.
            HitNotification(dataHit,false);
        }
    }

    private void OnAbilityDropNotificationReceived(object sender, ChildChangedEventArgs args)
    {
        PlayerAbility dataAbilityDrop = JsonUtility.FromJson<PlayerAbility>(args.Snapshot.GetRawJsonValue());
        if (AbilityDropNotification != null)
        {
            AbilityDropNotification(dataAbilityDrop);
        }
    }

    private void OnAbilityHitNotificationReceived(object sender, ChildChangedEventArgs args)
    {
        Debug.Log("**************Ability Hit Notification****************");
        DataHitAbility dataAbilityHit = JsonUtility.FromJson<DataHitAbility>(args.Snapshot.GetRawJsonValue());
        Debug.Log("Coordinates: " + dataAbilityHit.playerAbility.location.latitude + ":" + dataAbilityHit.playerAbility.location.longitude + " ability:" + dataAbilityHit.playerAbility.abilityName +" ownerID: "+ dataAbilityHit.playerAbility.ownerID);
        if (AbilityHitNotification != null)
        {
            AbilityHitNotification(dataAbilityHit);
        }
    }


    /// <summary>
    /// Runs the Firebase transaction and passes the resulting snapshot to onSuccess. A failed or
    /// cancelled transaction goes to onFailure; onCanceled is accepted here but never called.
    /// </summary>
    public void RunTransaction(DatabaseReference database, Func<MutableData, TransactionResult> transactionFunction, Action<DataSnapshot> onSuccess, Action<System.Exception> onFailure = null, Action<FirebaseCanceledType> onCanceled = null)
    {
        Debug.Log(database.ToString());
        // ContinueWith without a scheduler can run its continuation on a thread-pool thread, so
        // onSuccess and onFailure, and any writes they start, may run off Unity's main thread.
        database.RunTransaction(mutable => transactionFunction(mutable)).ContinueWith(task =>
        {
            Debug.Log("running transaction");
            if (task.IsFaulted || task.IsCanceled)
            {
                if (onFailure != null)
                {
                    // task.Exception is an AggregateException wrapping the actual error; a
                    // cancelled task is reported as an OperationCanceledException.
                    onFailure(task.IsFaulted ? (Exception)task.Exception : new OperationCanceledException());
                }
                return;
            }
            onSuccess(task.Result);
        });
    }
}
