/*
 * Describes a map tile addressed by X, Y and zoom Z, and computes its quadkey and its bounding box
 * in degrees. Each result is cached on its first call. ToPolygon builds a closed ring from that
 * box.
 */
using System;
using System.Collections.Generic;

public class Tile {

    public Tile(double x1, double y1, double z1) {
        this.X = x1;
        this.Y = y1;
        this.Z = z1;
    }

    const double DegreesToRadians = Math.PI / 180;

    const double RadiansToDegrees = 180 / Math.PI;

    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }

    private string quadkey;

    /// <summary>
    /// Cached, so later changes to X, Y or Z are not reflected. Each zoom level gives one digit,
    /// from bit Z-1 down to bit 0: X's bit adds 1 and Y's bit adds 2. For X=3, Y=5, Z=3 the digits
    /// are 2, 1 and 3, giving "213"; Z=0 gives an empty string.
    /// </summary>
    public string QuadKey() {
        if (this.quadkey != null) {
            return this.quadkey;
        }

        this.quadkey = string.Empty;
        for (var i = (int)this.Z; i > 0; i--) {
            var digit = 0;
            var mask = 1 << (i - 1);
            if (((int)this.X & mask) != 0) {
                digit++;
            }

            if (((int)this.Y & mask) != 0) {
                digit += 2;
            }

            quadkey += digit.ToString();
        }

        return quadkey;
    }

    private List<double> bbox;

    /// <summary>
    /// The order is west, south, east, north: row Y is the north edge and row Y+1 the south edge.
    /// For Z=1, X=0 this gives west -180 and east 0. Cached like the quadkey.
    /// </summary>
    public List<double> ToBBOX() {
        if (this.bbox != null) {
            return this.bbox;
        }

        var lon1 = this.Tile2Longitude(this.X + 1, this.Z);
        var lon2 = this.Tile2Longitude(this.X, this.Z);
        var lat1 = this.Tile2Latitude(this.Y + 1, this.Z);
        var lat2 = this.Tile2Latitude(this.Y, this.Z);

        this.bbox = new List<double> { lon2, lat1, lon1, lat2 };
        return bbox;
    }

    public List<List<double>> ToPolygon() {
        var bbox = this.ToBBOX();
        var polygon = new List<List<double>>{
            new List<double>{ bbox[0], bbox[1] },
            new List<double>{ bbox[0], bbox[3] },
            new List<double>{ bbox[2], bbox[3] },
            new List<double>{ bbox[2], bbox[1] },
            new List<double>{ bbox[0], bbox[1] }
        };

        return polygon;
    }

    /// <summary>
    /// Maps x across 0..2^z linearly onto -180..180 degrees.
    /// </summary>
    private double Tile2Longitude(double x, double z) {
        return ((x / Math.Pow(2.0, z) * 360.0) - 180.0);
    }

    /// <summary>
    /// Inverse Web Mercator: the latitude is atan(sinh(n)), with sinh written as half of e^n -
    /// e^-n. Row y=0 gives about 85.05 degrees.
    /// </summary>
    private double Tile2Latitude(double y, double z) {
        double n = Math.PI - ((2.0 * Math.PI * y) / Math.Pow(2.0, z));

        return (RadiansToDegrees * Math.Atan((0.5 * (Math.Exp(n) - Math.Exp(-n)))));
    }
}
