/*
 * Immutable longitude and latitude pair stored as floats. It converts to and from Vector2 with x
 * as longitude and y as latitude, and offers interpolation and a planar distance.
 */
using UnityEngine;

public struct GeoLocation
{
    private readonly float lattitude;
    private readonly float longitude;

    public static readonly GeoLocation UnusedMarker = new GeoLocation(-333f,-333f);

    public GeoLocation(Vector2 v)
    {
        lattitude = v.y;
        longitude = v.x;
    }

    public GeoLocation(float longitude,float lattitude)
    {
        this.longitude = longitude;
        this.lattitude = lattitude;
    }

    public float Lattitude
    {
        get { return lattitude; }
    }

    public float Longitude
    {
        get { return longitude; }
    }

    public Vector2 ToVector2()
    {
        return new Vector2(longitude, lattitude);
    }

    public override string ToString ()
    {
        return "(LON: " + Longitude.ToString() + "LAT: " + Lattitude.ToString() + ")";
    }

    public static GeoLocation Lerp(GeoLocation from, GeoLocation to, float t)
    {
        // Mathf.Lerp clamps t to the range 0..1, so each axis of the result lies between the two
        // endpoints.
        return new GeoLocation(Mathf.Lerp(from.Longitude, to.Longitude, t), Mathf.Lerp(from.Lattitude, to.Lattitude, t));
    }

    /// <summary>
    /// Returns the Euclidean distance in coordinate units, weighting both axes equally. For
    /// example, (0,0) to (3,4) gives 5.
    /// </summary>
    public static float DistanceBetween(GeoLocation location1,GeoLocation location2){
		var latDif = location1.Lattitude - location2.Lattitude;
		var longDif = location1.Longitude - location2.Longitude;
		float distance = Mathf.Sqrt (latDif * latDif + longDif * longDif);
		return distance;
	}
}
