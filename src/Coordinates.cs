using System;
using UnityEngine;

/// <summary>
/// A point on the earth in degrees, as the database keeps it, and the map tile that holds it.
/// </summary>
[Serializable]
public class Coordinates
{
    /// <summary>
    /// Mean earth radius in metres.
    /// </summary>
    const double EarthRadius = 6371000;

    public double latitude;
    public double longitude;
    /// <summary>
    /// How far off the fix may be, in metres (0 when not known).
    /// </summary>
    public float accuracy;

    public Coordinates(double latitude, double longitude)
    {
        this.latitude = latitude;
        this.longitude = longitude;
    }

    public Coordinates(double latitude, double longitude, float accuracy) : this(latitude, longitude)
    {
        this.accuracy = accuracy;
    }

    /// <summary>
    /// The great-circle distance between two points, in metres.
    /// </summary>
    public static double DistanceInMeters(Coordinates a, Coordinates b)
    {
        double lat1 = a.latitude * Math.PI / 180;
        double lat2 = b.latitude * Math.PI / 180;
        double dLat = lat2 - lat1;
        double dLon = (b.longitude - a.longitude) * Math.PI / 180;
        double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
    }

    public double DistanceInMetersFromPoint(Coordinates other)
    {
        return DistanceInMeters(this, other);
    }

    /// <summary>
    /// The distance between the two points' world positions (convertCoordinateToVector).
    /// </summary>
    public float DistanceFromPoint(Coordinates other)
    {
        return Vector3.Distance(convertCoordinateToVector(), other.convertCoordinateToVector());
    }

    /// <summary>
    /// The point's place in the world: metres east (x) and north (z) of the world's origin,
    /// LocationManager.CenterWorldCoordinates, on the ground (y 0).
    /// </summary>
    public Vector3 convertCoordinateToVector()
    {
        Coordinates origin = LocationManager.CenterWorldCoordinates;
        double metresPerDegree = EarthRadius * Math.PI / 180;
        double east = (longitude - origin.longitude) * metresPerDegree * Math.Cos(origin.latitude * Math.PI / 180);
        double north = (latitude - origin.latitude) * metresPerDegree;
        return new Vector3((float)east, 0, (float)north);
    }

    /// <summary>
    /// The bearing of this point seen from the point at (lon, lat), in radians clockwise from
    /// north.
    /// </summary>
    public float gpsAngle(float lon, float lat)
    {
        double lat1 = lat * Math.PI / 180;
        double lat2 = latitude * Math.PI / 180;
        double dLon = (longitude - lon) * Math.PI / 180;
        double y = Math.Sin(dLon) * Math.Cos(lat2);
        double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
        return (float)Math.Atan2(y, x);
    }

    /// <summary>
    /// The quadkey of the Web Mercator tile at this zoom that holds the point: one digit a zoom
    /// level, 0 to 3 for the quarter (left/right, top/bottom) the point lies in.
    /// </summary>
    public string TilePath(int zoom)
    {
        double tiles = Math.Pow(2, zoom);
        double sinLatitude = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180);
        int x = (int)Math.Min(tiles - 1, Math.Max(0, Math.Floor((longitude + 180) / 360 * tiles)));
        int y = (int)Math.Min(tiles - 1, Math.Max(0, Math.Floor((0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI)) * tiles)));
        char[] key = new char[zoom];
        for (int level = zoom; level > 0; level--)
        {
            int mask = 1 << (level - 1);
            key[zoom - level] = (char)('0' + ((x & mask) != 0 ? 1 : 0) + ((y & mask) != 0 ? 2 : 0));
        }
        return new string(key);
    }
}
