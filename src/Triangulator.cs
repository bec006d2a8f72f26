/*
 * Triangulates a simple 2D polygon, given as an ordered vertex list, by ear clipping, and returns
 * indices into the input three at a time, one triple per triangle. Triangulate uses the signed
 * Area to work in counter-clockwise order. It then keeps asking Snip whether three consecutive
 * remaining vertices form an ear, and removes the middle vertex each time one does.
 */
using UnityEngine;
using System.Collections.Generic;
 
public static class Triangulator 
{
    public static List<int> Triangulate(this List<Vector2> points)
    {
        List<int> indices = new List<int>();
 
        int n = points.Count;
        // Fewer than three points give an empty list.
        if (n < 3)
            return indices;
 
        int[] V = new int[n];
        // A positive signed area means the input is counter-clockwise; otherwise the working order
        // V is reversed so that Snip always sees counter-clockwise winding.
        if (Area(points) > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }
 
        int nv = n;
        // This guards against looping forever. If 2*nv attempts pass without clipping an ear, as
        // with self-intersecting or degenerate input, the method returns the triangles found so
        // far.
        int count = 2 * nv;
        int m = 0;
        for (int v = nv - 1; nv > 2; )
        {
            if ((count--) <= 0)
                return indices;
 
            // Takes three consecutive working vertices u, v and w, wrapping to 0 past the end. For
            // example, with nv=4 and v=3, this gives u=3, v=0 and w=1.
            int u = v;
            if (nv <= u)
                u = 0;
            v = u + 1;
            if (nv <= v)
                v = 0;
            int w = v + 1;
            if (nv <= w)
                w = 0;
 
            if (Snip(points, u, v, w, nv, V))
            {
                int a, b, c, s, t;
 
                a = V[u];
                b = V[v];
                c = V[w];
 
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
 
                m++;
 
                // Removes the ear tip v from the working array by shifting the later entries down
                // one place.
                for (s = v, t = v + 1; t < nv; s++, t++)
                    V[s] = V[t];
                nv--;
                count = 2 * nv;
            }
        }
 
        // Reversing the list reverses both the order of the triangles and the order of the three
        // indices within each one.
        indices.Reverse();
        return indices;
    }
 
    static float Area(List<Vector2> points)
    {
        int n = points.Count;
        float A = 0f;
        // The shoelace formula: it sums the cross products of the edges from p to q, starting with
        // the closing edge from the last vertex to the first.
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = points[p];
            Vector2 qval = points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }
 
    static bool Snip(List<Vector2> points, int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = points[V[u]];
        Vector2 B = points[V[v]];
        Vector2 C = points[V[w]];
        // Rejects reflex and collinear corners, since the cross product of AB and AC must exceed
        // Mathf.Epsilon.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;
        for (p = 0; p < n; p++)
        {
            // If any other remaining vertex lies inside or on ABC, cutting that triangle off would
            // cross the polygon, so it is not an ear.
            if ((p == u) || (p == v) || (p == w))
                continue;
            Vector2 P = points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }
        return true;
    }
 
    static bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;
 
        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;
 
        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;
 
        // P counts as inside when it lies to the left of, or on, each edge of the
        // counter-clockwise triangle ABC.
        return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
    }
}
