using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The device's GPS: starts the location service and follows it. The first fix sets the origin
/// and tells onOriginSet; a later move tells onPlayerLocationChanged.
/// </summary>
public class LocationManager : IZSingleton<LocationManager>
{
    public enum GPSStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    /// <summary>
    /// Set by the first fix; cleared by a listener to have the next fix set the origin again.
    /// </summary>
    public static bool IsOriginSet;

    /// <summary>
    /// The origin: where the player was when the origin was set, (0, 0) before.
    /// </summary>
    public static Coordinates CenterWorldCoordinates = new Coordinates(0, 0);

    public GPSStatus gpsStatus = GPSStatus.Stopped;
    public Coordinates playerLocation = new Coordinates(0, 0);
    public int zoomLevel = Global.zoomLevel;
    public Action<Coordinates> onOriginSet;
    public Action<Coordinates> onPlayerLocationChanged;

    private bool following;

    /// <summary>
    /// Once the location disclaimer has been accepted, the GPS starts whenever this is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (PlayerPrefs.HasKey("GpsDisclaimerAccept"))
            StartAllGpsServices();
    }

    /// <summary>
    /// The compass heading, degrees from north.
    /// </summary>
    public float Heading
    {
        get { return Input.compass.trueHeading; }
    }

    /// <summary>
    /// Asks the GPS for fixes of a metre (true) or of ten metres (false).
    /// </summary>
    public void highAccuracy(bool high)
    {
        Input.location.Start(high ? 1f : 10f, high ? 1f : 10f);
    }

    public void StartAllGpsServices()
    {
        Input.location.Start();
        Input.compass.enabled = true;
        if (!following)
        {
            following = true;
            StartCoroutine(FollowLocation());
        }
    }

    /// <summary>
    /// Reads the location service once a second.
    /// </summary>
    private IEnumerator FollowLocation()
    {
        LocationInfo last = default(LocationInfo);
        while (true)
        {
            gpsStatus = (GPSStatus)Enum.Parse(typeof(GPSStatus), Input.location.status.ToString());
            if (gpsStatus == GPSStatus.Running)
            {
                LocationInfo data = Input.location.lastData;
                bool moved = data.latitude != last.latitude || data.longitude != last.longitude;
                last = data;
                Coordinates location = new Coordinates(data.latitude, data.longitude);
                playerLocation = location;
                if (!IsOriginSet)
                {
                    IsOriginSet = true;
                    CenterWorldCoordinates = location;
                    if (onOriginSet != null)
                        onOriginSet(location);
                }
                else if (moved && onPlayerLocationChanged != null)
                {
                    onPlayerLocationChanged(location);
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
