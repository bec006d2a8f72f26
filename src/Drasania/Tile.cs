/*
 * Tile models a map tile by column X, row Y and zoom Z. Each zoom level has 2^Z tiles per side,
 * and rows count downward from the northern edge. The tile can give its quadkey string, its
 * longitude/latitude bounding box and a closed ring built from that box. The quadkey and the box
 * are worked out on the first call and cached, so changing X, Y or Z later does not update them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaNia
{
    public class Tile
    {
        const double DegreesToRadians = Math.PI / 180.0;
        const double RadiansToDegrees = 180.0 / Math.PI;

        public Tile(double x1, double y1, double z1)
        {
            X = x1;
            Y = y1;
            Z = z1;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        string quadkey;
        /// <summary>
        /// Each digit, from the highest bit to the lowest, adds 1 for a set X bit and 2 for a set Y
        /// bit. For example, X=3, Y=5, Z=3 gives "213". Z=0 gives an empty string, and fractional
        /// X, Y and Z are truncated.
        /// </summary>
        public string QuadKey()
        {
            if (quadkey != null) return quadkey;
            int digits = (int)Z;
            string[] quad = new string[digits];
            for (int i = digits; i > 0; i--)
            {
                int digit = 0;
                int mask = 1 << (i - 1);
                if (((int)X & mask) != 0)
                {
                    digit++;
                }
                if (((int)Y & mask) != 0)
                {
                    digit += 2;
                }
                quad[digits - i] = digit.ToString();
            }
            quadkey = string.Join(string.Empty, quad);
            return quadkey;
        }

        List<double> bbox;
        /// <summary>
        /// tile2lat falls as y grows, so the values come out as western lon, southern lat (row
        /// Y+1), eastern lon, northern lat (row Y), whatever the local names say.
        /// </summary>
        public List<double> ToBBOX()
        {
            if (bbox != null) return bbox;
            var east = tile2lon(X + 1, Z);
            var west = tile2lon(X, Z);
            var north = tile2lat(Y + 1, Z);
            var south = tile2lat(Y, Z);
            bbox = new List<double> { west, north, east, south };
            return bbox;
        }

        /// <summary>
        /// Gives the same closed corner order as Polygon.GetCoordinates, but with the cached bbox
        /// as its input.
        /// </summary>
        public List<List<double>> ToPolygon()
        {
        var poly = ToBBOX();
            return new List<List<double>>
            {
                new List<double> { poly[0], poly[1] },
                new List<double> { poly[0], poly[3] },
                new List<double> { poly[2], poly[3] },
                new List<double> { poly[2], poly[1] },
                new List<double> { poly[0], poly[1] }
            };
        }
        
        double tile2lon(double x, double z)
        {
            // For example, x=0 gives -180 and x=2^z gives 180, with a linear scale in between.
            return x / Math.Pow(2.0, z) * 360.0 - 180.0;
        }

        double tile2lat(double y, double z)
        {
            // This is the inverse Mercator formula, atan(sinh(n)). y=0 gives about 85.05 degrees,
            // and y=2^(z-1) gives 0.
            var n = Math.PI - 2.0 * Math.PI * y / Math.Pow(2.0, z);
            return RadiansToDegrees * Math.Atan(0.5 * (Math.Exp(n) - Math.Exp(-n)));
        }
    }
}
