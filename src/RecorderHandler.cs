/*
 * Wraps Google Play Games video capture as a persistent singleton that tracks whether the screen
 * is being recorded. Start keeps the first instance across scene loads, activates the Play Games
 * platform, authenticates the local user and queries capture capabilities. Only when camera, mic,
 * storage, file mode and SD quality are all supported does it register as the overlay listener,
 * set isRecordEnabled and start polling. StartRecording checks the platform, user and video
 * client, then opens the capture overlay if file capture is available. isRecording is written by
 * both the overlay state callback and the half-second checkState poll, and recording() reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Video;

public class RecorderHandler : MonoBehaviour, CaptureOverlayStateListener
{
    /// <summary>
    /// Set true only after authentication and a full capability check succeed. A failed capability
    /// query sets it false, while missing capabilities leave it unchanged.
    /// </summary>
    public static bool isRecordEnabled = false;
    public static bool ScreenRecording;
    public static bool ScreenBroadcasting;
    // Singleton Instance
    public static RecorderHandler Instance = null;
    static string lastError = null;

    static bool isRecording = false;

    static System.Action<ResponseStatus, bool> bdv;

    void Start()
    {
        // Check if Instance already exists
        if (Instance == null)
        {

            // if not, set instance to this
            Instance = this;

            // Sets this to not be destroyed when reloading scene
            DontDestroyOnLoad(this);
        }

        // If instance already exists and it's not this:
        else
        {

            // Destroy this object as we already have one
            DestroyImmediate(this);

            // DestroyImmediate removes only this component, not its GameObject. Returning keeps
            // the duplicate from initializing Play Games a second time.
            return;
        }


        // A default configuration with no options set is installed before Activate makes Play
        // Games the active social platform.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
           .Build();

        PlayGamesPlatform.InitializeInstance(config);

        // Disable to debug log
        PlayGamesPlatform.DebugLogEnabled = false;

        PlayGamesPlatform.Activate();
        // Authenticate with google
        PlayGamesPlatform.Instance.localUser.Authenticate((bool success, string result) =>
        {
            Debug.Log("Authenticate processed with result: " + success + "->" + result);

            if (success) // if successful authentic
            {
                if (PlayGamesPlatform.Instance.Video == null)
                {
                    Debug.Log("video is null!!!");
                }

                PlayGamesPlatform.Instance.Video.GetCaptureCapabilities((ResponseStatus status, VideoCapabilities capabilities) =>
                {
                    var isSuccess = CommonTypesUtil.StatusIsSuccess(status);

                    if (isSuccess)
                    {
                        // All five conditions must hold. If any one is missing, no listener is
                        // registered and no polling is started.
                        if (capabilities.IsCameraSupported && capabilities.IsMicSupported && capabilities.IsWriteStorageSupported && capabilities.SupportsCaptureMode(VideoCaptureMode.File) && capabilities.SupportsQualityLevel(VideoQualityLevel.SD))
                        {
                            // You can start the request here.
                            PlayGamesPlatform.Instance.Video.RegisterCaptureOverlayStateChangedListener(this);
                            isRecordEnabled = true;
                            // Polling starts only here, so checkState never runs unless the
                            // capability check passed.
                            StartCoroutine(checkState());
                            Debug.Log("All requested capabilities are present.");
                        }
                        else
                        {
                            Debug.Log("Not all requested capabilities are present!");
                        }
                    }
                    else
                    {
                        isRecordEnabled = false;
                        Debug.Log("Error: " + status.ToString());
                    }
                });
            }
            else
            {
                Debug.Log("authentication failed");
            }
        });
    }

    /// <summary>
    /// Returns false when the platform or its video client is null. Otherwise IsCaptureSupported is
    /// called twice, once for the log and once for the result.
    /// </summary>
    public bool isCaptureSupported()
    {
        if ((PlayGamesPlatform.Instance != null) && (PlayGamesPlatform.Instance.Video != null))
        {
            Debug.Log("PlayGamesPlatform.Instance.Video.IsCaptureSupported: " + PlayGamesPlatform.Instance.Video.IsCaptureSupported());
            return PlayGamesPlatform.Instance.Video.IsCaptureSupported();
        }
        Debug.Log("PlayGamesPlatform.Instance.Video is nulll!!!!!");
        return false;
    }


    public static bool IsReplayKitUsable()
    {
        return false;
    }

    /// <summary>
    /// Returns the flag kept by the overlay callback and the checkState poll. It stays false until
    /// one of them reports capturing.
    /// </summary>
    public static bool recording()
    {
        return isRecording;
    }

    /// <summary>
    /// Only opens the capture overlay. Recording begins when the user starts it there, which the
    /// overlay listener then reports.
    /// </summary>
    public static void StartRecording()
    {
        if (PlayGamesPlatform.Instance == null)
        {
            Debug.Log("instance is null!!!");
            return;
        }

        if ((PlayGamesPlatform.Instance.localUser == null) || (!PlayGamesPlatform.Instance.localUser.authenticated))
        {
            Debug.Log("user not authenticated");
            return;
        }

        if (PlayGamesPlatform.Instance.Video == null)
        {
            Debug.Log("video is null!!!");
            return;
        }

        Debug.Log("attemping recording video");
        // Availability is checked asynchronously, so this method returns before the overlay can
        // appear.
        PlayGamesPlatform.Instance.Video.IsCaptureAvailable(VideoCaptureMode.File, (ResponseStatus status, bool isAvailable) =>
        {
            var isSuccess = CommonTypesUtil.StatusIsSuccess(status);
            Debug.Log(status);
            if (isSuccess)
            {
                if (isAvailable)
                {
                    Debug.Log("trying to start recording video");
                    PlayGamesPlatform.Instance.Video.ShowCaptureOverlay();
                }
                else
                {
                    Debug.Log("Video capture is unavailable. Is the overlay already open?");
                }
            }
            else
            {
                Debug.Log("Error: " + status.ToString());
            }
        });

        // This event is built and sent right after the query is issued, before its callback
        // reports any result.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("status", "failedconnect");
        AdvancedLogger.LogEvent("videorecording", dic);
    }

    // Stop screen recording
    public static void StopRecording()
    {
    }

    // Discard the recorded video
    public static void DiscardVideo()
    {
    }


    // Load preview window 
    public static void PreviewVideo()
    {
    }

    /// <summary>
    /// Loops for the component's lifetime. Each pass requests the capture state, waits frame by
    /// frame until the callback sets finished, then pauses 0.5 s, so only one request is
    /// outstanding at a time.
    /// </summary>
    private IEnumerator checkState()
    {
        while (true)
        {
            if (PlayGamesPlatform.Instance == null)
                yield return null;
            if (PlayGamesPlatform.Instance.Video == null)
                yield return null;

            bool finished = false;
            PlayGamesPlatform.Instance.Video.GetCaptureState((ResponseStatus status, VideoCaptureState state) =>
            {
                var isSuccess = CommonTypesUtil.StatusIsSuccess(status);

                // A failed status leaves isRecording as it was, but finished is still set so the
                // loop moves on.
                if (isSuccess)
                {
                    if (state.IsCapturing)
                    {
                        isRecording = true;
                    }
                    else
                    {
                        isRecording = false;
                    }
                }
                finished = true;
            });

            while (!finished)
                yield return null;

            yield return new WaitForSeconds(0.5f);
        }
    }
    // CaptureOverlayListner event handling here
    public void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> VideoCaptureOverlayState: " + overlayState);
        // Started sets the flag and Stopped or Dismissed clears it. Any other overlay state leaves
        // it unchanged.
        if (overlayState == VideoCaptureOverlayState.Started)
        {
            isRecording = true;
        }
        if ((overlayState == VideoCaptureOverlayState.Stopped) || (overlayState == VideoCaptureOverlayState.Dismissed))
        {
            isRecording = false;
        }
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> isRecording: " + isRecording);
    }

}
