/*
 * Drives one first-person weapon: ammo and reloads, aiming, rate-limited firing, animator states,
 * camera field of view and how each shot is reported to whichever game mode is present in the
 * scene. Awake caches the scene's GameManager, HeadshotGameManager and DroneGameManager, and which
 * of these is non-null picks the branch taken in damage, reload and HUD code. The WeaponUpdate
 * coroutine polls the HUD fire button every frame and calls GoInAim, FireBurst or StopShoot.
 * Damage from shots in a burst is summed and sent in batches by SendInceptorDamageAccumulator.
 * Several flags (requestReload, resettingfov, requestFirstShot) gate CanShoot and CanGoInAim, so
 * reload and aim transitions must clear them or firing stays blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using static DataEntities;
using DG.Tweening;
using Firebase;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WeaponManager : MonoBehaviour
{
	public Action OnShoot;
	public int Damage;
	[Range(1, 50)]
	public int LedIntensity;
	/// <summary>
	/// Lux thresholds paired with LED intensity values, in the order they were parsed;
	/// GetLedIntensityFromLux assumes the keys are ascending.
	/// </summary>
	public List<KeyValuePair<int, int>> LEdIntensityIntervals;

	[Range(0, 1)]
	public int LedNumber;

	/// <summary>
	/// MaxAmmoCount is the full reserve, TotalAmmoCount is the reserve not yet loaded, and
	/// CurrentAmmoCount is what is in the magazine; reloads move rounds from TotalAmmoCount into
	/// CurrentAmmoCount.
	/// </summary>
	public int MaxAmmoCount;
	public int TotalAmmoCount;
	public int CurrentAmmoCount;
	public int MagazineCapacity;
	public bool isSniperRifle;
	public bool IsRoundReload;
	public LayerMask androidMask;
	public LayerMask iosMask;

	public string WeaponName;

	public bool hasShootBurst;

	public Vector3 idlePosition;
	public Vector3 idleRotationEuler;
	Quaternion idleRotation;
	public Vector3 aimPosition;
	public Vector3 aimRotationEuler;
	Quaternion aimRotation;
	float originalFOV;
	public float weaponFOV;

	public float interpolationSpeedAimming;
	public float inactiveIdleTimeSeconds;

	public bool enableBluurForCameraShake;
	public int blurSizeForCameraShake;
	public float cameraShakeIntensity;
	public float cameraShakeDecay;

	public GameObject magazine;
	public GameObject newMagazine;
	public MuzzleFlashScript muzzleFlash;
	public GameObject particlesContainer;

	public Sprite UICrosshair;

	public string gunFireAudio;
    public string emptyClipAudio;
	public string gunReleaseAudio;

    private float lastTimeAction;

	bool isInAimMode;

	bool isInShootingBurst;

	bool aimingTransition;

	string shootTrigger = "Shoot";
	string shootBurstBool = "Shoot";
	string reloadTrigger = "Reload";
	string deathTrigger = "Death";
	string idleTrigger = "Idle";
	string spawnTrigger = "MultiplayerSpawn";
	string aimTrigger = "Aim";
	string stopAimTrigger = "StopAim";
	string resetTrigger = "Reset";
	string changeWeaponTrigger = "ChangeWeapon";
	string walkTrigger = "Walk";
	string turnLeftTrigger = "TurnLeft";
	string turnRightTrigger = "TurnRight";

	/// <summary>
	/// Hashes of animator state short names, compared against getCurrentAnimation() to decide which
	/// actions are allowed in the current state.
	/// </summary>
	int shoot = Animator.StringToHash("Shoot"); //0
	int reload = Animator.StringToHash("Reload"); //1
	int death = Animator.StringToHash("Death"); //2
	int idle = Animator.StringToHash("Idle");	 //3
	int multiplayerSpawn = Animator.StringToHash("Spawn");	 //3
	int reset = Animator.StringToHash("Reset");//4
	int shootBurst = Animator.StringToHash("ShootBurst");///5
	int aimIntro = Animator.StringToHash("AimIntro");///6
	int noAmmo = Animator.StringToHash("NoAmmo");///7
	int walk = Animator.StringToHash("Walk");///8
	int turnLeft = Animator.StringToHash("Turn_Left");///9
	int turnRight = Animator.StringToHash("Turn_Right");///10

	int aimStay = Animator.StringToHash("AimLoop");///11
	int aimOutro = Animator.StringToHash("AimOutro");///12
	int shootAim = Animator.StringToHash("ShootAim");///13
	int changeWeaponAim = Animator.StringToHash("Switch");


	/// <summary>
	/// Whole magazines left in reserve, by integer division: 95 rounds with a capacity of 30 gives
	/// 3. A MagazineCapacity of 0 throws DivideByZeroException.
	/// </summary>
	public int NumberOfClips
	{
		get
		{
			return TotalAmmoCount / MagazineCapacity;
		}
	}

	public int MaxClips
	{
		get
		{
			return MaxAmmoCount / MagazineCapacity;
		}
	}

	private Animator animator;
	public float fireRatePerSecond = 2f;
	/// <summary>
	/// Batching state for shot reports: damage builds up in inceptorDamageAccumulator and is
	/// flushed once the time since the last flush passes 1 / inceptorMaxFireRatePerSecond, or once
	/// shootCountForBurst passes maxShootCountForBurst.
	/// </summary>
	protected float inceptorMaxFireRatePerSecond;
	protected int maxShootCountForBurst;
	protected int shootCountForBurst;
	protected float lastTimeShoot;
	protected bool shootingAnimStarted;
	protected float lastTimeShootInceptor;
	protected int inceptorDamageAccumulator;

	public float weaponSpreadPercentage = 50f;

	public float aimZoomLevel = 1;

	/// <summary>
	/// Extra vertical offset added to eacch weapon hold position. The original hold position was defined when the weapon manager didn't handle small screens. 
	/// After this implementation, the position of each wapon gets readjusted inside of that code and the values were inconsistent for each device's aspect ratio.
	/// To mantain previously defined porentions, this offset was introduced, it aims to correct that.
	/// </summary>
	public float verticalOffset = .1f;

	public float idleMul;
	public float aimMul;
	public float reloadMul;
	public float shootMul;
	public float switchMul;
	public float deathMul;
	public float spawnMul;
	public float turnleftMul;
	public float turnrightMul;
	public float walkMul;

	CameraPreview cameraPreview;
	int actual_projectiles_shoot;
	int actual_projectile_hit;
	GameObject temp_paricle_muzzle;
	private int _weaponPriority;
	Camera gameCamera;
	private bool [] rendererList;

	private bool isTeamAssigned;
	public Color Human;
	public Color Evolved;


	public bool noInceptorGame;
	public bool CustomMuzzleTiming;

	private IngameHud ingameHudInstance;
	private GameManager gminstance;
	private HeadshotGameManager hsgmInstance;
	private DroneGameManager drgmInstance;
	private string firebase_prefix;
	/// <summary>
	/// Values written to the animator's "AnimationState" integer parameter.
	/// </summary>
	public enum WeaponAnimationState
	{
		Idle = 1,
		Aim = 2,
		Shoot = 3,
		Reload = 4,
		Switch = 5,
		Death = 6,
		Respawn = 7
	}
	public string spawnSFX;
	public string switchSFX;
	public string reloadSFX;
	public string aimStartSFX;
	public string aimEndSFX;
	Coroutine interpolatePositionCoroutine;
	Coroutine weaponUpdateCoroutine;
	bool skipreload;

	/// <summary>
	/// requestFirstShot keeps a shot pending while the weapon goes into aim, so a quick tap still
	/// fires; requestReload blocks shooting and aiming until a reload ends; resettingfov blocks
	/// both while the camera returns from aim.
	/// </summary>
	bool requestFirstShot;
	bool requestReload;
	bool firstShotHasBeenFired;
	bool isShootingSoundPlaying;
	bool resettingfov;
	public string ReloadStopSFX;
	public bool shouldSwitchonhidenewClip;
	public int WeaponPriority { get => _weaponPriority; set => _weaponPriority = value; }
	/// <summary>
	/// FindObjectOfType returns null when no such object exists, so at most one game mode is
	/// assumed to be present per scene.
	/// </summary>
	void Awake()
	{
		animator = GetComponent<Animator>();
		ingameHudInstance = FindObjectOfType<IngameHud>();
        cameraPreview = FindObjectOfType<CameraPreview>();
		gminstance = FindObjectOfType<GameManager>();
		hsgmInstance = FindObjectOfType<HeadshotGameManager>();
		drgmInstance = FindObjectOfType<DroneGameManager>();
		CameraPreview.SetReadBrightness(true);
	}

	void Start()
	{
		// Puts every renderer and the muzzle flash on layer 13, so cameras can include or exclude
		// the weapon by layer.
		SkinnedMeshRenderer[] skinnedComponents = GetComponentsInChildren<SkinnedMeshRenderer>();
		MeshRenderer[] meshComponents = GetComponentsInChildren<MeshRenderer>();
		foreach(SkinnedMeshRenderer skinner in skinnedComponents)
		{
			skinner.gameObject.layer = 13;
		}
		foreach (MeshRenderer mesher in meshComponents)
		{

			mesher.gameObject.layer = 13;
		}
		if (muzzleFlash != null)
		{
			muzzleFlash.gameObject.layer = 13;
		}

		idleRotation = Quaternion.Euler(idleRotationEuler);
		aimRotation = Quaternion.Euler(aimRotationEuler);
		if (gminstance != null)
		{
			inceptorMaxFireRatePerSecond = GameManager.Instance.inceptorMaxFireRatePerSecond;
			maxShootCountForBurst = GameManager.Instance.maxShootCountForBurst;
			
			// Sets the emission colour on sharedMaterials, which changes the material assets and
			// so every renderer that uses them. isTeamAssigned limits this to one pass per
			// instance.
			if (!isTeamAssigned)
			{
				Color teamColor = Human;
				if (GameManager.playerManager.MainPlayer.team == Team.EVOLVED)
					teamColor = Evolved;

				SkinnedMeshRenderer[] teamSkinnedComponents = GetComponentsInChildren<SkinnedMeshRenderer>();
				foreach (SkinnedMeshRenderer skinner in teamSkinnedComponents)
				{
					foreach (Material mat in skinner.sharedMaterials)
					{
						mat.SetColor("_EmissionColor", teamColor);
					}
				}
				MeshRenderer[] teamMeshComponents = GetComponentsInChildren<MeshRenderer>();
				foreach (MeshRenderer mesher in teamMeshComponents)
				{
					foreach (Material mat in mesher.sharedMaterials)
					{
						mat.SetColor("_EmissionColor", teamColor);
					}
				}
				isTeamAssigned = true;
			}
		}

		// Seeding lastTimeShoot makes the first shot wait one fire interval after Start, and the
		// weapon starts in its idle pose.
		lastTimeShoot = Time.time;
			transform.position = idlePosition;
			transform.rotation = idleRotation;

		// Adds a ResetFOV event at the start of the aim-exit clips so leaving aim always restores
		// the camera. The event is added to the shared clip assets only when it is not already there.
		foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
		{
			if ((clip.name == "AimOutro" || clip.name == "DropAim") && !Array.Exists(clip.events, ev => ev.functionName == "ResetFOV"))
			{
				AnimationEvent evt = new AnimationEvent();
				evt.time = 0;
				evt.functionName = "ResetFOV";
				clip.AddEvent(evt);

			}
		}
	}

	bool CanWalk()
	{
		return OnIdle();
	}

	void setupFirebaseStuffs()
	{
		// Reads the "weapons" node under the quick-match config path; the returned JSON is only
		// logged.
		string deck = Utilities.GetPath(IZSingleton<QuickMatchDataConnection>.Instance.RootDatabase.Child("config"));
		Debug.Log("path -> " + deck);

		IZSingleton<DataConnection>.Instance.ReadValueAsJson(new[] { deck, "weapons" }, (success, data) =>
		{
			Debug.Log(("DataSnapshot " + data));
		});
		// Remote Config keys take the weapon name with spaces replaced, so "Hand Gun" gives
		// "Hand_Gun_Damage". The inspector values become the defaults when a key has no remote
		// value.
		firebase_prefix = WeaponName;
		firebase_prefix = firebase_prefix.Replace(' ', '_');
        // Set default value for the Led Intensity setting for each weapon.
        //Damage , LedIntensity, LedNumber, MaxAmmoCount,TotalAmmoCount,MagazineCapacity,isSniperRifle.
        FirebaseRemoteConfig.SetDefaults(
            new Dictionary<string, object>() {
                {firebase_prefix + "_Damage", Damage },
                {firebase_prefix + "_LedIntensity", LedIntensity },
                {firebase_prefix + "_LedNumber", LedNumber},
                {firebase_prefix + "_MaxAmmoCount", MaxAmmoCount},
                {firebase_prefix + "_TotalAmmoCount", TotalAmmoCount},
                {firebase_prefix + "_MagazineCapacity", MagazineCapacity},
                { firebase_prefix +"_isSniperRifle", isSniperRifle}
            });
		FetchData();
	}


	IEnumerator readFirebaseConfigs()
	{
		yield return new WaitForSeconds(0.2f);
		Debug.Log("getting " + firebase_prefix + "_LedIntensity");
		Debug.Log("with value " + FirebaseRemoteConfig.GetValue(firebase_prefix + "_LedIntensity").LongValue);
			// Remote values are read as long and cast to int. Only intensity, LED number and
			// damage are taken back, even though more defaults are registered.
			LedIntensity = (int)FirebaseRemoteConfig.GetValue(firebase_prefix + "_LedIntensity").LongValue;
			LedNumber = (int)FirebaseRemoteConfig.GetValue(firebase_prefix + "_LedNumber").LongValue;
			Damage = (int)FirebaseRemoteConfig.GetValue(firebase_prefix + "_Damage").LongValue;
	}

	private void FetchData()
	{
		// TimeSpan.Zero asks for a fetch that ignores cached values; the continuation runs on the
		// current synchronization context.
		Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
		fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
	}

	/// <summary>
	/// Runs as a task continuation on the caller's synchronization context (Unity's main thread),
	/// so it can start a coroutine.
	/// </summary>
	private void FetchComplete(Task fetchTask)
	{
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        // The outcome is taken from Remote Config's LastFetchStatus rather than from the task, so
        // fetched values are activated and read only on Success.
        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
				StartCoroutine(readFirebaseConfigs());
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).", info.FetchTime));
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
	}

	/// <summary>
	/// Pushes the per-state speed multipliers into the animator's float parameters and starts the
	/// input loop. This runs on every enable, such as after a weapon switch.
	/// </summary>
	void OnEnable()
	{
		updateWeaponUI();
		animator.SetFloat("IdleMul", idleMul);
		animator.SetFloat("AimMul", aimMul);
		animator.SetFloat("ReloadMul", reloadMul);
		animator.SetFloat("ShootMul", shootMul);
		animator.SetFloat("SwitchMul", switchMul);
		animator.SetFloat("DeathMul", deathMul);
		animator.SetFloat("SpawnMul", spawnMul);
		animator.SetFloat("WalkMul", walkMul);
		animator.SetFloat("TurnLeftMul", turnleftMul);
		animator.SetFloat("TurnRightMul", turnrightMul);
		weaponUpdateCoroutine = StartCoroutine(WeaponUpdate());
	}

	public void Spawn()
	{
		SpawnSFX();
		animator.SetFloat("SpawnMul", spawnMul);
	}

	public void SpawnSFX()
	{
		IZSingleton<SoundManager>.Instance.playSpawndSound(spawnSFX);
	}

	/// <summary>
	/// Refills the reserve to MaxAmmoCount and leaves CurrentAmmoCount unchanged; for example,
	/// "0:10,500:20" becomes the LED interval list.
	/// </summary>
	public void updateWeaponStats(WeaponData weaponStats)
	{
		
		Debug.Log("weaponStats for: " + weaponStats.WeaponName);
		Debug.Log("weaponStats damage: " + weaponStats.Damage);

		Damage = weaponStats.Damage;
		LedIntensity = weaponStats.LedIntensity;
		LEdIntensityIntervals = ParseIntensityIntervals(weaponStats.LedIntensityIntervals);
		MaxAmmoCount = weaponStats.MaxAmmoCount;
		TotalAmmoCount = MaxAmmoCount;
		MagazineCapacity = weaponStats.MagazineCapacity;
		WeaponName = weaponStats.WeaponName;
	}

	/// <summary>
	/// Must run before any aim, reload, switch or ResetFOV, because they tween gameCamera and use
	/// originalFOV as the field of view to return to.
	/// </summary>
	public void setGameCamera(Camera gameCam)
	{
		gameCamera = gameCam;
		originalFOV = gameCamera.fieldOfView;
	}

	/// <summary>
	/// Ends a round-by-round reload once the magazine is full. skipreload turns later
	/// UpdateSingleRoundReload calls into no-ops until the next Reload resets it.
	/// </summary>
	public void ReloadStopAnim()
	{
		if(IsRoundReload && CurrentAmmoCount == MagazineCapacity)
		{
			if (!string.IsNullOrEmpty(ReloadStopSFX))
			{
				IZSingleton<SoundManager>.Instance.PlaySfx(ReloadStopSFX);
			}
			animator.CrossFade(idle, .1f);
			if(!skipreload)
				skipreload = true;
			requestReload = false;
		}
	}

	/// <summary>
	/// Adds one round per call during a round-by-round reload. When the reserve is empty, both
	/// counts are set to zero.
	/// </summary>
	public void UpdateSingleRoundReload()
	{
		if (skipreload)
			return;

		if (IsRoundReload)
		{
			if (gminstance != null || hsgmInstance != null)
			{
				if (TotalAmmoCount > 0)
				{
					CurrentAmmoCount++;
					TotalAmmoCount--;
				}
				else
				{
					CurrentAmmoCount = 0;
					TotalAmmoCount = 0;
				}
			}
			else
			{
				if (TotalAmmoCount > 0)
				{
					CurrentAmmoCount++;
					TotalAmmoCount--;
				}
				else
				{
					CurrentAmmoCount = 0;
					TotalAmmoCount = 0;
				}
			}
			updateWeaponUI();
		}
	}

	public void ShowMainClip()
	{
		if (magazine != null)
		{
			magazine.SetActive(true);
		}
	}

	public void HideMainClip()
	{
		if (magazine != null)
		{
			magazine.SetActive(false);
		}
	}

	public void ShowNewClip()
	{
		if (newMagazine != null)
		{
			newMagazine.SetActive(true);
		}
	}

	/// <summary>
	/// With shouldSwitchonhidenewClip set, hiding the incoming magazine also shows the main one, so
	/// the weapon never appears without a magazine.
	/// </summary>
	public void HideNewClip()
	{
		if (newMagazine != null)
		{
			newMagazine.SetActive(false);
		}

		if(shouldSwitchonhidenewClip)
		{
			ShowMainClip();
		}
	}

	/// <summary>
	/// muzzleFlash must be set; FireBurst checks for null before calling this.
	/// </summary>
	public void ShowMuzzle(float timeActive)
	{
		muzzleFlash.gameObject.SetActive(true);
		muzzleFlash.startTweenFlashes(timeActive);
	}

	public bool isAnimationPlaying(string animName)
	{
		return animator.GetCurrentAnimatorStateInfo(0).IsName(animName);
	}

	public bool OnIdle()
	{
		return getCurrentAnimation() == idle;
	}

	public bool OnWalk()
	{
		return getCurrentAnimation() == walk;
	}
	public bool OnTurn()
	{
		return getCurrentAnimation() == turnLeft || getCurrentAnimation() == turnRight;
	}

	public bool CanTurn()
	{
		return OnIdle() || OnWalk() || OnTurn();
	}

	/// <summary>
	/// Counts the shoot state as aiming too, unlike IsAiming, which accepts only the aim loop.
	/// </summary>
	public bool isAiming()
	{
		return getCurrentAnimation() == aimStay || getCurrentAnimation() == shoot;
	}


	/// <summary>
	/// Checks the layer-0 state named "Shoot", through the shootBurstBool string.
	/// </summary>
	public bool isShootingBurst()
	{
		return isAnimationPlaying(shootBurstBool);
	}

	public bool isDyingAnim()
	{
		return isAnimationPlaying(deathTrigger);
	}

	public int getCurrentAnimation()
	{
		return animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
	}

	public void playSpawnAnim()
	{
		animator.SetInteger("AnimationState", (int)WeaponAnimationState.Respawn);
	}

	public void playRespawnAnim()
	{
		animator.SetInteger("AnimationState", (int)WeaponAnimationState.Respawn);
	}

	/// <summary>
	/// Runs only while a shot sound is marked as playing, so the flush and the sound stop happen
	/// once per burst. Non-burst weapons also set the flag in FireBurst, so they are flushed here
	/// too.
	/// </summary>
	public void StopFireBurst()
	{
		if (isShootingSoundPlaying)
		{
			SendInceptorDamageAccumulator();
			isShootingSoundPlaying = false;
            IZSingleton<SoundManager>.Instance.stopShootBurstSound(gunFireAudio, gunReleaseAudio);
        }
	}
	/// <summary>
	/// Polls every frame until Switch stops it. While the HUD is missing, it searches for the HUD
	/// again each frame and does nothing else.
	/// </summary>
	public IEnumerator WeaponUpdate()
	{
		while (true)
		{
			if (CurrentAmmoCount >= MagazineCapacity && requestReload)
			{
				requestReload = false;
			}

			if (ingameHudInstance != null)
			{
				if (!ingameHudInstance.isShootingButtonPressed)
				{
					// A released button always stops a sniper rifle. Other weapons with ammo fire
					// one shot if a tap left requestFirstShot pending, once CanShoot allows it.
					if (isSniperRifle)
					{
						StopShoot();
					}

					else if (CurrentAmmoCount > 0)
					{
						if (requestFirstShot)
						{

							if (this.CanShoot())
							{
								FireBurst();
							}
						}
						else
						{

							StopShoot();
						}
					}
					else
					{

						StopShoot();
					}

				}
				else
				{
					// Holding the button fires when in aim or shoot state. Otherwise, from idle,
					// walk or turn, it queues a first shot for non-sniper weapons and starts going
					// into aim.
					if (CanShoot())
					{
						FireBurst();
					}
					else
					{
						if (CanGoInAim())
						{
							firstShotHasBeenFired = false;
							if (!isSniperRifle)
								requestFirstShot = true;
							else
								requestFirstShot = false;

							GoInAim();
						}
					}
				}
			}
			else
			{
				ingameHudInstance = FindObjectOfType<IngameHud>();
			}


			yield return null;
		}
	}

	/// <summary>
	/// Outside the shoot state, this only starts the shoot animation through Shoot. Inside it, a
	/// shot fires once more than 1 / fireRatePerSecond has passed: at 2 per second that is 0.5 s,
	/// with the muzzle flash shown for 0.125 s.
	/// </summary>
	public void FireBurst()
	{
		
		if (getCurrentAnimation() == shoot)
		{
			float elapsedTimeInSeconds = Time.time - lastTimeShoot;
			float timePerShootSeconds = 1f / fireRatePerSecond;
			if (elapsedTimeInSeconds > timePerShootSeconds)
			{
				if (CurrentAmmoCount > 0)
				{

					if (!isSniperRifle)
					{
						if (muzzleFlash != null)
							ShowMuzzle(timePerShootSeconds * .25f);
						IZSingleton<EffectManager>.Instance.ShootShake(timePerShootSeconds);
					}
					lastTimeShoot = Time.time;

					int shootingSpanCount = 1;

					setLastShootingTime(Time.time);
					if (hasShootBurst)
					{
						if (!isShootingSoundPlaying)
						{
							IZSingleton<SoundManager>.Instance.playShootBurstSound(gunFireAudio);
                            isShootingSoundPlaying = true;
                        }
					}
					else
					{
                        IZSingleton<SoundManager>.Instance.playShootSound(gunFireAudio);
                        isShootingSoundPlaying = true;
                    }

					
					CurrentAmmoCount -= shootingSpanCount;

					if (isSniperRifle)
					{
						IZSingleton<SniperManager>.Instance.Shoot();
					}

					updateWeaponUI();




					if (OnShoot != null)
						OnShoot();

					// GameManager mode adds Damage, doubled on a headshot. Headshot mode adds 15
					// times the player's multiplier only on a headshot and reports a miss
					// otherwise. Drone mode passes Damage straight to the drone manager and adds
					// nothing to the accumulator.
					int headShotMultiplyer = 1;

					if (gminstance != null)
					{
						if (IZSingleton<NativeCameraHandler>.Instance.IsHeadShot())
						{
							headShotMultiplyer = 2;
						}	
						inceptorDamageAccumulator += (Damage * headShotMultiplyer);
					}else if(hsgmInstance != null)
					{
						headShotMultiplyer = 0;
						HeadshotGameManager.playerManager.firebullet();
						if (IZSingleton<NativeCameraHandler>.Instance.IsHeadShot())
						{
							headShotMultiplyer = HeadshotGameManager.playerManager.m_cMultiplier;
							inceptorDamageAccumulator += (15 * headShotMultiplyer);
						}
						else
						{
							HeadshotGameManager.playerManager.miss();
						}
					}else if(drgmInstance != null)
					{
						Debug.LogWarning("[vit] damage for this weapon is " + Damage);
						DroneGameManager.playerManager.firebullet();
						IZSingleton<DroneGameManager>.Instance.firebullet(Damage);
						
					}

					shootCountForBurst++;
					firstShotHasBeenFired = true;
					requestFirstShot = false;
					// lastTimeShootInceptor is reset by every flush, so flushes happen at most
					// about once per inceptor interval unless the burst count limit is passed
					// first.
					float elapsedTimeInSecondsInceptor = Time.time - lastTimeShootInceptor;
					float timePerShootInceptorSeconds = 1f / inceptorMaxFireRatePerSecond;
					if (elapsedTimeInSecondsInceptor > timePerShootInceptorSeconds || shootCountForBurst > maxShootCountForBurst)
					{
						SendInceptorDamageAccumulator();
					}
				}
				else
				{
					// An empty magazine in the shoot state ends the burst, plays the empty-clip
					// feedback and tries to reload.
					StopFireBurst();
					PlayNoAmmo();
					Reload();
				}
			}
		}
		else
		{

			Shoot();
		}
	}

	public void SetCurrentLedIntensityOnLuminance()
	{

	}

	public void SetVerticalOffset(float vOffset)
	{
		ingameHudInstance.SetVerticalOffset(vOffset);
	}

	public void setLastShootingTime(float shootingTime)
	{
		lastTimeAction = shootingTime;
	}

	/// <summary>
	/// Ammo HUD updates throw exceptions that are logged and swallowed. In modes with neither game
	/// manager, "Hand Gun" shows "--" for its clip counts.
	/// </summary>
	public void updateWeaponUI()
	{
		try
		{
			if (gminstance != null || hsgmInstance != null)
			{
				IZSingleton<IngameHud>.Instance.UpdateAmmoCount(CurrentAmmoCount, NumberOfClips, MagazineCapacity, MaxClips);
			}
			else
			{
				if (WeaponName != "Hand Gun")
				{
					IZSingleton<IngameHud>.Instance.UpdateAmmoCount(CurrentAmmoCount, NumberOfClips, MagazineCapacity, MaxClips);
				}
				else
				{
					IZSingleton<IngameHud>.Instance.UpdateAmmoCount(CurrentAmmoCount, "--", MagazineCapacity, "--");

				}
			}
		}
		catch (Exception)
		{

			Debug.LogError("WeaponManagaer Weapon Ammo update error ");
        }

		// When the magazine is empty but the reserve is not, the HUD's reload handler is called.
		if (TotalAmmoCount == 0 && CurrentAmmoCount == 0)
		{
			
		}
		else
		{
			if (CurrentAmmoCount == 0)
			{
				IZSingleton<IngameHud>.Instance.OnReloadReleased();
			}
			else
			{
				
            }
        }
	}

	/// <summary>
	/// Forces the death state directly unless it is already playing, besides setting the
	/// AnimationState parameter.
	/// </summary>
	public void playDeathAnim()
	{
		
		animator.SetInteger("AnimationState", (int)WeaponAnimationState.Death);
		if (!isDyingAnim())
		{
			animator.Play(death);
		}

	}

	public void hideMagazine()
	{

	}

	public bool canPlayShootAnim()
	{
		if (getCurrentAnimation() == idle || getCurrentAnimation() == aimStay)
		{
			return true;
		}
		return false;
	}

	public bool canPlayShootBurstAnim()
	{
		if (getCurrentAnimation() == idle || getCurrentAnimation() == aimStay || getCurrentAnimation() == shootBurst)
		{
			return true;
		}
		return false;

	}

	public bool canPlayReloadAnim()
	{
		if (getCurrentAnimation() == idle || getCurrentAnimation() == aimStay)
		{
			return true;
		}
		return false;

	}

	public bool hasUICrosshair()
	{
		if (UICrosshair == null)
		{
			return false;
		}
		return true;
	}



	/// <summary>
	/// Sends only a positive accumulated total, then always clears the counters. In GameManager
	/// mode, the current weapon's LED number and the computed intensity go with the damage.
	/// </summary>
	private void SendInceptorDamageAccumulator()
	{
		lastTimeShootInceptor = Time.time;
		Debug.Log("SendInceptorDamageAccumulator: " + inceptorDamageAccumulator);
		if (inceptorDamageAccumulator > 0)
		{
			
			int ledIntensity = GetLedIntensity();
			if (gminstance != null)
			{
				GameManager.playerManager.totalRoundsFired++;
				IZSingleton<InceptorManagerv2>.Instance.Shoot(GameManager.playerManager.CurrentWeapon.LedNumber, ledIntensity, inceptorDamageAccumulator,0,()=> { });
			}
			else if(hsgmInstance != null)
			{
				HeadshotGameManager.playerManager.ShootGiven(inceptorDamageAccumulator);
			}
			else if (drgmInstance != null)
			{
				DroneGameManager.playerManager.ShootGiven(inceptorDamageAccumulator);
			}
		}
		inceptorDamageAccumulator = 0;
		actual_projectile_hit = 0;
		actual_projectiles_shoot = 0;
		shootCountForBurst = 0;
	}

	/// <summary>
	/// For magazine reloads, it waits 0.5 s and then until the animator leaves the reload state
	/// before moving ammo. For round-by-round reloads, nothing yields, so skipreload is cleared at
	/// once when Reload starts this.
	/// </summary>
	public IEnumerator Reloading()
	{
		if (!IsRoundReload)
		{
			yield return new WaitForSeconds(.5f);
			while (getCurrentAnimation() == reload)
			{
				yield return null;
			}
			ReloadP();
		}
		else
		{
			if (skipreload)
			{
				skipreload = false;
			}
		}
	}

	/// <summary>
	/// Moves only the missing rounds: with 30 capacity, 10 loaded and 50 in reserve, the reserve
	/// drops to 30 and the magazine to 30. Clearing requestReload here unblocks CanShoot and
	/// CanGoInAim.
	/// </summary>
	void ReloadP()
	{
		if (TotalAmmoCount > 0)
		{
			if (gminstance != null || hsgmInstance != null)
			{

				if (TotalAmmoCount >= MagazineCapacity - CurrentAmmoCount)
				{
					TotalAmmoCount -= MagazineCapacity - CurrentAmmoCount;
					CurrentAmmoCount = MagazineCapacity;
				}
				else
				{
					// Partial magazine: with 30 capacity, 10 loaded and 12 left in reserve,
					// current becomes 22 and reserve 0.
					CurrentAmmoCount += TotalAmmoCount;
					TotalAmmoCount = 0;
				}
			}
			else
			{
				if (WeaponName != "Hand Gun")
				{
					if (TotalAmmoCount >= MagazineCapacity - CurrentAmmoCount)
					{
						TotalAmmoCount -= MagazineCapacity - CurrentAmmoCount;
						CurrentAmmoCount = MagazineCapacity;
					}
					else
					{
						CurrentAmmoCount += TotalAmmoCount;
						TotalAmmoCount = 0;
					}
				}
				else
				{
					// "Hand Gun" refills without spending reserve in modes with neither game
					// manager.
					CurrentAmmoCount = MagazineCapacity;
				}
			}
			updateWeaponUI();

		}
		requestReload = false;
	}

	/// <summary>
	/// Non-sniper weapons start FirstShoot, which waits for the aim loop. The camera zooms to
	/// weaponFOV and the weapon moves to its aim pose over 0.3 s.
	/// </summary>
	public void GoInAim()
	{
		if (CanGoInAim())
		{
			if (isSniperRifle)
			{
				IZSingleton<SniperManager>.Instance.GoToAim();
			}
			else
			{
				StartCoroutine(FirstShoot());
				
			}
			IZSingleton<SoundManager>.Instance.AimStart(aimStartSFX);
			IZSingleton<IngameHud>.Instance.HideReticle();
			animator.Play(aimIntro);
			IZSingleton<NativeCameraHandler>.Instance.GoToAim();
			DOTween.To(x => gameCamera.fieldOfView = x, gameCamera.fieldOfView, weaponFOV, .3f).SetEase(Ease.Linear);

			gameObject.transform.DOMove(aimPosition, .3f).SetEase(Ease.Linear);
			gameObject.transform.DORotateQuaternion(aimRotation, .3f);
		}
	}

	/// <summary>
	/// Polls each frame until CanShoot is true, which is after the aim intro reaches the aim loop,
	/// then marks the burst animation as started and notifies the GameManager player.
	/// </summary>
	IEnumerator FirstShoot()
	{
		while (!CanShoot())
		{
			yield return null;
		}

		if (hasShootBurst)
		{
			shootingAnimStarted = true;
		}
		if (gminstance != null)
		{
			GameManager.playerManager.startShoot();
		}


	}

	public bool CanGoInAim()
	{
		return (OnIdle() || OnWalk() || OnTurn()) && !requestReload && !resettingfov;
	}

	public bool IsAiming()
	{
		return getCurrentAnimation() == aimStay;
	}

	public void Shoot()
	{

		// An empty magazine with reserve left reloads instead of shooting; "Shooting" stays set
		// until StopShoot clears it.
		if (CurrentAmmoCount <= 0 && TotalAmmoCount > 0)
		{
			Reload();
		}
		else
		{
			if (CanShoot())
			{
				animator.SetBool("Shooting", true);
				animator.Play(shoot);
			}
		}
	}

	/// <summary>
	/// Restarts the input loop only when Switch has cleared the handle, so two loops never run at
	/// once from this path.
	/// </summary>
	public void StartShoot()
	{
		if(weaponUpdateCoroutine == null)
			weaponUpdateCoroutine = StartCoroutine(WeaponUpdate());
	}
	public bool CanShoot()
	{
		return (getCurrentAnimation() == aimStay|| getCurrentAnimation() == shoot) && !requestReload && !resettingfov;
	}
	public void PlayNoAmmo()	
	{
		if (CanPlayNoAmmo())
		{
            IZSingleton<SoundManager>.Instance.playEmptyClipSound(gunReleaseAudio, emptyClipAudio);
            animator.Play(noAmmo);
		}
	}

	public bool CanPlayNoAmmo()
	{
		return (getCurrentAnimation() == aimStay || getCurrentAnimation() == shoot);
	}

	public void StopShoot()
	{
		firstShotHasBeenFired = false;

		StopFireBurst();
		if (animator.GetBool("Shooting"))
			animator.SetBool("Shooting", false);
	}

	public bool CanStopShoot()
	{
		return getCurrentAnimation() == shoot;
	}


	public void TurnLeft()
	{
		if (CanTurn())
		{
			animator.CrossFade(turnLeft, 0.5f);
        }
	}

	public void TurnRight()
	{
		if (CanTurn())
		{
			animator.CrossFade(turnRight, 0.5f);
        }
	}

	public void Walk()
	{
		if (CanWalk())
		{
			animator.CrossFade(walk, 0.35f);
        }
	}

	public void Idle()
	{
		if (CanIdle())
		{
			animator.CrossFade(idle, 0.25f);
        }
	}

	bool CanIdle()
	{
		return OnWalk() || OnTurn();
	}

	/// <summary>
	/// A full round-by-round magazine cancels any pending request instead. Reloading from aim also
	/// drops the scope, tweens the FOV back and returns the idle pose, because the reload state
	/// leaves the aim states that CanShoot needs.
	/// </summary>
	public void Reload()
	{
		if (CanReload())
		{
			if (IsRoundReload && CurrentAmmoCount >= MagazineCapacity)
			{
				if (requestReload)
					requestReload = false;
				return;
			}
			requestReload = true;

			IZSingleton<SoundManager>.Instance.playReloadSound(reloadSFX);
			if (getCurrentAnimation() == aimStay || getCurrentAnimation() == shoot || getCurrentAnimation() == aimOutro)
			{
				if (isSniperRifle)
					IZSingleton<SniperManager>.Instance.InterruptAim();
				IZSingleton<IngameHud>.Instance.ShowReticle();
				animator.CrossFade(reload, .25f);
				IZSingleton<NativeCameraHandler>.Instance.DropAim();
				DOTween.To(x => gameCamera.fieldOfView = x, gameCamera.fieldOfView, originalFOV, .3f).SetEase(Ease.Linear);
				gameObject.transform.DOMove(idlePosition, .3f).SetEase(Ease.Linear);
				gameObject.transform.DORotateQuaternion(idleRotation, .3f);
			}
			else
			{
				animator.Play(reload);
			}
			StartCoroutine(Reloading());
		}
	}

	/// <summary>
	/// Stops the input loop before playing the switch animation, so fire input is ignored until
	/// OnEnable or StartShoot starts it again.
	/// </summary>
	public void Switch()
	{
		if (CanSwitch())
		{
			if (isSniperRifle)
			{
				IZSingleton<SniperManager>.Instance.InterruptAim();
			}
			IZSingleton<SoundManager>.Instance.playSwitchSound(switchSFX);
			IZSingleton<IngameHud>.Instance.ShowReticle();
			if (getCurrentAnimation() != idle)
			{
				IZSingleton<NativeCameraHandler>.Instance.DropAim();

				DOTween.To(x => gameCamera.fieldOfView = x, gameCamera.fieldOfView, originalFOV, .3f).SetEase(Ease.Linear);
				gameObject.transform.DOMove(idlePosition, .3f).SetEase(Ease.Linear);
				gameObject.transform.DORotateQuaternion(idleRotation, .3f);
			}
			if (weaponUpdateCoroutine != null)
			{
				StopCoroutine(weaponUpdateCoroutine);
				weaponUpdateCoroutine = null;
			}
			animator.Play(changeWeaponAim);
		}
	}

	public bool CanSwitch()
	{
		return getCurrentAnimation() == idle || getCurrentAnimation() == aimStay;
	}

	public bool CanReload()
	{
		return getCurrentAnimation() == idle ||getCurrentAnimation() == aimStay && !requestReload && TotalAmmoCount > 0;
	}

	/// <summary>
	/// Called by the ResetFOV event added in Start to the aim-exit clips. It restores the reticle,
	/// camera and idle pose over 0.3 s.
	/// </summary>
	public void ResetFOV()
	{
		resettingfov = false;
		if (isSniperRifle)
		{
			IZSingleton<SniperManager>.Instance.DropAim();
		}

		IZSingleton<SoundManager>.Instance.AimEnd(aimEndSFX);

		IZSingleton<IngameHud>.Instance.ShowReticle();
		IZSingleton<NativeCameraHandler>.Instance.DropAim();

		DOTween.To(x => gameCamera.fieldOfView = x, gameCamera.fieldOfView, originalFOV, .3f).SetEase(Ease.Linear).OnComplete(() =>
		{
			resettingfov = false;
		});
		gameObject.transform.DOMove(idlePosition, .3f).SetEase(Ease.Linear);
		gameObject.transform.DORotateQuaternion(idleRotation, .3f);

	}

	/// <summary>
	/// Starts from the current weapon's configured intensity in GameManager mode, or 0 otherwise.
	/// When the camera preview is reading brightness and gives a non-negative value, a lux-based
	/// intensity replaces it unless that lookup returns a negative number.
	/// </summary>
	public int GetLedIntensity()
	{
		int arduino_led_intensity = 0;

		if (gminstance != null)
		{
			arduino_led_intensity = GameManager.playerManager.CurrentWeapon.LedIntensity;
		}
		if (cameraPreview && CameraPreview.GetReadBrightness()) 
		{
            float light_intensity_value = cameraPreview.GetNormalizedBrightness();

			if (light_intensity_value >= 0)
			{
				int temp_arduino_led_intensity = 0;
				if (gminstance != null)
				{
					temp_arduino_led_intensity = GameManager.playerManager.CurrentWeapon.GetLedIntensityFromLux(light_intensity_value);
				}
				if (temp_arduino_led_intensity >= 0)
				{
					arduino_led_intensity = temp_arduino_led_intensity;
				}
			}
		}

		return arduino_led_intensity;
	}

	/// <summary>
	/// Picks the value of the first interval whose lux range holds the input. With
	/// [(0,10),(100,20),(500,30)], lux 150 gives 20 and lux 600 falls through to 30. A single entry
	/// always wins, and no entries give -1.
	/// </summary>
	private int GetLedIntensityFromLux(float lux)
	{
		if (LEdIntensityIntervals != null && LEdIntensityIntervals.Count > 0)
		{
			if (LEdIntensityIntervals.Count == 1)
				return LEdIntensityIntervals[0].Value;

			for (int i = 0; i < LEdIntensityIntervals.Count - 1; i++)
			{
				KeyValuePair<int, int> interval1 = LEdIntensityIntervals[i];
				KeyValuePair<int, int> interval2 = LEdIntensityIntervals[i + 1];

				if (lux >= interval1.Key && lux <= interval2.Key)
				{
					return interval1.Value;
				}
			}

			return LEdIntensityIntervals[LEdIntensityIntervals.Count - 1].Value;
		}

		return -1;
	}
		

	/// <summary>
	/// Parses "lux:value" pairs separated by commas; entries without exactly one colon are skipped.
	/// int.Parse throws on non-numeric parts, and a null string gives an empty list.
	/// </summary>
	private List<KeyValuePair<int, int>> ParseIntensityIntervals(string ledIntensityIntervals)
	{
		List<KeyValuePair<int, int>> intensityIntervals = new List<KeyValuePair<int, int>>();

		if (ledIntensityIntervals != null)
		{
			string[] intervals = ledIntensityIntervals.Split(new[] { ',' });
			if (intervals != null && intervals.Length > 0)
			{
				foreach (string interval in intervals)
				{
					string[] parts = interval.Split(new[] { ':' });
					if (parts != null && parts.Length == 2)
					{
						int lumen = int.Parse(parts[0]);
						int value = int.Parse(parts[1]);
						intensityIntervals.Add(new KeyValuePair<int, int>(lumen, value));
					}
				}
			}
		}

		return intensityIntervals;
	}
}
