/*
 * Boots a location-based multiplayer map game, runs its login flow, tracks the local player's
 * position, and shows other players and drones from incoming tracking messages. Start resets the
 * map, initialises the Facebook SDK and the values stored in preferences, then uses Invoke to open
 * either the splash screen or the login path. The login path chooses between saved credentials, an
 * existing Facebook session and a Graph API lookup. Looping coroutines publish the player's
 * position to a territory channel, republish other players' data, and remove markers whose last
 * update is older than waitForPlayerUpdateTime. Credentials, run mode, invites and claimed areas
 * are kept in GLPlayerPrefs under ProjectScope.
 */
using Gamelogic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Security.Cryptography;
using Facebook.Unity;

namespace DrasaNia {
public class GameManager : GameBehaviour {
	/// <summary>
	/// Switches editable in the Inspector. In the code shown, clearPlayerPrefs wipes stored
	/// preferences at Start, and defaultSignup supplies test data for GetDeviceID, AutoLogin and
	/// OnGetAccountInfo when the matching use flags are set.
	/// </summary>
	[System.Serializable]
	public class DebugSettings {
		public bool autoFillSignIn;
		public bool autoFillSignup;
		public bool clearPlayerPrefs;
		public DebugSignupData defaultSignup;
		public bool useDefaultFacebookEmail;
		public bool useDefaultLogin;
		public bool useTestDeviceID;
		public bool pretendToBeInAnyArea = true;	// Overrides the fact that you are not really in a game the rest of the time.
		public bool forceTutorial;								// Forces the tutorial even if the user already completed the tutorial.
		public bool EmulateRandomMovement;
	}
		
	/// <summary>
	/// Read permissions requested on every Facebook login call in this class. Both the email and
	/// the user's id are needed later, because the Graph query asks for email.
	/// </summary>
	public static readonly List<string> FacebookPermissions = new List<string>{"email", "user_friends"};

	public const string DebugSceneFile = "Debug";
	public const string MainSceneFile = "Main";
	public const string MenuSceneFile = "Menu";

	/// <summary>
	/// The character pool for CreateRandomPassword. Each password character is picked by taking a
	/// random value modulo this string's length.
	/// </summary>
	const string RandomPasswordCharacters = "abcdefghihjklmnopqrstuvwABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890";

	public DebugSettings debugSettings;

	public MapNav mapNav;

	[Header("Effects")]
	public GameObject harvestEffectPrefab;
	public GameObject raidIndicatorPrefab;

	[Header("Monitor Fields")]
	public float debugCameraLattitude;
	public float debugCameraLongtiude;
	public float debugPlayerLattitude;
	public float debugPlayerLongtiude;

	// Variables that store data.
	private PlayerData playerData;
	/// <summary>
	/// These are the other players' markers and drones, each keyed by id. Every key in
	/// playerPointers or drones must also exist in its matching last-update-time dictionary,
	/// because the timestamp coroutines look the time up with the indexer.
	/// </summary>
	private List<FeatureData> featureData;

	// Variables used for other players
	private Dictionary<string, PlayerGameIcon> playerPointers;
	private Dictionary<string, float> listOfPlayerLastUpdateTime;
	private Dictionary<string, Drone> drones;
	/// <summary>
	/// Holds the Time.timeSinceLevelLoad value of the last tracking message received for each drone
	/// id. The same rule applies to listOfPlayerLastUpdateTime for player ids.
	/// </summary>
	private Dictionary<string, float> listOfDronesLastUpdateTimes;

	// Authentication variables
	private Area previousPlayerArea;
	private List<BankData> banksWithPlayerMoney;
	private int playerInvites;

	// Claimed Areas
	private List<string> claimedAreaIDs;

	public Vector3? furthestPosition;

	public float updatePlayerPositionTime = 0.5f;
	public float updatePlayerDataTime = 0.5f;
	public float updateCheckConnectionTime = 0.5f;
	/// <summary>
	/// The number of seconds without a tracking message before a remote player or drone is removed.
	/// For example, if the last message came at 20 s and it is now 45 s, the gap of 25 s is over 20
	/// and the marker is dropped.
	/// </summary>
	public double waitForPlayerUpdateTime = 20.0f;

	[Header("Temporary")]
	public string tmpLastBoundingBox = string.Empty;

	public string extraInfo = string.Empty;

	public float powerIntervalDuration = 60.0f;
	public int powerRegenerationPerInterval = 1;

	// Variables public variables that have a public get/set implementation.
	public List<string> ClaimedAreaIDs {
		// The list is created lazily, so callers such as AddClaimedAreaAndWriteIDs can add to it
		// without checking for null.
		get {
			if (claimedAreaIDs == null)
			{
				claimedAreaIDs = new List<string>();
			}
			return claimedAreaIDs;
		}
		set {
			claimedAreaIDs = value;
		}
	}

	public TeamData Team { get; set; }

	public int PlayerInvites {
		get {
			return playerInvites;
		}
		// Every assignment is written straight to preferences, so the count survives a restart.
		// Start reads the count back, or seeds it with 10 on first run.
		set {
			playerInvites = value;
			GLPlayerPrefs.SetInt(ProjectScope, "PlayerInvites", playerInvites);
		}
	}

	public MapNav MapNav {
		get {
			return mapNav;
		}
	}

