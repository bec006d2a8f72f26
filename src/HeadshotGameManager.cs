/*
 * Runs a headshot match as a singleton. Start builds hard-coded default classes and weapons, picks
 * the Assault class, hands every default weapon to HeadshotPlayerManager and starts an 11-second
 * countdown. When the countdown ends, the state becomes PLAYING and a 120-second timer runs. When
 * the timer expires, EndGame moves to GAMEOVER, saves scores through the player manager and fades
 * to the results scene. LeaveMatch takes the same GAMEOVER step without saving and fades to the
 * main scene instead; the GAMEOVER check in both means only the first one called acts.
 */
using System.Collections;
using System.Collections.Generic;
using FenteVel.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeadshotGameManager : IZSingleton<HeadshotGameManager>
{
    public GameStates gameState = GameStates.LOADING;
    Camera m_GameCamera;
    public Camera gameCamera
    {
        // The camera is looked up by the object name GameCamera on first use and then cached.
        get { return m_GameCamera ?? (m_GameCamera = GameObject.Find("GameCamera").GetComponent<Camera>()); }
    }

    [HideInInspector]
    public DataEntities.FPSDefaults fpsDefaults;

    PlayerClass selectedClass;

    public int Score;
    public int Multiplier = 1;

    int currentScore;
    int BestScore;
    int totalFiredBullets;
    int totalHeadShot;
    int streak;
    bool CountdownInit;
    int CurrentMultiplier = 1;
    int MaxReachedMultiplier = 1;

    private HeadshotPlayerManager m_PlayerManager;
    /// <summary>
    /// Created on first access by adding a HeadshotPlayerManager to this object. That first access
    /// happens in InitGameUI, which also fills m_PlayerManager for its direct uses in EndGame and
    /// LeaveMatch.
    /// </summary>
    public static HeadshotPlayerManager playerManager
    {
        get
        {
            if (IZSingleton<HeadshotGameManager>.Instance.m_PlayerManager == null)
            {
                IZSingleton<HeadshotGameManager>.Instance.m_PlayerManager = IZSingleton<HeadshotGameManager>.Instance.gameObject.AddComponent<HeadshotPlayerManager>();
            }

            return IZSingleton<HeadshotGameManager>.Instance.m_PlayerManager;
        }
    }

    /// <summary>
    /// Builds the defaults in code: a 30-second countdown value, a 600-second duration value, four
    /// classes with 100 HP and 10 armor, and six weapons. The weapons must each have a different
    /// WeaponType, because InitGameUI uses the type as a dictionary key.
    /// </summary>
    private void createDefaultEntities()
    {
        fpsDefaults = new DataEntities.FPSDefaults();
        fpsDefaults.matchCountdown = 30;
        fpsDefaults.matchDuration = 600;

        fpsDefaults.playerClasses = new List<PlayerClass>();

        PlayerClass p1 = new PlayerClass();
        p1.maxArmor = 10;
        p1.maxHP = 100;
        p1.playerClassName = "Assault";
        p1.playerClassType = PlayerClassType.ASSAULT;
        p1.primaryWeapon = WeaponType.ASSAULT_RIFLE;
        p1.secondaryWeapon = WeaponType.REVOLVER;
        p1.primaryAbility = AbilityType.AMMOKIT;
        p1.secondaryAbility = AbilityType.EMP;

        PlayerClass p2 = new PlayerClass();
        p2.maxArmor = 10;
        p2.maxHP = 100;
        p2.playerClassName = "Engineer";
        p2.playerClassType = PlayerClassType.ENGINEER;
        p2.primaryWeapon = WeaponType.SHOTGUN;
        p2.secondaryWeapon = WeaponType.HAND_GUN;
        p2.primaryAbility = AbilityType.EMP;
        p2.secondaryAbility = AbilityType.EMP;

        PlayerClass p3 = new PlayerClass();
        p3.maxArmor = 10;
        p3.maxHP = 100;
        p3.playerClassName = "Medic";
        p3.playerClassType = PlayerClassType.MEDIC;
        p3.primaryWeapon = WeaponType.SMG;
        p3.secondaryWeapon = WeaponType.HAND_GUN;

        p3.primaryAbility = AbilityType.MEDIKIT;
        p3.secondaryAbility = AbilityType.EMP;

        PlayerClass p4 = new PlayerClass();
        p4.maxArmor = 10;
        p4.maxHP = 100;
        p4.playerClassName = "Sniper";
        p4.playerClassType = PlayerClassType.SNIPER;
        p4.primaryWeapon = WeaponType.SNIPER;
        p4.secondaryWeapon = WeaponType.REVOLVER;
        p4.primaryAbility = AbilityType.CLAYMORE;
        p4.secondaryAbility = AbilityType.MEDIKIT;

        fpsDefaults.playerClasses.Add(p1);
        fpsDefaults.playerClasses.Add(p2);
        fpsDefaults.playerClasses.Add(p3);
        fpsDefaults.playerClasses.Add(p4);

        fpsDefaults.playerWeapons = new List<DataEntities.WeaponData>();
        DataEntities.WeaponData wep1 = new DataEntities.WeaponData();
        wep1.Damage = 2;
        wep1.LedIntensity = 10;
        wep1.LedIntensityIntervals = null;
        wep1.MagazineCapacity = 30;
        wep1.MaxAmmoCount = 180;
        wep1.WeaponType = WeaponType.ASSAULT_RIFLE;
        wep1.WeaponName = "Assault Rifle";

        fpsDefaults.playerWeapons.Add(wep1);

        DataEntities.WeaponData wep2 = new DataEntities.WeaponData();
        wep2.Damage = 4;
        wep2.LedIntensity = 10;
        wep2.LedIntensityIntervals = null;
        wep2.MagazineCapacity = 5;
        wep2.MaxAmmoCount = 50;
        wep2.WeaponType = WeaponType.SNIPER;
        wep2.WeaponName = "Sniper Rifle";

        fpsDefaults.playerWeapons.Add(wep2);

        DataEntities.WeaponData wep3 = new DataEntities.WeaponData();
        wep3.Damage = 1;
        wep3.LedIntensity = 8;
        wep3.LedIntensityIntervals = null;
        wep3.MagazineCapacity = 6;
        wep3.MaxAmmoCount = 60;
        wep3.WeaponType = WeaponType.SHOTGUN;
        wep3.WeaponName = "Shotgun";

        fpsDefaults.playerWeapons.Add(wep3);

        DataEntities.WeaponData wep4 = new DataEntities.WeaponData();
        wep4.Damage = 1;
        wep4.LedIntensity = 8;
        wep4.LedIntensityIntervals = null;
        wep4.MagazineCapacity = 60;
        wep4.MaxAmmoCount = 300;
        wep4.WeaponType = WeaponType.SMG;
        wep4.WeaponName = "SMG";

        fpsDefaults.playerWeapons.Add(wep4);

        DataEntities.WeaponData wep5 = new DataEntities.WeaponData();
        wep5.Damage = 2;
        wep5.LedIntensity = 8;
        wep5.LedIntensityIntervals = null;
        wep5.MagazineCapacity = 15;
        wep5.MaxAmmoCount = 150;
        wep5.WeaponType = WeaponType.HAND_GUN;
        wep5.WeaponName = "Hand Gun";

        fpsDefaults.playerWeapons.Add(wep5);

        DataEntities.WeaponData wep6 = new DataEntities.WeaponData();
        wep6.Damage = 50;
        wep6.LedIntensity = 8;
        wep6.LedIntensityIntervals = null;
        wep6.MagazineCapacity = 4;
        wep6.MaxAmmoCount = 60;
        wep6.WeaponType = WeaponType.REVOLVER;
        wep6.WeaponName = "Revolver";

        fpsDefaults.playerWeapons.Add(wep6);
    }

    /// <summary>
    /// Uses the same GAMEOVER guard as EndGame, but writes no scores and returns to the main scene
    /// after 0.5 seconds.
    /// </summary>
    public void LeaveMatch()
    {
        if (this.gameState != GameStates.GAMEOVER)
        {
            this.gameState = GameStates.GAMEOVER;
            StopCoroutine(this.Timer());
            m_PlayerManager.stopShoot();
            IngameHud.Instance.ExitAnimation();
            IngameHud.Instance.isShootingButtonPressed = false;
            playerManager.stopShoot();
            StartCoroutine(GoToMain());
        }
    }

    public override void OnAwake()
    {
        base.OnAwake();
    }

    void Start()
    {
        createDefaultEntities();
        InitGameUI();
    }

    void InitGameUI()
    {
        // Every class is checked, so the last one of type ASSAULT becomes selectedClass.
        for (int i = 0; i < fpsDefaults.playerClasses.Count; i++)
        {
            if (fpsDefaults.playerClasses[i].playerClassType == PlayerClassType.ASSAULT)
            {
                selectedClass = fpsDefaults.playerClasses[i];
            }
        }


        // The inventory gets all six default weapons, not only the class's two; Add throws if a
        // WeaponType repeats.
        Dictionary<WeaponType, DataEntities.WeaponData> humanInventory = new Dictionary<WeaponType, DataEntities.WeaponData>();

        for (int i = 0; i < fpsDefaults.playerWeapons.Count; i++)
        {
            humanInventory.Add(fpsDefaults.playerWeapons[i].WeaponType, fpsDefaults.playerWeapons[i]);
        }

        // This first access to playerManager creates the player manager component before its
        // weapons are set up.
        playerManager.setupPlayerWeaponInventory(humanInventory);
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        // time starts at 11 and falls by the frame time each frame. The displayed value is clamped
        // at 0, so the HUD never shows a negative count.
        float time = 11;
        IngameHud.Instance.countdownHud.InitTimer();
        IngameHud.Instance.CountdownSFX();
        while (true)
        {
            time -= Time.deltaTime;
            IngameHud.Instance.CountdownUpdate(Mathf.Clamp(time, 0, 20));
            if (time <= 0)
            {
                IngameHud.Instance.countdownHud.HideInitHud();
                // Play must come before Timer starts, because Timer loops only while the state is
                // PLAYING and would otherwise end at once.
                Play();
                StartCoroutine(Timer());
                IZSingleton<SoundManager>.Instance.BattleStart();
                yield break;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Counts down once per second: the first pass shows 119, and EndGame runs on the pass that
    /// reaches 0, about 120 seconds after the start. The loop also ends without calling EndGame if
    /// the state leaves PLAYING, as it does after LeaveMatch.
    /// </summary>
    IEnumerator Timer()
    {
        StopCoroutine(Countdown());
        float time = 120f;
        while (gameState == GameStates.PLAYING)
        {
            time--;
            IngameHud.Instance.UpdateTimer(time);
            if (time <= 0)
            {
                Debug.Log("[DEV]time is up go to leaderboard now");
                EndGame();
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public void EndGame()
    {
        if (this.gameState != GameStates.GAMEOVER)
        {
            this.gameState = GameStates.GAMEOVER;
            StopCoroutine(this.Timer());
            m_PlayerManager.stopShoot();
            // Scores are written through UpdateScore here, before the 3-second wait and the
            // 1-second fade into the results scene.
            m_PlayerManager.UpdateScore();
            IngameHud.Instance.ExitAnimation();
            IngameHud.Instance.isShootingButtonPressed = false;
            playerManager.stopShoot();
            StartCoroutine(this.HeadshotGameResult());
        }
    }

    IEnumerator HeadshotGameResult()
    {
        yield return new WaitForSeconds(3f);

        FadeManager.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(Global.HeadshotResults);
        }, 1f, false);
    }

    IEnumerator GoToMain()
    {
        yield return new WaitForSeconds(0.5f);
        FadeManager.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene(Global.FPSMainSceneName);
        }, 1f, false);
    }

    void Play()
    {
        this.gameState = GameStates.PLAYING;
    }

    void Update()
    {

    }
}
