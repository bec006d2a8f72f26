/*
 * Finds the tiles that cover a polygon ring. LineCover walks each edge across the maxZoom grid and
 * puts every boundary tile into a shared hash of string IDs. It also returns the points where the
 * ring changes row. PolygonCover pairs those crossings within each row and adds the tiles between
 * them to a list, leaving out boundary tiles. GetTiles then joins the two sets. When the zoom
 * range is wider than one level, MergeTiles repeatedly replaces complete 2x2 sibling blocks with
 * their parent tile, going up toward minZoom. ToID packs x, y and z into one integer string, and
 * FromID reverses it.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace DrasaNia
{
    public class TileCover
    {
        const double DegreesToRadians = Math.PI / 180.0;
        const double RadiansToDegrees = 180.0 / Math.PI;

        public static List<Tile> GetTiles(List<double> bbox, int minZoon, int maxZoom)
        {
            // The bbox must be in west, south, east, north order, the order Polygon's list
            // constructor reads.
            var poly = new Polygon(bbox);
            return GetTiles(poly.GetCoordinates(), minZoon, maxZoom);
        }

        public static List<Tile> GetTiles(List<List<double>> coords, int minZoom, int maxZoom)
        {
            var tileHash = new HashSet<string>();
            var tileArray = new List<Tile>();
            PolygonCover(ref tileHash, ref tileArray, coords, maxZoom);

            if (minZoom != maxZoom)
            {
                // This counts only the interior tiles from PolygonCover, taken before the boundary
                // tiles are appended. The loop below adds just those IDs, so the hash then holds
                // every covering tile, and MergeTiles needs that to check siblings.
                var parentCount = tileArray.Count;
                AppendHashTiles(ref tileHash, ref tileArray);

                for (var i = 0; i < parentCount; ++i)
                {
                    var newTile = tileArray[i];
                    tileHash.Add(ToID(newTile.X, newTile.Y, newTile.Z));
                }

                return MergeTiles(ref tileHash, ref tileArray, minZoom, maxZoom);

            }

            AppendHashTiles(ref tileHash, ref tileArray);
            return tileArray;
        }

        // Merge tiles progressively upward in zoom level.
        public static List<Tile> MergeTiles(ref HashSet<string> tileHash, ref List<Tile> tiles, int minZoom, int maxZoom)
        {
            // The result collects every tile that is never merged, at any level, plus the parents
            // that reach minZoom. If minZoom is not below maxZoom, the loop never runs and the
            // result is empty.
            var newTiles = new List<Tile>();

            // Work up towards the minimum zoom level.
            for (var z = maxZoom; z > minZoom; z--)
            {
                var visited = new HashSet<string>();
                var newParentTiles = new List<Tile>();

                for (var i = 0; i < tiles.Count; i++)
                {
                    var tile = tiles[i];
                    // Only the top-left tile of a 2x2 block, with even x and y, can start a merge,
                    // but odd tiles can still reach the result in the second loop.
                    if (tile.X % 2 != 0 || tile.Y % 2 != 0) continue;

                    var t1 = ToID(tile.X + 1, tile.Y, z);
                    var t2 = ToID(tile.X, tile.Y + 1, z);
                    var t3 = ToID(tile.X + 1, tile.Y + 1, z);
                    // All four siblings must be in the hash. For example, (4,6), (5,6), (4,7) and
                    // (5,7) at level z merge into (2,3) at level z-1.
                    if (!(tileHash.Contains(t1) && tileHash.Contains(t2) && tileHash.Contains(t3))) continue;

                    tileHash.Remove(ToID(tile.X, tile.Y, tile.Z));
                    tileHash.Remove(t1);
                    tileHash.Remove(t2);
                    tileHash.Remove(t3);

                    var parentTile = new Tile(tile.X / 2, tile.Y / 2, z - 1);

                    // Parents at minZoom go straight to the result. Parents at other levels become
                    // the next round's tiles and hash.
                    if (z - 1 == minZoom)
                    {
                        newTiles.Add(parentTile);
                    }
                    else
                    {
                        visited.Add(ToID(tile.X / 2, tile.Y / 2, z - 1));
                        newParentTiles.Add(parentTile);
                    }
                }

                for (var i = 0; i < tiles.Count; i++)
                {
                    var t = tiles[i];
                    // Tiles whose IDs were removed by a merge are covered by their parent, so they
                    // are left out.
                    if (!tileHash.Contains(ToID(t.X, t.Y, t.Z))) continue;
                    newTiles.Add(t);
                }

                // Both are ref, so the caller's variables are replaced at each level. After the
                // last level both are empty.
                tileHash = visited;
                tiles = newParentTiles;
            }

            return newTiles;
        }

        public static void PolygonCover(ref HashSet<string> tileHash, ref List<Tile> tileArray, List<List<double>> geom, int zoom)
        {
            var intersections = new List<TilePoint>();

            var ring = LineCover(ref tileHash, geom, zoom);
            int i, j, k = ring.Count;
            // j trails i as the previous ring point and ii is the next one, wrapping at both ends.
            // An empty ring skips the loop.
            for (i = 0, j = k - 1; i < k; j = i++)
            {
                var ii = (i + 1) % k;
                var p0 = ring[i].Y;
                // Local top and bottom points, and points in the same row as the next point, do
                // not cross the row. Only the remaining points count as crossings.
                if ((p0 <= ring[j].Y && p0 <= ring[ii].Y) ||
                    (p0 >= ring[j].Y && p0 >= ring[ii].Y) ||
                    p0 == ring[ii].Y)
                {
                    continue;
                }
                intersections.Add(ring[i]);
            }

            intersections = (from l in intersections
                             orderby l.Y, l.X
                             select l).ToList();

            // After sorting by row and then column, items 0-1, 2-3 and so on are taken as the left
            // and right edges of one span. The crossings must pair up within each row.
            for (i = 0; i < intersections.Count; i += 2)
            {
                var y = intersections[i].Y;
                for (var x = intersections[i].X + 1; x < intersections[i + 1].X; x++)
                {
                    var tile = ToID(x, y, zoom);
                    // Boundary tiles are already in the hash, so only tiles strictly inside the
                    // span are added to the list.
                    if (tileHash.Contains(tile)) continue;
                    tileArray.Add(new Tile(x, y, zoom));
                }
            }
        }

        public static void AppendHashTiles(ref HashSet<string> hash, ref List<Tile> tiles)
        {
            // The tiles come out in HashSet enumeration order, which is not specified.
            tiles.AddRange(from s in hash
                           select FromID(s));
        }

        public static List<TilePoint> LineCover(ref HashSet<string> tileHash, List<List<double>> coords, int maxZoom)
        {
            double lastX = double.MinValue;
            double lastY = double.MinValue;
            double firstY = double.MinValue;
            var points = new List<TilePoint>();
            // Each pair of consecutive coordinates is one edge. Zero-length edges are skipped.
            for (var l = 0; l < coords.Count - 1; l++)
            {
                
                var a = PointToTileFraction(coords[l][0], coords[l][1], maxZoom);
                var b = PointToTileFraction(coords[l + 1][0], coords[l + 1][1], maxZoom);
                
                var x0 = a.X;
                var y0 = a.Y;
                var x1 = b.X;
                var y1 = b.Y;
                var dx = x1 - x0;
                var dy = y1 - y0;
                if (dy == 0 && dx == 0)
                {
                    continue;
                }
                var sx = (dx > 0) ? 1 : -1;
                var sy = (dy > 0) ? 1 : -1;
                var x = Math.Floor(x0);
                firstY = Math.Floor(y0);
                // tMaxX is the fraction of the edge at which the next column line is crossed. For
                // example, x0=2.25 and dx=1.5 give x=2, tMaxX=0.5 and tdx of about 0.667, so
                // column 3 is entered halfway along and no further column is reached. A zero delta
                // uses int.MaxValue, so that axis is never stepped.
                var tMaxX = (dx != 0) ? Math.Abs(((dx > 0 ? 1 : 0) + x - x0) / dx) : int.MaxValue;
                var tMaxY = (dy != 0) ? Math.Abs(((dy > 0 ? 1 : 0) + firstY - y0) / dy) : int.MaxValue;
                var tdx = Math.Abs(sx / dx);
                var tdy = Math.Abs(sy / dy);

                // The starting cell is skipped when it matches the previous edge's last cell,
                // which avoids duplicates where edges join. Here firstY holds the current row, not
                // only the first one.
                if (x != lastX || firstY != lastY)
                {
                    tileHash.Add(ToID(x, firstY, maxZoom));
                    if (firstY != lastY)
                    {
                        points.Add(new TilePoint(x, firstY));
                    }
                    lastX = x;
                    lastY = firstY;
                }
                // Steps one cell at a time along whichever axis line comes next, until both
                // crossings lie past the edge's end at t=1.
                while (tMaxX < 1 || tMaxY < 1)
                {
                    if (tMaxX < tMaxY)
                    {
                        tMaxX += tdx;
                        x += sx;
                    }
                    else
                    {
                        tMaxY += tdy;
                        firstY += sy;
                    }
                    tileHash.Add(ToID(x, firstY, maxZoom));
                    // A ring point is recorded only when the row changes, so the ring has one
                    // point per row step.
                    if (firstY != lastY)
                    {
                        points.Add(new TilePoint(x, firstY));
                    }
                    lastX = x;
                    lastY = firstY;
                }
            }
            // If the walk ends in the same row as the first ring point, the last point is dropped
            // so that row is not recorded twice.
            if (points.Count > 0 && firstY == points[0].Y)
            {
                points.RemoveAt(points.Count - 1);
            }
            Console.Log(ConsoleMessageType.Test, "Ring length is: " + points.Count);
            return points;
        }

        // Get the precise fractional tile location for a point at a zoom level
        public static Tile PointToTileFraction(double lon, double lat, double z)
        {
            // This is the Web Mercator projection. For example, lon 0, lat 0, z 1 gives (1,1).
            // Latitudes of ±90 make the log term infinite.
            var sin = Math.Sin(lat * DegreesToRadians);
            var z2 = Math.Pow(2, z);
            var x = z2 * (lon / 360 + 0.5);
            var y = z2 * (0.5 - 0.25 * Math.Log((1 + sin) / (1 - sin)) / Math.PI);

            return new Tile(x, y, z);
        }

        public static string ToID(double x, double y, double z)
        {
            // For example, x=3, y=5, z=3 gives dim 16 and (80+3)*32+3 = 2659. z must be under 32,
            // and for dim to stay a positive int z can be at most 29. Only integer x and y give
            // strings that FromID can parse.
            var dim = 2 * (1 << ((int)z));
            return ((dim * y + x) * 32 + z).ToString();
        }

        // Hash decode to fractional tile coordinate
        public static Tile FromID(string idS)
        {
            // For example, 2659 gives z = 2659 % 32 = 3 and dim 16. Then (2659-3)/32 = 83, so x =
            // 83 % 16 = 3 and y = 5. A string that is not an integer makes long.Parse throw.
            double id = long.Parse(idS);
            double z = (int)(id % 32);
            var dim = 2 * (1 << (int)z);
            id = (id - z) / 32;
            int mod = (int)(id % dim);
            var y = (int)((id - mod) / dim) % dim;
            return new Tile(mod, y, z);
        }
    }
}
