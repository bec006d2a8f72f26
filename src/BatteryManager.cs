/*
 * Shows a Bluetooth device's connection state and battery charge in the UI. OnEnable subscribes to
 * the BLE manager's secured, disconnected and failed events and to the config manager's connecting
 * event, then sets the logo animation, the disconnected icon and the battery panel from the
 * current state; OnDisable removes the same handlers. While connected, a coroutine asks the device
 * manager for the battery level every checkInterval seconds and passes writeBatteryAction as the
 * callback. writeBatteryValue stores each reply, and the level setter redraws the cells. When the
 * OS string contains API-25 the battery panel stays hidden and no polling runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BatteryManager : MonoBehaviour
{
    public GameObject batteryContainer;
    public GameObject cellContainer;
    public GameObject inceptorLogo;
    public GameObject disconnectedIcon;
    
    /// <summary>
    /// Static, so every instance shares it and it outlives scene changes; setIsConnecting sets it
    /// and the logo on/off handlers clear it. When not connected, it chooses between the pulse
    /// animation and the disconnected icon.
    /// </summary>
    public static bool isConnecting = false;
    /// <summary>
    /// Seconds between battery reads once polling is running; the first read comes about one second
    /// after the coroutine starts.
    /// </summary>
    public float checkInterval=30f;

    /// <summary>
    /// Callback handed to ReadBatteryLevel; it holds writeBatteryValue only while the component is
    /// enabled and not on API-25.
    /// </summary>
    private System.Action<int> writeBatteryAction;

    public Text debugText;
    public Image[] batteryCells;
    public Sprite redCellSprite;
    public Sprite bluCellSprite;
    public Color chargedColor;
    public Color dischargedColor;
    /// <summary>
    /// Static last reading shared across instances; it starts at -1, which is never drawn because
    /// the setter draws only values above 0.
    /// </summary>
    public static int batteryLevelValue = -1;
    private int batteryLevel
    {
        get { return batteryLevelValue; }
        set {
             batteryLevelValue = value;
            // Zero and negative readings are stored but leave the cells as they were.
            if (batteryLevel > 0)
            {
                displayBatteryLevel();
            }
        }
    }
    /// <summary>
    /// Retries allowed for non-positive readings; this class decrements it and never restores it,
    /// so each instance makes at most 10 extra reads.
    /// </summary>
    private int recheckCounter = 10;
    /// <summary>
    /// Keeps batteryLevelCheck to one running loop, even though OnEnable, inceptorRegisteredSetup
    /// and BatteryInterfaceOn all start it.
    /// </summary>
    private bool isRoutineRunning = false;
    /// <summary>
    /// Loop condition for polling; OnDisable clears it so the loop ends at its next wake-up.
    /// </summary>
    private bool isEnable = false;
    private bool isAndroidAPI25 = false;
	// Use this for initialization
	void Awake()
    {
        Color _chargedColor;
        // A parsed color replaces the inspector value; if parsing fails, the inspector value
        // stays.
        if (ColorUtility.TryParseHtmlString("#02D1FFFF", out _chargedColor))
        {
            chargedColor = _chargedColor;
        }
        Color _dischargedColor;
        if (ColorUtility.TryParseHtmlString("#FF4B51FF", out _dischargedColor))
        {
            dischargedColor = _dischargedColor;
        }
        // Set only here, which keeps the handler removals in OnDisable matched with the additions
        // in OnEnable.
        if (SystemInfo.operatingSystem.Contains("API-25"))
        {
            isAndroidAPI25 = true;
        }
    }




    void OnEnable()
    {
        inceptorLogo.SetActive(true);
        
        IZSingleton<BleManagerv2>.Instance.BleDeviceSecured += InceptorLogoOn;
        IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected += InceptorLogoOff;
        IZSingleton<BleManagerv2>.Instance.BleDeviceConnectionFailed += InceptorLogoOff;

        IZSingleton<InceptorConfigManager>.Instance.InceptorConnecting += inceptorRegisteredSetup;
        
        if (!isAndroidAPI25)
        {
            // Unity stops coroutines when the GameObject is deactivated, which would leave this
            // flag true and block every later poll, so it is reset before any start.
            isRoutineRunning = false;
            isEnable = true;
            // Includes inactive children so hidden cells are found; the array order is the fill
            // order used by displayBatteryLevel.
            batteryCells = cellContainer.GetComponentsInChildren<Image>(true);
            batteryContainer.SetActive(false);
            writeBatteryAction += writeBatteryValue;
            IZSingleton<BleManagerv2>.Instance.BleDeviceSecured += BatteryInterfaceOn;
            IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected += BatteryInterfaceOff;
            IZSingleton<BleManagerv2>.Instance.BleDeviceConnectionFailed += BatteryInterfaceOff;
        }
        else
        {
            batteryContainer.SetActive(false);
        }
        //is the device register?
        if(IZSingleton<BleManagerv2>.Instance.isConnected)
        {
            // The trigger fires only when the animator is not already in that state, so a repeated
            // enable does not restart the animation.
            if (!inceptorLogo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("InceptorLogo"))
            {
                inceptorLogo.GetComponent<Animator>().SetTrigger("InceptorConnected");
            }
            disconnectedIcon.SetActive(false);
            if (!isAndroidAPI25)
            {
                batteryContainer.SetActive(true);
                StartCoroutine(batteryLevelCheck());
            }
        }
        else if(isConnecting == true)
        {
            // Reached when not connected but a connection attempt is flagged; the pulse is
            // requested unless it is already playing.
            if (!inceptorLogo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("InceptorPulse"))
            {
                inceptorLogo.GetComponent<Animator>().SetTrigger("InceptorDisconnected");
            }
            disconnectedIcon.SetActive(false);
        }
        else
        {
            disconnectedIcon.SetActive(true);
        }
    }

    
    void OnDisable()
    {
        inceptorLogo.SetActive(false);
        IZSingleton<BleManagerv2>.Instance.BleDeviceSecured -= InceptorLogoOn;
        IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected -= InceptorLogoOff;
        IZSingleton<BleManagerv2>.Instance.BleDeviceConnectionFailed -= InceptorLogoOff;

        IZSingleton<InceptorConfigManager>.Instance.InceptorConnecting -= inceptorRegisteredSetup;

        if (!isAndroidAPI25)
        {
            isEnable = false;
            writeBatteryAction -= writeBatteryValue;
            IZSingleton<BleManagerv2>.Instance.BleDeviceSecured -= BatteryInterfaceOn;
            IZSingleton<BleManagerv2>.Instance.BleDeviceDisconnected -= BatteryInterfaceOff;
            IZSingleton<BleManagerv2>.Instance.BleDeviceConnectionFailed -= BatteryInterfaceOff;
        }
        
    }

    void Update()
    {
        

    }

    /// <summary>
    /// Event-signature wrapper so the config manager's connecting event can call the parameterless
    /// version.
    /// </summary>
    public void inceptorRegisteredSetup(object sender, System.EventArgs e)
    {
        inceptorRegisteredSetup();
    }
    /// <summary>
    /// Same state logic as the end of OnEnable, except that the connected branch does not fire the
    /// logo trigger.
    /// </summary>
    public void inceptorRegisteredSetup()
    {
        //is it connected
        Debug.Log("setup isConnecting " + (isConnecting));
        if (IZSingleton<BleManagerv2>.Instance.isConnected)
        {
            disconnectedIcon.SetActive(false);
            if (!isAndroidAPI25)
            {
                batteryContainer.SetActive(true);
                // A second start has no effect, because batteryLevelCheck ends at once if a loop
                // is already running.
                StartCoroutine(batteryLevelCheck());
            }
        }
        else if (isConnecting == true)
        {
            if (!inceptorLogo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("InceptorPulse"))
            {
                inceptorLogo.GetComponent<Animator>().SetTrigger("InceptorDisconnected");
            }
            disconnectedIcon.SetActive(false);
        }
        else
        {
            disconnectedIcon.SetActive(true);
        }
    }

    public void inceptorNotRegisteredSetup()
    {
        batteryContainer.SetActive(false);
        disconnectedIcon.SetActive(true);
    }

    IEnumerator batteryLevelCheck()
    {
        // A later caller skips to the final yield and finishes at once.
        if (!isRoutineRunning)
        {
            isRoutineRunning = true;
            // Waits one frame and then one second before the first read.
            yield return null;
            yield return new WaitForSeconds(1f);
            // Checked after each wait, so a disconnect or disable ends the loop within one
            // interval.
            while (IZSingleton<BleManagerv2>.Instance.isConnected && isEnable)
            {
                // The reply comes back through writeBatteryAction, not as a return value.
                IZSingleton<InceptorManagerv2>.Instance.ReadBatteryLevel(writeBatteryAction);
                yield return new WaitForSeconds(checkInterval);
            }
            isRoutineRunning = false;
        }
        yield return null;
    }

    public void BatteryInterfaceOn(object sender, System.EventArgs e)
    {
        batteryContainer.SetActive(true);
        StartCoroutine(batteryLevelCheck());
    }
    public void InceptorLogoOn(object sender, System.EventArgs e)
    {
        Debug.Log("Logo ON");
        // A secured connection ends the connecting state, so later enables skip the pulse branch.
        setIsConnecting(false);
        disconnectedIcon.SetActive(false);
        if (!inceptorLogo.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("InceptorLogo"))
        {
            inceptorLogo.GetComponent<Animator>().SetTrigger("InceptorConnected");
        }
    }
    
    public static void setIsConnecting(bool b)
    {
        // Logs the value from before the assignment.
        Debug.Log("Battery is connecting " + isConnecting);
        isConnecting = b;
    }

    public void BatteryInterfaceOff(object sender, System.EventArgs e)
    {
        batteryContainer.SetActive(false);
    }
    public void InceptorLogoOff(object sender, System.EventArgs e)
    {
        Debug.Log("Logo OFF");
        setIsConnecting(false);
        disconnectedIcon.SetActive(true);
    }


    public void writeBatteryValue(int value)
    {
        // Assigning through the property redraws the cells when the value is above 0.
        batteryLevel = value;
        // A reading of 0 or less asks again at once; starting from 10, a device that keeps
        // answering 0 gets ten more reads, and after that polling continues at the normal
        // interval.
        if(value <= 0 && recheckCounter > 0)
        {
            recheckCounter--;
            IZSingleton<InceptorManagerv2>.Instance.ReadBatteryLevel(writeBatteryAction);
        }
    }

    public void displayBatteryLevel()
    {
        float displayLevel = batteryLevel-40;//slice 40 off to mach real level at 0 - 2.05 volt
        // Example: a level of 100 gives 60, and 60/12 = 5 cells in blue; 60 gives 20, and
        // ceil(1.67) = 2 cells in red; 40 or less gives 0 cells and the discharged color.
        if(displayLevel <= 0)
        {
            displayLevel = 0;
            batteryContainer.GetComponent<Image>().color = dischargedColor;
        }
        else
        {
            // The charged trigger fires on every positive reading, including readings that round
            // to red cells.
            inceptorLogo.GetComponent<Animator>().SetTrigger("InceptorCharged");
            batteryContainer.GetComponent<Image>().color = chargedColor;
        }
        float cells = displayLevel / 12f;
        int cellsI = Mathf.CeilToInt(cells);
        // All cells are hidden first so that a lower reading clears cells lit by a higher one.
        foreach(Image cell in batteryCells)
        {
            cell.gameObject.SetActive(false);
        }
        Sprite sprite = null;
        // Three or more cells use the blue sprite; one or two use the red one.
        if (cellsI > 2)
        {
            sprite = bluCellSprite;
        }
        else
        {
            sprite = redCellSprite;
        }
        for (int i=0; i<cellsI; i++)
        {
            batteryCells[i].gameObject.SetActive(true);
            batteryCells[i].sprite = sprite;
        }
    }

}
