/*
 * Manages a single BLE peripheral through a platform bridge. Init creates the bridge, and most
 * other calls are refused until the bridge's startup callback sets isInitialized. ScanAndConnect
 * scans in rounds until a matching device appears, then connects to the one with the highest RSSI.
 * RetrieveKnownDevices instead asks the bridge for known peripherals by id. A connection that
 * drops before completing is retried a fixed number of times. Once services are discovered,
 * bonding and a write to the pairing characteristic mark the device paired and raise
 * BleDeviceSecured. The scanning, connection and pairing flags are shared by all the callbacks,
 * and Disconnect and the disconnect callback reset them.
 */
using startechplus.ble;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BleManagerv2 : IZSingleton<BleManagerv2>
{
    /// <summary>
    /// Chosen by platform in CreateBleBridge; every scan, connect, read, write and pairing request
    /// goes through it.
    /// </summary>
    startechplus.ble.IBleBridge BleBridge;
    startechplus.ble.BluetoothLeDevice bluetoothDevice;

    /// <summary>
    /// Set only in OnBleStartup, from the bridge's startup success callback; most public methods
    /// return early while it is false.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Blocks a second Init while one is pending, and is cleared on a startup error so that Init
    /// can be called again.
    /// </summary>
    private bool initializationStarted = false;
    /// <summary>
    /// True only during a scan window; OnDiscoverPeripheral and OnBleRssiUpdate ignore callbacks
    /// that arrive while it is false.
    /// </summary>
    private bool isScanning = false;

    public delegate void ConnectionEvent(object sender, EventArgs e);

    public BleDevice currentBLeDevice
    {
        get { return currentDevice; }
    }

    /// <summary>
    /// Needs a current device: currentDevice is null before the first connection and again after
    /// any disconnect callback.
    /// </summary>
    public static string deviceId
    {
        get { return IZSingleton<BleManagerv2>.Instance.currentDevice.GetPeripheralId(); }
    }
    public bool isConnected
    {
        get { return IZSingleton<BleManagerv2>.Instance.isCurrentDeviceConnected; }
    }
    public bool isPaired
    {
        get { return IZSingleton<BleManagerv2>.Instance.isCurrentDevicePaired; }
    }

    public event ConnectionEvent BleDeviceConnected;
    public event ConnectionEvent BleDeviceConnectionFailed;
    public event ConnectionEvent BleDeviceDisconnected;
    public event ConnectionEvent BleDeviceSecured;

    List<BleDevice> InceptorBondedList = new List<BleDevice>();
    /// <summary>
    /// Candidates from the current scan round or retrieval, one entry per peripheral id; it is
    /// cleared at the start of each round and of each retrieval.
    /// </summary>
    List<BleDevice> devicesList = new List<BleDevice>();

    /// <summary>
    /// Set only when the bridge reports a connection, and cleared by the disconnect callback;
    /// reads, writes and subscriptions target its peripheral id.
    /// </summary>
    BleDevice currentDevice;
    private bool isCurrentDeviceConnected = false;
    private bool isCurrentDevicePaired = false;
    /// <summary>
    /// Follows the adapter state strings in OnBleStateUpdate and stays false until a Powered On
    /// update arrives.
    /// </summary>
    public bool isBTOn = false;

    public void Init(Action success, Action<string> failure)
    {
        if (isInitialized || initializationStarted)
        {
            Debug.Log("[BleManagerV2] Sto uscendo" + isInitialized + initializationStarted);
            return;
        }
        Debug.Log("[BleManagerV2] ok");
        // Marked before the bridge is created, so a call that re-enters Init while startup is
        // pending returns at the guard above.
        initializationStarted = true;

        CreateBleBridge();

        // Startup reports asynchronously. On success, OnBleStartup sets isInitialized before the
        // pair subscriptions are made and success is called. On error, initializationStarted is
        // cleared so a later Init can try again.
        bluetoothDevice = BleBridge.Startup(true,
                    () =>
                    {
                        OnBleStartup();

                        BleBridge.SubscribePairActions(
                            OnPairedPeripheral,
                            OnUnpairedPeripheral
                            );

                        if (success != null)
                            success();
                    },
                    (error) =>
                    {
                        OnBleError(error);
                        initializationStarted = false;

                        if (failure != null)
                            failure(error);
                    },
                    OnBleStateUpdate,
                    OnBleRssiUpdate
            );

    }

    public void ScanAndConnect(float scanTime, Action success, Action<string> failure)
    {
        // In these cases neither success nor failure is called, so the caller gets no answer at
        // all.
        if (!isInitialized || isScanning || isCurrentDeviceConnected)
        {
            Debug.Log("[BleManagerV2] Aborting ScanAndConnect. isInitialized: " + isInitialized +
                " isScanning: " + isScanning + " isCurrentDeviceConnected: " + isCurrentDeviceConnected);
            return;
        }

        // Scan finishes only after a round finds at least one device, and ConnectToNearest then
        // picks among those candidates.
        StartCoroutine(Scan(scanTime, () =>
        {
            ConnectToNearest(success, failure);
        }, failure));

    }

    public void RetrieveKnownDevices(float retrieveTime, string inceptorId, string name, Action success, Action<string> failure)
    {
        if (!isInitialized || isScanning || isCurrentDeviceConnected)
        {
            Debug.Log("[BleManagerV2] Aborted RetrieveKnowDevices. isInitialized: " + isInitialized +
               " isScanning: " + isScanning + " isCurrentDeviceConnected: " + isCurrentDeviceConnected);
            return;
        }
        // Success here means the retrieved list contains inceptorId itself, not just any device
        // that passed the name filter.
        StartCoroutine(RetrieveListOfPeripheralsWithUUID(retrieveTime, inceptorId, () =>
        {
            success();
        }, (string error) =>
        {
            failure(error);
        }));

    }

    public void Disconnect()
    {
        if (!isInitialized) return;

        // The bridge is asked to disconnect only when a device is set, because deviceId reads it;
        // the flags below are reset either way.
        if (currentDevice != null)
        {
            BleBridge.DisconnectFromPeripheralWithIdentifier(deviceId);
        }

        isScanning = false;
        isCurrentDevicePaired = false;
        isCurrentDeviceConnected = false;
    }

    /// <summary>
    /// Pauses 0.2 s, asks the bridge to pair, then waits a fixed 1 s and calls success whatever the
    /// pairing outcome. The paired flag is changed only by the pair subscriptions and by the
    /// pairing write. This parameter hides the field of the same name.
    /// </summary>
    public IEnumerator BondDevice(BleDevice currentDevice, Action success)
    {
        if (!isInitialized) yield break;

        Debug.Log("[BleManagerV2] About to pair in background");

        yield return new WaitForSeconds(0.2f);
        if (currentDevice != null)
        {
            Debug.Log("[BleManagerV2] The current device for pair is : " + currentDevice.GetName() + " " + currentDevice.GetPeripheralId());
            BleBridge.PairToDevice(currentDevice.GetPeripheralId());
        }



        Debug.Log("[BleManagerV2] Waiting 1 sec to complete bonding");
        yield return new WaitForSeconds(1.0f);

        if (success != null)
            success();
    }

    public void RemoveBondedDevice(string peripheralId)
    {
        if (!isInitialized) return;

        // A null or empty id is ignored without notice.
        if (peripheralId != null && peripheralId.Length > 0)
        {
            Debug.Log("[BleManagerV2] Removing Bonded Device: " + peripheralId);
            BleBridge.UnpairDevice(peripheralId);
        }
    }

    public void SubscribeToNotification(string service, string characteristic, Action<string, string, string, byte[]> OnNotificationRecieved)
    {
        Log("[BleManagerV2] subscribing to Notification, currentInceptor Device:" + currentDevice.GetPeripheralId() + "  ");
        // Targets currentDevice, so this must follow a connection. The first callback only logs,
        // and OnNotificationRecieved is handed to the bridge as the notification handler.
        BleBridge.SubscribeToCharacteristicWithIdentifiers(currentDevice.GetPeripheralId(),
            service, characteristic, (s1, s2, s3) => { Log("Notification Recieved"); }, OnNotificationRecieved, true);

    }

    public void WriteCharacteristic(byte[] data, string charactersticId, Action success, string serviceId = null)
    {
        if (!isInitialized) return;

        if (BleBridge == null) return;
        if (currentDevice == null) return;

        // Without an explicit service, the write goes to ServiceUUID; the pairing write in
        // OnDiscoverServicesCompleted passes PairingServiceUUID instead.
        if (serviceId == null)
        {
            serviceId = BleCharacteristics.ServiceUUID;
        }

        // The whole array is written, and success runs from the bridge's write callback, not when
        // this call returns.
        BleBridge.WriteCharacteristicWithIdentifiers(currentDevice.GetPeripheralId(),
            serviceId, charactersticId, data, data.Length,
            true,
            (a, b, c) => { success(); });
    }

    public void ReadCharacteristic(string service, string characteristic, Action<string, string, string, byte[]> result)
    {
        if (!isInitialized) return;

        if (BleBridge == null) return;
        if (currentDevice == null) return;

        BleBridge.ReadCharacteristicWithIdentifiers(currentDevice.GetPeripheralId(), service, characteristic, result);

    }


    private void Log(string log)
    {
        Debug.Log("[BleManagerv2] " + log);
    }

    /// <summary>
    /// Android gets the native bridge; any platform other than Android and iPhone gets
    /// DummyBleBridge.
    /// </summary>
    private void CreateBleBridge()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                break;
            case RuntimePlatform.Android:
                Debug.Log("[BleManagerV2] Android BleBridge created");
                BleBridge = new AndroidBleBridge();
                break;
            default:
                BleBridge = new DummyBleBridge();
                break;
        }
    }


    /// <summary>
    /// Each round clears the candidate list, scans for scanTime seconds with no service filter,
    /// then stops. Rounds repeat until one yields a device. Example: with scanTime 3 and a device
    /// first seen in the second round, success runs after about 6 s.
    /// </summary>
    IEnumerator Scan(float scanTime, Action success, Action<string> failure)
    {
        while (true)
        {
            isScanning = true;
            devicesList.Clear();
            BleBridge.ScanForPeripheralsWithServiceUUIDs(null, OnDiscoverPeripheral);
            Debug.Log("[BleManagerv2] Started scan");

            yield return new WaitForSeconds(scanTime);

            BleBridge.StopScanning();
            isScanning = false;

            if (devicesList.Count > 0)
                break;

            Debug.Log("[BleManagerv2] Restarting scan");

        }
        Debug.Log("[BleManagerv2] Finished scan, found " + devicesList.Count + " devices");
        foreach (BleDevice d in devicesList)
        {
            Log("[BleManagerv2] #DeviceList# " + d.GetPeripheralId() + "  " + d.GetRssiValue());
        }
        success();
    }

    public void ConnectToNearest(Action success, Action<string> failure)
    {
        if (devicesList.Count == 0)
        {
            Debug.Log("[BleManagerv2] No device to connect to ");
            failure("No Devices");
            return;
        }

        // Sorts by GetRssiValue, largest first. With values of -45 and -70, the -45 device is
        // taken as nearest. The 2 passed to Connect allows two retries after the first attempt.
        List<BleDevice> sortedList = devicesList.OrderByDescending(x => x.GetRssiValue()).ToList<BleDevice>();

        Debug.Log("[BleManagerv2] nearest device is: " + sortedList.ElementAt(0).GetPeripheralId() + "is Android? " + (Application.platform == RuntimePlatform.Android));
        Connect(sortedList.ElementAt(0), true, success, failure, 2);
    }

    public void ConnectToLast(bool isReconnecting, string id, string name, Action success, Action<string> failure)
    {
        // Connects straight to a device built from a stored id and name, without scanning, using
        // the same retry count as ConnectToNearest.
        BleDevice bleDevice = new BleDevice(id, name);
        Connect(bleDevice, true, success, failure, 2);
    }

    public IEnumerator RetrieveListOfPeripheralsWithUUID(float scanTime, string inceptorId, Action success, Action<string> failure)
    {
        Debug.Log("[BleManagerv2] Started retriving known devices");
        // Candidates come only from this retrieval: the list is cleared, filled by the bridge
        // callback during the scanTime wait, then searched for inceptorId.
        devicesList.Clear();
        BleBridge.RetrieveListOfPeripheralsWithUUIDs(new string[] { inceptorId },
            (peripheralId, name) =>
            {
                Debug.Log("[BleManagerv2] retrieved raw device: " + peripheralId + " name: " + name);
                // Names are lowercased before matching, so DeviceScanName matches only if it is
                // itself lowercase; names starting with dw, in any case, are also kept.
                if (!name.ToLower().Contains(BleCharacteristics.DeviceScanName) && !name.ToLower().StartsWith("dw"))
                    return;
                // A peripheral reported more than once keeps only its first entry.
                if (devicesList.Find(x => x.GetPeripheralId() == peripheralId) != null)
                    return;
                devicesList.Add(new BleDevice(peripheralId, name));
                Debug.Log("[BleManagerv2] retrieved know device: " + peripheralId + " name: " + name);
            });
        yield return new WaitForSeconds(scanTime);

        Debug.Log("[BleManagerv2] Finished know device retrieval, found " + devicesList.Count + " devices");
        foreach (BleDevice d in devicesList)
        {
            Log("[BleManagerv2] #DeviceList# " + d.GetPeripheralId() + "  " + d.GetRssiValue());
        }

        if (devicesList.Find(x => x.GetPeripheralId() == inceptorId) != null)
        {
            success();
        }
        else
        {
            failure("Device Not Found");
        }

    }

    // Manager functions

    private void Connect(BleDevice bleDevice, bool pairAfterConnect, Action success, Action<string> failure, int connectionAttempts)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            BleConfig.connectionAttempts = 0;
        }

        // The connect callback records the device; discovery completion starts bonding when
        // pairAfterConnect is set; the last callback handles every disconnect, whether before or
        // after a connection.
        BleBridge.ConnectToPeripheralWithIdentifier(bleDevice.GetPeripheralId(),
            (s1, s2) => OnConnectPeripheral(s1, s2, success, bleDevice, pairAfterConnect),
            OnDiscoveredService,
            (s1) => OnDiscoverServicesCompleted(s1, bleDevice, pairAfterConnect),
            (s1, s2, s3) => OnDiscoveredCharacteristic(s1, s2, s3, () => { }),
            OnDiscoveredDescriptor,
            (s1, s2) =>
            {
                // On disconnect callback
                if (!isCurrentDeviceConnected)
                {
                    Debug.Log("[BLE][BLEMANAGERV2] disconnected " + bleDevice.GetPeripheralId() + " -> " + connectionAttempts);
                    // Post-decrement example: starting at 2, a drop before connecting retries with
                    // 1, the next drop retries with 0, and the third drop finds 0 and reports
                    // failure, so three attempts in all. The clearing below runs after each of
                    // these drops as well.
                    if (connectionAttempts-- > 0)
                    {
                        Connect(bleDevice, pairAfterConnect, success, failure, connectionAttempts);
                    }
                    else
                    {
                        if (failure != null)
                            failure("Connection Failed");
                        if (BleDeviceConnectionFailed != null)
                            this.BleDeviceConnectionFailed(this, EventArgs.Empty);
                    }
                }

                // The disconnected event fires only when a connection had been made. The state is
                // cleared first, so a handler that reconnects is not refused as still connected.
                bool wasConnected = isCurrentDeviceConnected;
                isCurrentDeviceConnected = false;
                currentDevice = null;
                if (wasConnected && BleDeviceDisconnected != null)
                {
                    Debug.Log("[BleManagerV2] calling BleDeviceDisconnected");
                    this.BleDeviceDisconnected(this, EventArgs.Empty);
                }
            });
    }

    private void OnBleStartup()
    {
        Log("OnBleStartup");
        isInitialized = true;
    }

    private void OnBleError(string s)
    {
        Log("OnBleError -> " + s);
    }

    private void OnBleStateUpdate(string s)
    {
        Log("OnBleStateUpdate -> " + s);

        // Only these exact strings change isBTOn; any other state string leaves it as it was.
        if (s == "Powered Off")
            isBTOn = false;

        if (s == "Powered On")
            isBTOn = true;
    }

    private void OnBleStartup(string s)
    {
        Log("OnBleStartup -> " + s);
    }

    private void OnBleRssiUpdate(string peripheralId, string rssi)
    {
        // RSSI is recorded only during a scan and not once the device is paired. Updates for ids
        // that are not in devicesList are dropped. The rssi string must parse as an integer, or
        // int.Parse throws.
        if (!isScanning || isCurrentDevicePaired)
            return;

        int i = devicesList.FindIndex(x => x.GetPeripheralId() == peripheralId);
        if (i >= 0)
        {
            devicesList[i].AddToRssiHistory(int.Parse(rssi));
            Log(" BleRsiUpdateNew = " + devicesList[i].GetRssiValue() + "    " + rssi + ", " + devicesList[i].GetName() + "   " + peripheralId);
        }
    }

    private void OnDiscoverPeripheral(String peripheralId, String name)
    {
        // Discoveries that arrive after the scan window closes are dropped; the name filter and
        // per-id dedupe match those used for retrieval.
        if (!isScanning) return;
        if (!name.ToLower().Contains(BleCharacteristics.DeviceScanName) && !name.ToLower().StartsWith("dw"))
            return;

        if (devicesList.Find(x => x.GetPeripheralId() == peripheralId) != null)
            return;

        devicesList.Add(new BleDevice(peripheralId, name));
    }

    private void OnConnectPeripheral(String s1, String s2, Action success, BleDevice bleDevice, bool pair)
    {
        Debug.Log("[BleManagerV2] Connected to Device");
        // Persists the id and name that the bridge reports for this connection in PlayerPrefs.
        PlayerPrefs.SetString("currentInceptor", s1);
        PlayerPrefs.SetString("currentInceptorName", s2);
        // Once this is true, a later disconnect no longer retries; it clears the state and raises
        // BleDeviceDisconnected instead.
        isCurrentDeviceConnected = true;
        currentDevice = bleDevice;

        if (success != null)
            success();

    }

    private void OnPairedPeripheral()
    {
        Log("ConnectPair - UpdateBondedInceptorList");
        isCurrentDevicePaired = true;
    }

    private void OnUnpairedPeripheral()
    {
        Log("OnUnPairedPeripheral successfully!");
        isCurrentDevicePaired = false;
    }

    private void OnBondedBleDevices(List<BleDevice> _bondedDevices)
    {
        InceptorBondedList = new List<BleDevice>();
        foreach (BleDevice bDevice in _bondedDevices)
        {
            Log("ConnectPair - OnBondedBleDevices " + bDevice.GetName());
        }

        foreach (BleDevice db in _bondedDevices)
        {
            if (!InceptorBondedList.Exists(x => x.GetPeripheralId() == db.GetPeripheralId()))
                InceptorBondedList.Add(db);
        }

    }

    private void OnDiscoveredService(String s1, String s2)
    {

    }

    private void OnDiscoverServicesCompleted(String s1, BleDevice bleDevice, bool pair)
    {
        Log("OnDiscoverServicesCompleted " + s1);
        // Only with pair set: BondDevice runs, then a single zero byte is written to PAIR on
        // PairingServiceUUID. Only the success of that write marks the device paired and raises
        // BleDeviceSecured. The write is skipped if currentDevice is still null at that point.
        if (pair)
        {
            Debug.Log("[BleManagerV2] Performing Bonding");
            StartCoroutine(BondDevice(bleDevice,
                () =>
                {
                    Debug.Log("[BleManagerV2] Securing");
                    WriteCharacteristic(new byte[1],
                        BleCharacteristics.PAIR,
                        () =>
                        {
                            isCurrentDevicePaired = true;
                            if (BleDeviceSecured != null)
                            {
                                Debug.Log("[BleManagerV2] calling BleDeviceSecured");
                                this.BleDeviceSecured(this, EventArgs.Empty);
                            }
                        },
                        BleCharacteristics.PairingServiceUUID);

                }));
        }
    }

    private void OnDiscoveredCharacteristic(String peripheralId, String service, String characteristic, Action success)
    {

    }

    private void OnDiscoveredDescriptor(String s1, String s2, String s3, String s4)
    {

    }
}
