/*
 * Holds test counters as static fields that any code can change without a reference to a
 * component, and mirrors them onto assigned Text labels. Start writes the first seven values once,
 * and Update rewrites all nine every frame, adding a percent sign to the two battery values. reset
 * zeroes every counter, and the labels show the zeros on the next frame. Because the fields are
 * static, every instance of this component shows the same numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class InceptorStats : MonoBehaviour
{
    /// <summary>
    /// Static, so the value outlives the component and is shared by all instances; only the paired
    /// Text fields belong to each instance.
    /// </summary>
    public static float runningTestTimer = 0;
    public Text _runningTestTimer;

    public static int IRshootsReceived = 0;
    public Text _IRshootsReceived;

    public static int IRshootsSent = 0;
    public Text _IRshootsSent;

    public static int IRshootsRequested = 0;
    public Text _IRshootsRequested;

    public static int validSgzNotificationReceived = 0;
    public Text _validSgzNotificationReceived;

    public static int totalSgzNotificationReceived = 0;
    public Text _totalSgzNotificationReceived;

    public static int shootsConfirmed = 0;
    public Text _shootsConfirmed;

    /// <summary>
    /// Shown with a trailing percent sign, e.g. 85 becomes "85%".
    /// </summary>
    public static int startingBattery = 0;
    public Text _startingBattery;

    public static int endBattery = 0;
    public Text _endBattery;

    // Use this for initialization
    void Start()
    {
        // The two battery labels are not set here; they keep their scene text until the first
        // Update.
        _runningTestTimer.text = runningTestTimer.ToString();
        _IRshootsReceived.text = IRshootsReceived.ToString();
        _IRshootsSent.text = IRshootsSent.ToString();
        _IRshootsRequested.text = IRshootsRequested.ToString();
        _validSgzNotificationReceived.text = validSgzNotificationReceived.ToString();
        _totalSgzNotificationReceived.text = totalSgzNotificationReceived.ToString();
        _shootsConfirmed.text = shootsConfirmed.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        _runningTestTimer.text = runningTestTimer.ToString();
        _IRshootsReceived.text = IRshootsReceived.ToString();
        _IRshootsSent.text = IRshootsSent.ToString();
        _IRshootsRequested.text = IRshootsRequested.ToString();
        _validSgzNotificationReceived.text = validSgzNotificationReceived.ToString();
        _totalSgzNotificationReceived.text = totalSgzNotificationReceived.ToString();
        _shootsConfirmed.text = shootsConfirmed.ToString();
        _startingBattery.text = startingBattery.ToString() + "%";
        _endBattery.text = endBattery.ToString() + "%";
    }

    /// <summary>
    /// Static, so it can be called without a component; it leaves the labels alone, and they pick
    /// up the zeros in the next Update.
    /// </summary>
    public static void reset()
    {
        runningTestTimer = 0;
        IRshootsReceived = 0;
        IRshootsSent = 0;
        IRshootsRequested = 0;
        validSgzNotificationReceived = 0;
        totalSgzNotificationReceived = 0;
        shootsConfirmed = 0;
        startingBattery = 0;
        endBattery = 0;
    }
}
