/*
 * Holds the local player's identity, weapon set and score state for the headshot mode. Start
 * builds the Person from Auth and the global player data, falling back to a random name from
 * dummyUsers. setupPlayerWeaponInventory creates one weapon prefab per inventory entry under the
 * game camera, then setupWeapons readies them and equips the first; equipNextWeapon and
 * changeWeapon cycle through them. Hits and misses feed a streak-based score multiplier, and
 * UpdateScore writes the totals to PlayerPrefs, where the result page reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenteVel.Entities;
using UnityEngine;

public class HeadshotPlayerManager : MonoBehaviour
{
	public Action OnWeaponChange;

	protected WeaponManager[] weaponManagers;

	protected WeaponManager activeWeapon;

	protected int activeWeaponIndex;

	protected bool isChangingWeapon;

	protected Person mainPlayer;

	private int currentScore;

	private int totalFiredBullets;

	private int totalHeadShot;

	private int streak;

	/// <summary>
	/// Starts at 1 and stays within 1 to 8; miss puts it back to 1.
	/// </summary>
	private int CurrentMultiplier = 1;

	private int MaxReachedMultiplier = 1;

	private string[] dummyUsers = new string[17]
	{
		"Cthulhu", "R'lye", "Azathoth", "Ghroth", "Xexanoth", "Yog-Sothoth", "Abhoth", "Nyctelios", "Kassogtha", "Sebek",
		"Thasaidon", "Uitzilcapac", "Vhuzompha", "Yorith", "Zushakon", "Mynoghra", "Klosmiebhyx"
	};

	public WeaponManager[] mWeaponManager => weaponManagers;

	public WeaponManager CurrentWeapon => activeWeapon;

	public int currentWeaponIndex => activeWeaponIndex;

	public Person MainPlayer
	{
		get
		{
			return mainPlayer;
		}
		set
		{
			mainPlayer = value;
		}
	}

	public int m_cMultiplier => CurrentMultiplier;

	private void Start()
	{
		Person person = new Person(0, IZSingleton<Auth>.Instance.DisplayName, Team.HUMAN);
		person.userID = IZSingleton<Auth>.Instance.UserId;
		Debug.Log("[dev] GGM player is null" + (GlobalGameManager.player == null));
		if (GlobalGameManager.player != null)
		{
			Debug.Log("[dev] GGM player username is" + GlobalGameManager.player.playerData.username);
		}
		// A global player's username replaces the generated name only when it is non-empty;
		// otherwise a random entry of dummyUsers is used.
		if (GlobalGameManager.player != null && !string.IsNullOrEmpty(GlobalGameManager.player.playerData.username))
		{
			person.username = GlobalGameManager.player.playerData.username;
			person.thumbnail = GlobalGameManager.player.playerData.thumbnailAddress;
			Debug.Log("[dev] username is " + person.username);
		}
		else
		{
			person.username = dummyUsers[UnityEngine.Random.Range(0, dummyUsers.Length)];
			Debug.Log("[dev] random user was generated and username is " + person.username);
		}
		activeWeaponIndex = 0;
		MainPlayer = person;
	}

	public void setupPlayerWeaponInventory(Dictionary<WeaponType, DataEntities.WeaponData> inventory)
	{
		// Existing weapon objects are destroyed first, so repeated calls do not leave old weapons
		// under the camera.
		activeWeapon = null;
		Debug.Log("[561] setup weapon inventory  " + inventory.Count);
		if (weaponManagers != null)
		{
			for (int i = 0; i < weaponManagers.Length; i++)
			{
				if (weaponManagers[i] != null)
				{
					UnityEngine.Object.Destroy(weaponManagers[i].gameObject);
				}
			}
			weaponManagers = null;
		}
		weaponManagers = new WeaponManager[inventory.Count];
		int num = 0;
		foreach (KeyValuePair<WeaponType, DataEntities.WeaponData> item in inventory)
		{
			// The prefab path is Weapons/ plus the name for the inventory key. Array order follows
			// the dictionary's enumeration order, which later sets WeaponPriority and the cycling
			// order.
			GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("Weapons/" + EnumsUtility.GetWeponName(item.Key))) as GameObject;
			weaponManagers[num] = obj.GetComponent<WeaponManager>();
			weaponManagers[num].updateWeaponStats(item.Value);
			obj.transform.parent = IZSingleton<HeadshotGameManager>.Instance.gameCamera.transform;
			num++;
		}
		setupWeapons();
	}

	public void setupWeapons()
	{
		for (int i = 0; i < weaponManagers.Length; i++)
		{
			weaponManagers[i].setGameCamera(IZSingleton<HeadshotGameManager>.Instance.gameCamera);
			weaponManagers[i].WeaponPriority = i;
			setupWeaponAmmo(weaponManagers[i]);
			// All weapons start inactive and activeWeapon was cleared, so changeWeapon finds no
			// active weapon and simply shows weapon 0.
			weaponManagers[i].gameObject.SetActive(false);
		}
		changeWeapon(weaponManagers[0]);
	}

	private void setupWeaponAmmo(WeaponManager weaponToSetup, bool resetClip = true)
	{
		if (resetClip)
		{
			weaponToSetup.CurrentAmmoCount = weaponToSetup.MagazineCapacity;
		}
		// Moves the loaded clip out of the reserve: with MagazineCapacity 30 and TotalAmmoCount
		// 120, the clip becomes 30 and the reserve 90.
		weaponToSetup.TotalAmmoCount -= weaponToSetup.CurrentAmmoCount;
	}

	public void equipNextWeapon()
	{
		if (activeWeapon.CanSwitch())
		{
			// Wraps to 0 after the last weapon, e.g. index 2 of 3 goes to 0.
			activeWeaponIndex = (activeWeaponIndex + 1) % weaponManagers.Length;
			changeWeapon(weaponManagers[activeWeaponIndex]);
		}
	}

	public void changeWeapon(WeaponManager new_weapon)
	{
		activeWeapon = getActiveWeapon();
		if (activeWeapon != null)
		{
			Debug.Log(activeWeapon.name + new_weapon.name);
		}
		if (activeWeapon != null)
		{
			Debug.Log("switching");
			activeWeapon.Switch();
			activeWeapon = new_weapon;
			// The weapon deactivated is the one at activeWeaponIndex minus one, wrapping: with 3
			// weapons and index 0 it is slot 2. This is the outgoing weapon when the call comes
			// from equipNextWeapon, which advances the index by one first.
			StartCoroutine(DeactivateWeapon(weaponManagers[(activeWeaponIndex + weaponManagers.Length - 1) % weaponManagers.Length].gameObject));
		}
		else
		{
			activeWeapon = new_weapon;
			activeWeapon.gameObject.SetActive(true);
		}
		if (OnWeaponChange != null)
		{
			OnWeaponChange();
		}
	}

	private IEnumerator DeactivateWeapon(GameObject lastWeapon)
	{
		// After 0.2 seconds the new weapon is shown and plays its sound, then the old object is
		// hidden.
		yield return new WaitForSeconds(0.2f);
		Debug.Log(activeWeapon.name + " " + lastWeapon.name);
		activeWeapon.gameObject.SetActive(true);
		activeWeapon.SpawnSFX();
		lastWeapon.SetActive(false);
	}

	public void OnChangeWeaponComplete()
	{
		isChangingWeapon = false;
		activeWeapon.gameObject.SetActive(true);
	}

	public WeaponManager getActiveWeapon()
	{
		if (activeWeapon != null)
		{
			return activeWeapon;
		}
		activeWeapon = ResetActiveWeapon();
		return activeWeapon;
	}

	/// <summary>
	/// Returns the first weapon whose GameObject is active, or null when none is active or the
	/// array is unset.
	/// </summary>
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
		activeWeapon.StartShoot();
		mainPlayer.Shoot();
	}

	public void stopShoot()
	{
		activeWeapon.StopShoot();
	}

	public void Reload()
	{
		if (!isChangingWeapon)
		{
			activeWeapon.Reload();
		}
	}

	public bool CanReload()
	{
		if (!isChangingWeapon && activeWeapon.canPlayReloadAnim())
		{
			// Reload is offered only while reserve ammo is left.
			return activeWeapon.TotalAmmoCount > 0;
		}
		return false;
	}

	public void DeathAnimation()
	{
		activeWeapon.playDeathAnim();
		IZSingleton<IngameHud>.Instance.GoOffline();
		StartCoroutine(EliminatedFade());
	}

	public IEnumerator EliminatedFade()
	{
		yield return new WaitForSeconds(2.5f);
		IZSingleton<IngameHud>.Instance.EliminatedAnim();
	}

	public void UpdateScore()
	{
		if (PlayerPrefs.HasKey("BestScore"))
		{
			if (PlayerPrefs.GetInt("BestScore") < currentScore)
			{
				PlayerPrefs.SetInt("BestScore", currentScore);
			}
		}
		else
		{
			PlayerPrefs.SetInt("BestScore", currentScore);
		}
		PlayerPrefs.SetInt("CurrentScore", currentScore);
		PlayerPrefs.SetInt("MaxMultiplier", MaxReachedMultiplier);
		PlayerPrefs.SetInt("TotalHeadShots", totalHeadShot);
		// Accuracy is headshots over fired bullets, e.g. 12 of 40 gives 0.3; with no bullets fired
		// it is 0 rather than a division by zero.
		float value = (totalFiredBullets > 0) ? ((float)totalHeadShot / (float)totalFiredBullets) : 0f;
		PlayerPrefs.SetFloat("CurrentAccuracy", value);
	}

	public void firebullet()
	{
		totalFiredBullets++;
	}

	public void miss()
	{
		CurrentMultiplier = 1;
		streak = 0;
		IZSingleton<HeadshotGameManager>.Instance.Multiplier = CurrentMultiplier;
	}

	public void mainPlayerShotSomeone(int Score)
	{
		Debug.Log("[Match] mainPlayerShotSomeone launched");
		totalHeadShot++;
		// Each hit is worth Score times the multiplier in force before this hit.
		currentScore += Score * CurrentMultiplier;
		IZSingleton<HeadshotGameManager>.Instance.Score = currentScore;
		streak++;
		// The streak needed grows with the multiplier: 10 hits raise 1 to 2, then 20 more raise 2
		// to 3, and so on. At 8 the clamp keeps it at 8 while the streak still resets.
		if (streak >= 10 * CurrentMultiplier)
		{
			CurrentMultiplier = Mathf.Clamp(CurrentMultiplier + 1, 1, 8);
			streak = 0;
			IZSingleton<HeadshotGameManager>.Instance.Multiplier = CurrentMultiplier;
			if (MaxReachedMultiplier < CurrentMultiplier)
			{
				MaxReachedMultiplier = CurrentMultiplier;
			}
		}
		IZSingleton<IngameHud>.Instance.ShowDamageNotification(Score);
	}

	public void ShootGiven(int Score)
	{
		mainPlayerShotSomeone(Score);
	}

	private void Update()
	{
		// Left Control counts a bullet and a hit whose base score is already 15 times the
		// multiplier, so at multiplier 2 it adds 15 × 2 × 2 = 60. Left Shift counts a bullet and a
		// miss.
		if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			firebullet();
			mainPlayerShotSomeone(15 * CurrentMultiplier);
		}
		if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			firebullet();
			miss();
		}
	}
}
