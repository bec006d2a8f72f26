// Stand-in for the Mapbox SDK for Unity (a renderer and tile server, not rebuilt): Mapbox.Utils,
// the double-precision vector the SDK keeps geographic values in (x latitude, y longitude, or
// x east, y north for Web Mercator metres), a latitude/longitude box and the tile observer.
using System;
using System.Globalization;

namespace Mapbox.Utils
{
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2d zero
        {
            get { return new Vector2d(0, 0); }
        }

        public static Vector2d operator -(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x - b.x, a.y - b.y);
        }

        /// <summary>"x, y" in invariant digits, e.g. "45.00012, 9.00034".</summary>
        public override string ToString()
        {
            return x.ToString(CultureInfo.InvariantCulture) + ", " + y.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A latitude/longitude box; its corners are kept as south-west and north-east.</summary>
    public struct Vector2dBounds
    {
        internal Vector2d SouthWest;
        internal Vector2d NorthEast;

        /// <summary>The box spanned by two (latitude, longitude) points, in either order.</summary>
        public static Vector2dBounds FromCoordinates(Vector2d from, Vector2d to)
        {
            return new Vector2dBounds
            {
                SouthWest = new Vector2d(Math.Min(from.x, to.x), Math.Min(from.y, to.y)),
                NorthEast = new Vector2d(Math.Max(from.x, to.x), Math.Max(from.y, to.y))
            };
        }
    }

    /// <summary>What a Mapbox.Map.Map tells about its tiles: each state change of a tile.</summary>
    public interface IObserver<T>
    {
        void OnNext(T next);
    }
}
