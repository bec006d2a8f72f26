/*
 * Wraps a Bluetooth LE device behind game-level calls. Each command packs a small byte array and
 * writes it to one characteristic through BleManagerv2, which calls the caller's success action
 * when the write completes. The connection helpers retry against the shared
 * BleConfig.connectionAttempts counter. On success they subscribe to BleManagerv2's disconnect and
 * secured events, which are raised again here as InceptorDisconnected and InceptorSecured. Hit
 * notifications come back through OnHit to OnHitInceptor, reads toggle the static
 * canReadCharacteristic flag around each request, and coroutines blink the LED or fire repeated
 * shots for the cheating check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class InceptorManagerv2 : IZSingleton<InceptorManagerv2>
{
    /// <summary>
    /// Cleared when a battery or serial read starts and set again in that read's callback.
    /// </summary>
    public static bool canReadCharacteristic = true;
    /// <summary>
    /// Last configuration sent; every Config call rebuilds it, and SetInceptorConfigData and
    /// ResetInceptorConfigData read it back.
    /// </summary>
    InceptorConfigData configData;
    /// <summary>
    /// Handle of the cheating-check coroutine, kept so that CheckForCheating and
    /// StopCheckForCheating can stop it.
    /// </summary>
    IEnumerator AntiCheatCoroutine;

    public int cheatHits = 0;

    #region Properties
    public InceptorConfigData ConfigData { get { return configData; } }
    #endregion

    #region Handlers
    public delegate void InceptorEvent(object sender, EventArgs e);
    public event InceptorEvent ConnectEvent;
    public event InceptorEvent FailConnectEvent;
    public event InceptorEvent DisconnectEvent;
    public event BleManagerv2.ConnectionEvent InceptorDisconnected;
    public event BleManagerv2.ConnectionEvent InceptorSecured;

    #endregion

    #region Actions

    public Action<string, string, string, byte[]> OnHitInceptor;
    public Action<byte[]> OnCheatHitInceptor;

    #endregion

    #region Methods

    public void Config(Action success)
    {
        // Without a stored configuration nothing is written and success is never called.
        if (configData == null)
        {
            return;
        }
        else
        {
            // Values are cast without clamping, so unlike the other overload a value above 255
            // keeps only its low eight bits; 300 becomes 44.
            byte[] config = new byte[5];
            config[0] = (byte)configData.PlayerId;
            config[1] = (byte)configData.GameId;
            config[2] = (byte)configData.TeamId;
            config[3] = (byte)configData.DeathCount;
            config[4] = (byte)configData.Life;

            // The constructor takes life before death count, hence indices 4 and then 3.
            configData = new InceptorConfigData(config[0], config[1], config[2], config[4], config[3]);

            IZSingleton<BleManagerv2>.Instance.WriteCharacteristic
            (config, BleCharacteristics.CONFIG,
            () =>
            {
                success();
            }
            );
        }
    }

    public void Config(int playerId, int gameId, int teamId, int deathCount, int life, Action success)
    {
        byte[] config = new byte[5];
        // Each field is clamped before packing: game 0 to 63, team 0 to 1, death count 0 to 15,
        // player and life 0 to 255. A death count of 20 is sent as 15.
        config[0] = (byte)Mathf.Clamp(playerId, 0, 255);
        config[1] = (byte)Mathf.Clamp(gameId, 0, 63);
        config[2] = (byte)Mathf.Clamp(teamId, 0, 1);
        config[3] = (byte)Mathf.Clamp(deathCount, 0, 15);
        config[4] = (byte)Mathf.Clamp(life, 0, 255);

        configData = new InceptorConfigData(config[0], config[1], config[2], config[4], config[3]);

        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic
        (config, BleCharacteristics.CONFIG,
        () =>
        {
            success();
        }
        );
    }

    public void Play(Action success)
    {
        // Play writes 0x01 to the PLAY characteristic, and PlayEnd writes 0x00 to the same one.
        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic(new Byte[] { 0x01 }, BleCharacteristics.PLAY,
            () =>
            {
                success();
            }
        );
    }

    public void PlayEnd(Action success)
    {
        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic(new Byte[] { 0x00 }, BleCharacteristics.PLAY,
            () =>
            {
                success();
            }
        );
    }

    public void ConnectToNearest(Action success, Action<string> failure)
    {
        IZSingleton<BleManagerv2>.Instance.ScanAndConnect(BleCharacteristics.ScanTime,
            () =>
            {
                // Handlers are attached only after a successful connection; Disconnect or
                // OnInceptorDisconnected detaches them.
                IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected += OnInceptorDisconnected;
                IZSingleton<BleManagerv2>.Instance.BleDeviceSecured += OnInceptorSecured;

                success();
            }, (s) =>
            {
                // Each failed scan spends one shared attempt and retries recursively. With three
                // attempts left, failures take the counter to 2, 1 and then 0, where failure is
                // reported after three scans.
                BleConfig.connectionAttempts--;
                if (BleConfig.connectionAttempts > 0)
                {
                    ConnectToNearest(success, failure);
                }
                else
                {
                    failure("Attempts Limit reached");
                }
            });
    }

    public void ConnectToLast(string inceptorId, string name, Action success, Action<string> failure)
    {
        IZSingleton<BleManagerv2>.Instance.RetrieveKnownDevices(1.0f, inceptorId, name, () =>
        {
            // A successful retrieval spends one attempt and connects to the known device. A failed
            // connect restarts the whole ConnectToLast, so retries continue until the attempts run
            // out.
            BleConfig.connectionAttempts--;
            if (BleConfig.connectionAttempts > 0)
            {
                IZSingleton<BleManagerv2>.Instance.ConnectToLast(true, inceptorId, name,
                    () =>
                    {
                        IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected += OnInceptorDisconnected;
                        IZSingleton<BleManagerv2>.Instance.BleDeviceSecured += OnInceptorSecured;

                        success();
                    }, (error) =>
                    {
                        ConnectToLast(inceptorId, name, success, failure);
                    });
            }
            else
            {
                failure("Attempts Limit reached");
            }
        }, (error) => {

            // ForgetDevice calls Disconnect, which zeroes connectionAttempts. The count is saved
            // and restored so the fallback ConnectToNearest still has attempts left.
            var attempts = BleConfig.connectionAttempts;
            ForgetDevice();
            BleConfig.connectionAttempts = attempts;

            ConnectToNearest(success, failure);
        }
        );
    }

    public void ReconnectToLast(string inceptorId, string name, Action success, Action<string> failure)
    {
        // A single connect with no attempt counting and no event subscription; the callbacks go
        // straight to BleManagerv2.
        IZSingleton<BleManagerv2>.Instance.ConnectToLast(true, inceptorId, name, success, failure);
    }

    public void Disconnect()
    {
        // Zeroing the counter ends retry chains: their next failure decrements below one and
        // reports failure.
        BleConfig.connectionAttempts = 0;
        IZSingleton<BleManagerv2>.Instance.Disconnect();
        IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected -= OnInceptorDisconnected;
        IZSingleton<BleManagerv2>.Instance.BleDeviceSecured -= OnInceptorSecured;
    }

    public void ForgetDevice()
    {
        Disconnect();

        // The stored ID is read before the PlayerPrefs keys are cleared, so the bond that gets
        // removed is the one for the current device.
        String deviceId = PlayerPrefs.GetString("currentInceptor");
        IZSingleton<BleManagerv2>.Instance.RemoveBondedDevice(deviceId);

        PlayerPrefs.SetString("currentInceptor", String.Empty);
        PlayerPrefs.SetString("currentInceptorName", String.Empty);
    }

    public void SetInceptorConfigData(int deathCount, int life)
    {
        Config(configData.PlayerId, configData.GameId, configData.TeamId, deathCount, life, () => { });
    }

    public void ResetInceptorConfigData(int deathCount, int life)
    {
        // A zero in either argument makes the call send the current death count and life again
        // instead of the new pair.
        if (deathCount == 0 || life == 0)
            Config(configData.PlayerId, configData.GameId, configData.TeamId, configData.DeathCount, configData.Life, () => { });
        else
            Config(configData.PlayerId, configData.GameId, configData.TeamId, deathCount, life, () => { });
    }

    public void Shoot(int IRLed, int intensity, int damage, int property, Action success)
    {
        // Four bytes, each clamped to 0 to 255: IR LED, intensity, damage and property.
        byte[] shoot = new byte[4];
        shoot[0] = (byte)Mathf.Clamp(IRLed, 0, 255);
        shoot[1] = (byte)Mathf.Clamp(intensity, 0, 255);
        shoot[2] = (byte)Mathf.Clamp(damage, 0, 255);
        shoot[3] = (byte)Mathf.Clamp(property, 0, 255);

        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic(shoot, BleCharacteristics.SHOOT,
            success
        );
    }

    public void SetLedColor(String ColorOfLed, Action success)
    {
        // The string must be a key of BleCharacteristics.ColorList; its value is cast to byte[]
        // and written as it is.
        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic((byte[])BleCharacteristics.ColorList[ColorOfLed], BleCharacteristics.LED, success);
    }

    public void SetLedColor(int ledcolor, Action success)
    {
        // RED and OFF are excluded, so the index picks among the remaining colors and wraps
        // around. With six left, 8 % 6 gives 2, the third key.
        List<string> ledColors = BleCharacteristics.ColorList.Keys.ToList();
        ledColors.Remove("RED");
        ledColors.Remove("OFF");

        ledcolor = ledcolor % ledColors.Count;

        string colorDatakey = ledColors.ElementAt(ledcolor);
        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic((byte[])BleCharacteristics.ColorList[colorDatakey], BleCharacteristics.LED, success);
    }

    public void BlinkLed(string color, float blinkTime, float intervalTime)
    {
        StartCoroutine(SwitchColor(color, blinkTime, intervalTime));
    }

    IEnumerator SwitchColor(string color, float switchTime, float interval)
    {
        // The on/off interval must be shorter than the total time; otherwise nothing blinks.
        if (switchTime <= interval)
        {
            Debug.Log("Switch time is lower than the interval time. Please check");
            yield break;
        }

        var time = 0f;
        // Each pass is one interval, half on and half off. A switchTime of 3 with an interval of 1
        // runs passes at times 0, 1 and 2, giving three blinks, and leaves the LED off.
        while (time < switchTime)
        {
            SetLedColor(color, () => { });
            yield return new WaitForSeconds(interval / 2);
            SetLedColor("OFF", () => { });
            yield return new WaitForSeconds(interval / 2);
            time += interval;
        }
    }

    public void SetFriedFire(bool friendFire, Action success)
    {
        byte[] friendly = new byte[1];
        friendly[0] = friendFire ? (Byte)0x01 : (Byte)0x00;

        IZSingleton<BleManagerv2>.Instance.WriteCharacteristic(friendly, BleCharacteristics.FRIENDFIRE,
            success
        );
    }

    public void Suscribe(Action<string, string, string, byte[]> success)
    {
        // The caller's callback receives hit notifications directly; the parameterless overload
        // routes them through OnHit to OnHitInceptor instead.
        IZSingleton<BleManagerv2>.Instance.SubscribeToNotification(BleCharacteristics.ServiceUUID, BleCharacteristics.HIT, success);
    }
    public void Suscribe()
    {
        Debug.Log("mi iscrivo alla notifica HIT");
        IZSingleton<BleManagerv2>.Instance.SubscribeToNotification(BleCharacteristics.ServiceUUID, BleCharacteristics.HIT, OnHit);
    }

    public bool IsInceptorReady
    {
        get
        {
            // Needs both a live connection and pairing in BleManagerv2.
            return (IZSingleton<BleManagerv2>.Instance.isConnected && IZSingleton<BleManagerv2>.Instance.isPaired);
        }
    }

    #endregion

    #region Events

    void OnHit(string peripheralId, string service, string characteristic, byte[] data)
    {
        // The notification is forwarded only when something is assigned to OnHitInceptor;
        // otherwise it is dropped.
        if (OnHitInceptor != null) OnHitInceptor(peripheralId, service, characteristic, data);
    }

    private void OnInceptorDisconnected(object sender, EventArgs e)
    {
        Debug.Log("[InceptorManagerV2] OnInceptorDisconnected");
        if (InceptorDisconnected != null)
        {
            InceptorDisconnected(this, EventArgs.Empty);
        }
        // Both handlers are detached after one disconnect, so a later connect must attach them
        // again, as the connect success callbacks do.
        IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected -= OnInceptorDisconnected;
        IZSingleton<BleManagerv2>.Instance.BleDeviceSecured -= OnInceptorSecured;
    }

    private void OnInceptorSecured(object sender, EventArgs e)
    {
        Debug.Log("[InceptorManagerV2] OnInceptorSecured");
        if (InceptorSecured != null)
        {
            InceptorSecured(this, EventArgs.Empty);
        }
    }

    #endregion

    #region Read Methods
    public void ReadBatteryLevel(Action<int> success)
    {
        canReadCharacteristic = false;
        IZSingleton<BleManagerv2>.Instance.ReadCharacteristic(BleCharacteristics.BatteryService, BleCharacteristics.BATTERY_LEVEL, (s1, s2, s3, data) =>
        {
            // Only a single-byte payload is passed on as the level. Any other length skips success
            // but still sets the flag back.
            if (data.Length == 1)
            {
                int b = data[0];
                if (success != null)
                {
                    success(b);
                }
            }
            canReadCharacteristic = true;
        }
        );
    }

    public void ReadSerial(Action<string> success)
    {
        canReadCharacteristic = false;
        IZSingleton<BleManagerv2>.Instance.ReadCharacteristic(BleCharacteristics.DeviceInformation, BleCharacteristics.SERIAL_NUMBER, (s1, s2, s3, data) =>
        {
            if (data != null)
            {
                // Decoded as UTF-8 with trailing NUL padding stripped.
                string serial = Encoding.UTF8.GetString(data).TrimEnd('\0');
                if (success != null) success(serial);
            }
            canReadCharacteristic = true;
        });
    }

    public void PrintByteArray(byte[] bytes)
    {
        // Logs the bytes as a C# array literal; bytes 1 and 2 give "new byte[] { 1, 2, }".
        var sb = "new byte[] { ";
        foreach (var b in bytes)
        {
            sb += b + ", ";
        }
        sb += "}";
        Debug.Log("read serial array ->" + sb);
    }
    #endregion

    #region ananici heat coroutine

    public bool CheckForCheating(int IRLed, int intensity)
    {
        // Works as a toggle. A running check is stopped and false is returned; otherwise
        // CheatingCheckLoop starts and true is returned.
        bool isAntiCheatCoRunning = false;

        try
        {
            if (AntiCheatCoroutine != null)
            {
                StopCoroutine(AntiCheatCoroutine);
                AntiCheatCoroutine = null;
                isAntiCheatCoRunning = true;
            }
        }
        catch (Exception)
        {
        }

        if (!isAntiCheatCoRunning)
        {
            AntiCheatCoroutine = CheatingCheckLoop(IRLed, intensity);
            StartCoroutine(AntiCheatCoroutine);
        }

        return !isAntiCheatCoRunning;
    }

    public void StopCheckForCheating()
    {
        if (AntiCheatCoroutine != null)
        {
            StopCoroutine(AntiCheatCoroutine);
        }
    }

    IEnumerator CheatingCheck(int IRLed, int intensity)
    {
        while (true)
        {
            Debug.Log("[BleManagerv2] CheatBlock test started");
            //shootingAntiCheat
            int cheatingShootChecks = BleCharacteristics.CheatingChecks;
            while (cheatingShootChecks > 0)
            {
                Debug.Log("[BleManagerv2] Shooting Anticheat... #" + (BleCharacteristics.CheatingChecks - cheatingShootChecks));
                cheatingShootChecks--;

                //shoot IR led
                Shoot(IRLed, intensity, 5, 2, () => { });
                yield return new WaitForSeconds(BleCharacteristics.CheatingInterval);
            }

            Debug.Log("[BleManagerv2] Anticheat block ended with Cheating = " + cheatHits);
            // Cheating is logged when cheatHits reaches 80 percent of CheatingChecks; with 10
            // checks, that means 8 hits or more.
            if (cheatHits >= BleCharacteristics.CheatingChecks * 0.8f)
            {
                Debug.Log("[BleManagerv2] you are CHEATING!!!!!");
            }
            //END - shootingAntiCheat

            cheatHits = 0;

            // cheatHits was reset just before this wait, so each block counts from zero.
            yield return new WaitForSeconds(BleCharacteristics.CheatingTime);
        }

    }
    IEnumerator CheatingCheckLoop(int IRLed, int intensity)
    {
        Debug.Log("[BleManagerv2] CheatBlockLoop test started");

        int i = 0;
        while (true)
        {
            Debug.Log("[BleManagerv2] Shooting Anticheat... #" + i);
            i++;

            // Fires a shot with damage 5 and property 2 every half second until it is stopped; no
            // hits are counted here.
            Shoot(IRLed, intensity, 5, 2, () => { });

            yield return new WaitForSeconds(0.5f);
        }
    }

    #endregion
}
