// Stand-in for UnityEngine.Application, Screen, SystemInfo, Input, QualitySettings, Handheld and
// XR settings: values the host sets. The app runs as on an Android phone (a 1080x1920 screen).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        English = 10
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string version { get; } = "1.0";

        /// <summary>True once the app asked to close; the host stops then.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        /// <summary>The app's own folder on the device: the --data folder.</summary>
        public static string persistentDataPath
        {
            get { return Engine.DataPath; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform { get; } = RuntimePlatform.Android;

        /// <summary>A player on the phone, not the editor.</summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static SystemLanguage systemLanguage { get; } = SystemLanguage.English;

        /// <summary>The device's network, which the host sets.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Nothing is drawn, so there is no picture to save: the request is printed.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            Debug.Log("Application.CaptureScreenshot " + filename + " x" + superSize);
        }

        /// <summary>The browser is not rebuilt: the URL is printed.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; } = 1080;

        public static int height { get; } = 1920;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The display's mode: the phone's screen.</summary>
        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SystemInfo
    {
        /// <summary>The phone's battery, from 0 to 1.</summary>
        public static float batteryLevel { get; set; } = 1f;

        public static string operatingSystem { get; } = "Android OS 9 / API-28";

        public static bool supportsGyroscope { get; } = true;

        /// <summary>The phone's id, made once for its --data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = System.IO.Path.Combine(Engine.DataPath, "device-id");
                if (!System.IO.File.Exists(path))
                    System.IO.File.WriteAllText(path, System.Guid.NewGuid().ToString("N"));
                return System.IO.File.ReadAllText(path);
            }
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Return = 13,
        Space = 32,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        O = 111,
        P = 112,
        U = 117,
        Y = 121,
        LeftShift = 304,
        LeftControl = 306
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The phone's gyroscope: the app sets how often it is sampled; the phone is held
    /// still, so its attitude stays the same.</summary>
    public class Gyroscope
    {
        public float updateInterval { get; set; } = 0.0167f;
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public double timestamp { get; internal set; }
    }

    /// <summary>The phone's GPS: it has a position only when the host gives one (--location, location).</summary>
    public class LocationService
    {
        bool hasPosition;
        bool started;
        LocationInfo position;

        /// <summary>The phone's location setting: on when the host gives a position.</summary>
        public bool isEnabledByUser
        {
            get { return hasPosition; }
        }

        public LocationServiceStatus status
        {
            get { return !started ? LocationServiceStatus.Stopped : hasPosition ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        }

        public LocationInfo lastData
        {
            get { return position; }
        }

        public void Start()
        {
            started = true;
        }

        /// <summary>Starts with a wanted accuracy and update distance, in metres; the fix here is what the host gives.</summary>
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            Start();
        }

        /// <summary>The host's device input: where the phone is now.</summary>
        public void SetDevicePosition(float latitude, float longitude)
        {
            hasPosition = true;
            position = new LocationInfo { latitude = latitude, longitude = longitude, horizontalAccuracy = 5, timestamp = Time.time };
        }
    }

    /// <summary>The phone's compass: it points north (heading 0).</summary>
    public class Compass
    {
        public bool enabled { get; set; }
        public float trueHeading { get; internal set; }
    }

    public static class Input
    {
        public static LocationService location { get; private set; } = new LocationService();
        public static Compass compass { get; private set; } = new Compass();
        public static Gyroscope gyro { get; private set; } = new Gyroscope();

        /// <summary>The phone lies still, face up: only gravity pulls, along -z.</summary>
        public static Vector3 acceleration
        {
            get { return new Vector3(0, 0, -1); }
        }

        /// <summary>The host has no mouse: the pointer stays at the screen's corner.</summary>
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        /// <summary>The fingers on the screen: none, the one the host's swipe moves or the two its pinch moves.</summary>
        public static Touch[] touches { get; private set; } = new Touch[0];

        /// <summary>The host's device input: a finger down at position, or lifted (null).</summary>
        public static void SetDeviceTouch(Vector2? position)
        {
            touches = position == null ? new Touch[0] : new[] { new Touch { position = position.Value, phase = TouchPhase.Moved } };
        }

        /// <summary>The host's device input: two fingers down at these positions.</summary>
        public static void SetDeviceTouch(Vector2 first, Vector2 second)
        {
            touches = new[] { new Touch { position = first, phase = TouchPhase.Moved }, new Touch { position = second, phase = TouchPhase.Moved } };
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        internal static void Reset()
        {
            location = new LocationService();
            compass = new Compass();
            gyro = new Gyroscope();
            touches = new Touch[0];
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount
        {
            get { return touches.Length; }
        }

        /// <summary>The key the host pressed in this frame (its key command), if any.</summary>
        public static KeyCode? pressedKey;

        public static bool GetKeyDown(KeyCode key)
        {
            return pressedKey == key;
        }
    }
}

namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>The phone's vibration: printed.</summary>
    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
