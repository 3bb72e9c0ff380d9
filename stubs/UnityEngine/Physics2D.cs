// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for its 2D physics
// queries (Physics2D, Collider2D, BoxCollider2D). Boxes are axis aligned at their transform's position
// plus offset; nothing is simulated.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct ColliderDistance2D
    {
        public bool isValid, isOverlapped;
        /// <summary>Negative while the colliders overlap.</summary>
        public float distance;
        /// <summary>Points from this collider towards the other one.</summary>
        public Vector2 normal;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual Vector2 HalfSize => Vector2.zero;
        internal Vector2 Center => (Vector2)transform.position + offset;

        /// <summary>The separation of the other collider from this one along the axis of least
        /// overlap, negative while they overlap.</summary>
        public ColliderDistance2D Distance(Collider2D other)
        {
            Vector2 d = other.Center - Center;
            float overlapX = HalfSize.x + other.HalfSize.x - Math.Abs(d.x);
            float overlapY = HalfSize.y + other.HalfSize.y - Math.Abs(d.y);
            float distance = -Math.Min(overlapX, overlapY);
            return new ColliderDistance2D
            {
                isValid = true,
                isOverlapped = distance < 0,
                distance = distance,
                normal = overlapX < overlapY ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1),
            };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal override Vector2 HalfSize => size * 0.5f;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        /// <summary>The colliders active in the hierarchy, on a layer of the mask, overlapping the box.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            return Colliders(layerMask).Where(c => Math.Abs(c.Center.x - point.x) < c.HalfSize.x + size.x * 0.5f
                && Math.Abs(c.Center.y - point.y) < c.HalfSize.y + size.y * 0.5f).ToArray();
        }

        /// <summary>The colliders that the segment of that length crosses, the one it starts in
        /// included.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Colliders(layerMask).Where(c =>
            {
                float enter = 0, exit = distance;
                return Slab(origin.x, direction.x, c.Center.x, c.HalfSize.x, ref enter, ref exit)
                    && Slab(origin.y, direction.y, c.Center.y, c.HalfSize.y, ref enter, ref exit);
            }).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        private static bool Slab(float origin, float direction, float center, float half, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                return Math.Abs(origin - center) <= half;
            }
            float a = (center - half - origin) / direction, b = (center + half - origin) / direction;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }

        private static BoxCollider2D[] Colliders(int layerMask)
        {
            return EngineLoop.s_components.OfType<BoxCollider2D>()
                .Where(c => c.m_live && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
        }
    }
}
