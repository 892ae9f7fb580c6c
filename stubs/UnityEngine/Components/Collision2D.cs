// Stand-in for the engine's 2D collision reports (not the real engine): built and sent by the host, since nothing here collides.
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; }
        public Vector2 normal { get; }
    }

    public class Collision2D
    {
        /// <summary>
        /// A collision with the given collider (the other one), as the host raises it.
        /// </summary>
        public Collision2D(Collider2D collider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts ?? new ContactPoint2D[0];
        }

        public Collider2D collider { get; }
        public Vector2 relativeVelocity { get; }
        public ContactPoint2D[] contacts { get; }

        public Rigidbody2D rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        /// <summary>
        /// The other object: its body's object if it has a body, else its collider's.
        /// </summary>
        public GameObject gameObject
        {
            get
            {
                if (rigidbody != null)
                    return rigidbody.gameObject;
                return collider != null ? collider.gameObject : null;
            }
        }
    }
}
