// Stand-in for Google Play Games (a sign-in service) and its video-recording API (the phone's screen
// capture, a device). The phone's Google account signs in; capture is supported only when the host
// says so (--capture), else not. The capture overlay is the phone's own screen: the host's
// `capture record|stop|dismiss` commands are the user's taps on it.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Video;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Success = 1,
        InternalError = -2
    }

    public static class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            return status > 0;
        }
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.Video
{
    public enum VideoCaptureMode
    {
        File = 0,
        Stream = 1
    }

    public enum VideoQualityLevel
    {
        SD = 0,
        HD = 1
    }

    public enum VideoCaptureOverlayState
    {
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }

    public interface CaptureOverlayStateListener
    {
        void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState);
    }

    public class VideoCapabilities
    {
        readonly bool supported;

        internal VideoCapabilities(bool supported)
        {
            this.supported = supported;
        }

        public bool IsCameraSupported => supported;
        public bool IsMicSupported => supported;
        public bool IsWriteStorageSupported => supported;

        public bool SupportsCaptureMode(VideoCaptureMode mode)
        {
            return supported && mode == VideoCaptureMode.File;
        }

        public bool SupportsQualityLevel(VideoQualityLevel level)
        {
            return supported;
        }
    }

    public class VideoCaptureState
    {
        internal VideoCaptureState(bool capturing)
        {
            IsCapturing = capturing;
        }

        public bool IsCapturing { get; }
    }

    /// <summary>The phone's screen capture: the overlay opens, then records when the user taps it.</summary>
    public class VideoClient
    {
        readonly bool supported;
        readonly List<CaptureOverlayStateListener> listeners = new List<CaptureOverlayStateListener>();
        bool overlayShown;
        bool capturing;

        internal VideoClient(bool supported)
        {
            this.supported = supported;
        }

        public bool IsCaptureSupported()
        {
            return supported;
        }

        public void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback)
        {
            // The status here is always Success, and every capability equals the single host
            // setting, rather than being read from the device.
            callback(ResponseStatus.Success, new VideoCapabilities(supported));
        }

        public void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener)
        {
            listeners.Add(listener);
        }

        public void IsCaptureAvailable(VideoCaptureMode mode, Action<ResponseStatus, bool> callback)
        {
            callback(ResponseStatus.Success, supported && mode == VideoCaptureMode.File && !overlayShown);
        }

        public void ShowCaptureOverlay()
        {
            if (!supported || overlayShown)
                return;
            Debug.Log("Play Games: capture overlay shown");
            overlayShown = true;
            Tell(VideoCaptureOverlayState.Shown);
        }

        public void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback)
        {
            callback(ResponseStatus.Success, new VideoCaptureState(capturing));
        }

        /// <summary>The user's tap on the overlay: "record", "stop" or "dismiss"; false when the overlay has no such button now.</summary>
        public bool Tap(string button)
        {
            if (!overlayShown || (button == "record") == capturing && button != "dismiss")
                return false;
            capturing = button == "record";
            overlayShown = button != "dismiss";
            Debug.Log("Play Games: capture " + (button == "record" ? "started" : button == "stop" ? "stopped" : "overlay dismissed"));
            Tell(button == "record" ? VideoCaptureOverlayState.Started : button == "stop" ? VideoCaptureOverlayState.Stopped : VideoCaptureOverlayState.Dismissed);
            return true;
        }

        void Tell(VideoCaptureOverlayState state)
        {
            foreach (CaptureOverlayStateListener listener in listeners.ToArray())
                listener.OnCaptureOverlayStateChanged(state);
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>The signed-in player; Authenticate signs in the phone's Google account.</summary>
    public class PlayGamesLocalUser : UnityEngine.SocialPlatforms.ILocalUser
    {
        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in always succeeds here, with a fixed message, whereas the library's Authenticate
        /// can report failure to the callback.
        /// </summary>
        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = true;
            callback(true, "signed in");
        }
    }

    public class PlayGamesPlatform
    {
        static bool captureSupported;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        public VideoClient Video { get; }

        PlayGamesPlatform(bool captureSupported)
        {
            Video = new VideoClient(captureSupported);
        }

        /// <summary>The host's setting: whether the phone supports screen capture. A new start has no platform yet.</summary>
        public static void SetCaptureSupport(bool supported)
        {
            captureSupported = supported;
            Instance = null;
        }

        /// <summary>
        /// The configuration argument is ignored in this stub, whereas the library applies it to
        /// the client it creates.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform(captureSupported);
        }

        /// <summary>
        /// Unlike the library's Activate, this one does not make the platform Social.Active.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            return Instance ?? (Instance = new PlayGamesPlatform(captureSupported));
        }
    }
}