	public RunMode RunMode {
		get {
			// When no value is stored yet, the setter first writes Signup to preferences and the
			// value is then read back. A fresh install therefore always reports Signup.
			if (!GLPlayerPrefs.HasKey(ProjectScope, RunModeKey))
			{
				RunMode = global::RunMode.Signup;
			}
			return (RunMode)GLPlayerPrefs.GetInt(ProjectScope, RunModeKey);
		}
		set {
			GLPlayerPrefs.SetInt(ProjectScope, RunModeKey, (int)value);
		}
	}

	public List<FeatureData> FeatureData {
		get {
			return featureData;
		}
		set {
			featureData = value;
		}
	}
	public PlayerData PlayerData {
		get {
			return playerData;
		}
		set {
			playerData = value;
		}
	}
	public bool IsFirstTime { get; set; }
	public GameMode GameMode { get; set; }
	public string City { get; set; }
	public List<BankData> BanksWithPlayerMoney {
		get {
			return banksWithPlayerMoney;
		}
		set {
			banksWithPlayerMoney = value;
		}
	}

	// Private attributes. 
	static LoginData ReadLoginData() {
		// Reads the stored email and password. If the keys are absent, the result depends on
		// GLPlayerPrefs' defaults, so callers in AutoLogin check HasKey first.
		var loginData = new LoginData();
		loginData.email = GLPlayerPrefs.GetString(GameManager.ProjectScope, GameManager.EmailKey);
		loginData.password = GLPlayerPrefs.GetString(GameManager.ProjectScope, GameManager.PasswordKey);

		Console.Log(ConsoleMessageType.Test, loginData.email);

		return loginData;
	}

	static List<string> ReadClaimedAreaIDs() {
		if (GLPlayerPrefs.HasKey(GameManager.ProjectScope, GameManager.ClaimedAreasKey))
		{
			return GLPlayerPrefs.GetStringArray(GameManager.ProjectScope, GameManager.ClaimedAreasKey).ToList();
		}
		return new List<string>();
	}

