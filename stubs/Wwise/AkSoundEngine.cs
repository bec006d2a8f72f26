// Stand-in for the Wwise sound engine (AkSoundEngine): plays nothing; each event and RTPC value is
// logged as a line.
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
