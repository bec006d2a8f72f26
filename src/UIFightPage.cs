/*
 * Main menu tab. It sets up the battery view for a signed-in, non-anonymous player, or polls until
 * such a sign-in appears. On the first secured BLE device after Start, it reads the inceptor
 * serial and stores it in PlayerPrefs and the user's private data. Navigation buttons share one
 * isPressedOnce flag, reset on each OnEnable, so a double tap opens only one page. The quick match
 * button is gated on inceptor readiness and battery level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFightPage : Tab
{
	public Material bgmat;

	public GameObject buyNowBanner;

	public BatteryManager batteryManager;

	/// <summary>
	/// Set by the navigation handlers after their first accepted press and cleared in OnEnable.
	/// Quick match sets it only after passing its checks.
	/// </summary>
	private bool isPressedOnce;

	public GameObject shareBtn;

	public Button DroneFight;

	public Text GyroscopeWarning;

	protected override void OnEnable()
	{
		base.OnEnable();
		isPressedOnce = false;
		// Resets the shared background material to opaque white. Start writes the same value.
		bgmat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		if (Auth.signedIn)
		{
			if (!IZSingleton<Auth>.Instance.IsAnonymous)
			{
				batteryManager.inceptorRegisteredSetup();
			}
		}
		else
		{
			batteryManager.inceptorNotRegisteredSetup();
			StartCoroutine(CheckIfPlayerLogged());
		}
	}

	private IEnumerator CheckIfPlayerLogged()
	{
		// Checks once per frame, and only continues to the registered setup once the player is
		// signed in and not anonymous.
		while (true)
		{
			if (!Auth.signedIn)
			{
				yield return null;
				continue;
			}
			if (IZSingleton<Auth>.Instance.IsAnonymous)
			{
				yield return null;
				continue;
			}
			batteryManager.inceptorRegisteredSetup();
			yield break;
		}
	}

	protected override void OnDisable()
	{
		StopCoroutine(CheckIfPlayerLogged());
	}

	public void OnInceptorConnected(object sender, EventArgs e)
	{
		Debug.Log("Reading serial");
		// "unknown" is written before the read starts, so the Serial key exists from this point
		// on, whatever the read returns.
		PlayerPrefs.SetString("Serial", "unknown");
		IZSingleton<InceptorManagerv2>.Instance.ReadSerial(delegate(string serial)
		{
			// Serials of 4 characters or fewer, or empty ones, are stored locally as "TestDevice"
			// and are not written to the database.
			if (!string.IsNullOrEmpty(serial) && serial.Length > 4)
			{
				Debug.Log("Inceptor Serial is: " + serial);
				// Written under usersPrivate / user id / activation / serial. The local copy and
				// the banner change only once the write reports success.
				IZSingleton<DataConnection>.Instance.SetValue(serial, new string[4] { "usersPrivate", IZSingleton<Auth>.Instance.UserId, "activation", "serial" }, delegate(bool s)
				{
					if (s)
					{
						PlayerPrefs.SetString("Serial", serial);
						buyNowBanner.SetActive(false);
						Debug.Log("Inceptor serial write succeded");
					}
					else
					{
						Debug.Log("Inceptor serial write failed");
					}
				});
			}
			else
			{
				PlayerPrefs.SetString("Serial", "TestDevice");
			}
		});
		// Unsubscribes itself, so the serial is read only on the first secured device after Start
		// subscribes.
		IZSingleton<BleManagerv2>.Instance.BleDeviceSecured -= OnInceptorConnected;
	}

	private void Start()
	{
		// Any stored Serial value hides the banner, including the "unknown" and "TestDevice"
		// placeholders written above.
		if (PlayerPrefs.HasKey("Serial"))
		{
			buyNowBanner.SetActive(false);
		}
		IZSingleton<BleManagerv2>.Instance.BleDeviceSecured += OnInceptorConnected;
		bgmat.SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		// Without a gyroscope, the warning is shown and the drone fight button is disabled.
		GyroscopeWarning.gameObject.SetActive(!SystemInfo.supportsGyroscope);
		DroneFight.interactable = SystemInfo.supportsGyroscope;
	}

	public void OnOptionsButtonPressed()
	{
		IZSingleton<PageManager>.Instance.ShowPage("OptionPage");
	}

	public void OnInceptorSettingsButtonPressed()
	{
		if (!IZSingleton<Auth>.Instance.IsAnonymous)
		{
			IZSingleton<PageManager>.Instance.ShowPage("InceptorSettingsPage");
		}
	}

	public void SaveInceptorSerial(int serialNumber)
	{
		Debug.Log("Inceptor Serial " + serialNumber);
	}

	public void OnSinglePlayerPressed()
	{
		IZSingleton<PageManager>.Instance.ShowPage("DroneTutorial", Global.DroneTutorial);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("action", "buttonpressed");
		AdvancedLogger.LogEvent("game_drone", dictionary);
	}

	public void OnResetInceptorPressed()
	{
		IZSingleton<InceptorManagerv2>.Instance.ForgetDevice();
	}

	public void OnReconnectInceptorPressed()
	{
		// Tries to reconnect if either the stored device id or the stored name is non-empty; both
		// are passed through as stored.
		if (!string.IsNullOrEmpty(PlayerPrefs.GetString("currentInceptor")) || !string.IsNullOrEmpty(PlayerPrefs.GetString("currentInceptorName")))
		{
			// The attempt count is set on the shared BleConfig before connecting.
			BleConfig.connectionAttempts = 5;
			IZSingleton<InceptorManagerv2>.Instance.ConnectToLast(PlayerPrefs.GetString("currentInceptor"), PlayerPrefs.GetString("currentInceptorName"), delegate
			{
				// Success reuses the pairing handler, which turns the LED green and opens the
				// pairing success page. Failure does nothing.
				OnPairingSuccess(null, null);
			}, delegate
			{
			});
		}
	}

	public void OnQuickMatchButtonPressed()
	{
		if (!isPressedOnce)
		{
			Debug.Log("GlobalGameManager.player.hasInceptor" + GlobalGameManager.player.hasInceptor);
			Debug.Log("InceptorManagerv2.Instance.IsInceptorReady" + IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady);
			// An inceptor that is not ready starts a reconnect and leaves isPressedOnce clear, so
			// the player can press again.
			if (!IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady)
			{
				IZSingleton<UIVXNotificationHandler>.Instance.ShowNotification("waitingforinceptor", "Connecting Inceptor", IconNotification.None, 3f);
				IZSingleton<InceptorConfigManager>.Instance.Reconnect();
				batteryManager.inceptorRegisteredSetup();
				return;
			}
			// A battery level from 1 to 60 blocks the match without any message. A level of 0
			// passes this check.
			if (BatteryManager.batteryLevelValue > 0 && BatteryManager.batteryLevelValue <= 60)
			{
				return;
			}
			isPressedOnce = true;
			IZSingleton<UIVXNotificationHandler>.Instance.HideNotification("GPSConnection");
			IZSingleton<PageManager>.Instance.ShowPage("QuickMatchPage");
		}
	}

	public void OnHeadshotGamePressed()
	{
		if (!isPressedOnce)
		{
			isPressedOnce = true;
			IZSingleton<PageManager>.Instance.ShowPage("HeadshotTutorialPage", Global.HeadshotTutorial);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("action", "buttonpressed");
			AdvancedLogger.LogEvent("game_headshot", dictionary);
		}
	}

	public void OnDroneGamePressed()
	{
		if (!isPressedOnce)
		{
			isPressedOnce = true;
			IZSingleton<PageManager>.Instance.ShowPage("DroneTutorial", Global.DroneTutorial);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("action", "buttonpressed");
			AdvancedLogger.LogEvent("game_drone", dictionary);
		}
	}

	public void OnChangeMailButtonPressed()
	{
		IZSingleton<PageManager>.Instance.ShowPage("ChangeMailPage");
	}

	public void OnCreateMatchButtonPressed()
	{
		// Anonymous players get the warning page. Every other player goes to the place selection,
		// and the not-ready case only adds debug logs.
		if (IZSingleton<Auth>.Instance.IsAnonymous)
		{
			IZSingleton<PageManager>.Instance.ShowPage("TacticalUserWarning");
		}
		else if (!IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady)
		{
			Debug.Log("GlobalGameManager.player.hasInceptor" + GlobalGameManager.player.hasInceptor);
			Debug.Log("InceptorManagerv2.Instance.IsInceptorReady" + IZSingleton<InceptorManagerv2>.Instance.IsInceptorReady);
			IZSingleton<PageManager>.Instance.ShowPage("IndoorOutdoorSelectionPage", Global.FPSMatchConfigurationSceneName);
		}
		else
		{
			IZSingleton<PageManager>.Instance.ShowPage("IndoorOutdoorSelectionPage", Global.FPSMatchConfigurationSceneName);
		}
	}

	public void OnProfilePressed()
	{
		// Requires a logged-in, non-anonymous player as well as the double-press guard.
		if (!isPressedOnce && !IZSingleton<Auth>.Instance.IsAnonymous && IZSingleton<Auth>.Instance.IsLogged)
		{
			isPressedOnce = true;
			IZSingleton<PageManager>.Instance.ShowPage("ProfilePage");
			StartCoroutine(ResetProfile());
		}
	}

	public IEnumerator ResetProfile()
	{
		// Only waits 0.5 s and changes nothing else.
		yield return new WaitForSeconds(0.5f);
	}

	public void OnFacebookButtonPressed()
	{
	}

	public void OnCommunityButtonPressed()
	{
	}

	private void OnPairingSuccess(object sender, EventArgs args)
	{
		Debug.Log("#BLE# on pairing success");
		IZSingleton<InceptorManagerv2>.Instance.SetLedColor("GREEN", delegate
		{
		});
		IZSingleton<PageManager>.Instance.ShowPage("PairingSuccessPage");
	}

	public void OnForumOpen()
	{
		Application.OpenURL("http://forum.game-community.example/");
	}

	public void OnChatOpen()
	{
		Application.OpenURL("https://discord.gg/INVITE_CODE");
	}
}
