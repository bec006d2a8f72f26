/*
 * TestPolyData is a component that calls WWWManager.GetPolygonData once on Start. TilePoint is a
 * mutable pair of double coordinates, and TileCover uses it for ring points in tile units. Polygon
 * holds a bounding box as four edges and turns it into a closed five-point ring. TileCover builds
 * a Polygon from a bbox list and walks that ring's edges to find the tiles it covers.
 */
using System.Collections.Generic;
using Gamelogic;
using UnityEngine;
using DrasaNia;

namespace DrasaNia
{
    public class TestPolyData : GameBehaviour
    {
        public void Start()
        {
            WWWManager.GetPolygonData();
        }
    }

    public class TilePoint
    {
        public TilePoint(double x1, double y1)
        {
            X = x1;
            Y = y1;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Polygon
    {
        public Polygon(double west, double south, double east, double north)
        {
            West = west;
            South = south;
            East = east;
            North = north;
        }

        /// <summary>
        /// The list is read as west, south, east, north, so it must hold at least four items.
        /// </summary>
        public Polygon(IList<double> bbox)
        {
            West = bbox[0];
            South = bbox[1];
            East = bbox[2];
            North = bbox[3];
        }

        public double West { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double North { get; set; }

        /// <summary>
        /// Corners go (W,S), (W,N), (E,N), (E,S), then (W,S) again, so the last point closes the
        /// ring. For example, bbox 0,0,1,1 gives (0,0),(0,1),(1,1),(1,0),(0,0).
        /// </summary>
        public List<List<double>> GetCoordinates()
        {
            var poly = new List<double> { West, South, East, North };
            return new List<List<double>>
            {
              new List<double> { poly[0], poly[1] },
              new List<double> { poly[0], poly[3] },
              new List<double> { poly[2], poly[3] },
              new List<double> { poly[2], poly[1] },
              new List<double> { poly[0], poly[1] }
            };
        }
    }
}
