/*
 * Converts between geographic coordinates and Unity world positions using a spherical Mercator
 * projection shifted by a reference point. The reference point is static, so every instance shares
 * it. Reset has to complete, waiting for MapNav's GPS fix and copying its reference, before
 * conversions are offset from that reference. The two indexers then convert in either direction.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class GeoToUnityMap : DrasaNia.GameBehaviour
{
    public float height = 0;
    public static Vector3 referencePosition;
    bool initialized;

    public void Awake()
    {
        initialized = false;
    }

    /// <summary>
    /// A coroutine that polls the GPS fix every 0.2 s. It throws after more than 20 retries, about
    /// four seconds, and runs the callback only once a fix exists.
    /// </summary>
    public IEnumerator Reset(Action toDoWhenDone)
    {
        MapNav mapNav = GetComponent<MapNav>();
        int retryAttemps = 0;
        while (!mapNav.gpsFix)
        {
            DrasaNia.Console.Log(DrasaNia.ConsoleMessageType.MapNav , "retryAttemps: " + retryAttemps);
            yield return new WaitForSeconds(.2f);
            retryAttemps++;
            if (retryAttemps > 20)
            {
                throw new Exception("Could not connect with the GPS. Make sure your location services are enabled, and try again.");
            }
        }
        initialized = true;
        referencePosition = mapNav.iniRef;
        DrasaNia.Console.Log(DrasaNia.ConsoleMessageType.Game , "Reference X" + referencePosition.x);
        toDoWhenDone();
    }

    public Vector3 this[GeoLocation geoPoint]
    {
        get { return GeoToUnity(geoPoint); }
    }

    public GeoLocation this[Vector3 position]
    {
        get { return UnityToGeo(position); }
    }

    Vector3 GeoToUnity(GeoLocation geoPoint)
    {
        // 20037508.34 is half the Web Mercator circumference in metres. Multiplying longitude by
        // it and dividing by 18000 instead of 180 gives units of 100 m, so longitude 180 maps to
        // about 200375 before the reference is subtracted.
        float x = (geoPoint.Longitude * 20037508.34f / 18000) - referencePosition.x;
        float y = height / 100; // In Centimeters

        // The Mercator y value is ln(tan(45° + lat/2)) converted to degrees and scaled by
        // 1113.195, which is metres per equatorial degree divided by 100. Both axes therefore
        // share the same 100 m unit.
        float z = Mathf.Log(Mathf.Tan((90 + geoPoint.Lattitude) * Mathf.PI / 360)) / Mathf.Deg2Rad * 1113.195f - referencePosition.z;

        return new Vector3(x, y, z);
    }

    GeoLocation UnityToGeo(Vector3 position)
    {
        float lon = 18000 * (position.x + referencePosition.x) / 20037508.34f;
        // Reverses GeoToUnity by adding the reference back and undoing the scaling; the y
        // component is ignored.
        float lat = 360 / Mathf.PI * Mathf.Atan(Mathf.Exp(Mathf.Deg2Rad / 1113.195f * (position.z + referencePosition.z))) - 90;
        return new GeoLocation(lon, lat);
    }
}
