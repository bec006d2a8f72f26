// Stand-in for Unity's physics queries: Physics.Raycast against the enabled sphere and box colliders
// of the active objects (a ray hits nothing where no collider is), filtered by layer, nearest hit
// first. No bodies move; 2D colliders only mark their object.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        /// <summary>The direction is kept normalized, as Unity keeps it.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                RaycastHit candidate;
                // A ray that starts inside a sphere or box collider hits it here at distance 0, at
                // the ray's origin, while Unity's Physics.Raycast does not report colliders the
                // ray starts inside.
                if (collider.Intersect(ray, out candidate) && candidate.distance <= maxDistance && (!hit || candidate.distance < hitInfo.distance))
                {
                    hitInfo = candidate;
                    hit = true;
                }
            }
            return hit;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>Where the ray first meets the collider, when it does (a ray starting inside meets it where it starts).</summary>
        internal virtual bool Intersect(Ray ray, out RaycastHit hit)
        {
            // A collider type without its own Intersect override is never hit by a raycast in this
            // stub, while Unity tests the shape of every collider type.
            hit = default(RaycastHit);
            return false;
        }

        internal Vector3 LossyScale()
        {
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent)
                scale = Vector3.Scale(scale, t.localScale);
            return scale;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 scale = LossyScale();
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 toOrigin = ray.origin - c;
            float b = Vector3.Dot(toOrigin, ray.direction);
            float q = toOrigin.sqrMagnitude - r * r;
            float discriminant = b * b - q;
            if (discriminant < 0)
                return false;
            float d = -b - (float)Math.Sqrt(discriminant);
            if (d < 0)
                d = q <= 0 ? 0 : -b + (float)Math.Sqrt(discriminant);
            if (d < 0)
                return false;
            Vector3 point = ray.GetPoint(d);
            hit = new RaycastHit { point = point, normal = (point - c).normalized, distance = d, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            float[] o = { origin.x, origin.y, origin.z };
            float[] dir = { direction.x, direction.y, direction.z };
            float[] min = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 };
            float[] max = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
            float near = 0, far = float.PositiveInfinity;
            int axis = -1;
            float side = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / dir[i];
                float t2 = (max[i] - o[i]) / dir[i];
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > near)
                {
                    near = enter;
                    axis = i;
                    side = t1 < t2 ? -1 : 1;
                }
                far = Math.Min(far, exit);
                if (near > far)
                    return false;
            }
            Vector3 localPoint = origin + direction * near;
            Vector3 point = transform.TransformPoint(localPoint);
            Vector3 localNormal = axis == 0 ? new Vector3(side, 0, 0) : axis == 1 ? new Vector3(0, side, 0) : axis == 2 ? new Vector3(0, 0, side) : -direction;
            Vector3 normal = (transform.TransformPoint(localPoint + localNormal) - point).normalized;
            hit = new RaycastHit { point = point, normal = normal, distance = Vector3.Distance(ray.origin, point), collider = this };
            return true;
        }
    }

    /// <summary>A 2D collider: marks the touch area of a HUD element; no 2D physics runs here.</summary>
    public class Collider2D : Behaviour
    {
    }

    /// <summary>
    /// This stub has no size or offset and takes part in no 2D physics query, unlike Unity's
    /// BoxCollider2D.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
    }
}
