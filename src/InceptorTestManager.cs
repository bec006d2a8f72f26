/*
 * Drives a test screen for a Bluetooth device through the BleManagerv2 and InceptorManagerv2
 * singletons. OnAwake prepares the UI and initializes Bluetooth, and only on success hooks the
 * disconnect and secured events. The secured handler subscribes to notifications, starts the color
 * cycler and starts battery polling. Notifications go through ShootReceived into dataHits and the
 * InceptorStats counters, and Update redraws that log every frame through the dropdown filters. A
 * hex keypad fills bytesToWrite two digits per field for Shoot and Config, while the NewUI
 * variants send the config and shootConfig arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InceptorTestManager : IZSingleton<InceptorTestManager>
{
    public Text status;
    public Text dataHitsLogger;
    public Text debugLogger;
    public Text batteryLevelText;
    public Text batteryStartLevel;
    public Text batteryEndLevel;
    public blip hitNotified;
    public blip sghNotified;

    public GameObject confidPanel;

    public Transform keys;

    /// <summary>
    /// True when the next keypad press starts a new byte field, false when it completes one.
    /// </summary>
    private bool firstHex = true;

    public Text[] bytesToWrite;
    /// <summary>
    /// The field currently being written; it wraps back to 0 after the last field.
    /// </summary>
    private int bytesToWriteIndex = 0;

    /// <summary>
    /// A serialized inspector array replaces this six-slot default. InitFilters gives options to
    /// indices 0 to 7 and leaves any higher index with none. Update checks filter i against byte i
    /// of each hit, so hits need at least as many bytes as there are filters.
    /// </summary>
    public Dropdown[] filters = new Dropdown[6];

    /// <summary>
    /// Hits are keyed by Time.time on arrival. Two notifications in one frame share that time, so
    /// the later one is stored under the next larger float key.
    /// </summary>
    private Dictionary<float, byte[]> dataHits = new Dictionary<float, byte[]>();


    public Dropdown colorSelecter;

    /// <summary>
    /// Kept so the polling loop can be stopped before a new one starts and during cleanup.
    /// </summary>
    Coroutine batteryLevelRoutine;
    private bool connectedToInceptor;
    private bool isConfigurated = false;
    private bool isPlayMode = false;

    /// <summary>
    /// ConfigNewUI sends the first five bytes, and ShootReceived compares hit bytes with config[0].
    /// shootConfig needs at least four bytes for ShootNewUI.
    /// </summary>
    public byte[] config;
    public byte[] shootConfig;

    public GameObject connectionSpinner;
    public GameObject anticheatSpinner;

    public Text configurationActive;

    public bool connectingToInceptor;


    /// <summary>
    /// Set by Connect and cleared by CleanUp. While it is true, Update adds each frame's delta time
    /// to InceptorStats.runningTestTimer.
    /// </summary>
    private bool testIsRunning = false;

    public GameObject hiiiiit;

    public override void OnAwake()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        InitFilters();

        // Any exception from InitKeys, such as a key with no Button or Text, is swallowed. Keys
        // after the failing one then stay unwired and unlabeled.
        try
        {
            InitKeys();
        }
        catch (Exception)
        {

        }

        // The event handlers are attached only in the success callback. If initialization fails,
        // disconnect and secured events are never handled here and no notifications reach
        // ShootReceived.
        IZSingleton<BleManagerv2>.Instance.Init(() =>
        {
            status.text = "initialization success";
            DebugLog(status.text);
            DebugLog("registered inceptor iD is " + PlayerPrefs.GetString("currentInceptor"));
            IZSingleton<InceptorManagerv2>.Instance.InceptorDisconnected += OnInceptorDisconnected;
            IZSingleton<InceptorManagerv2>.Instance.InceptorSecured += OnInceptorSecured;
        }, (error) =>
        {
            status.text = "initialization failure " + error;
        });
    }


    /// <summary>
    /// Each dropdown gets "-1" as option 0, followed by 0..max-1, so option index k stands for
    /// value k - 1. For filter 3 the options are -1, 0, 1, 2, 3, and picking "2" sets its value to
    /// 3.
    /// </summary>
    private void InitFilters()
    {

        for (int i = 0; i < filters.Length; i++)
        {
            List<string> filterOptions = new List<string>();
            switch (i)
            {
                case 0:
                    FillList(filterOptions, 64);
                    break;
                case 1:
                    FillList(filterOptions, 64);
                    break;
                case 2:
                    FillList(filterOptions, 8);
                    break;
                case 3:
                    FillList(filterOptions, 4);
                    break;
                case 4:
                    FillList(filterOptions, 2);
                    break;
                case 5:
                    FillList(filterOptions, 64);
                    break;
                case 6:
                    FillList(filterOptions, 256);
                    break;
                case 7:
                    FillList(filterOptions, 64);
                    break;
            }

            filters[i].ClearOptions();
            filters[i].AddOptions(filterOptions);
        }
    }

    /// <summary>
    /// Labels each child of keys with its position in hex, 0..F for sixteen keys. The click
    /// listener reads that label back at click time and parses it as base 16, so the label decides
    /// the digit sent to AddByte.
    /// </summary>
    private void InitKeys()
    {
        int i = 0;
        foreach (Transform t in keys)
        {

            t.GetComponent<Button>().onClick.AddListener(() =>
            {
                int type = Convert.ToInt32(t.GetComponentInChildren<Text>().text, 16);
                AddByte(type);
            });

            t.GetComponentInChildren<Text>().text = i.ToString("X");
            i++;
        }
    }

    /// <summary>
    /// Two presses make one byte field. The first clears the field and writes one hex digit, and
    /// the second appends another digit and advances the index. Pressing A then 3 leaves "A3" in
    /// the current field and moves to the next, wrapping to 0 after the last.
    /// </summary>
    public void AddByte(int i)
    {
        if (firstHex)
        {
            bytesToWrite[bytesToWriteIndex].text = string.Empty;
        }
        bytesToWrite[bytesToWriteIndex].text += i.ToString("X");

        if (!firstHex)
        {
            bytesToWriteIndex = (bytesToWriteIndex + 1) % bytesToWrite.Length;
        }

        firstHex = !firstHex;
    }

    public void ClearBytes()
    {
        foreach (Text t in bytesToWrite)
        {
            t.text = string.Empty;
        }
        bytesToWriteIndex = 0;
        firstHex = true;
    }

    private void FillList(List<string> list, int max)
    {
        list.Add("-1");
        for (int i = 0; i < max; i++)
        {
            list.Add(i + "");
        }
    }

    /// <summary>
    /// Rebuilds the whole hit log text every frame from all stored hits. It uses the dictionary's
    /// enumeration order, which .NET does not promise to match arrival order.
    /// </summary>
    private void Update()
    {
        if (testIsRunning)
        {
            InceptorStats.runningTestTimer += Time.deltaTime;
        }
        
        dataHitsLogger.text = string.Empty;
        foreach (float f in dataHits.Keys)
        {
            bool skip = false;
            byte[] value;
            dataHits.TryGetValue(f, out value);
            for (int i = 0; i < filters.Length; i++)
            {
                // The dropdown value minus one is the filter value: -1 lets any byte pass,
                // otherwise byte i must match it. Filter 0 at option 5 keeps only hits whose byte
                // 0 is 4.
                if (filters[i].value - 1 != -1 && filters[i].value - 1 != value[i])
                {
                    skip = true;
                    break;
                }
            }

            if (skip)
            {
                continue;
            }

            dataHitsLogger.text += f + "-> " + value[0] + "  " + value[1] + "  " + value[2] + "  " + value[3] + "  " + value[4] + "  " + value[5] + "  " + value[6] + "  " + value[7] + "  \n";
        }

        // When hits exist but every one is filtered out, the text stays empty instead of showing
        // this message.
        if (dataHits.Count == 0)
        {
            dataHitsLogger.text = "no data hits";
        }
    }

    /// <summary>
    /// Resets InceptorStats and starts the test timer. The saved id is only logged, and the
    /// connection always goes through ConnectToNearest.
    /// </summary>
    public void Connect()
    {
        InceptorStats.reset();
        testIsRunning = true;
        var lastID = PlayerPrefs.GetString("currentInceptor");
        var lastName = PlayerPrefs.GetString("currentInceptorName");
        Debug.Log("[Inceptor] SmartConnect. currentInceptor = " + lastID);
        DebugLog("SmartConnect Inceptor " + lastID);
        ConnectToNearest();
    }

    private void DebugLog(string s)
    {
        debugLogger.text += Time.realtimeSinceStartup + " | " + s + "\n";
    }

    public void ConnectToNearest()
    {
        connectingToInceptor = true;

        if (connectionSpinner != null)
        {
            connectionSpinner.SetActive(true);
        }

        status.text = "connecting";
        DebugLog("connecting");
        // A shared static written just before the request. ConnectToLast writes 5, so the value
        // left over depends on which path ran last.
        BleConfig.connectionAttempts = 10;
        IZSingleton<InceptorManagerv2>.Instance.ConnectToNearest(() =>
        {
            Debug.Log("inceptor connected " + BleManagerv2.deviceId);
            status.text = "inceptor connected " + BleManagerv2.deviceId;
            DebugLog("inceptor connected " + BleManagerv2.deviceId);

            if (connectionSpinner != null)
            {
                connectionSpinner.SetActive(false);
            }
            connectingToInceptor = false;
        }, (error) =>
        {
            connectingToInceptor = false;

            if (connectionSpinner != null)
            {
                connectionSpinner.SetActive(false);
            }

            status.text = "connection failure: " + error;
            DebugLog("connection failure: " + error);
        });
    }

    public void ConnectToLast(string id, string name)
    {
        connectingToInceptor = true;

        if (connectionSpinner != null)
        {
            connectionSpinner.SetActive(true);
        }
        status.text = "connecting to: " + id;
        DebugLog("connecting to: " + id);
        BleConfig.connectionAttempts = 5;
        IZSingleton<InceptorManagerv2>.Instance.ConnectToLast(id, name, () =>
        {
            status.text = "Inceptor Connected  " + BleManagerv2.deviceId;
            DebugLog("Inceptor Connected  " + BleManagerv2.deviceId);
            connectingToInceptor = false;
            if (connectionSpinner != null)
            {
                connectionSpinner.SetActive(false);
            }
        }, (error) =>
        {
            status.text = "connection failure: " + error;
            DebugLog("connection failure: " + error);
            connectingToInceptor = false;
            if (connectionSpinner != null)
            {
                connectionSpinner.SetActive(false);
            }
        });
    }

    public void Disconnect()
    {
        IZSingleton<InceptorManagerv2>.Instance.Disconnect();
        DebugLog("inceptor has been disconnected");
        CleanUp();
    }

    public void ForgetDevice()
    {
        status.text = "Device Cleared";
        DebugLog("Device Cleared");
        IZSingleton<InceptorManagerv2>.Instance.ForgetDevice();
    }


    private void Subscribe()
    {
        IZSingleton<InceptorManagerv2>.Instance.Suscribe((string id, string service, string characteristic, byte[] data) =>
        {
            ShootReceived(data);
        });
    }

    public void ReadColor()
    {
        IZSingleton<BleManagerv2>.Instance.ReadCharacteristic(BleCharacteristics.ServiceUUID, BleCharacteristics.LED, (id, service, charac, data) =>
        {
            // Byte values are appended with no separator, so 99, 0, 4 reads as 9904. The data must
            // hold at least eight bytes.
            status.text = "Color read:  " + data[0] + data[1] + data[2] + data[3] + data[4] + data[5] + data[6] + data[7];
            DebugLog(status.text);
        });
    }

    public void Shoot()
    {
        byte[] bytesToSend = new byte[4];
        for (int i = 0; i < 4; i++)
        {
            // Each of the first four fields must hold hex text; an empty field makes int.Parse
            // throw, and nothing is sent. A value above FF keeps only its low byte after the cast.
            bytesToSend[i] = (byte)int.Parse(bytesToWrite[i].text, System.Globalization.NumberStyles.HexNumber);
        }

        IZSingleton<InceptorManagerv2>.Instance.Shoot(bytesToSend[0], bytesToSend[1], bytesToSend[2], bytesToSend[3],
            () =>
            {
                status.text = "shooting; " + bytesToSend[0] + "  " + bytesToSend[1] + "  " + bytesToSend[2] + "   " + bytesToSend[3];
                DebugLog(status.text);
            });
    }

    public void ShootNewUI()
    {
        // Requested is counted before the call and sent only in the callback, so the gap between
        // them is the number of shots with no completion reported.
        InceptorStats.IRshootsRequested++;
        IZSingleton<InceptorManagerv2>.Instance.Shoot(shootConfig[0], shootConfig[1], shootConfig[2], shootConfig[3],
            () =>
            {
                InceptorStats.IRshootsSent++;
                status.text = "shooting; " + shootConfig[0] + "  " + shootConfig[1] + "  " + shootConfig[2] + "   " + shootConfig[3];
                DebugLog(status.text);
            });
    }

    public void ShootReceived(byte[] hit)
    {
        // A yellow blip marks every notification. Only those with a nonzero first byte get the
        // second blip and count as valid.
        hitNotified.Blip(Color.yellow);

        /*
         * Counters
         */

        InceptorStats.totalSgzNotificationReceived++;

        if (hit[0] != 0x00)
        {
            InceptorStats.validSgzNotificationReceived++;
            hitNotified.Blip();
        } else
        {
            // A notification with a zero first byte is counted in the total only and is never
            // logged.
            return;
        }
        

        Debug.Log("[blemanagerv2] hit notification received " + hit[0] + "  " + hit[1] + "  " + hit[2]);

        float hitTime = Time.time;
        while (dataHits.ContainsKey(hitTime))
        {
            // Time.time can repeat within a frame. The float's bits are read as an int,
            // incremented and read back, giving the next larger float, so a taken 2.5 becomes
            // 2.5000002. This holds for the non-negative values Time.time returns.
            hitTime = BitConverter.ToSingle(BitConverter.GetBytes(BitConverter.ToInt32(BitConverter.GetBytes(hitTime), 0) + 1), 0);
        }
        dataHits.Add(hitTime, hit);

        // Equal first and second bytes mark the anti-cheat hit. The object is only switched on
        // here.
        if (hit[0] == hit[1] && hit[0] != 0x00)
        {
            Debug.Log("[BleManagerv2] AntiCheat Hit recieved");
            DebugLog("[BleManagerv2] AntiCheat Hit recieved");
            hiiiiit.SetActive(true);
        }


        // confirmation
        if (hit[0] == config[0])
        {
            // Counted when byte 0 matches config[0]. The check below uses byte 1, so one hit can
            // raise both counters.
            InceptorStats.shootsConfirmed++;
        }

        if (hit[1] == config[0])
        {
            InceptorStats.IRshootsReceived++;
        }
    }

    public void CheckForAntiCheat()
    {
        // The returned flag decides whether the UI shows started or stopped. Bytes 0 and 1 of
        // shootConfig are passed.
        bool started = IZSingleton<InceptorManagerv2>.Instance.CheckForCheating(shootConfig[0], shootConfig[1]);

        if (started)
        {
            status.text = "AntiCheat Mode Started";
            anticheatSpinner.SetActive(true);
        }
        else
        {
            status.text = "AntiCheat Mode Stop";
            anticheatSpinner.SetActive(false);
        }

        DebugLog(status.text);
    }




    public void Play()
    {
        IZSingleton<InceptorManagerv2>.Instance.Play(() =>
        {
            var message = "Play mode entered";
            Debug.Log(message);
            status.text = message;
            DebugLog(status.text);
        });
    }

    /// <summary>
    /// True enters play mode and false ends it. Unlike Play(), this overload leaves the status text
    /// unchanged.
    /// </summary>
    public void Play(bool value)
    {
        if (value)
        {
            IZSingleton<InceptorManagerv2>.Instance.Play(() =>
            {
                var message = "play mode start";
                Debug.Log(message);
                DebugLog(message);
            });
        }
        else
        {
            IZSingleton<InceptorManagerv2>.Instance.PlayEnd(() =>
            {
                var message = "play mode end";
                Debug.Log(message);
                DebugLog(message);
            });
        }
    }

    public void Config()
    {
        byte[] bytesToApply = new byte[5];
        for (int i = 0; i < 5; i++)
        {
            // Same hex parsing as Shoot, over five fields.
            bytesToApply[i] = (byte)int.Parse(bytesToWrite[i].text, System.Globalization.NumberStyles.HexNumber);
        }

        IZSingleton<InceptorManagerv2>.Instance.Config(bytesToApply[0], bytesToApply[1], bytesToApply[2], bytesToApply[3], bytesToApply[4],
            () =>
            {
                Debug.Log("Config done");
                DebugLog("Config done");
            });
    }

    public void ConfigNewUI()
    {
        IZSingleton<InceptorManagerv2>.Instance.Config(config[0], config[1], config[2], config[3], config[4],
            () =>
            {
                isConfigurated = true;
                Debug.Log("Config done");
                DebugLog("Config done");
                // Shown as decimal values joined by colons, for example 1:2:3:4:5.
                configurationActive.text = config[0] + ":" + config[1] + ":" + config[2] + ":" + config[3] + ":" +
                                             config[4];
                configurationActive.gameObject.SetActive(true);
            });
    }

    public void ConfigTable()
    {
        confidPanel.SetActive(!confidPanel.active);
    }

    public void ChangeLedColor()
    {
        // Stops the cycler started in OnInceptorSecured before the chosen color is written. The
        // dropdown caption text is passed as the color name.
        IZSingleton<InceptorConfigManager>.Instance.stopColorCycler();
        Debug.Log(colorSelecter.captionText.text);

        IZSingleton<InceptorManagerv2>.Instance.SetLedColor(colorSelecter.captionText.text, () =>
        {
            status.text = "color setted";
        });
    }

    private void OnInceptorDisconnected(object sender, EventArgs e)
    {
        DebugLog("inceptor disconnection");
        status.text = "inceptor disconnection";
        CleanUp();
    }

    private void OnInceptorSecured(object sender, EventArgs e)
    {
        status.text = "Inceptor Connected and Secured: " + BleManagerv2.deviceId;
        DebugLog("Inceptor Connected and Secured: " + BleManagerv2.deviceId);

        IZSingleton<InceptorManagerv2>.Instance.Suscribe((string id, string service, string characteristic, byte[] data) =>
        {
            ShootReceived(data);
        });

        DebugLog("Inceptor subscribe to notification");

        IZSingleton<InceptorConfigManager>.Instance.startColorCycler(1f);

        DebugLog("Inceptor starting color cycler");

        // Stopping the previous loop first keeps repeated secured events from stacking several
        // pollers.
        if (batteryLevelRoutine != null)
        {
            StopCoroutine(batteryLevelRoutine);
        }

        batteryLevelRoutine = StartCoroutine(ReadBatteryLevels(10f));
    }

    /// <summary>
    /// Runs until stopped, sending one read request every waitTime seconds without waiting for the
    /// reply. batterybuffer keeps the highest level seen and stores it as startingBattery, while
    /// endBattery takes the latest: reads of 80, 82, 79 give 82 and 79.
    /// </summary>
    IEnumerator ReadBatteryLevels(float waitTime)
    {
        int batterybuffer = 0;

        DebugLog("starting reading Battery level");

        while (true)
        {
            IZSingleton<InceptorManagerv2>.Instance.ReadBatteryLevel((batteryLevel) =>
            {
                if (batterybuffer < batteryLevel)
                { batterybuffer = batteryLevel; }

                Debug.Log("Battery: " + batterybuffer + "% -> " + batteryLevel + "%");
                // D3 pads to three digits, so 7 shows as 007.
                batteryLevelText.text = "Battery: " + batteryLevel.ToString("D3") + "%";

                InceptorStats.startingBattery = batterybuffer;
                InceptorStats.endBattery = batteryLevel;
            });
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Leaves dataHits and InceptorStats as they are; Connect resets the stats on the next run.
    /// </summary>
    private void CleanUp()
    {
        isConfigurated = false;
        testIsRunning = false;
        batteryLevelText.text = "Battery: ??";
        if (batteryLevelRoutine != null)
        {
            StopCoroutine(batteryLevelRoutine);
        }
        IZSingleton<InceptorConfigManager>.Instance.stopColorCycler();
        configurationActive.gameObject.SetActive(false);
    }
}
