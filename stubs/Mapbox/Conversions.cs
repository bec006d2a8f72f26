// Stand-in for the Mapbox SDK for Unity (a renderer and tile server, not rebuilt):
// Mapbox.Unity.Utilities, the Web Mercator math (EPSG:3857 on a sphere of radius 6378137 m)
// between latitude/longitude, Mercator metres, slippy-map tile numbers and the map's world space.
// World space is the x/z plane: x east, z north, in Mercator metres from a reference point
// (the map's CenterMercator) times a scale (the map's WorldRelativeScale).
using System;
using Mapbox.Utils;
using UnityEngine;

namespace Mapbox.Unity.Utilities
{
    public static class Conversions
    {
        /// <summary>The WGS84 equatorial radius, the sphere Web Mercator projects.</summary>
        internal const double EarthRadius = 6378137.0;

        /// <summary>The latitude where Web Mercator's square world ends.</summary>
        internal const double MaxLatitude = 85.0511287798066;

        /// <summary>The tile (x, y) holding a point at a zoom, as whole numbers: x = floor((lon + 180) / 360 * 2^zoom).</summary>
        public static Vector2d LatitudeLongitudeToTileId(double latitude, double longitude, int zoom)
        {
            double n = Math.Pow(2.0, zoom);
            double x = Math.Floor((longitude + 180.0) / 360.0 * n);
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, latitude)) * Math.PI / 180.0;
            double y = Math.Floor((1.0 - Math.Log(Math.Tan(lat) + 1.0 / Math.Cos(lat)) / Math.PI) / 2.0 * n);
            return new Vector2d(Math.Max(0, Math.Min(n - 1, x)), Math.Max(0, Math.Min(n - 1, y)));
        }

        /// <summary>A (latitude, longitude) point as Web Mercator metres (x east, y north of 0, 0).</summary>
        public static Vector2d LatLonToMeters(Vector2d latitudeLongitude)
        {
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, latitudeLongitude.x));
            double x = latitudeLongitude.y * Math.PI / 180.0 * EarthRadius;
            double y = Math.Log(Math.Tan(Math.PI / 4.0 + lat * Math.PI / 360.0)) * EarthRadius;
            return new Vector2d(x, y);
        }

        /// <summary>Web Mercator metres back to (latitude, longitude).</summary>
        public static Vector2d MetersToLatLon(Vector2d meters)
        {
            double lon = meters.x / EarthRadius * 180.0 / Math.PI;
            double lat = (2.0 * Math.Atan(Math.Exp(meters.y / EarthRadius)) - Math.PI / 2.0) * 180.0 / Math.PI;
            return new Vector2d(lat, lon);
        }
    }

    public static class VectorExtensions
    {
        /// <summary>A (latitude, longitude) point as world (x east, y north): its Mercator metres from refPoint, times scale.</summary>
        public static Vector2d GeoToWorldPosition(this Vector2d latitudeLongitude, Vector2d refPoint, float scale)
        {
            Vector2d meters = Conversions.LatLonToMeters(latitudeLongitude);
            return new Vector2d((meters.x - refPoint.x) * scale, (meters.y - refPoint.y) * scale);
        }

        /// <summary>(x, y) as the world point (x, 0, y).</summary>
        public static Vector3 ToVector3xz(this Vector2d v)
        {
            return new Vector3((float)v.x, 0f, (float)v.y);
        }

        /// <summary>Where a transform stands, as (latitude, longitude): the inverse of GeoToWorldPosition on its x and z.</summary>
        public static Vector2d GetGeoPosition(this Transform t, Vector2d refPoint, float scale)
        {
            Vector3 p = t.position;
            return Conversions.MetersToLatLon(new Vector2d((double)p.x / scale + refPoint.x, (double)p.z / scale + refPoint.y));
        }
    }
}
