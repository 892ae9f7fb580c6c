// Stand-in for the engine's 3D physics queries (not the real engine): rays against the world boxes of BoxColliders, rotation ignored.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// The world box: the center through the transform, the size scaled by the lossy scale.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center),
                    new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)));
            }
        }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public float distance { get; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity);
        }

        /// <summary>
        /// The nearest enabled BoxCollider on an active object that the ray enters within maxDistance.
        /// As in the engine, a ray that starts inside a box does not hit that box.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            var found = false;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                float distance;
                if (!box.enabled || !Enters(box.bounds, ray, out distance) || distance > maxDistance)
                    continue;
                if (!found || distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit(box, ray.GetPoint(distance), distance);
                    found = true;
                }
            }
            return found;
        }

        private static bool Enters(Bounds box, Ray ray, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max, origin = ray.origin, direction = ray.direction;
            var crosses = Slab(min.x, max.x, origin.x, direction.x, ref near, ref far)
                && Slab(min.y, max.y, origin.y, direction.y, ref near, ref far)
                && Slab(min.z, max.z, origin.z, direction.z, ref near, ref far);
            distance = near;
            return crosses && near >= 0f;
        }

        private static bool Slab(float min, float max, float origin, float direction, ref float near, ref float far)
        {
            if (Mathf.Abs(direction) < 1e-8f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }
    }
}
