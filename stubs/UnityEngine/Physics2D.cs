// Stand-in for Unity's 2D physics (UnityEngine): Rigidbody2D velocity moves its transform each fixed step unless
// kinematic; there is no collision solver (trigger contacts come from the host). Casts test the active colliders'
// world bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float rotation { get; set; }
    }

    public class Collider2D : Behaviour
    {
        internal virtual Vector2 localSize => new Vector2(1, 1);

        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = localSize;
                // Bounds here come from position and lossyScale only and ignore the transform's
                // rotation, unlike Unity, whose collider bounds enclose the rotated shape.
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Vector2 localSize => size;
    }

    public struct RaycastHit2D
    {
        internal float distanceValue;
        internal Vector2 normalValue;
        public Collider2D collider { get; internal set; }
        public Vector2 normal => normalValue;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        private static IEnumerable<Collider2D> Active() => EngineHost.FindAll<Collider2D>().Where(c => c.isActiveAndEnabled);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) =>
            Cast(origin, Vector2.zero, direction, distance);

        /// <summary>
        /// The angle argument is ignored in this stub, which always sweeps an unrotated box, unlike
        /// Unity, which turns the box by angle degrees before casting.
        /// </summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction) =>
            Cast(origin, size, direction, float.PositiveInfinity);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Active().Where(c =>
            {
                var b = c.bounds;
                var p = b.ClosestPoint(point);
                return Vector2.Distance(p, point) <= radius;
            }).ToArray();

        // Slab test of a ray (swept box) against each collider's bounds grown by half the box.
        private static RaycastHit2D[] Cast(Vector2 origin, Vector2 boxSize, Vector2 direction, float distance)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Active())
            {
                var b = c.bounds;
                Vector2 min = (Vector2)b.min - boxSize / 2f, max = (Vector2)b.max + boxSize / 2f;
                float tMin = 0, tMax = distance;
                Vector2 normal = Vector2.zero;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Math.Abs(d) < 1e-6f) { if (o < lo || o > hi) miss = true; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    var n = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tMin) { tMin = t1; normal = n; }
                    tMax = Math.Min(tMax, t2);
                    if (tMin > tMax) miss = true;
                }
                if (!miss) hits.Add(new RaycastHit2D { collider = c, distanceValue = tMin, normalValue = normal == Vector2.zero ? -dir : normal });
            }
            return hits.OrderBy(h => h.distanceValue).ToArray();
        }
    }
}
