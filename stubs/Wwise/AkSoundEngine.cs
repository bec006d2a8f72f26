// Stand-in for the Wwise sound engine (AkSoundEngine and its Unity components AkGameObj and
// AkAudioListener): plays nothing; each event, switch and RTPC value is logged as a line; a game
// object keeps the listeners it is heard by.
using UnityEngine;

public static class AkSoundEngine
{
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Debug.Log("AkSoundEngine.PostEvent " + eventName + " on " + (gameObject == null ? "null" : gameObject.name));
        return 0;
    }

    public static void SetRTPCValue(string rtpcName, float value)
    {
        Debug.Log("AkSoundEngine.SetRTPCValue " + rtpcName + " " + value);
    }

    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        Debug.Log("AkSoundEngine.SetSwitch " + switchGroup + " " + switchState + " on " + (gameObject == null ? "null" : gameObject.name));
    }

    public static void StopAll()
    {
        Debug.Log("AkSoundEngine.StopAll");
    }

    public static void Suspend()
    {
        Debug.Log("AkSoundEngine.Suspend");
    }

    public static void WakeupFromSuspend()
    {
        Debug.Log("AkSoundEngine.WakeupFromSuspend");
    }
}

/// <summary>A game object that sounds are posted on.</summary>
public class AkGameObj : MonoBehaviour
{
    readonly System.Collections.Generic.List<AkAudioListener> listeners = new System.Collections.Generic.List<AkAudioListener>();

    public void AddListener(AkAudioListener listener)
    {
        if (!listeners.Contains(listener))
            listeners.Add(listener);
    }
}

/// <summary>Where sounds are heard from (usually on the camera).</summary>
public class AkAudioListener : MonoBehaviour
{
}
