/*
 * Stops the GUI video when clicked, and also whenever the attached media player, polled each
 * frame, reports that it has reached the end.
 */
using UnityEngine;
using DrasaNia;

public class StopVideo : GameBehaviour
{
    MediaPlayerCtrl videoCtrl;

    public void Start()
    {
        videoCtrl = GetComponent<MediaPlayerCtrl>();
    }

    public void OnClick()
    {
        Console.Log(ConsoleMessageType.GUI, "Stop video");
        GUIManager.videoManager.StopVideo();
    }

    public void Update()
    {
        if (videoCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
        {
            GUIManager.videoManager.StopVideo();
        }
    }

}
