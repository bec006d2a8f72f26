/*
 * Runs a wave-based drone shooting match. Start builds the class and weapon defaults, requests
 * each drone kind's configuration into DroneSettings, equips the Assault class's two weapons, and
 * starts a countdown; after it the match is PLAYING and a seconds timer runs. Each wave is a
 * sorted list of drone kinds derived from currentLevel: beginNextWave builds it, and
 * spawnNextDrone advances streakIndex so nextDroneSpawnRoutine spawns the next prefab or, once the
 * list is used up, pauses and shows the wave result. ContinueToNextWave unpauses and raises
 * currentLevel. EndGame writes match stats and goes to the result scene, LeaveMatch goes straight
 * to the main scene, and both do nothing once gameState is GAMEOVER.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static DataEntities;
using FenteVel.Entities;
using Firebase.Auth;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DroneGameManager : IZSingleton<DroneGameManager>
{
	/// <summary>
	/// Indexed by drone kind through dronesPrefabs[currentStreak[streakIndex]], so it needs an
	/// entry for every kind from 0 to droneLevelCap.
	/// </summary>
	public GameObject[] dronesPrefabs;
	/// <summary>
	/// Position in currentStreak of the drone to spawn next; beginNextWave resets it to 0,
	/// spawnNextDrone increments it, and reaching currentStreak.Length ends the wave.
	/// </summary>
	public int streakIndex;
	/// <summary>
	/// Drone kinds of the current wave in ascending order; each entry is both a prefab index and a
	/// DroneSettings index.
	/// </summary>
	private int[] currentStreak;
	/// <summary>
	/// Count of drones per kind in the current wave, one slot for each kind 0..droneLevelCap,
	/// handed to waveResult.Show.
	/// </summary>
	private int[] droneStreakCounter;
	/// <summary>
	/// Server timestamps taken in Play and at match end; their difference is stored as
	/// gameDuration.
	/// </summary>
	private long startTime;
	private long stopTime;
    /// <summary>
    /// Stats record path for this session, built in Start and written by EndGame.
    /// </summary>
    private string[] droneStatsPath;

	private Camera m_GameCamera;
	public Camera gameCamera
	{
		get
		{
			// Looked up by object name on first access, then served from m_GameCamera.
			return m_GameCamera ?? (m_GameCamera = GameObject.Find("GameCamera").GetComponent<Camera>());
		}
	}

	public Transform SpawnArea;

	public WaveResult waveResult;
	[HideInInspector]
	public FPSDefaults fpsDefaults;

	private PlayerClass selectedClass;

	public int currentScore;
	private DronePlayerManager m_PlayerManager;
	public static DronePlayerManager playerManager
	{
		get
		{
			// The first read adds DronePlayerManager as a component on the singleton's own
			// GameObject. InitGameUI reads this property from Start, which is what lets LeaveMatch
			// and EndGame use m_PlayerManager directly.
			if (Instance.m_PlayerManager == null)
			{
				Instance.m_PlayerManager = Instance.gameObject.AddComponent<DronePlayerManager>();
			}
			return Instance.m_PlayerManager;
		}
	}

    //fpsdefaults for classes, ect

    private void createDefaultEntities() {
		// Fills fpsDefaults with fixed classes and weapons; InitGameUI reads them, so this must
		// run first.
		fpsDefaults = new FPSDefaults ();
		fpsDefaults.matchCountdown = 30;
		fpsDefaults.matchDuration = 600;
		fpsDefaults.playerClasses = new List<PlayerClass> ();
		
		PlayerClass assaultClass = new PlayerClass ();
		assaultClass.maxArmor = 100;
		assaultClass.maxHP = 100;
		assaultClass.playerClassName = "Assault";
		assaultClass.playerClassType = PlayerClassType.ASSAULT;
		assaultClass.primaryWeapon = WeaponType.ASSAULT_RIFLE;
		assaultClass.secondaryWeapon = WeaponType.HAND_GUN;
		assaultClass.primaryAbility = AbilityType.AMMOKIT;
		assaultClass.secondaryAbility = AbilityType.EMP;
		
		PlayerClass engineerClass = new PlayerClass ();
		engineerClass.maxArmor = 100;
		engineerClass.maxHP = 100;
		engineerClass.playerClassName = "Engineer";
		engineerClass.playerClassType = PlayerClassType.ENGINEER;
		engineerClass.primaryWeapon = WeaponType.SHOTGUN;
		engineerClass.secondaryWeapon = WeaponType.HAND_GUN;
		engineerClass.primaryAbility = AbilityType.EMP;
		engineerClass.secondaryAbility = AbilityType.EMP;

		PlayerClass medicClass = new PlayerClass ();
		medicClass.maxArmor = 100;
		medicClass.maxHP = 100;
		medicClass.playerClassName = "Medic";
		medicClass.playerClassType = PlayerClassType.MEDIC;
		medicClass.primaryWeapon = WeaponType.SMG;
		medicClass.secondaryWeapon = WeaponType.HAND_GUN;
		medicClass.primaryAbility = AbilityType.MEDIKIT;
		medicClass.secondaryAbility = AbilityType.EMP;


		PlayerClass sniperClass = new PlayerClass ();
		sniperClass.maxArmor = 100;
		sniperClass.maxHP = 100;
		sniperClass.playerClassName = "Sniper";
		sniperClass.playerClassType = PlayerClassType.SNIPER;
		sniperClass.primaryWeapon = WeaponType.SNIPER;
		sniperClass.secondaryWeapon = WeaponType.HAND_GUN;
		sniperClass.primaryAbility = AbilityType.CLAYMORE;
		sniperClass.secondaryAbility = AbilityType.MEDIKIT;

				
		fpsDefaults.playerClasses.Add (assaultClass);
		fpsDefaults.playerClasses.Add (engineerClass);
		fpsDefaults.playerClasses.Add (medicClass);
		fpsDefaults.playerClasses.Add (sniperClass);

        // Requests configuration for every kind from 0 to droneLevelCap inclusive, five requests
        // at the default cap of 4.
        for (int i = 0; i <= droneLevelCap; i++)
        {
            retrieveDroneSettings(i);
        }

		//player's weapons
		fpsDefaults.playerWeapons = new List<WeaponData> ();
		
		
		
		// InitGameUI keeps only the weapons matching the selected class's primary and secondary
		// types; each type appears once in this list, so its dictionary Add meets no duplicate
		// key.
		WeaponData assaultRifle = new WeaponData ();
		assaultRifle.Damage = 2;
		assaultRifle.LedIntensity = 10;
		assaultRifle.LedIntensityIntervals = null;
		assaultRifle.MagazineCapacity = 30;
		assaultRifle.MaxAmmoCount = 180;
		assaultRifle.WeaponType = WeaponType.ASSAULT_RIFLE;
		assaultRifle.WeaponName = "Assault Rifle";
		
		WeaponData sniper = new WeaponData ();
		sniper.Damage = 4;
		sniper.LedIntensity = 10;
		sniper.LedIntensityIntervals = null;
		sniper.MagazineCapacity = 5;
		sniper.MaxAmmoCount = 50;
		sniper.WeaponType = WeaponType.SNIPER;
		sniper.WeaponName = "Sniper Rifle";
		
		WeaponData shotgun = new WeaponData ();
		shotgun.Damage = 1;
		shotgun.LedIntensity = 8;
		shotgun.LedIntensityIntervals = null;
		shotgun.MagazineCapacity = 60;
		shotgun.MaxAmmoCount = 300;
		shotgun.WeaponType = WeaponType.SHOTGUN;
		shotgun.WeaponName = "Shotgun";
		
		WeaponData smg = new WeaponData ();
		smg.Damage = 1;
		smg.LedIntensity = 8;
		smg.LedIntensityIntervals = null;
		smg.MagazineCapacity = 60;
		smg.MaxAmmoCount = 300;
		smg.WeaponType = WeaponType.SMG;
		smg.WeaponName = "SMG";				
		
		WeaponData handGun = new WeaponData ();
		handGun.Damage = 2;
		handGun.LedIntensity = 8;
		handGun.LedIntensityIntervals = null;
		handGun.MagazineCapacity = 15;
		handGun.MaxAmmoCount = 150;
		handGun.WeaponType = WeaponType.HAND_GUN;
		handGun.WeaponName = "Hand Gun";
		
		WeaponData revolver = new WeaponData ();
		revolver.Damage = 50;
		revolver.LedIntensity = 10;
		revolver.LedIntensityIntervals = null;
		revolver.MagazineCapacity = 4;
		revolver.MaxAmmoCount = 60;
		revolver.WeaponType = WeaponType.REVOLVER;
		revolver.WeaponName = "Revolver";
		
		
		
		fpsDefaults.playerWeapons.Add (assaultRifle);
		fpsDefaults.playerWeapons.Add (sniper);
		fpsDefaults.playerWeapons.Add (shotgun);
		fpsDefaults.playerWeapons.Add (smg);
		fpsDefaults.playerWeapons.Add (handGun);
		fpsDefaults.playerWeapons.Add (revolver);
	}

	private int BestScore;
	public int currentLevel = 1;
	private int startingLevel = 1;
	private int totalFiredBullets;
	private int totalHeadShot;
    private int streak;
	public GameStates gameState = GameStates.LOADING;
	public int Multiplier = 1;
	private int CurrentMultiplier = 1;
	private int MaxReachedMultiplier = 1;


	/// <summary>
	/// Quits without saving stats; setting GAMEOVER also ends the Timer loop at its next check.
	/// </summary>
	public void LeaveMatch()
	{
		Debug.Log ("End Drone");
		if (gameState != GameStates.GAMEOVER) {

            try
            {
                // A failed read is only logged, so the rest of the exit still runs.
                stopTime = DataConnection.ServerTimestamp;
            }
            catch
            {
                Debug.Log("stoptime noconnection");
            }

            gameState = GameStates.GAMEOVER;
			StopCoroutine (Timer ());
			m_PlayerManager.stopShoot();
			IZSingleton<IngameHud>.Instance.ExitAnimation ();
			// Restores the 0.033 s gyro interval (about 30 Hz) after Start set 0.016 s for play.
			Input.gyro.updateInterval = 0.033f;
			IZSingleton<IngameHud>.Instance.isShootingButtonPressed = false;
			playerManager.stopShoot();
			StartCoroutine (GoToMain ());
		}
	}


    /// <summary>
    /// Reads config/drones/Drone&lt;level&gt; and, only on success, copies each field into the
    /// DroneSettings arrays at index droneLevel; on failure those slots keep what they held.
    /// </summary>
    private void retrieveDroneSettings(int droneLevel)
    {

        IZSingleton<DataConnection>.Instance.ReadValueAs<DroneConfig>(new string[] { "config", "drones", ("Drone" + droneLevel) },
            (success, data) => {
                int i = droneLevel;
                Debug.Log("[DRONE] Datasettings " + success);
                if (success)
                {


                    DroneSettings.idleDuration[droneLevel] = data.idleDuration;
                    DroneSettings.chargeDuration[droneLevel] = data.chargeDuration;

                    DroneSettings.idleXSpeed[droneLevel] = data.idleXSpeed;
                    DroneSettings.idleYSpeed[droneLevel] = data.idleYSpeed;
                    DroneSettings.aroundPlayerSpeed[droneLevel] = data.aroundPlayerSpeed;

                    DroneSettings.idleXOffset[droneLevel] = data.idleXOffset;
                    DroneSettings.idleYOffset[droneLevel] = data.idleYOffset;
                    DroneSettings.maxZOffset[droneLevel] = data.maxZOffset;
                    DroneSettings.maxYOffset[droneLevel] = data.maxYOffset;
                    DroneSettings.baseZDistance[droneLevel] = data.baseZDistance;
                    DroneSettings.baseYDistance[droneLevel] = data.baseYDistance;

                    DroneSettings.maxLife[droneLevel] = data.maxLife;
                    DroneSettings.maxShield[droneLevel] = data.maxShield;

                    DroneSettings.scoreRewards[droneLevel] = data.scoreRewards;
                    DroneSettings.clipRewards[droneLevel] = data.clipRewards;
                    DroneSettings.healthRewards[droneLevel] = data.healthRewards;
                    DroneSettings.attackValue[droneLevel] = data.attackValue;

                    DroneSettings.attackAroundPlayerSpeed[droneLevel] = data.attackAroundPlayerSpeed;
                    DroneSettings.attackYOffset[droneLevel] = data.attackYOffset;
                    DroneSettings.attackYSpeed[droneLevel] = data.attackYSpeed;
                    DroneSettings.attackZOffset[droneLevel] = data.attackZOffset;
                    DroneSettings.attackZSpeed[droneLevel] = data.attackZSpeed;
                }
            });
    }

	public override void OnAwake()
	{
		base.OnAwake ();
	}




	void Start ()
	{
		// Samples the gyro every 0.016 s (about 60 Hz) during the match; both exit paths set it
		// back.
		Input.gyro.updateInterval = 0.016f;

        // Path is droneStats/<user id>/<key from GetPushKey on that node>, so this session's
        // record has a key obtained at start.
        droneStatsPath = new string[] { "droneStats", IZSingleton<Auth>.Instance.UserId, IZSingleton<DataConnection>.Instance.GetPushKey(new string[] { "droneStats", IZSingleton<Auth>.Instance.UserId }) };



		playerCamera = GameObject.FindGameObjectWithTag ("PlayerCamera").GetComponent<Camera>();
		Debug.Log ("DroneStart");

        createDefaultEntities();
        InitGameUI(); 
	}
	
	
	
	public LayerMask collisionMask;
	public Camera playerCamera;
	/// <summary>
	/// Casts a ray straight ahead from the player camera, up to 10000 units, against collisionMask.
	/// Damage, hit point and normal go to a DroneEventCaster only if the hit collider's own
	/// GameObject has one.
	/// </summary>
	public void firebullet(float damage)
	{
        RaycastHit hit;
        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
        if (Physics.Raycast(ray, out hit, 10000f, collisionMask))
        {
            DroneEventCaster eventCaster = hit.collider.gameObject.GetComponent<DroneEventCaster>();
            if (eventCaster != null) eventCaster.ReceiveHit(damage, hit.point, hit.normal);

        }
    }

	//WAVE MANAGEMENT

	private bool CountdownInit;

	void pullDroneSetting()
	{
		for (int i = 0; i < 5; i++) {
		}
	}



	/// <summary>
	/// Selects the last ASSAULT class in the list and passes only its primary and secondary
	/// weapons, here the assault rifle and hand gun, to the player manager before starting the
	/// countdown.
	/// </summary>
	private void InitGameUI()
	{
		for (int i = 0; i < fpsDefaults.playerClasses.Count; i++) {
			if (fpsDefaults.playerClasses [i].playerClassType == PlayerClassType.ASSAULT) {
				selectedClass = fpsDefaults.playerClasses[i];
			}
		}
		var selectedWeapons = new Dictionary<WeaponType, WeaponData> ();
		
		for (int i = 0; i < fpsDefaults.playerWeapons.Count; i++) {
			if(fpsDefaults.playerWeapons[i].WeaponType == selectedClass.primaryWeapon
			   ||fpsDefaults.playerWeapons[i].WeaponType == selectedClass.secondaryWeapon
			   )
			{
				selectedWeapons.Add(fpsDefaults.playerWeapons[i].WeaponType, fpsDefaults.playerWeapons[i]);
			}
		}
		playerManager.setupPlayerWeaponInventory (selectedWeapons);
        StartCoroutine(Countdown());

    }

	/// <summary>
	/// Applies the finished wave's rewards to the player and returns {health restored, health
	/// overflow sent to armor, clips granted, 0, score}. Health and ammo sums are averaged per
	/// drone with integer division before scaling: a health sum of 25 over 3 drones gives 25/3 = 8,
	/// then 8 * 1.5 = 12. Clip rewards become rounds via the magazine capacity of
	/// mWeaponManager[0].
	/// </summary>
	private int[] CalcReward()
	{
		int healthreward = 0;
		int ammoreward = 0;
        int scorereward = 0;

		foreach(int val in currentStreak)
		{
			healthreward += DroneSettings.healthRewards[val];
			ammoreward += DroneSettings.clipRewards[val] * playerManager.mWeaponManager[0].MagazineCapacity;
            scorereward += DroneSettings.scoreRewards[val];
		}

        //SCORE DOUBLE BONUS
        scorereward = Mathf.RoundToInt(scorereward * 1.5f);
        //AMMO DOUBLE MALUS
        ammoreward = Mathf.RoundToInt((ammoreward / currentStreak.Length) * 2f);
        //HEALTH BONUS
        healthreward = Mathf.RoundToInt((healthreward / currentStreak.Length) * 1.5f);
		
		int armorleft = playerManager.MainPlayer.maxArmor - playerManager.MainPlayer.armor;
		int lifeleft = playerManager.MainPlayer.maxLife - playerManager.MainPlayer.life;


		int healthdif = healthreward - lifeleft;

		int healthmissing = healthreward;
		int armormissing = 0;

		// Example: maxLife 100, life 90, reward 12 gives lifeleft 10 and healthdif 2, so life
		// becomes 100 and armor rises by 2 up to maxArmor; the method reports 10 and 2.
		if (healthdif <= 0) {
			playerManager.MainPlayer.life += healthreward;
		} else {
			 healthmissing = playerManager.MainPlayer.maxLife - playerManager.MainPlayer.life;
			//get full health and put remaining health reward to armor if exceeding max armor
			armormissing = healthdif;
			playerManager.MainPlayer.life = playerManager.MainPlayer.maxLife;
			playerManager.MainPlayer.armor = Mathf.Clamp(playerManager.MainPlayer.armor + healthdif, 0, playerManager.MainPlayer.maxArmor);
		}

		 
		// Clips are rounded down by integer division. If the reward exceeds MaxAmmoCount the stock
		// is filled instead: capacity 30, max 180, stock 120 and a 240-round reward give ammo 180
		// and newammo 60/30 = 2.
		int newammo = Mathf.RoundToInt( ammoreward / playerManager.mWeaponManager[0].MagazineCapacity);
		int ammomissing = 0;
		int ammodif = ammoreward - playerManager.mWeaponManager[0].MaxAmmoCount;

		if (ammodif <= 0) {
			playerManager.mWeaponManager[0].TotalAmmoCount = Mathf.Clamp(playerManager.mWeaponManager[0].TotalAmmoCount + ammoreward, 0, playerManager.mWeaponManager[0].MaxAmmoCount);
		} else {
			newammo = Mathf.RoundToInt((playerManager.mWeaponManager[0].MaxAmmoCount - playerManager.mWeaponManager[0].TotalAmmoCount) / playerManager.mWeaponManager[0].MagazineCapacity);
			playerManager.mWeaponManager[0].TotalAmmoCount = playerManager.mWeaponManager[0].MaxAmmoCount;
		}

		// Refreshes the weapon UI and the HUD bars so they show the values changed above.
		playerManager.CurrentWeapon.updateWeaponUI ();
		playerManager.UpdateLifeStats();
		IZSingleton<IngameHud>.Instance.setHealth(playerManager.MainPlayer.life);
		IZSingleton<IngameHud>.Instance.setShield(playerManager.MainPlayer.armor);
		return new int[]{healthmissing, armormissing, newammo, ammomissing, scorereward };
	}

	/// <summary>
	/// Highest drone kind; sizes droneStreakCounter and bounds both the kinds nextDroneStreak emits
	/// and the configs requested at start.
	/// </summary>
	public int droneLevelCap = 4;

	/// <summary>
	/// After three seconds, either spawns the drone at streakIndex at SpawnArea's pose or, once
	/// streakIndex equals the wave length, pauses, shows the results and sets WaveEnd so
	/// ContinueToNextWave advances the level.
	/// </summary>
	public IEnumerator nextDroneSpawnRoutine()
	{
		if (currentStreak.Length == streakIndex) {
			yield return new WaitForSeconds(3f);
			//SHOW RESULT
			m_PlayerManager.SetWavePause (true);

			waveResult.Show (droneStreakCounter, playerManager.mWeaponManager[0].NumberOfClips, currentLevel);
			playerManager.MainPlayer.GetHealth ();
			WaveEnd = true;
		}
		else
		{
			yield return new WaitForSeconds(3f);
			Instantiate (dronesPrefabs[currentStreak[streakIndex]], SpawnArea.position, SpawnArea.rotation);
		}
	}

	private bool WaveEnd;

	/// <summary>
	/// Always lifts the pause but advances the level only after a wave ended, clearing WaveEnd so a
	/// repeat call cannot advance twice.
	/// </summary>
	public void ContinueToNextWave()
	{
		m_PlayerManager.SetWavePause (false);
		if (WaveEnd) {
			currentLevel++;
			IZSingleton<IngameHud>.Instance.ShowWave (currentLevel, 2f);
			WaveEnd = false;
		}
	}

	/// <summary>
	/// Counts 11 seconds down by frame time, showing a value clamped to 0..20. Play runs before
	/// Timer starts because Timer's loop needs PLAYING.
	/// </summary>
	IEnumerator Countdown()
	{
		yield return new WaitForSeconds (1f);

		IZSingleton<IngameHud>.Instance.ShowWave (1, 3f);

		yield return new WaitForSeconds (2.5f);

		float time = 11f;
		IZSingleton<IngameHud>.Instance.countdownHud.InitTimer ();
		IZSingleton<IngameHud>.Instance.CountdownSFX ();
		while (true) {
			time -= Time.deltaTime;
			IZSingleton<IngameHud>.Instance.CountdownUpdate (Mathf.Clamp(time, 0f, 20f));

			if (time <= 0f) {
				IZSingleton<IngameHud>.Instance.countdownHud.HideInitHud ();
				Play();
				StartCoroutine (Timer ());
				IZSingleton<SoundManager>.Instance.BattleStart ();
				yield break;
			}
			yield return null;
		}
	}
	
	public float mTime;
	/// <summary>
	/// Counts whole seconds from 0, one per second, and stops once gameState leaves PLAYING.
	/// </summary>
	private IEnumerator Timer()
	{
		StopCoroutine (Countdown());
		mTime = 0f;
		while (gameState == GameStates.PLAYING)
		{
			mTime++;
			IZSingleton<IngameHud>.Instance.UpdateTimer(mTime);
			yield return new WaitForSeconds(1f);
		}
	}


	/// <summary>
	/// The wave is built before spawning because the spawn routine indexes currentStreak.
	/// </summary>
	public void beginNextWave()
	{
		nextDroneStreak ();
        streakIndex = 0;
		StartCoroutine (nextDroneSpawnRoutine());

	}

	public void spawnNextDrone()
	{
		streakIndex++;

		StartCoroutine (nextDroneSpawnRoutine());

	}

	/// <summary>
	/// Splits currentLevel into drones, where kind k costs k+1. Kinds are tried 0, 1, 2, … and the
	/// count restarts at 0 when the next kind is above droneLevelCap or costs more than what
	/// remains. Level 4: take 0 (3 left), take 1 (1 left), restart, take 0, giving [0, 0, 1]. For a
	/// positive level, kind 0 fits after every restart, so the loop ends.
	/// </summary>
	public void nextDroneStreak()
	{
		//calculate number based of current level
		droneStreakCounter = new int[droneLevelCap+1];

		List<int> tempStreak = new List<int>() ;
		int tempInt = (currentLevel);
		int index = 0; 
		while (tempInt != 0)
		{

			if(tempInt >= index + 1)//max 5 kind
			{
				tempInt -= (index +1);
				tempStreak.Add(index);
				droneStreakCounter[index] ++;
				index ++;
				if(index > droneLevelCap || tempInt < index+1)
					index =0;
			}
			else
			{
				index = 0;
			}
		}


		currentStreak = tempStreak.ToArray();

		// Sorted so the wave spawns from the cheapest kind upward.
		System.Array.Sort(currentStreak);

		string sd = string.Empty;
		foreach (int s in currentStreak) {
			sd += s + ", ";
		}

		Debug.Log ("Level " + currentLevel + "  streak: " + sd);
	}


	/// <summary>
	/// Scaled by Multiplier; 50 at multiplier 2 adds 100.
	/// </summary>
	public void IncreaseScore(int score)
	{
		currentScore +=  score * Multiplier;
	}

	/// <summary>
	/// Sends startTime, stopTime, their difference, currentLevel and currentScore to
	/// droneStatsPath. Only in the write callback, success or not, does the state switch to
	/// GAMEOVER and the move to the result scene start.
	/// </summary>
	public void EndGame()
	{
		Debug.Log ("End Drone");
		if (gameState != GameStates.GAMEOVER) {

			try
			{
			    // If this throws, stopTime keeps its earlier value and gameDuration uses it
			    // anyway.
			    stopTime = DataConnection.ServerTimestamp;
			}
			catch
			{
				Debug.Log("stoptime noconnection");
			}

		    //Send Data to database
			droneGameStats _gameStats = new droneGameStats() {
				startTime = startTime,
				stopTime = stopTime,
				gameDuration = stopTime - startTime,
				levelReached = currentLevel,
				score = currentScore
			};

            IZSingleton<DataConnection>.Instance.SetValue(_gameStats, droneStatsPath, (success) =>
            {
                Debug.Log("StatsSend " + success);
                gameState = GameStates.GAMEOVER;
                StopCoroutine(Timer());
                m_PlayerManager.stopShoot();
                m_PlayerManager.UpdateScore();
                IZSingleton<IngameHud>.Instance.ExitAnimation();
                Input.gyro.updateInterval = 0.033f;
                IZSingleton<IngameHud>.Instance.isShootingButtonPressed = false;
                playerManager.stopShoot();
                StartCoroutine(DroneGameResult());
            });
        }
				
	}
		
	
	/// <summary>
	/// Allows three seconds for the exit animation, then loads the result scene from the fade-out
	/// callback.
	/// </summary>
	private IEnumerator DroneGameResult()
	{
		yield return new WaitForSeconds (3f);
		IZSingleton<FadeManager>.Instance.FadeOut(() => 
		{
			SceneManager.LoadScene(Global.DroneResult);
		}, 1, false);
	}

	private IEnumerator GoToMain()
	{
		yield return new WaitForSeconds (.5f);
		IZSingleton<FadeManager>.Instance.FadeOut(() => 
		{
			SceneManager.LoadScene(Global.FPSMainSceneName);
		}, 1, false);
	}


	/// <summary>
	/// A failed timestamp read is only logged, so the match still starts.
	/// </summary>
	private void Play()
	{
		try
		{
            startTime = DataConnection.ServerTimestamp;
		}
		catch
		{
			Debug.Log("starttime noconnection");
		}
		gameState = GameStates.PLAYING;

	}
	void Update()
    {

    }
}
