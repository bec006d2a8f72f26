using System;

/// <summary>
/// A point on the earth in degrees, as the database keeps it, and the map tile that holds it.
/// </summary>
[Serializable]
public class Coordinates
{
    public double latitude;
    public double longitude;

    public Coordinates(double latitude, double longitude)
    {
        this.latitude = latitude;
        this.longitude = longitude;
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
