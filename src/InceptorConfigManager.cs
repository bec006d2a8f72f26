/*
 * Sets up Bluetooth LE and connects an inceptor device through the BleManagerv2 and
 * InceptorManagerv2 singletons, raising its own event at each stage. Every entry method first
 * registers the disconnect and secured handlers, then either calls BLE Init or skips it when
 * isBleReady is already true. Init success sets isBleReady and, in most paths, calls Connect,
 * which raises InceptorConnecting and goes to ConnectToNearest, whose callbacks raise
 * InceptorConnected or InceptorNotFound. When the device reports secured, the handler subscribes,
 * starts an LED colour loop and starts battery polling. A disconnect stops the polling, and both
 * status changes are logged as analytics events.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
public class InceptorConfigManager : IZSingleton<InceptorConfigManager>
{
    /// <summary>
    /// Holds the last level the polling loop received and keeps that value until another read
    /// callback runs.
    /// </summary>
    public int batteryLevel;
 
    public event BleManagerv2.ConnectionEvent BleInitSuccess;
    public event BleManagerv2.ConnectionEvent BleInitFailure;
 
    public event BleManagerv2.ConnectionEvent InceptorConnecting;
    public event BleManagerv2.ConnectionEvent InceptorConnected;
    public event BleManagerv2.ConnectionEvent InceptorDisconnected;
    public event BleManagerv2.ConnectionEvent InceptorSecured;

    public event BleManagerv2.ConnectionEvent InceptorNotFound;
 
    /// <summary>
    /// Holds the running battery loop so a disconnect or a repeated secure event can stop it; it is
    /// null when no loop runs.
    /// </summary>
    private Coroutine batteryLevelRoutine;
 
    /// <summary>
    /// Set true by both OnBleReady overloads and false by OnBleFailReady; Reconnect and
    /// FirstAttemptInceptor read it to skip a second Init.
    /// </summary>
    private bool isBleReady;
 
    /// <summary>
    /// True while colorCycle runs: startColorCycler checks it before starting a loop, and
    /// stopColorCycler clears it so the loop exits after its current wait.
    /// </summary>
    private bool colorCycler;
 
 
    void OnGUI()
    {
    }
 
 
    public void StartBleAndConnectToInceptor()
    {
        Debug.Log("[InceptorConfigManager] StartBleAndConnectToInceptor");
        RegisterInceptorActions();
 
        IZSingleton<BleManagerv2>.Instance.Init(OnBleReady, OnBleFailReady);
    }
 
    public void Reconnect()
    {
        Debug.Log("[InceptorConfigManager] StartBleAndConnectToInceptor");
        RegisterInceptorActions();
 
        if (isBleReady)
        {
            Connect();
        }
        else
        {
            IZSingleton<BleManagerv2>.Instance.Init(OnBleReady, OnBleFailReady);
        }
    }
 
    /// <summary>
    /// Unlike the other entry points, this never calls Connect: it only makes sure BLE is ready,
    /// then runs OnSuccess, or on failure clears isBleReady and passes the error string to
    /// OnFailure.
    /// </summary>
    public void FirstAttemptInceptor(Action OnSuccess, Action<string> OnFailure)
    {
        Debug.Log("[InceptorConfigManager] StartBleAndConnectToInceptor");
        RegisterInceptorActions();
 
 
        if (isBleReady)
        {
            OnSuccess();
        }
        else
        {
            IZSingleton<BleManagerv2>.Instance.Init(() =>
            {
                OnBleReady(OnSuccess);
            }, (string s) =>
            {
                OnBleFailReady(s);
                OnFailure(s);
            });
        }
 
    }
 
    /// <summary>
    /// OnSuccess runs after OnBleReady has raised BleInitSuccess and Connect has returned.
    /// </summary>
    public void StartBleAndConnectToInceptor(Action OnSuccess)
    {
        Debug.Log("[InceptorConfigManager] StartBleAndConnectToInceptor");
        RegisterInceptorActions();
 
        IZSingleton<BleManagerv2>.Instance.Init(() =>
        {
            OnBleReady();
            OnSuccess();
        }, OnBleFailReady);
    }
 
    public void RegisterInceptorActions()
    {
        Debug.Log("[InceptorConfigManager] registering Action on secured and disconnected inceptor");
        // Removing each handler before adding it keeps exactly one subscription, so calling this
        // from every entry method does not make a handler fire twice per event.
        IZSingleton<InceptorManagerv2>.Instance.InceptorDisconnected -= this.OnInceptorDisconnected;
        IZSingleton<InceptorManagerv2>.Instance.InceptorSecured -= this.OnInceptorSecured;
 
        IZSingleton<InceptorManagerv2>.Instance.InceptorDisconnected += this.OnInceptorDisconnected;
        IZSingleton<InceptorManagerv2>.Instance.InceptorSecured += this.OnInceptorSecured;
    }
 
    //called when BLE succesfully inits - regardless of if device connection is found
    private void OnBleReady()
    {
        if (BleInitSuccess != null)
        {
            BleInitSuccess(this, EventArgs.Empty);
        }
 
        isBleReady = true;
        this.Connect();
    }
 
    //called when BLE succesfully inits - regardless of if device connection is found - with callback for once inceptor is found
    private void OnBleReady(Action onSuccess)
    {
        if (BleInitSuccess != null)
        {
            BleInitSuccess(this, EventArgs.Empty);
        }
 
        isBleReady = true;
        onSuccess();
    }
 
    //called if BLE init fails - with string representing the error
    private void OnBleFailReady(string failString)
    {
        Debug.Log("[InceptorConfigManager] OnBleFailReady");
 
        if (BleInitFailure != null)
        {
            BleInitFailure(this, EventArgs.Empty);
        }
 
        isBleReady = false;
    }
 
    public void Connect()
    {
        string currentInceptor = PlayerPrefs.GetString("currentInceptor");
        string currentInceptorName = PlayerPrefs.GetString("currentInceptorName");
 
        Debug.Log("[InceptorConfigManager] SmartConnect. currentInceptor = " + currentInceptor);
 
        BatteryManager.setIsConnecting(true);
        if (InceptorConnecting != null)
        {
            // This event passes null for both sender and args, unlike the other events, which pass
            // this and EventArgs.Empty, so handlers must not dereference them.
            InceptorConnecting(null, null);
        }
        this.ConnectToNearest();
 
    }
 
    public void ConnectToNearest()
    {
        // ConnectToNearest stores 5 here and ConnectToLast stores 20; the count goes into
        // BleConfig before the call and is not passed as an argument.
        BleConfig.connectionAttempts = 5;
        IZSingleton<InceptorManagerv2>.Instance.ConnectToNearest(
            () =>
            {
                Debug.Log("[InceptorConfigManager] inceptor connected " + BleManagerv2.deviceId);
                if (InceptorConnected != null)
                {
                    InceptorConnected(this, EventArgs.Empty);
                }
            },
            (string error) =>
            {
                // The error string is dropped; listeners receive only EventArgs.Empty.
                if (InceptorNotFound != null)
                {
                    InceptorNotFound(this, EventArgs.Empty);
                }
            });
    }
 
    /// <summary>
    /// Targets a given device id and name and raises the same InceptorConnected or InceptorNotFound
    /// events as ConnectToNearest.
    /// </summary>
    public void ConnectToLast(string id, string name)
    {
        BleConfig.connectionAttempts = 20;
        IZSingleton<InceptorManagerv2>.Instance.ConnectToLast(id, name,
            () =>
            {
                Debug.Log("[InceptorConfigManager] inceptor connected " + BleManagerv2.deviceId);
                if (InceptorConnected != null)
                {
                    InceptorConnected(this, EventArgs.Empty);
                }
            },
            (string error) =>
            {
                if (InceptorNotFound != null)
                {
                    InceptorNotFound(this, EventArgs.Empty);
                }
            });
    }
 
    //called when InceptorManager receives disconnection callback from BLE
    private void OnInceptorDisconnected(object sender, EventArgs e)
    {
        Debug.Log("[InceptorConfigManager] OnInceptorDisconnected");
 
        // Once the loop stops, batteryLevel keeps the last value it read.
        if (batteryLevelRoutine != null)
        {
            this.StopCoroutine(batteryLevelRoutine);
            batteryLevelRoutine = null;
        }
 
        if (InceptorDisconnected != null)
        {
            InceptorDisconnected(this, EventArgs.Empty);
        }
		var parameters = new Dictionary<string, object>();
		parameters.Add("inceptor", "disconnected");
		AdvancedLogger.LogEvent("inceptor_status", parameters);
    }
 
    //called when InceptorManager receives secured callback from BLE
    private void OnInceptorSecured(object sender, EventArgs e)
    {
        Debug.Log("[InceptorConfigManager] OnInceptorSecured");
 
        IZSingleton<InceptorManagerv2>.Instance.Suscribe();
 
        // Starts the LED loop with one second per colour; if a loop is already running,
        // startColorCycler starts none.
        IZSingleton<InceptorConfigManager>.Instance.startColorCycler(1f);
 
        // Stops any earlier read loop, so repeated secure events leave one loop reading the battery.
        if (batteryLevelRoutine != null)
        {
            this.StopCoroutine(batteryLevelRoutine);
        }
        // Polls about every 10 seconds for as long as the device stays secured.
        batteryLevelRoutine = this.StartCoroutine(ReadBatteryLevels(10f));
 
        if (InceptorSecured != null)
        {
            InceptorSecured(this, EventArgs.Empty);
        }
 
        var parameters = new Dictionary<string, object>();
        parameters.Add("inceptor", "secured");
        AdvancedLogger.LogEvent("inceptor_status", parameters);
    }
 
    IEnumerator ReadBatteryLevels(float waitTime)
    {
        while (true)
        {
            // Each pass starts a read and then waits, and the callback writes batteryLevel
            // whenever the reply arrives, so a slow reply can land during the next wait.
            IZSingleton<InceptorManagerv2>.Instance.ReadBatteryLevel((int bLevel) =>
            {
                Debug.Log("Battery level: " + bLevel);
                batteryLevel = bLevel;
            });
 
            yield return new WaitForSeconds(waitTime);
        }
 
    }
 
    public void startColorCycler(float _time)
    {
        if (!colorCycler)
        {
            this.StartCoroutine(colorCycle(_time));
        }
    }
 
    public void stopColorCycler()
    {
        colorCycler = false;
    }
 
    IEnumerator colorCycle(float _time)
    {
        colorCycler = true;
        yield return null;
        int ledColor = 0;
        string[] COLORS = new string[]
        {
             "BLUE",
             "CYAN",
             "WHITE",
             "CYAN"
        };
        while (colorCycler)
        {
 
            // ledColor % 4 maps the growing counter onto the four entries: 0 BLUE, 1 CYAN, 2
            // WHITE, 3 CYAN, 4 BLUE again, so CYAN shows every other step; the empty callback
            // ignores completion.
            IZSingleton<InceptorManagerv2>.Instance.SetLedColor(COLORS[ledColor % 4], () => { });
 
            ledColor++;
            yield return new WaitForSeconds(_time);
        }
    }
}
