/*
 * Small 2D helpers on Unity vectors: a length taken from the larger axis, and a
 * point-in-convex-polygon test built from triangle tests.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DrasaNia
{
    public static class Geometry
    {
        /// <summary>
        /// Returns the larger absolute component, so (3,-5) gives 5.
        /// </summary>
        public static float ManhattenMagnitude(this Vector2 v)
        {
            return Mathf.Max(Mathf.Abs(v.x),Mathf.Abs(v.y));
        }

        // Is point inside of convex polygon
        public static bool IsInsidePoly(Vector2 point, IList<Vector2> convexPolygon)
        {
            // Fans the polygon out from vertex 0 into triangles (v0,v1,v2), (v0,v2,v3) and so on,
            // and the point is inside if any of them contains it. With one or two vertices the
            // loop never runs and the result is false.
            Vector2 vert0 = convexPolygon[0];
            for (int i = 1; i < convexPolygon.Count - 1; i++)
            {
                Vector2 vert1 = convexPolygon[i];
                Vector2 vert2 = convexPolygon[i + 1];
                if (PointInTriangle(point, vert1, vert2, vert0))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the signs of the cross products of a-&gt;b with a-&gt;point1 and with
        /// a-&gt;point2. A product of at least 0 means both points are on the same side, or one
        /// lies on the line.
        /// </summary>
        public static bool SameSide(Vector2 point1, Vector2 point2, Vector2 a, Vector2 b)
        {
            float cp1 = (b.x - a.x) * (point1.y - a.y) - (point1.x - a.x) * (b.y - a.y);
            float cp2 = (b.x - a.x) * (point2.y - a.y) - (point2.x - a.x) * (b.y - a.y);
            return (cp1 * cp2 >= 0);
        }

        /// <summary>
        /// The point is inside when, for each edge, it lies on the same side as the opposite
        /// vertex, so points on an edge count as inside.
        /// </summary>
        public static bool PointInTriangle(Vector2 point, Vector2 a, Vector2 b, Vector2 c)
        {
            return SameSide(point, a, b, c) && SameSide(point, b, a, c) && SameSide(point, c, a, b);
        }
    }
}
