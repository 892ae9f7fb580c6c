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
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] path = new Vector2[0];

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
    }
}
