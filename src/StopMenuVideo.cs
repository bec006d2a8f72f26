/*
 * Polls the attached media player each frame and notifies the main menu on every frame its state
 * is end.
 */
using UnityEngine;
using DrasaNia;

public class StopMenuVideo : GameBehaviour
{
    MediaPlayerCtrl videoCtrl;

    public void Start()
    {
        videoCtrl = GetComponent<MediaPlayerCtrl>();
    }

    public void Update()
    {
        if (videoCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END)
        {
            MainMenuManager.OnVideoStopped();
        }
    }

}
