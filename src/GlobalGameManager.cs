/*
 * Runs a persistent singleton that starts the app session. It waits for Auth to initialize, then
 * signs the user in, either by restoring an existing account or by creating an anonymous one.
 * After player data loads, it hooks BLE device events and starts long-running coroutines that
 * watch Bluetooth, internet reachability, server ping, GPS status and battery. Public sign-in,
 * sign-up, Facebook and username helpers wrap Auth and DataConnection calls and report through
 * success and failure callbacks. Shared fields such as responseReceived, internetReachable and the
 * two user-data flags link those callbacks to the coroutines that wait on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Firebase;
using Firebase.Auth;
using Firebase.Database;

using Facebook.Unity;

using UnityEngine;
using UnityEngine.Analytics;



using static DataEntities;

using DG.Tweening;


public class GlobalGameManager : IZSingleton<GlobalGameManager>
{

    [HideInInspector]
    private Player m_Player;
    /// <summary>
    /// Goes through Instance to m_Player, which is assigned only inside the onAwake coroutine, so
    /// reads before that point return null.
    /// </summary>
    public static Player player { get { return Instance.m_Player; } }

    [HideInInspector]
    public Dictionary<string, float> nearbyUsers;
    public static Dictionary<string, float> NearbyUsers { get { return Instance.nearbyUsers; } }


    /// <summary>
    /// Once this is set, the sceneLoaded handler skips exactly one scene load and then clears it,
    /// so that load keeps whatever orientation the screen already has.
    /// </summary>
    public bool isFirstScene=false;
    private Team m_PlayerTeamForCurrentMatch = Team.NONE;
    private MatchRules m_MatchRules;

    /// <summary>
    /// Lives only in memory, so the reckless disclaimer can appear again after an app restart.
    /// HideDisclaimerReckless also sets it, which suppresses the popup even if it was never shown.
    /// </summary>
    private bool HasBeenShow;
    private int index = 10;

    public void CallDisclaimerReckless()
    {
        if (HasBeenShow)
        {
            return;
        }
        if (!HasBeenShow)
        {
            HasBeenShow = true;
            PopupManager.Instance.ShowCustomPopUp("DisclaimerReckless");

        }

    }
    
    public void HideDisclaimerReckless() {
        PopupManager.Instance.HideCustomPopUp("DisclaimerReckless");
        HasBeenShow = true;


        }
    
    /// <summary>
    /// Acceptance is persisted under the GpsDisclaimerAccept key. When the key exists, the popup is
    /// skipped and the flow goes straight to the permission request and the reckless disclaimer.
    /// Otherwise the location popup is shown, and HidedisclaimerGPS continues the flow.
    /// </summary>
    public void CallDisclaimerGPS()
    {
        
        if(PlayerPrefs.HasKey("GpsDisclaimerAccept"))
        {
            RequestAndroidPermissionsManager.Instance.AskPermission();
            CallDisclaimerReckless();
            return; 
        }
        PopupManager.Instance.ShowCustomPopUp("DisclaimerLocation");

    }
    
    public void HidedisclaimerGPS() {
        // The key must be written first, because OnGPSStatusChanged blocks until it exists and
        // only then activates LocationManager and starts watching GPS status.
        PlayerPrefs.SetInt("GpsDisclaimerAccept",1);
        PopupManager.Instance.HideCustomPopUp("DisclaimerLocation");
        RequestAndroidPermissionsManager.Instance.AskPermission();
        CallDisclaimerReckless();
        LocationManager.Instance.StartAllGpsServices();

        }



    /// <summary>
    /// Builds a new MatchRules when none exists or when the dirty flag is set, and clears the flag
    /// in the same step. Setting areMatchRulesDirty to true therefore replaces the instance on the
    /// next read, while references taken earlier keep pointing at the old object.
    /// </summary>
    public static MatchRules matchRules {
        get {
            if(Instance.m_MatchRules == null || areMatchRulesDirty) {
                Instance.m_MatchRules = new MatchRules();
                Debug.Log("creating matchrules, areMatchRulesDirty: " + areMatchRulesDirty);
                areMatchRulesDirty = false;
            }
            return Instance.m_MatchRules;
        }
    }

    [HideInInspector]
    public static bool areMatchRulesDirty = true;

    /// <summary>
    /// Static wrapper around the instance field. It starts at Team.NONE and is not reset by any
    /// code in this class.
    /// </summary>
    public static Team playerTeamForCurrentMatch {
        get {
            return Instance.m_PlayerTeamForCurrentMatch;
        }
        set {
            Instance.m_PlayerTeamForCurrentMatch = value;
        }
    }

    [SerializeField]
    public SceneOrientation[] orientations;
    private Dictionary<string, ScreenOrientation> sceneOrientations = new Dictionary<string, ScreenOrientation>();

    /// <summary>
    /// ConnectionCheck writes this value and Ping copies it into goodConnection. It starts as true,
    /// so the first NotReachable reading counts as a change and shows the popup.
    /// </summary>
    private bool internetReachable = true;
    /// <summary>
    /// These WaitForSeconds objects are cached fields, so the coroutines can yield them repeatedly
    /// without allocating a new one each time.
    /// </summary>
    private WaitForSeconds authenticationTimeOutWaitTime = new WaitForSeconds(60f);
    private WaitForSeconds orientationCheckWaitTime = new WaitForSeconds(3f);
    private WaitForSeconds connectionCheckWaitTime = new WaitForSeconds(5f);

    public override void OnAwake()
    {

        // Startup runs as a coroutine because it must wait across frames for Auth to finish
        // initializing.
        StartCoroutine(onAwake());
    }

    private IEnumerator onAwake()
    {
        Debug.Log("[GlobalGameManager] OnAwakeSuccess");

        OrientationInit();
        // Stops the device from dimming or sleeping while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
       
            m_Player = Player.Instance;
      
        // wait for Auth to be initialized
        while (!Auth.Instance.isInitialized)
        {
            Debug.Log("Waiting for instance in GGM");
            // Checks Auth once per second until it is ready. Nothing below runs until then,
            // including the status coroutines.
            yield return new WaitForSeconds(1f);
        }

        // The BLE handlers are subscribed only when onComplete runs. On paths where Authentication
        // never calls it, such as a failed anonymous sign-in or an existing account with no public
        // data, neither the handlers nor LoadGame are set up.
        Authentication(() => {
            InceptorConfigManager.Instance.BleInitSuccess += OnInitSuccess;
            InceptorConfigManager.Instance.BleInitFailure += OnInitFailure;
            InceptorConfigManager.Instance.InceptorConnected += OnInceptorConnected;
            InceptorConfigManager.Instance.InceptorDisconnected += OnInceptorDisconnected;
            InceptorConfigManager.Instance.InceptorNotFound += OnInceptorNotFound;
            // Only non-anonymous accounts get the verification check and the automatic BLE
            // connection. Both kinds of account call LoadGame.
            if (!Auth.Instance.IsAnonymous)
            {
                CheckAccountVerification();
                InceptorConfigManager.Instance.StartBleAndConnectToInceptor();
                LoadGame();
            } else
            {
                LoadGame();
            }
        });

        // These coroutines start as soon as Authentication is called, not when it finishes, so
        // they run while sign-in is still pending.
        StartCoroutine(BluetoothCheck());
        StartCoroutine(ConnectionCheck());
        StartCoroutine(Ping());
        StartCoroutine(OnGPSStatusChanged());
        StartCoroutine(SystemCheck());
        isFirstScene = true;

    }





    void OnInitSuccess(object sender, EventArgs e)
    {
        Debug.Log("[GlobalGameManager] OnInitSuccess");
    }

    void OnInitFailure(object sender, EventArgs e)
    {
        Debug.Log("[GlobalGameManager] OnInitFailure");
        // Shows a popup and also logs an inceptor_status analytics event with the value failure.
        // OnInceptorNotFound logs the same event with notfound.
        PopupManager.Instance.ShowMessageBox(new PopupComposer("BLE Failure",
                 "Initialization failed please reattempt connection.", true, null, new Vector2(720f, 820f)));
        Dictionary<string, object> _config = new Dictionary<string, object>();
        _config.Add("inceptor", "failure");
        AdvancedLogger.LogEvent("inceptor_status", _config);
    }

    void OnInceptorConnected(object sender, EventArgs e)
    {
        Debug.Log("[GlobalGameManager] OnInceptorConnected");
    }

    void OnInceptorDisconnected(object sender, EventArgs e)
    {
        Debug.Log("[GlobalGameManager] OnInceptorDisconnected");
        
        // Resets the shared attempt count to 5 before the reconnect below.
        BleConfig.connectionAttempts = 5;
        
        
        
        // Reconnects using the device id and name stored in PlayerPrefs, then runs Config. If a
        // GameManager exists and is PLAYING, it writes the single byte shown to the PLAY
        // characteristic. A failed reconnect is only logged.
        InceptorManagerv2.Instance.ConnectToLast(PlayerPrefs.GetString("currentInceptor"), PlayerPrefs.GetString("currentInceptorName"), ()=> {
            
            Debug.Log("[InceptorConfigManager] inceptor REconnected ");
            
            InceptorManagerv2.Instance.Config(() =>
            {
                // FindObjectOfType runs first so that GameManager.Instance is not read when the
                // scene has no GameManager.
                if (FindObjectOfType<GameManager>() != null && GameManager.Instance.gameState == GameStates.PLAYING)
                {
                    BleManagerv2.Instance.WriteCharacteristic(new byte[]{0x01}, BleCharacteristics.PLAY, () => { }, null);
                }
            });
        },(error)=>{
            Debug.Log("Error: " + error);
        });
    }
    
    void OnInceptorSecured(object sender, EventArgs e)
    {
        Debug.Log("[GlobalGameManager] OnInceptorSecured");
    }

    void OnInceptorNotFound(object sender, EventArgs e)
    {
        Debug.Log("[GlobalGameManager] OnInceptorNotFound");
        Dictionary<string, object> _config = new Dictionary<string, object>();
        _config.Add("inceptor", "notfound");
        AdvancedLogger.LogEvent("inceptor_status", _config);
    }


    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode sceneMode)
    {
    }

    private void OnApplicationQuit()
    {

        // On quit, marks the user offline and may send battery statistics.
        OnExitFromApplication();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
     
    }


    /// <summary>
    /// After Auth signs out, this deletes every PlayerPrefs key, including GPS disclaimer
    /// acceptance and the stored device, and then signs in anonymously. success fires only after
    /// the new anonymous user's data arrives. A sign-out failure is swallowed, so neither callback
    /// runs.
    /// </summary>
    public void SignOut(Action success, Action<string> failure)
    {

        Auth.Instance.SignOut(() =>
        {
            PlayerPrefs.DeleteAll();
            Auth.Instance.AnonymousSignIn(() =>
            {
                OnAnonymousSignInSuccess(success, failure);
            }, failure);
        }, (s) => { });
    }

    /// <summary>
    /// firstLink decides which callback the caller receives. On a first link, Facebook data is
    /// loaded, the code waits for the connection, then player data is loaded and success fires.
    /// Otherwise Facebook data and player data are loaded and successLog fires. Every failure goes
    /// to failure.
    /// </summary>
    public void ConnectToFacebook(bool fallbackInSignIn, Action success, Action<string> failure, Action successLog)
    {
        Auth.Instance.ConnectToFacebook(fallbackInSignIn, (firstLink) =>
        {
            if (firstLink)
            {
                Debug.Log("[vit] is first link, signing up!");
                m_Player.LoadFacebookData(() =>
                {
                    m_Player.WaitFacebookConnected(() =>
                {
                    m_Player.LoadData(success, failure);
                }, failure);
                }, failure);
            }
            else
            {
                Debug.Log("[vit] is not first link, logging in!");
                m_Player.LoadFacebookData(() =>
                {
                    m_Player.LoadData(successLog, failure);
                }, failure);
            }

        }, failure);
    }

    public void SignInWithEmailAndPassword(string email, string password, Action success, Action<string> failure)
    {

        // success fires only after player data has loaded, so callers can read player right away.
        Auth.Instance.SignInWithEmailAndPassword(email, password, () => {
            m_Player.LoadData(success, failure);
        }, failure);
    }

    public void SignUpWithEmailAndPassword(string email, string password, Action success, Action<string> failure)
    {
        // After sign-up, writes Auth.Instance.Mail to usersPrivate/<uid>/email. success waits for
        // that write, and a failed write turns into a failure message. Player data is not loaded
        // here.
        Auth.Instance.SignUpWithEmailAndPassword(email, password, () => {
            DataConnection.Instance.SetValue<string>(Auth.Instance.Mail, new string[] { Global.usersPrivate, Auth.Instance.UserId, "email" }, writeSuccess =>
            {
                if (writeSuccess)
                {
                    success();
                }
                else
                {
                    failure("Cannot write mail on server");
                }
            });
        }, failure);
    }

    public void CheckUsernameAvailable(string username, Action<bool, string> callback)
    {
        // Reads usernames/<username> and passes the result to the callback unchanged. Deciding
        // what counts as available is left to the caller.
        DataConnection.Instance.ReadValueAs<string>(new string[] { "usernames", username }, callback);
    }
    
    public void CheckUsernameTacticalMap(string username, Action<bool, string> callback)
    {
        DataConnection.Instance.ReadValueAs<string>(new string[] { "tacticalUsernames", username }, callback);
    }

    public void GetCurrentUserName(Action<bool, string> callback)
    {
        Debug.Log("GetCurrentUserName root: " + Utilities.GetPath(DataConnection.DbRoot));
        Debug.Log("GetCurrentUserName usersPublic: " + Global.usersPublic);
        Debug.Log("GetCurrentUserName UserId: " + Auth.Instance.UserId);

        
        // Reads usersPublic/<uid>/username, so it needs a signed-in UserId.
        DataConnection.Instance.ReadValueAs<string>(new string[] { Global.usersPublic, Auth.Instance.UserId, "username" }, callback);
    }

    public void GetCurrentUserImageUrl(Action<bool,string> callback)
    {
        DataConnection.Instance.ReadValueAs<string>(new string[] { Global.usersPublic, Auth.Instance.UserId, "thumbnail" }, callback);
    }

    public void RegisterUsername(string username, Action success, Action<string> failure)
    {
        // Writes only under usersPublic/<uid>/username. The usernames node that
        // CheckUsernameAvailable reads is not updated here.
        DataConnection.Instance.SetValue<string>(username, new string[] { Global.usersPublic, Auth.Instance.UserId, "username" }, writeSuccess =>
        {
            if (writeSuccess)
            {
                success();
            }
            else
            {
                failure("Cannot write username on server");
            }
        });
    }

    public void OnDroneRogueTap(FenteVel.Placeholder.RougeDrone drone)
    {
        Debug.Log("#Lasagno# On tap drone");
    }

    private void CheckAccountVerification()
    {
        // Check account verification status
        Auth.Instance.UserReload(() => {
            if (Auth.Instance.AccountVerified)
            {
                Debug.Log("[vit]account is verified: " + Auth.Instance.AccountVerified);
                // if user is verified, set isEmailVerified to true
                DataConnection.Instance.SetValue<Boolean>(true, new string[] { "usersPrivate", Auth.Instance.UserId, "isEmailVerified" }, s =>
                {
                    if (s)
                    {
                        Debug.Log("[vit]write success");
                    }
                    else
                    {
                        Debug.Log("[vit]write fail");
                    }
                });
                
            }
            else
            {
                Debug.Log("[vit]account is verified: " + Auth.Instance.AccountVerified);
            }
        }, (s) => {
            Debug.Log("[vit]failed to reload user");
        });
    }

    /// <summary>
    /// Shared by the read callback and AuthenticationTimeOut, and whichever runs first sets it. If
    /// the 60 s timeout wins, the later read callback returns at once and onComplete never runs.
    /// Nothing shown resets it.
    /// </summary>
    bool responseReceived = false;
    /// <summary>
    /// A logged-in user's public node is read with a 60 s timeout. Empty JSON means the account
    /// data is gone, so SignOut replaces it with an anonymous account, and onComplete is not called
    /// on that path. Otherwise player data loads and onComplete runs whether loading succeeds or
    /// fails. A new user is signed in anonymously instead, and onComplete runs once that user's
    /// data exists.
    /// </summary>
    private void Authentication(Action onComplete)
    {
        if (Auth.Instance.IsLogged)
        {
            Debug.Log("entering isMobile...");
            StartCoroutine(AuthenticationTimeOut());
            DataConnection.Instance.ReadValueAsJson(new string[] { Global.usersPublic, Auth.Instance.UserId }, (success, json) =>
            {
                if (responseReceived) return;
                responseReceived = true;

                if (string.IsNullOrEmpty(json))
                {
                    Debug.Log("[auth] user does not exists");
                    SignOut(() => { }, (s) => { });
                }
                else
                {
                    Debug.Log("[auth] user exists");

                    m_Player.LoadData(() =>
                    {
                        onComplete();


                        Debug.Log("[VIT]" + player.playerData.username);
                    }, error =>
                    {
                        Debug.Log(error);
                        onComplete();
                    });

                }
            });
        }
        else
        {
            // first start
            Debug.Log("[auth] user not logged");
            Auth.Instance.AnonymousSignIn(() =>
            {
                OnAnonymousSignInSuccess(() =>
                {
                    onComplete();
                }, error =>
                {
                    Debug.Log(error);
                });

            }, error =>
            {
                Debug.Log(error);
            });
        }
    }

    public void UpdateCurrentPlayerData()
    {
        // Reloads player data with no callbacks, so neither completion nor errors are reported.
        m_Player.LoadData(null, null);
    }

    private IEnumerator AuthenticationTimeOut()
    {
        // Waits 60 s. If no response has arrived by then, marks one as received so a late read
        // callback is ignored.
        yield return authenticationTimeOutWaitTime;
        if (!responseReceived)
        {
            Debug.Log("[auth] timeout -  signin out");
            
            responseReceived = true;
        }
    }

    private void OnAnonymousSignInSuccess(Action success, Action<string> failure)
    {
        Debug.Log("[auth] anonymous sign in success, waiting for user data to be created on server");
        StartCoroutine(OnAnonymousSignInSuccess_CR(success, failure));
    }

    /// <summary>
    /// Set by the two subscription handlers and cleared once both are seen, so a later anonymous
    /// sign-in waits again from scratch.
    /// </summary>
    bool publicUserDataReceived = false;
    bool privateUserDataReceived = false;
    /// <summary>
    /// Subscribes to the public and private user nodes, then waits until both handlers report data
    /// before loading player data. The wait has no timeout, so a subscription that throws (which is
    /// only logged) or a node that never fills keeps the coroutine waiting indefinitely.
    /// </summary>
    private IEnumerator OnAnonymousSignInSuccess_CR(Action success, Action<string> failure)
    {
        try { DataConnection.Instance.SubscribeToNode(PublicUserDataReceived, new string[] { Global.usersPublic, Auth.Instance.UserId }); } catch (Exception) { Debug.LogWarning("failed-> DataConnection.Instance.SubscribeToNode PublicUserDataReceived"); }
        try { DataConnection.Instance.SubscribeToNode(PrivateUserDataReceived, new string[] { Global.usersPrivate, Auth.Instance.UserId }); } catch (Exception) { Debug.LogWarning("failed-> DataConnection.Instance.SubscribeToNode PrivateUserDataReceived"); }

        yield return new WaitUntil(() => { return publicUserDataReceived && privateUserDataReceived; });

        publicUserDataReceived = false;
        privateUserDataReceived = false;
        Debug.Log("[auth] public and private data received");

            m_Player.LoadData(() =>
            {
                if (success != null) { success(); }
            }, failure);

    }

    /// <summary>
    /// Reacts only to a non-null value with a non-empty key. It then sets the flag, unsubscribes so
    /// it fires once, and writes online = true under the user's public node.
    /// </summary>
    private void PublicUserDataReceived(string key, object value)
    {
        
        if (value != null && !String.IsNullOrEmpty(key))
        {

            Debug.Log("[auth] public user data received");
            publicUserDataReceived = true;
            try { DataConnection.Instance.UnsubscribeFromNode(PublicUserDataReceived, new string[] { Global.usersPublic, Auth.Instance.UserId }); } catch (Exception) { Debug.LogWarning("DataConnection.Instance.UnsubscribeFromNode failed"); }
            Debug.Log("[auth] public user data received -> " + Auth.Instance.UserId);
            try
            {
                Debug.Log("[auth] public user data received -> setting value");
                DataConnection.Instance.SetValue<bool>(true,new string[] { Global.usersPublic, Auth.Instance.UserId, Global.online }, null);
            }
            catch (Exception)
            {
                Debug.LogWarning("DataConnection.Instance.SetValue failed");
            }

        }

    }

    void PrivateUserDataReceived(string key, object value)
    {
        

        // Same guard as the public handler, but it does not write an online flag, and its
        // unsubscribe is not wrapped in try/catch.
        if (value != null && !String.IsNullOrEmpty(key))
        {

            Debug.Log("[auth] private user data received");
            privateUserDataReceived = true;

            DataConnection.Instance.UnsubscribeFromNode(PrivateUserDataReceived, new string[] { Global.usersPrivate, Auth.Instance.UserId });
        }

        
    }

    private void LoadGame()
    {
        // Initializes the quick-match data connection. Success and error are only logged.
        QuickMatchDataConnection.Instance.Init(() =>
        {
            Debug.Log("Dataconnection Initialized");
        }, e =>
        {
            Debug.Log("Dataconnection Error " + e);
        });

    }

    public void ForceLandscapeLeft()
    {
    }

    /// <summary>
    /// Flips between LandscapeLeft and LandscapeRight three times. Each time it waits until
    /// Screen.orientation actually changes and then another 0.5 s. Trace: prev is Left, so it sets
    /// Right; then Left; then Right, and it ends on LandscapeRight.
    /// </summary>
    IEnumerator ForceAndFixLandscape()
    {
        Debug.Log("[forcing workaround]");
        ScreenOrientation prev = ScreenOrientation.LandscapeLeft;
        for (int i = 0; i < 3; i++)
        {
            Screen.orientation = prev == ScreenOrientation.LandscapeLeft ?
                ScreenOrientation.LandscapeRight : ScreenOrientation.LandscapeLeft;
            yield return new WaitWhile(() => { return prev == Screen.orientation; });
            prev = Screen.orientation;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Seconds counted in 30 s steps by SystemCheck and used by OnExitFromApplication.
    /// </summary>
    int totalTime = 0;
    private System.Collections.IEnumerator SystemCheck()
    {
        // SystemInfo.batteryLevel is a fraction from 0 to 1, or -1 when the platform cannot report
        // it. batteryLast is refreshed every 30 s, so it may be up to 30 s old at quit.
        batteryAtStart = SystemInfo.batteryLevel;

        while (true)
        {
            batteryLast = SystemInfo.batteryLevel;
            yield return new WaitForSeconds(30);
            totalTime += 30;
        }
    }
    float batteryAtStart;
    float batteryLast;
    private void OnExitFromApplication()
    {
        // Marks the user offline and ignores any error, because the app is closing anyway.
        try { DataConnection.Instance.SetValue<bool>(false, new string[] { Global.usersPublic, Auth.Instance.UserId, Global.online }, null); } catch { }
        // Sessions of 180 s or less, which is at most six 30 s ticks, report nothing. This also
        // keeps the division below away from zero.
        if (totalTime > 180)
        {
            Dictionary<string, object> _config = new Dictionary<string, object>();
            // Drain is given per minute. Example: start 0.90, last 0.80, totalTime 600 gives (0.10
            // / 600) * 60 = 0.01 per minute.
            float batteryDrain = ((batteryAtStart - batteryLast) / totalTime) * 60;
            _config.Add("version", Application.version);
            _config.Add("drainMinute", batteryDrain);
            _config.Add("finalbattery", SystemInfo.batteryLevel);
            AdvancedLogger.LogEvent("BATTERYINFO", _config, false);
        }
    }

    private IEnumerator WaitAndDo(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Static value set only from the Ping callback, where it takes the current value of
    /// internetReachable.
    /// </summary>
    public static bool goodConnection;
    /// <summary>
    /// Every 5 s, reads the config node. Each loop has its own timeout local captured by that
    /// iteration's callback, so a late reply clears only its own flag. When no reply comes within 5
    /// s, the running counter increases and a badconnection event is logged with that count.
    /// </summary>
    private IEnumerator Ping()
    {
        int counter = 0;
        while (true)
        {
            bool timeout = true;
            float ping = Time.time;
            DataConnection.Instance.ReadValueAsJson(new string[] { "config" }, (success, result) => {

                
                if (!success)
                {
                    Debug.Log("[result] " + result);
                }
                    float round = Time.time - ping;
                

                timeout = false;
                goodConnection = true && internetReachable;
            });

            
            yield return pingCheckWaitTime;
            if (timeout)
            {
                counter++;
                Dictionary<string, object> _config = new Dictionary<string, object>();
                _config.Add("event", "bad connection " + counter);
                AdvancedLogger.LogEvent("badconnection", _config);


            }
        }
    }

    private WaitForSeconds pingCheckWaitTime = new WaitForSeconds(5f);

    /// <summary>
    /// Rebuilds the name-to-orientation map from the inspector array. It then hooks sceneLoaded so
    /// that, after the skipped first load, a scene whose mapped orientation differs from the
    /// current one, or the FPS main scene, gets its mapped orientation applied.
    /// </summary>
    void OrientationInit()
    {
        sceneOrientations.Clear();
        // When the array is null, this returns before the handlers are registered, so no
        // scene-based orientation is applied at all.
        if (orientations == null) return;
        foreach (var sceneOrientation in orientations)
        {
            if (!sceneOrientations.ContainsKey(sceneOrientation.sceneName))
            {
                sceneOrientations.Add(sceneOrientation.sceneName, sceneOrientation.orientation);
            }
        }
        // The lambda is never unsubscribed. OrientationInit runs once from onAwake, so there is
        // one subscription.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (isFirstScene)
            {
                isFirstScene = false;
            }
            else if (scene.name == Global.FPSMainSceneName || (sceneOrientations.ContainsKey(scene.name) && sceneOrientations[scene.name] != Screen.orientation))
            {
                Debug.Log("[screen] setting orientation" + sceneOrientations[scene.name]);
                Screen.orientation = sceneOrientations[scene.name];
                
            }
        };
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += (scene) =>
        {
          
        };
    }

    IEnumerator OnGPSStatusChanged()
    {

        // Blocks until the GPS disclaimer has been accepted, whether in this session or an earlier
        // one.
        yield return new WaitUntil(()=> { return PlayerPrefs.HasKey("GpsDisclaimerAccept"); }  );

        LocationManager.Instance.gameObject.SetActive(true);



        // Starts at Initializing, so the first status that differs triggers a show or a hide. The
        // same PopupComposer object is kept so HidePopup can target the one that was shown.
        LocationServiceStatus oldgpsstatus = LocationServiceStatus.Initializing;
        PopupComposer GpsPopup = new PopupComposer("GPS Connection",
                        "Please enable GPS to continue", false,
                        null, new Vector2(720f, 512f));
        while (true)
        {
            if (Input.location.status != oldgpsstatus)
            {
                // Only Stopped or Failed shows the popup. Any other change hides it.
                if (Input.location.status == LocationServiceStatus.Stopped || Input.location.status == LocationServiceStatus.Failed)
                {
                    Debug.Log("[vitGPS]fire error");
                    PopupManager.Instance.ShowMessageBox(GpsPopup);
                }
                else
                {
                    Debug.Log("[vitGPS]hide error");
                    PopupManager.Instance.HidePopup(GpsPopup);
                }
            }
            oldgpsstatus = Input.location.status;


            yield return new WaitForSeconds(.5f);

        }
    }

    private System.Collections.IEnumerator BluetoothCheck()
    {
        // The initial 5 s delay happens before the first Bluetooth reading.
        yield return new WaitForSeconds(5f);
        bool oldbt = BleManagerv2.Instance.isBTOn;
        bool ignore = false;
        // The IGNORE button sets the captured ignore local. On the next tick the loop hides the
        // popup and ends the coroutine for the rest of the session.
        PopupComposer BLEpopup = new PopupComposer("BLUETOOTH ISSUE", "THIS APP NEED THE BLUETOOTH TO BE ACTIVE IN ORDER TO PLAY", false,
               new List<PopUpButton>() { new PopUpButton("IGNORE", () => { ignore = true; }) }
            , new Vector2(720, 640));

        while (true)
        {
            if (!ignore)
            {
                // Reacts only to changes, so Bluetooth that is already off at the first reading
                // shows no popup until it turns on and off again. On a change, the popup is
                // hidden, the state is stored, and the popup is shown again only when Bluetooth is
                // now off.
                if (oldbt != BleManagerv2.Instance.isBTOn)
                {
                    if (BleManagerv2.Instance.isBTOn)
                    {
                        PopupManager.Instance.HidePopup(BLEpopup);
                    }
                    else
                    {
                        PopupManager.Instance.HidePopup(BLEpopup);
                    }

                    oldbt = BleManagerv2.Instance.isBTOn;
                    if (oldbt == false)
                    {
                        PopupManager.Instance.ShowMessageBox(BLEpopup);
                    }
                }
            }
            else
            {
                PopupManager.Instance.HidePopup(BLEpopup);
                yield break;
            }

            yield return new WaitForSeconds(0.15f);
        }
    }

    private System.Collections.IEnumerator ConnectionCheck()
    {
        bool ignore = false;
        // Unlike BluetoothCheck, IGNORE does not end this loop. It keeps hiding the popup every 5
        // s, and internetReachable stops updating, so Ping keeps copying its last value.
        PopupComposer InternetPopup = new PopupComposer("ConnectionCheck", "THIS APP NEED INTERNET CONNECTION TO BE ACTIVE IN ORDER TO PLAY MULTIPLAYER", false,
               new List<PopUpButton>() { new PopUpButton("IGNORE", () => { ignore = true; }) }
            , new Vector2(720, 640));

        while (true)
        {
            if (!ignore)
            {
                // The popup is shown only on the transition from reachable to NotReachable, and
                // hidden only on the transition back to a reachable state.
                if (Application.internetReachability == NetworkReachability.NotReachable && internetReachable)
                {
                    internetReachable = false;
                    PopupManager.Instance.ShowMessageBox(InternetPopup);
                }
                else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    if (!internetReachable)
                    {
                        internetReachable = true;
                        PopupManager.Instance.HidePopup(InternetPopup);
                    }
                }
            }
            else
            {
                PopupManager.Instance.HidePopup(InternetPopup);
            }
            yield return connectionCheckWaitTime;
        }
    }
}
