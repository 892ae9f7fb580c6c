// Stand-in for the engine's 2D colliders (not the real engine): each answers OverlapPoint for its own shape in world space; nothing collides.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>
        /// The Rigidbody2D on this object or the nearest parent that has one.
        /// </summary>
        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        /// <summary>
        /// The world-space box around the shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var corners = WorldOutline();
                if (corners.Length == 0)
                    return new Bounds(transform.TransformPoint(offset), Vector3.zero);
                var box = new Bounds(corners[0], Vector3.zero);
                foreach (var corner in corners)
                    box.Encapsulate(corner);
                return box;
            }
        }

        /// <summary>
        /// As in the engine, a collider that is not in the physics world (disabled, on an inactive
        /// object, or on a body that is not simulated) contains no point.
        /// </summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled)
                return false;
            var body = attachedRigidbody;
            if (body != null && !body.simulated)
                return false;
            var scale = transform.lossyScale;
            return scale.x != 0f && scale.y != 0f && Contains(point);
        }

        internal virtual bool Contains(Vector2 point)
        {
            return false;
        }

        internal virtual Vector3[] WorldOutline()
        {
            return new Vector3[0];
        }

        internal Vector2 ToLocal(Vector2 point)
        {
            return (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 point)
        {
            var local = ToLocal(point);
            return Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.y) <= size.y * 0.5f;
        }

        internal override Vector3[] WorldOutline()
        {
            var half = size * 0.5f;
            return new[]
            {
                transform.TransformPoint(offset + new Vector2(-half.x, -half.y)), transform.TransformPoint(offset + new Vector2(half.x, -half.y)),
                transform.TransformPoint(offset + new Vector2(half.x, half.y)), transform.TransformPoint(offset + new Vector2(-half.x, half.y))
            };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// The engine keeps a circle round: its radius scales by the larger of the x and y scales.
        /// </summary>
        private float WorldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            }
        }

        internal override bool Contains(Vector2 point)
        {
            var r = WorldRadius;
            return (point - (Vector2)transform.TransformPoint(offset)).sqrMagnitude <= r * r;
        }

        internal override Vector3[] WorldOutline()
        {
            var center = transform.TransformPoint(offset);
            var r = WorldRadius;
            return new[] { center - new Vector3(r, r, 0f), center + new Vector3(r, r, 0f) };
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] path = new Vector2[0];

        /// <summary>
        /// The outline in local space; get and set copy the array, as in the engine.
        /// </summary>
        public Vector2[] points
        {
            get { return (Vector2[])path.Clone(); }
            set { path = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        /// <summary>
        /// Added with no outline to an object with a sprite, the collider takes the sprite's shape,
        /// here its rectangle.
        /// </summary>
        private void Awake()
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (path.Length > 0 || spriteRenderer == null || spriteRenderer.sprite == null)
                return;
            var box = spriteRenderer.sprite.bounds;
            Vector2 min = box.min, max = box.max;
            path = new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
        }

        internal override bool Contains(Vector2 point)
        {
            var local = ToLocal(point);
            var inside = false;
            for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
            {
                Vector2 a = path[i], b = path[j];
                if ((a.y > local.y) != (b.y > local.y) && local.x < (b.x - a.x) * (local.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }

        internal override Vector3[] WorldOutline()
        {
            return Array.ConvertAll(path, p => transform.TransformPoint(offset + p));
        }
    }
}