	/// <summary>
	/// Builds a password from cryptographic random bytes. Each character uses four fresh bytes read
	/// as a uint, modulo the pool length. For example, a value of 123 with a 60-character pool
	/// gives index 3, which is 'd'.
	/// </summary>
	static string CreateRandomPassword(int length) {
		var chars = new char[length];
		using (var rng = new RNGCryptoServiceProvider()) {
			var buffer = new byte[4];
			for (int i = 0; i < length; i++) {
				rng.GetBytes(buffer);
				chars[i] = RandomPasswordCharacters[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)RandomPasswordCharacters.Length)];
			}
		}
		return new string(chars);
	}

	/// <summary>
	/// Loads the menu scene rather than closing the application. The bool argument is not read.
	/// </summary>
	public static void Quit(bool obj) {
		Debug.LogError("Application quit.");
		SceneManager.LoadScene(MenuSceneFile);
	}

	/// <summary>
	/// This runs as a coroutine. The map must be fully positioned before login starts, so each map
	/// reset is awaited and mapNav.ready is polled every 0.3 s.
	/// </summary>
	public IEnumerator Start() {
		Console.Log(ConsoleMessageType.Game, "GameManager.Start");
		GameMode = GameMode.Menus;
		GUIManager.LoadingManager.StartMapPositioning();
		yield return StartCoroutine(mapNav.Reset(false, GeoLocation.UnusedMarker));

		while (!mapNav.ready) {
			Console.Log(ConsoleMessageType.Game, "Waiting for map nav");
			yield return new WaitForSeconds(0.3f);
		}

		yield return StartCoroutine(Game.Map.Reset(() => {
				
		}));
			
		GUIManager.LoadingManager.StopMapPositioning();
		Console.Log(ConsoleMessageType.Game, "Map ready");

		FB.Init(() => {	
			},
			null
		);

		// Preferences are wiped before the invites and the first-time flag are read, so this debug
		// switch makes the launch behave like a first run.
		if (debugSettings.clearPlayerPrefs)
		{
			GLPlayerPrefs.DeleteAll();
		}

		if (!GLPlayerPrefs.HasKey(ProjectScope, "PlayerInvites"))
		{
			playerInvites = 10;
			GLPlayerPrefs.SetInt(ProjectScope, "PlayerInvites", playerInvites);
		} else
		{
			playerInvites = GLPlayerPrefs.GetInt(ProjectScope, "PlayerInvites");
		}

		InitIsFirstTime();

		// These collections only exist from this point on, after several yields. Any tracking
		// update or timestamp check that arrives before Start reaches here would find them null.
		playerPointers = new Dictionary<string, PlayerGameIcon>();
		drones = new Dictionary<string, Drone>();
		listOfPlayerLastUpdateTime = new Dictionary<string, float>();
		listOfDronesLastUpdateTimes = new Dictionary<string, float>();
		banksWithPlayerMoney = new List<BankData>();
			
		Console.Log(ConsoleMessageType.Game, "Is first time? " + IsFirstTime);
		if (IsFirstTime)
		{
			// Invoke calls methods by their string name, so renaming ShowVideoSplashScreen or
			// StartLogin would silently stop this step from running.
			Invoke("ShowVideoSplashScreen", 0.3f);
		} else
		{
			Invoke("StartLogin", 0.1f);
		}
	}

	public void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}

		// Debug.
		var gl = GetPlayerGeoLocation();
		debugPlayerLattitude = gl.Lattitude - (int)gl.Lattitude;
		debugPlayerLongtiude = gl.Longitude - (int)gl.Longitude;

		var gl2 = GetCameraGeoLocation();
		debugCameraLattitude = gl2.Lattitude - (int)gl2.Lattitude;
		debugCameraLongtiude = gl2.Longitude - (int)gl2.Longitude;
	}

	/// <summary>
	/// Every updatePlayerPositionTime seconds, copies the device position and the icon's heading
	/// into PlayerData. It then publishes them on the channel of the territory for the player's
	/// current area.
	/// </summary>
	public IEnumerator UpdatePlayerPositionToPubNub() {
		Console.Log(ConsoleMessageType.Game, "Starting PlayerInformation Coroutine");

		while (true) {
			var geoLocation = GetPlayerGeoLocation();

			GameManager.PlayerData.rotation = Game.localPlayerIcon.transform.eulerAngles.y;
			GameManager.PlayerData.lon = geoLocation.Longitude;
			GameManager.PlayerData.lat = geoLocation.Lattitude;

			var playerArea = GetPlayerArea(geoLocation);
			// Nothing is published while the player is outside every known area, because the
			// channel is derived from the area id.
			if (playerArea != null) {
				var pubnubTrackingData = new PubnubTrackingData { id = GameManager.PlayerData.ID, lon = GameManager.PlayerData.lon, lat = GameManager.PlayerData.lat, rotation = GameManager.PlayerData.rotation, isDrone = false };
				var territoryId = PubnubManager.GetTerritoryIdFromAreaId(playerArea.id);
				GameBehaviour.PubnubManager.PublishToTrackingChannel(territoryId, pubnubTrackingData);

				// Start drone data.
				if (GameBehaviour.Game.localDrone.IsBusy) {
					pubnubTrackingData = new PubnubTrackingData { 
						id = GameManager.PlayerData.ID, 
						lon = Game.localDrone.Location.Longitude, 
						lat = Game.localDrone.Location.Lattitude, 
						rotation = Game.localDrone.transform.rotation.y, 
						isDrone = true,
						faction = PlayerData.Faction };

					GameBehaviour.PubnubManager.PublishToTrackingChannel(territoryId, pubnubTrackingData);
					Console.Log(ConsoleMessageType.Pubnub, "Drone Data published!");
				}
			}
				
			// Wait until next time.
			yield return new WaitForSeconds(updatePlayerPositionTime);
		}
	}

	/// <summary>
	/// Periodically republishes the last known position of every remote player marker on that
	/// player's own channel. It skips the whole pass while either the timestamps or the markers are
	/// empty.
	/// </summary>
	public IEnumerator UpdatePlayerData() {
		Console.Log(ConsoleMessageType.Game, "Starting OtherPlayerData Coroutine");

		while (true) {
			if (listOfPlayerLastUpdateTime != null && !listOfPlayerLastUpdateTime.IsEmpty() && playerPointers != null && !playerPointers.IsEmpty()) {
				foreach (var playerIcon in playerPointers.Values) {
					var playerData = playerIcon.PlayerData;
					var pubnubTrackingData = new PubnubTrackingData { id = playerData.ID, lat = playerData.lat, lon = playerData.lon, rotation = playerData.rotation, isDrone = false };

					GameBehaviour.PubnubManager.PublishToPlayerChannel(playerData.ID, pubnubTrackingData);
				}
			}

			yield return new WaitForSeconds(updatePlayerDataTime);
		}
	}

	public IEnumerator CheckOtherPlayerTimestamp() {
		Console.Log(ConsoleMessageType.Game, "Starting CheckOtherPlayerTimestamp Coroutine");

		while (true) {
			if (listOfPlayerLastUpdateTime != null && !listOfPlayerLastUpdateTime.IsEmpty() && playerPointers != null && !playerPointers.IsEmpty()) {
				// Expired ids are collected first and removed afterwards, because removing entries
				// from playerPointers while it is being enumerated would throw.
				var playersToBeRemoved = new List<string>();

				// Identify all players that have not communicated a lot lately and remove them.
				foreach (var playerIcon in playerPointers.Values) {
					string otherPlayerData = playerIcon.PlayerData.ID;
					float lastUpdateTimeForPlayer = listOfPlayerLastUpdateTime[otherPlayerData];
					float now = Time.timeSinceLevelLoad;
					if (Math.Abs(now - lastUpdateTimeForPlayer) > waitForPlayerUpdateTime) {
						playersToBeRemoved.Add(otherPlayerData);
					}
				}

				// Remove them.
				foreach (var player in playersToBeRemoved) {
					RemovePlayer(player);
				}
			}
			yield return new WaitForSeconds(updateCheckConnectionTime);
		}
	}

	/// <summary>
	/// This mirrors CheckOtherPlayerTimestamp for drones. It uses the same waitForPlayerUpdateTime
	/// threshold and the same pattern of collecting ids and then removing them.
	/// </summary>
	public IEnumerator CheckOtherDronesTimestamp() {
		Console.Log(ConsoleMessageType.Game, "Starting CheckOtherDronesTimestamp Coroutine");
		while (true) {
			if (listOfDronesLastUpdateTimes != null && !listOfDronesLastUpdateTimes.IsEmpty() && drones != null && !drones.IsEmpty()) {
				var dronesToBeRemoved = new List<string>();

				// Identify all drones that have not communicated a lot lately and remove them.
				foreach (var drone in drones.Values) {
					string otherDroneId = drone.ID;
					float lastUpdateTimeForPlayer = listOfDronesLastUpdateTimes[otherDroneId];
					float now = Time.timeSinceLevelLoad;
					if (Math.Abs(now - lastUpdateTimeForPlayer) > waitForPlayerUpdateTime) {
						dronesToBeRemoved.Add(otherDroneId);
					}
				}

				// Remove them.
				foreach (var drone in dronesToBeRemoved) {
					RemoveDrone(drone);
				}
			}
			yield return new WaitForSeconds(updateCheckConnectionTime);
		}
	}

	/// <summary>
	/// This is the second half of creating a remote player, which needs the full PlayerData.
	/// CreateOtherPlayerStep1 requests that data and records the timestamp that the timeout check
	/// relies on. A duplicate id is ignored, so repeated responses cannot create two markers.
	/// </summary>
	public void CreateOtherPlayerStep2(PlayerData otherPlayerData, PubnubTrackingData trackingData) {
		string otherPlayerId = otherPlayerData.ID;

		// Safety.
		if (playerPointers.ContainsKey(otherPlayerId)) {
			return;
		}

		Console.Log(ConsoleMessageType.WWW, "Updating otherPlayerData information for " + otherPlayerData.nickName);

		// Update all that was interesting from the tracking data
		otherPlayerData.lat = trackingData.lat;
		otherPlayerData.lon = trackingData.lon;
		otherPlayerData.rotation = trackingData.rotation;

		// The marker is placed under the map grid. Both the position and the ReportedPosition
		// start at the mapped point, so later updates from UpdatePlayerPointerLocation only change
		// ReportedPosition.
		var otherPlayer = Instantiate(GameBehaviour.GUIManager.pointerForOtherPlayers, GameBehaviour.GUIManager.mapGrid);
		playerPointers[otherPlayerData.ID] = otherPlayer;
		otherPlayer.name = otherPlayerData.ID;
		otherPlayer.GetComponent<PlayerGameIcon>().Init(otherPlayerData);

		// Set the rotation
		otherPlayer.transform.SetRotationY(otherPlayerData.rotation);

		// Put it on the map.
		Vector3 pointOnMap = GameBehaviour.Game.Map[new GeoLocation(otherPlayerData.lon, otherPlayerData.lat)];
		otherPlayer.transform.position = pointOnMap;
		otherPlayer.ReportedPosition = pointOnMap;
		otherPlayer.IsAnimating = true;
	}

	/// <summary>
	/// Copies the five resource and experience fields onto the local player's data when the id
	/// matches, or otherwise onto the matching remote marker's data. Ids with no marker are
	/// ignored.
	/// </summary>
	public void UpdatePlayerData(PlayerData playerData) {
		Console.Log(ConsoleMessageType.Game, "Updating otherPlayerData information for " + playerData.nickName);

		PlayerData playerDataToUpdate;
		// Check if it is me - MUST not be like that. See the mechanism to handle this in Signup class.
		if (this.playerData != null && this.playerData.ID == playerData.ID) {
			playerDataToUpdate = this.playerData;
		} else {
			// Safety.
			if (!playerPointers.ContainsKey(playerData.ID)) {
				return;
			}
			playerDataToUpdate = playerPointers[playerData.ID].PlayerData;
		}

		playerDataToUpdate.carriedCoins = playerData.carriedCoins;
		playerDataToUpdate.carriedEnergy = playerData.carriedEnergy;
		playerDataToUpdate.totalCoins = playerData.totalCoins;
		playerDataToUpdate.totalEnergy = playerData.totalEnergy;
		playerDataToUpdate.experience = playerData.experience;
	}

	public void ShowVideoSplashScreen() {
		Console.Log(ConsoleMessageType.Game, "ShowVideoSplashScreen");
		GUIManager.ShowVideoSplashScreen();
	}

	public void HideSplashScreen() {
		Console.Log(ConsoleMessageType.Game, "HideSplashScreen");
		GUIManager.HideCurrentPanel();
	}

	public GeoLocation GetPlayerGeoLocation() {
		return new GeoLocation(MapNav.userLon, MapNav.userLat);
	}

	/// <summary>
	/// Before the game has started, the camera location falls back to the player's device location.
	/// After that, the world position of the camera's first child is converted through the map.
	/// </summary>
	public GeoLocation GetCameraGeoLocation() {
		if (Game.GameStarted) {
			return Game.Map[MapNav.cam.transform.GetChild(0).position];
		} else {
			return GetPlayerGeoLocation();
		}
	}

	public string GetDeviceID() {
		// With the test flag on, a random number from 0 to 9999 is appended to the test device id,
		// so each call can yield a different id. For example, a test id of "abc" plus 42 gives
		// "abc42".
		return debugSettings.useTestDeviceID ? debugSettings.defaultSignup.GetSignupData(GetPlayerGeoLocation()).deviceID + UnityEngine.Random.Range(0, 10000) : SystemInfo.deviceUniqueIdentifier;
	}

	// Chose faction. An old function.
	public void ChooseFaction(Faction faction) {
		// This creates a placeholder player with the id "-1" before the server has assigned an id,
		// then starts the tutorial.
		GameManager.playerData = new PlayerData{
			Faction = faction,
			ID = "-1",
			nickName = "New Player"
		};
		StartTutorial();
	}


	public void StartTutorial() {
		GameMode = GameMode.Tutorial;
		StartCoroutine(StartTutorialImpl());	
	}
	/// <summary>
	/// The map navigation is moved to the fixed tutorial location and the map is reset, both
	/// awaited before the loading screens close. The bounding box load and the map reload happen
	/// last, so they see the repositioned map.
	/// </summary>
	private IEnumerator StartTutorialImpl() {
		GUIManager.LoadingManager.StartBetweenMenus();
		GUIManager.LoadingManager.StartMapPositioning();
		yield return new WaitForEndOfFrame();
		yield return StartCoroutine(GameManager.mapNav.Reset(true, TutorialManager.TutorialGeoLocation));
		yield return StartCoroutine(Game.Map.Reset(() => {	}));
		GUIManager.LoadingManager.StopMapPositioning();
		GUIManager.LoadingManager.StopBetweenMenus();
		GameBehaviour.WWWManager.LoadBoundingBox(true);
		GameManager.mapNav.ReloadMap();
	}
	public static void WriteLoginData(LoginData loginData) {
		Console.Log(ConsoleMessageType.Game, "WriteLoginData");
		GLPlayerPrefs.SetString(GameManager.ProjectScope, GameManager.EmailKey, loginData.email);
		GLPlayerPrefs.SetString(GameManager.ProjectScope, GameManager.PasswordKey, loginData.password);
	}

	/// <summary>
	/// The whole list is rewritten to preferences after each addition. Adding an id twice stores it
	/// twice.
	/// </summary>
	public void AddClaimedAreaAndWriteIDs(string areaID) {
		ClaimedAreaIDs.Add(areaID);
		Console.Log(ConsoleMessageType.Game, "WriteClaimedAreaId");
		GLPlayerPrefs.SetStringArray(GameManager.ProjectScope, GameManager.ClaimedAreasKey, ClaimedAreaIDs.ToArray());
	}
		
	// This function is not aware of what the server will answer, nor if its a new player or not. 
	public void AutoLogin() {
		Console.Log(ConsoleMessageType.Game, "AL (Auto Login)");

		// 1. Check if login has occured via facebook.
		if (IsFacebookLogin()) {
			// There is no SDK session yet. Saved credentials take precedence over asking Facebook
			// to log in again.
			if (!FB.IsLoggedIn) {
				// 1.1. If no Facebook session and facebook login is true, then try to first login trough Facebook.
				if (GLPlayerPrefs.HasKey(ProjectScope, EmailKey) && GLPlayerPrefs.HasKey(ProjectScope, PasswordKey)) {
					var loginData = ReadLoginData();
					GameBehaviour.WWWManager.Login(loginData);
				} else {
					FB.LogInWithReadPermissions(DrasaNia.GameManager.FacebookPermissions, OnFacebookLogin);
				}
			} else if (FacebookAccessToken == null) {
				// 1.2. If already facebook has initiated a session, but this program is missing valid session data, then login again.		
				if (GLPlayerPrefs.HasKey(ProjectScope, EmailKey) && GLPlayerPrefs.HasKey(ProjectScope, PasswordKey)) {
					var loginData = ReadLoginData();
					GameBehaviour.WWWManager.Login(loginData);
				} else {
					Console.Log(ConsoleMessageType.Facebook, "Logged in, but no log in information available. Logging out and in again.");
					FB.LogOut();
					FB.LogInWithReadPermissions(DrasaNia.GameManager.FacebookPermissions, OnFacebookLogin);
				}
			} else {
				// 1.3. Session and username and password already exists, then login.
				string query = "me?fields=email,id,name";
				// Both a session and a stored token exist. The Graph call fetches the email, and
				// the stored token is sent along with it.
				FB.API(query, HttpMethod.GET, delegate(IGraphResult r) {
					var loginData = OnGetFacebookAccountInfo(r);
					GameBehaviour.WWWManager.LoginViaFacebook(FacebookAccessToken, loginData);
				});
			}
		} else { 
			// 2. If not logged in via facebook then login with credentials directly. 		
			ClaimedAreaIDs = ReadClaimedAreaIDs();
			if (debugSettings.useDefaultLogin) {
				var loginData = debugSettings.defaultSignup.GetSignupData(GetPlayerGeoLocation()).GetLoginData();
				GameBehaviour.WWWManager.Login(loginData);
				Console.LogError(ConsoleMessageType.Game, "Not a valid path");
			} else {
				var loginData = ReadLoginData();
				GameBehaviour.WWWManager.Login(loginData);
			}
		}
	}

	public void ChooseFaction() {
		Console.Log(ConsoleMessageType.Game, "Login");	
		GUIManager.ShowFactionSelection();
	}
		
	public void PlayGame() {
		StartGame();
	}

	public void StartGame() {
		GameBehaviour.WWWManager.LoadBoundingBox(true);
	}

	#region Login / Sign up

	/// <summary>
	/// A launch counts as the first time only when there is no saved email and no Facebook flag. In
	/// that case RunMode is forced to Signup. For example, after SetFacebookLogin has run, the
	/// Facebook flag alone makes this false.
	/// </summary>
	public void InitIsFirstTime() {
		var hasSavedCredentials = GLPlayerPrefs.HasKey(DrasaNia.GameManager.ProjectScope, DrasaNia.GameManager.EmailKey);
		var isFacebookLogin = IsFacebookLogin();
		var isFirstTime =  !hasSavedCredentials && !isFacebookLogin;
		Console.Log(ConsoleMessageType.Game, "First time? " + isFirstTime);
		if (isFirstTime) {
			RunMode = global::RunMode.Signup;
		}
		IsFirstTime = isFirstTime;
	}

	public void FacebookSignup() {
		FB.LogInWithReadPermissions(DrasaNia.GameManager.FacebookPermissions, OnFacebookSignup);
	}

	public BankData CheckBankDeposit(string bankId) {
		// Returns null when the player has no money in the given bank.
		return banksWithPlayerMoney.FirstOrDefault(bank => bank.id == bankId);
	}

	/// <summary>
	/// This is reached through Invoke from Start. Returning users go straight to AutoLogin, while
	/// first-time users get faction selection.
	/// </summary>
	public void StartLogin() {
		Console.Log(ConsoleMessageType.Game, "StartLogin");
		if (!IsFirstTime) {
			AutoLogin();
		} else {
			Console.Log(ConsoleMessageType.Game, "Could not log in automatically");
			ChooseFaction();
		}
	}
		
	public const string ProjectScope = "drasania";
	/// <summary>
	/// EmailKey also names the email field read from the Graph JSON, so changing it affects both
	/// the stored preference and the Facebook lookup.
	/// </summary>
	public const string EmailKey = "email";
	public const string PasswordKey = "password";
	public const string FacebookLoginKey = "facebook_login";
	const string ClaimedAreasKey = "claimedAreaId";
	const string RunModeKey = "RunMode";
		
	const string FacebookAccessTokenKey = "facebook_token";

	/// <summary>
	/// Returns null when no token has been stored. AutoLogin relies on that null to detect a
	/// Facebook session that has no saved token.
	/// </summary>
	public static string FacebookAccessToken {
		get {
			return GLPlayerPrefs.HasKey(ProjectScope, FacebookAccessTokenKey) ? 
				GLPlayerPrefs.GetString(ProjectScope, FacebookAccessTokenKey) : null;
		}
		set {
			GLPlayerPrefs.SetString(ProjectScope, FacebookAccessTokenKey, value);
		}
	}

	/// <summary>
	/// Saves the credentials and sets the Facebook flag. The flag makes IsFacebookLogin true, so
	/// InitIsFirstTime and AutoLogin treat later launches as Facebook users.
	/// </summary>
	public static void SetFacebookLogin(LoginData loginData) {
		DrasaNia.GameManager.WriteLoginData(loginData);
		GLPlayerPrefs.SetBool(DrasaNia.GameManager.ProjectScope, DrasaNia.GameManager.FacebookLoginKey, true);
	}

	#endregion

	/// <summary>
	/// Wipes all stored preferences, including credentials, the token and the run mode, then loads
	/// the main scene so Start runs again as a first launch.
	/// </summary>
	public void CompleteReset() {
		GLPlayerPrefs.DeleteAll();
		Application.LoadLevel(MainSceneFile);
	}

	#region Resources

	/// <summary>
	/// Adds the resources to both the carried amounts and the lifetime totals.
	/// </summary>
	public void AddMoneyToPlayerAndTotal(Resources resources) {
		GameManager.PlayerData.carriedCoins += resources.coins;
		GameManager.PlayerData.carriedEnergy += resources.energy;
		GameManager.PlayerData.totalCoins += resources.coins;
		GameManager.PlayerData.totalEnergy += resources.energy;
	}

	/// <summary>
	/// Only the totals shrink here; the carried amounts are left unchanged.
	/// </summary>
	public void RemoveMoneyFromTotal(Resources resources) {
		GameManager.PlayerData.totalCoins -= resources.coins;
		GameManager.playerData.totalEnergy -= resources.energy;
	}

	#endregion

	#region Setting the pointers for other players.

	/// <summary>
	/// Sends each tracking message to either the drone or the player path, and to either an update
	/// or a creation depending on whether the id is already known.
	/// </summary>
	public void UpdatePointerLocation(PubnubTrackingData trackingData) {
		if (trackingData.isDrone) {
			Console.Log(ConsoleMessageType.Pubnub, "Drone!");
			if (drones.ContainsKey(trackingData.id)) {
				Console.Log(ConsoleMessageType.Pubnub, "Drone updating");
				UpdateDroneLocation(trackingData);
			} else {
				Console.Log(ConsoleMessageType.Pubnub, "Drone creating");
				CreateOtherDrone(trackingData);
			}
		} else {
			if (playerPointers.ContainsKey(trackingData.id)) {
				UpdatePlayerPointerLocation(trackingData);
			} else {
				// An unknown player id starts the two-step creation. Step 1 requests player
				// information, and CreateOtherPlayerStep2 adds the marker once that data arrives.
				CreateOtherPlayerStep1(trackingData);
			}
		}
	}
		
	public void ShowHarvestEffectPrefab(Vector3 position) {
		var harvestEffect = Instantiate(harvestEffectPrefab);
		// Offsets the effect half a unit toward the camera. For example, with a position of
		// (0,0,0) and the camera at (0,10,0), the effect appears at (0,0.5,0).
		harvestEffect.transform.localPosition = position + (MapNav.cam.position - position).normalized * 0.5f;
	}

	#endregion



	/// <summary>
	/// Reuses previousPlayerArea while Game reports that the player is still in it, and only does a
	/// full lookup otherwise. A null result is cached too, so the next call performs a fresh
	/// lookup.
	/// </summary>
	private Area GetPlayerArea(GeoLocation geoLocation) {
		Area playerArea;
		if (previousPlayerArea == null) {
			playerArea = Game.GetAreaOfGeoLocation(geoLocation);
			if (playerArea == null) {
				Console.LogWarning(ConsoleMessageType.Game, "playerAre is null");
			}
			previousPlayerArea = playerArea;
		} else if (Game.IsPlayerInArea(previousPlayerArea.id)) {
			playerArea = previousPlayerArea;
		} else {
			playerArea = Game.GetAreaOfGeoLocation(geoLocation);
			if (playerArea == null) {
				Console.LogWarning(ConsoleMessageType.Game, "playerAre is null");
			}
			previousPlayerArea = playerArea;
		}
		return playerArea;
	}

	/// <summary>
	/// This static overload also writes the current coordinates into PlayerData, and it always does
	/// a full lookup without using the cache.
	/// </summary>
	public static Area GetPlayerArea() {
		var geoLocation = GameManager.GetPlayerGeoLocation();
		GameManager.PlayerData.lon = geoLocation.Longitude;
		GameManager.PlayerData.lat = geoLocation.Lattitude;

		Area playerArea = Game.GetAreaOfGeoLocation(geoLocation);
		if (playerArea == null) {
			Console.LogWarning(ConsoleMessageType.Game, "playerAre is null");
		}

		return playerArea;
	}

	void RemovePlayer(string otherPlayerId) {
		Console.Log(ConsoleMessageType.Game, "Removing player " + otherPlayerId + "from map.");

		// The timestamp, the GameObject and the dictionary entry are removed together. The id must
		// be present in playerPointers, or the indexer throws.
		listOfPlayerLastUpdateTime.Remove(otherPlayerId);
		Destroy(playerPointers[otherPlayerId].gameObject);
		playerPointers.Remove(otherPlayerId);
	}

	void RemoveDrone(string otherDroneId) {
		Console.Log(ConsoleMessageType.Game, "Removing player " + otherDroneId + "from map.");

		listOfDronesLastUpdateTimes.Remove(otherDroneId);
		Destroy(drones[otherDroneId].gameObject);
		drones.Remove(otherDroneId);
	}
		
	void CreateOtherDrone(PubnubTrackingData droneData) {
		string otherDroneId = droneData.id;

		// Store the timestamp.
		listOfDronesLastUpdateTimes[otherDroneId] = Time.timeSinceLevelLoad;

		// If the drone already exist then return.
		if (drones.ContainsKey(otherDroneId)) {
			return;
		}
			
		Console.Log(ConsoleMessageType.WWW, "Updating drone information for " + otherDroneId);

		var otherDrone = Instantiate(GameBehaviour.GUIManager.droneForOtherPlayers, GameBehaviour.GUIManager.mapGrid);
		// droneData.faction is nullable and is read with .Value, so drone messages must carry a
		// faction. The local drone's messages in UpdatePlayerPositionToPubNub include one.
		otherDrone.Init(otherDroneId, droneData.faction.Value);
		drones[otherDroneId] = otherDrone;
		otherDrone.name = otherDroneId;

		// Set the rotation
		otherDrone.transform.SetRotationY(droneData.rotation);

		// Put it on the map.
		Vector3 pointOnMap = GameBehaviour.Game.Map[new GeoLocation(droneData.lon, droneData.lat)];
		otherDrone.transform.position = pointOnMap;
		otherDrone.ReportedPosition = pointOnMap;
		otherDrone.IsAnimating = true;
	}

	void CreateOtherPlayerStep1(PubnubTrackingData playerPubnubData) {
		Console.Log(ConsoleMessageType.Pubnub, "Creating player " + playerPubnubData.id + " on the map.");
		GameBehaviour.WWWManager.GetPlayerInformation(playerPubnubData, true);
		// The timestamp is recorded before the marker exists. This keeps the two dictionaries
		// consistent, as CheckOtherPlayerTimestamp requires.
		listOfPlayerLastUpdateTime[playerPubnubData.id] = Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// Stores the new coordinates and heading on the marker's PlayerData. Only ReportedPosition is
	/// set here rather than the transform's position, and the timestamp is refreshed so the marker
	/// survives the timeout check.
	/// </summary>
	void UpdatePlayerPointerLocation(PubnubTrackingData playerData) {
		// Update the player stored in the local player.
		var playerPointer = playerPointers[playerData.id];
		var playerToUpdate = playerPointer.PlayerData;
		playerToUpdate.lat = playerData.lat;
		playerToUpdate.lon = playerData.lon;
		playerToUpdate.rotation = playerData.rotation;

		var pointOnMap = GameBehaviour.Game.Map[new GeoLocation(playerToUpdate.lon, playerToUpdate.lat)];
		playerPointer.ReportedPosition = pointOnMap;
		playerPointer.transform.SetRotationY(playerToUpdate.rotation);

		Console.Log(ConsoleMessageType.Pubnub, string.Format("Updating player {0} position {1} and rotation {2}", playerToUpdate.nickName, pointOnMap, playerToUpdate.rotation));

		listOfPlayerLastUpdateTime[playerData.id] = Time.timeSinceLevelLoad;
		 
	}
		
	void UpdateDroneLocation(PubnubTrackingData droneData) {
		// Update the player stored in the local player.
		var drone = drones[droneData.id];

		var pointOnMap = GameBehaviour.Game.Map[new GeoLocation(droneData.lon, droneData.lat)];
		drone.ReportedPosition = pointOnMap;

		Console.Log(ConsoleMessageType.Pubnub, string.Format("Updating drone {0} position {1} and rotation {2}", drone.name, pointOnMap, droneData.rotation));

		// Refreshing this time keeps the drone from being removed by CheckOtherDronesTimestamp.
		listOfDronesLastUpdateTimes[droneData.id] = Time.timeSinceLevelLoad;
	} 

	#region Login / Signup responses functions below
	bool IsFacebookLogin() {
		// True only when the flag key exists and holds true, so a missing key reads as a
		// non-Facebook login.
		return GLPlayerPrefs.HasKey(ProjectScope, FacebookLoginKey) && GLPlayerPrefs.GetBool(ProjectScope, FacebookLoginKey);
	}

	void OnFacebookLogin(ILoginResult result) {
		Console.Log(ConsoleMessageType.Notifications, "LUNCHING OnFacebookLogin");

		if (String.IsNullOrEmpty(result.Error)) {
			// The token is stored before the Graph call, so a later AutoLogin can take the branch
			// for an existing session and stored token.
			FacebookAccessToken = result.AccessToken.TokenString;
			FB.API("me?fields=email,id,name", HttpMethod.GET, delegate(IGraphResult r) {
				var loginData = OnGetFacebookAccountInfo(r);
				GameBehaviour.WWWManager.LoginViaFacebook(result.AccessToken.TokenString, loginData);
			});
		} else {
			GameBehaviour.GUIManager.ShowError(result.Error, ok => GameBehaviour.GUIManager.HideMessage());
		}
	}

	void OnFacebookSignup(ILoginResult result) {
		Debug.Log("ACCESS TOKEN IS: " + result.AccessToken);

		if (String.IsNullOrEmpty(result.Error)) {
			// Signup stores the token and then fetches the email. OnGetAccountInfo pairs that
			// email with a random 16-character password and then asks for a nickname.
			FacebookAccessToken = result.AccessToken.TokenString;
			FB.API("me?fields=email,id,name", HttpMethod.GET, OnGetAccountInfo);
		} else {
			GameBehaviour.GUIManager.ShowError(result.Error, ok => GameBehaviour.GUIManager.HideMessage());
		}
	}
	// Just de-encapsulation of parts of the next function to help in debugging.
	public static LoginData OnGetFacebookAccountInfo (IGraphResult result) {
		// Returns login data holding only the email. On a Graph error or a missing email, it shows
		// a message and returns null.
		if (String.IsNullOrEmpty(result.Error))	{
			Console.Log(ConsoleMessageType.Facebook, result.RawResult);

			var raw = result.RawResult;
			var json = SimpleJSON.JSON.Parse(raw);
			Console.Log(ConsoleMessageType.Facebook, json.ToString());
			var email = json[EmailKey];
			Console.Log(ConsoleMessageType.Facebook, email);

			if (String.IsNullOrEmpty(email)) {
				GameBehaviour.GUIManager.ShowError("Facebook account has no email address associated.", ok => GameBehaviour.GUIManager.HideMessage());
			} else {
				var loginData = new LoginData {
					email = email
				};
				return loginData;
			}
		} else {
			GameBehaviour.GUIManager.ShowError(result.Error, ok => GameBehaviour.GUIManager.HideMessage());
		}
		return null;
	}

	void OnGetAccountInfo(IGraphResult result) {
		if (String.IsNullOrEmpty(result.Error))	{
			Console.Log(ConsoleMessageType.Facebook, result.RawResult);

			var raw = result.RawResult;
			var json = SimpleJSON.JSON.Parse(raw);
			Console.Log(ConsoleMessageType.Facebook, json.ToString());
			var email = json[EmailKey];

			if (debugSettings.useDefaultFacebookEmail) {
				email = debugSettings.defaultSignup.GetSignupData(GetPlayerGeoLocation()).email;
			}

			// A random password is created because the Facebook flow never asks the user for one.
			var password = CreateRandomPassword(16);
			Console.Log(ConsoleMessageType.Facebook, email);
			if (String.IsNullOrEmpty(email)) {
				GameBehaviour.GUIManager.ShowError("Facebook account has no email address associated.", ok => GameBehaviour.GUIManager.HideMessage());
			} else {
				var signupData = new SignupData {
					email = email,
					password = password
				};

				// The signup is completed later, when OnNickNameChosenForFacebookLogin hands the
				// data with the nickname to the signup screen.
				GameBehaviour.GUIManager.ShowNicknamePanel(signupData);
			}
		} else {
			GameBehaviour.GUIManager.ShowError(result.Error, ok => GameBehaviour.GUIManager.HideMessage());
		}
	}
		
	public void OnNickNameChosenForFacebookLogin(SignupData partialSignupData) {
		GameBehaviour.GUIManager.signup.SubmitDataWithFacebookLogin(partialSignupData);
	}

	/// <summary>
	/// This matches OnGetAccountInfo except that it submits the signup straight away, with no
	/// nickname step.
	/// </summary>
	void OnGetAccountInfo_Old(IGraphResult result) {
		if (String.IsNullOrEmpty(result.Error))	{
			Console.Log(ConsoleMessageType.Facebook, result.RawResult);

			var raw = result.RawResult;
			var json = SimpleJSON.JSON.Parse(raw);
			Console.Log(ConsoleMessageType.Facebook, json.ToString());
			var email = json[EmailKey];

			if (debugSettings.useDefaultFacebookEmail) {
				email = debugSettings.defaultSignup.GetSignupData(GetPlayerGeoLocation()).email;
			}

			var password = CreateRandomPassword(16);
			Console.Log(ConsoleMessageType.Facebook, email);
			if (String.IsNullOrEmpty(email)) {
				GameBehaviour.GUIManager.ShowError("Facebook account has no email address associated.", ok => GameBehaviour.GUIManager.HideMessage());
			} else {
				var signupData = new SignupData {
					email = email,
					password = password
				};

				GameBehaviour.GUIManager.signup.SubmitDataWithFacebookLogin(signupData);
			}
		} else {
			GameBehaviour.GUIManager.ShowError(result.Error, ok => GameBehaviour.GUIManager.HideMessage());
		}
	}
	#endregion
}
}
