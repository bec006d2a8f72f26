// Stand-in for the Easy Movie Texture plugin's MediaPlayerCtrl (a video player, a device's
// native part): a video plays from when its object is active and ends after its length in the
// stand-in's time. Nothing is shown.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        PLAYING,
        END,
        STOPPED
    }

    /// <summary>The video's length, in seconds.</summary>
    public float length = 5f;
    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    float startTime;

    public void OnEnable()
    {
        state = MEDIAPLAYER_STATE.PLAYING;
        startTime = Time.time;
    }

    public void Update()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING && Time.time - startTime >= length)
            state = MEDIAPLAYER_STATE.END;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    public void Stop()
    {
        state = MEDIAPLAYER_STATE.STOPPED;
    }
}
