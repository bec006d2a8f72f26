/*
 * Tracks the local player in the drone mode: health, armor with timed regeneration, the weapon
 * objects, score, kills and accuracy. Start builds the Person record. setupPlayerWeaponInventory
 * then spawns weapon prefabs and setupWeapons shows the first one. After that, changeWeapon,
 * equipNextWeapon and the shoot and reload calls all act on activeWeapon. ShootReceived and Update
 * change life and armor, and each change goes through UpdateLifeStats, which copies the values
 * into mainPlayer and the HUD. Hits and misses drive a score multiplier, and UpdateScore writes
 * the results into PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenteVel.Entities;
using UnityEngine;

public class DronePlayerManager : MonoBehaviour
{
    /// <summary>
    /// Raised at the end of every changeWeapon call, after activeWeapon already points at the new
    /// weapon.
    /// </summary>
    public Action OnWeaponChange;

    /// <summary>
    /// Filled by setupPlayerWeaponInventory in the enumeration order of the inventory dictionary;
    /// each weapon's array index also becomes its WeaponPriority.
    /// </summary>
    protected WeaponManager[] weaponManagers;
    protected WeaponManager activeWeapon;
    protected int activeWeaponIndex;

    /// <summary>
    /// Cleared by OnChangeWeaponComplete; while it is true, Reload does nothing and CanReload
    /// returns false.
    /// </summary>
    protected bool isChangingWeapon;
    int killedDrones;
    /// <summary>
    /// Life and armor are kept between 0 and 100 by the clamps in ShootReceived.
    /// </summary>
    int life = 100;

    int armor = 100;
    /// <summary>
    /// Seconds gathered toward the next regeneration tick; Update adds armorRegenerationAmount
    /// points each time this reaches armorRegenerationTimeQuantum.
    /// </summary>
    float armorTimeToRegeneration;
    float armorRegenerationTimeQuantum = 20f;
    int armorRegenerationAmount = 5;
    public bool isWavePause = false;

    protected Person mainPlayer;

    /// <summary>
    /// True while the near-death effect is on, so UpdateLifeStats switches it only once per
    /// crossing of the 15 threshold.
    /// </summary>
    bool isDying;

    /// <summary>
    /// Fallback names for a player without a stored username; Start picks one at random.
    /// </summary>
    string[] dummyUsers = new string[]
    {
         "Cthulhu",
        "R'lye",
        "Azathoth",
        "Ghroth",
        "Xexanoth",
        "Yog-Sothoth",
        "Abhoth",
        "Nyctelios",
        "Kassogtha",
        "Sebek",
        "Thasaidon",
        "Uitzilcapac",
        "Vhuzompha",
        "Yorith",
        "Zushakon",
        "Mynoghra",
        "Klosmiebhyx"
    };

    public WeaponManager[] mWeaponManager
    {
        get
        {
            return this.weaponManagers;
        }
    }

    public WeaponManager CurrentWeapon
    {
        get
        {
            return this.activeWeapon;
        }
    }

    public int currentWeaponIndex
    {
        get
        {
            return this.activeWeaponIndex;
        }
    }

    public Person MainPlayer
    {
        get { return this.mainPlayer; }
        set { this.mainPlayer = value; }
    }

    private void Start()
    {
        // The Person takes its name and id from the signed-in Auth identity. Only its username and
        // thumbnail are replaced by the stored player profile, and only when that profile has a
        // non-empty username.
        Person mPlayer = new Person(0, Auth.Instance.DisplayName, Team.HUMAN);
        mPlayer.userID = Auth.Instance.UserId;
        mPlayer.armor = this.armor;
        mPlayer.maxArmor = 100;
        Debug.Log("[dev] GGM player is null" + (GlobalGameManager.player == null).ToString());
        if (GlobalGameManager.player != null)
        {
            Debug.Log("[dev] GGM player username is" + GlobalGameManager.player.playerData.username);
        }
        if (GlobalGameManager.player != null && !String.IsNullOrEmpty(GlobalGameManager.player.playerData.username))
        {
            mPlayer.username = GlobalGameManager.player.playerData.username;
            mPlayer.thumbnail = GlobalGameManager.player.playerData.thumbnailAddress;
            Debug.Log("[dev] username is " + mPlayer.username);
        }
        else
        {
            // Random.Range with int bounds excludes the upper bound, so the index always lands
            // inside dummyUsers.
            mPlayer.username = dummyUsers[UnityEngine.Random.Range(0, dummyUsers.Length)];
            Debug.Log("[dev] random user was generated and username is " + mPlayer.username);
        }

        this.activeWeaponIndex = 0;
        // mainPlayer has to be set before UpdateLifeStats, which writes life and armor into it.
        this.mainPlayer = mPlayer;

        UpdateLifeStats();
    }

    /// <summary>
    /// Replaces all existing weapon objects with one prefab instance per inventory entry. Each
    /// prefab is loaded from Resources under Weapons/ plus the weapon name, given that entry's
    /// stats and parented to the game camera. The inventory needs at least one entry, since
    /// setupWeapons then equips index 0.
    /// </summary>
    public void setupPlayerWeaponInventory(Dictionary<WeaponType, DataEntities.WeaponData> inventory)
    {
        // Clearing activeWeapon makes the later changeWeapon take its no-previous-weapon branch:
        // getActiveWeapon then searches for an active object, and every new weapon has been
        // deactivated by then.
        this.activeWeapon = null;
        this.activeWeaponIndex = 0;
        Debug.LogWarning("[561] setup weapon inventory  " + inventory.Count);
        if (this.weaponManagers != null)
        {
            for (int i = 0; i < this.weaponManagers.Length; i++)
            {
                if (this.weaponManagers[i] != null)
                {
                    // Destroy receives the weapon's GameObject, so the whole weapon is removed.
                    Destroy(this.weaponManagers[i].gameObject);
                }
            }

            this.weaponManagers = null;
        }

        this.weaponManagers = new WeaponManager[inventory.Count];

        int index = 0;
        foreach (KeyValuePair<WeaponType, DataEntities.WeaponData> pair in inventory)
        {
            GameObject weapon = Instantiate(Resources.Load("Weapons/" + EnumsUtility.GetWeponName(pair.Key))) as GameObject;
            this.weaponManagers[index] = weapon.GetComponent<WeaponManager>();
            this.weaponManagers[index].updateWeaponStats(pair.Value);
            weapon.transform.parent = DroneGameManager.Instance.gameCamera.transform;
            index++;
        }

        this.setupWeapons();
    }

    /// <summary>
    /// Order matters here. Every weapon is hidden before changeWeapon(weaponManagers[0]) runs, so
    /// with activeWeapon cleared it finds no active weapon and shows the first one at once, instead
    /// of starting the delayed switch.
    /// </summary>
    public void setupWeapons()
    {
        for (int i = 0; i < this.weaponManagers.Length; i++)
        {
            this.weaponManagers[i].setGameCamera(DroneGameManager.Instance.gameCamera);
            this.weaponManagers[i].WeaponPriority = i;
            // Each weapon starts with a full magazine, taken out of its reserve.
            this.setupWeaponAmmo(this.weaponManagers[i], true);
            this.weaponManagers[i].gameObject.SetActive(false);
        }

        this.changeWeapon(this.weaponManagers[0]);
    }

    /// <summary>
    /// Armor soaks damage first, and only the part above the current armor reaches life. For
    /// example, armor 30 and damage 50 give damageTaken 20, so armor drops to 0 and life from 100
    /// to 80. Armor 100 and damage 20 give damageTaken -80, so only armor falls, to 80. Hits taken
    /// after death are ignored because of the life check.
    /// </summary>
    public void ShootReceived(int damage)
    {
        if (this.life > 0)
        {
            IZSingleton<SoundManager>.Instance.Pain();

            IZSingleton<EffectManager>.Instance.Hit();
            if (this.armor <= 0)
                this.life = Mathf.Clamp(this.life - damage, 0, 100);
            else
            {
                int damageTaken = damage - this.armor;
                this.armor = Mathf.Clamp(this.armor - damage, 0, 100);
                if (damageTaken > 0)
                    this.life = Mathf.Clamp(this.life - damageTaken, 0, 100);
            }
            // Reaching 0 life plays the death sequence and ends the match through
            // DroneGameManager.
            if (this.life <= 0)
            {
                this.DeathAnimation();
                DroneGameManager.Instance.EndGame();
            }
            UpdateLifeStats();
        }
    }

    /// <summary>
    /// setHealth and setArmor only store the value, without clamping. mainPlayer and the HUD see it
    /// after the next UpdateLifeStats call.
    /// </summary>
    public void setHealth(int newHealth)
    {
        this.life = newHealth;
    }

    public void setArmor(int newArmor)
    {
        this.armor = newArmor;
    }

    /// <summary>
    /// Life of 15 or less switches the near-death effect on, and life above 15 or death switches it
    /// off. isDying keeps each effect call from repeating. The copy into mainPlayer matters because
    /// Update reads mainPlayer.armor when regenerating.
    /// </summary>
    public void UpdateLifeStats()
    {
        if (this.life > 0)
        {
            if (!this.isDying)
            {
                if (this.life <= 15)
                {
                    IZSingleton<EffectManager>.Instance.NearToDeathActivate();
                    this.isDying = true;
                }
            }
            else
            {
                if (this.life > 15)
                {
                    IZSingleton<EffectManager>.Instance.NearToDeathDeactivate();
                    this.isDying = false;
                }
            }
        }
        else
        {
            if (this.isDying)
            {
                IZSingleton<EffectManager>.Instance.NearToDeathDeactivate();
                this.isDying = false;
            }
        }
        this.mainPlayer.armor = this.armor;
        this.mainPlayer.life = this.life;
        IngameHud.Instance.InitLife(this.life, this.armor);
    }

    /// <summary>
    /// Moves a magazine's worth out of TotalAmmoCount. With capacity 30 and 180 in reserve,
    /// CurrentAmmoCount becomes 30 and TotalAmmoCount 150. With resetClip false, the existing clip
    /// count is subtracted instead.
    /// </summary>
    void setupWeaponAmmo(WeaponManager weaponToSetup, bool resetClip = true)
    {
        if (resetClip)
            weaponToSetup.CurrentAmmoCount = weaponToSetup.MagazineCapacity;
        weaponToSetup.TotalAmmoCount -= weaponToSetup.CurrentAmmoCount;
    }

    /// <summary>
    /// Does nothing while the current weapon refuses to switch. Otherwise the index wraps around,
    /// so with three weapons index 2 goes back to 0.
    /// </summary>
    public void equipNextWeapon()
    {
        if (activeWeapon.CanSwitch())
        {
            activeWeaponIndex = (activeWeaponIndex + 1) % weaponManagers.Length;
            changeWeapon(weaponManagers[activeWeaponIndex]);
        }
    }

    /// <summary>
    /// If a weapon is already active, it plays that weapon's Switch and points activeWeapon at the
    /// new one at once; DeactivateWeapon swaps which object is visible 0.2 seconds later. With no
    /// active weapon, the new one is shown immediately. activeWeaponIndex is changed only by
    /// equipNextWeapon and the setup resets, not here.
    /// </summary>
    public void changeWeapon(WeaponManager new_weapon)
    {
        activeWeapon = getActiveWeapon();
        if (activeWeapon != null)
            Debug.Log(this.activeWeapon.name + new_weapon.name);
        if (activeWeapon != null)
        {
            Debug.Log("switching");
            GameObject lastWeapon = activeWeapon.gameObject;
            activeWeapon.Switch();
            activeWeapon = new_weapon;
            // The weapon hidden is the one that was active before this switch.
            StartCoroutine(this.DeactivateWeapon(lastWeapon));
        }
        else
        {
            activeWeapon = new_weapon;
            activeWeapon.gameObject.SetActive(true);
        }
        if (OnWeaponChange != null)
            OnWeaponChange();
    }

    /// <summary>
    /// activeWeapon is read after the wait, so this shows whichever weapon is active at that
    /// moment.
    /// </summary>
    IEnumerator DeactivateWeapon(GameObject lastWeapon)
    {
        yield return new WaitForSeconds(0.2f);
        Debug.Log(activeWeapon.name + " " + lastWeapon.name);
        activeWeapon.gameObject.SetActive(true);
        activeWeapon.SpawnSFX();
        lastWeapon.SetActive(false);
    }

    public void OnChangeWeaponComplete()
    {
        this.isChangingWeapon = false;
        activeWeapon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the cached weapon, or else caches and returns the first weapon object that is active
    /// in the scene. It returns null when none is active or no weapons were set up.
    /// </summary>
    public WeaponManager getActiveWeapon()
    {
        if (this.activeWeapon != null)
        {
            return this.activeWeapon;
        }
        else
        {
            this.activeWeapon = this.ResetActiveWeapon();
            return this.activeWeapon;
        }
    }

    public WeaponManager ResetActiveWeapon()
    {
        if (this.weaponManagers != null)
        {
            for (int i = 0; i < this.weaponManagers.Length; i++)
            {
                if (this.weaponManagers[i].gameObject.activeSelf)
                {
                    return this.weaponManagers[i];
                }
            }
        }

        return null;
    }

    public void increaseKills()
    {
        this.killedDrones++;
    }

    public void startShoot()
    {
        this.activeWeapon.StartShoot();
        this.mainPlayer.Shoot();
    }

    public void stopShoot()
    {
        activeWeapon.StopShoot();
    }

    public void Reload()
    {
        if (!this.isChangingWeapon)
        {
            this.activeWeapon.Reload();
        }

    }

    public bool CanReload()
    {
        // Reload is allowed only when no weapon change is pending, the weapon can play its reload
        // animation and reserve ammo remains.
        return !this.isChangingWeapon && this.activeWeapon.canPlayReloadAnim() && this.activeWeapon.TotalAmmoCount > 0;
    }

    /// <summary>
    /// The eliminated HUD animation follows 2.5 seconds after the weapon death animation and the
    /// HUD going offline.
    /// </summary>
    public void DeathAnimation()
    {
        activeWeapon.playDeathAnim();
        IngameHud.Instance.GoOffline();
        StartCoroutine(EliminatedFade());
    }

    public IEnumerator EliminatedFade()
    {
        yield return new WaitForSeconds(2.5f);
        IngameHud.Instance.EliminatedAnim();
    }

    /// <summary>
    /// Points earned are multiplied by CurrentMultiplier, which grows with streak up to a cap of 8;
    /// MaxReachedMultiplier keeps the highest value reached.
    /// </summary>
    int currentScore;
    int CurrentMultiplier = 1;
    int MaxReachedMultiplier = 1;
    int totalFiredBullets;
    int totalDroneShot;
    int streak;

    public int m_cMultiplier
    {
        get
        {
            return CurrentMultiplier;
        }
    }

    /// <summary>
    /// High score and highest level are overwritten only when the new value is larger or nothing is
    /// stored yet; the current-run keys are always overwritten. Accuracy is drone hits over bullets
    /// fired: 30 hits from 120 bullets give 0.25, and with no bullets fired it is 0 so nothing is
    /// divided by zero.
    /// </summary>
    public void UpdateScore()
    {
        if (PlayerPrefs.HasKey("DroneFight_HighScore"))
        {
            if (PlayerPrefs.GetInt("DroneFight_HighScore") < DroneGameManager.Instance.currentScore)
            {
                PlayerPrefs.SetInt("DroneFight_HighScore", DroneGameManager.Instance.currentScore);
            }
        }
        else
        {
            PlayerPrefs.SetInt("DroneFight_HighScore", DroneGameManager.Instance.currentScore);
        }

        if (PlayerPrefs.HasKey("DroneFight_HighestLevelReached"))
        {
            if (PlayerPrefs.GetInt("DroneFight_HighestLevelReached") < DroneGameManager.Instance.currentLevel)
            {
                PlayerPrefs.SetInt("DroneFight_HighestLevelReached", DroneGameManager.Instance.currentLevel);
            }
        }
        else
        {
            PlayerPrefs.SetInt("DroneFight_HighestLevelReached", DroneGameManager.Instance.currentLevel);
        }

        PlayerPrefs.SetInt("DroneFight_CurrentScore", DroneGameManager.Instance.currentScore);
        Debug.Log("End drone Current Score " + DroneGameManager.Instance.currentScore);
        PlayerPrefs.SetInt("DroneFight_CurrentLevelReached", DroneGameManager.Instance.currentLevel);
        PlayerPrefs.SetInt("DroneFight_Time", (int)DroneGameManager.Instance.mTime);
        PlayerPrefs.SetInt("DroneFight_CurrentKills", killedDrones);

        float acc;
        if (this.totalFiredBullets != 0)
        {
            acc = (float)this.totalDroneShot / this.totalFiredBullets;
        }
        else
        {
            acc = 0.0f;
        }

        PlayerPrefs.SetFloat("DroneFight_CurrentAccuracy", acc);
    }

    public void firebullet()
    {
        this.totalFiredBullets++;
    }

    /// <summary>
    /// A miss resets the multiplier to 1 and the streak to 0, and pushes the multiplier to
    /// DroneGameManager.
    /// </summary>
    public void miss()
    {
        CurrentMultiplier = 1;
        streak = 0;
        DroneGameManager.Instance.Multiplier = CurrentMultiplier;
    }

    /// <summary>
    /// Points use the multiplier in force before this hit. The multiplier steps up once the streak
    /// reaches ten times its value: 10 hits take it from 1 to 2, and 20 more take it to 3. At 8 it
    /// stays put, and the streak keeps resetting every 80 hits.
    /// </summary>
    public void mainPlayerShotSomeone(int Score)
    {
        Debug.Log("[Match] mainPlayerShotSomeone launched");
        droneShot();
        currentScore += Score * CurrentMultiplier;
        // DroneGameManager.currentScore is overwritten with this total, and UpdateScore later
        // reads it from there.
        DroneGameManager.Instance.currentScore = currentScore;
        streak++;
        if (streak >= 10 * CurrentMultiplier)
        {
            CurrentMultiplier = Mathf.Clamp(CurrentMultiplier + 1, 1, 8);
            streak = 0;
            DroneGameManager.Instance.Multiplier = CurrentMultiplier;
            if (MaxReachedMultiplier < CurrentMultiplier)
                MaxReachedMultiplier = CurrentMultiplier;
        }
        IngameHud.Instance.ShowDamageNotification(Score);
    }

    public void droneShot()
    {
        totalDroneShot++;
    }

    public void ShootGiven(int Score)
    {
        mainPlayerShotSomeone(Score);
    }

    public void ShootRay(float damage)
    {
    }

    public void SetWavePause(bool pause)
    {
        isWavePause = pause;
    }

    /// <summary>
    /// Outside a wave pause, armor regains 5 points every 20 seconds, capped at
    /// mainPlayer.maxArmor. The timer restarts at each tick even when armor is already full.
    /// </summary>
    private void Update()
    {
        if (!isWavePause)
        {
            this.armorTimeToRegeneration += Time.deltaTime;
            if (this.armorTimeToRegeneration >= this.armorRegenerationTimeQuantum)
            {
                if (mainPlayer.armor < mainPlayer.maxArmor)
                {
                    armor = Mathf.Clamp(mainPlayer.armor + this.armorRegenerationAmount, 0, mainPlayer.maxArmor);
                    UpdateLifeStats();
                }
                this.armorTimeToRegeneration = 0;
            }
        }

        // Pressing Left Shift counts as a miss and resets the multiplier.
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            this.miss();
        }
    }
}
