// Stand-in for the engine's Rigidbody2D (not the real engine): no solver; a simulated body moves by its velocity on the fixed step.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody2D : Component
    {
        // The engine's defaults for putting a still body to sleep (Physics2D.timeToSleep and the sleep tolerances).
        private const float TimeToSleep = 0.5f;
        private const float LinearSleepTolerance = 0.01f;
        private const float AngularSleepTolerance = 2f;

        private RigidbodyType2D type = RigidbodyType2D.Dynamic;
        [NonSerialized] private Vector2 linearVelocity;
        [NonSerialized] private float spin;
        [NonSerialized] private float stillTime;
        [NonSerialized] private float lastRotation;

        public bool simulated { get; set; } = true;
        public float mass { get; set; } = 1f;
        public bool useAutoMass { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;

        /// <summary>
        /// A static body has no velocity: making it static stops it.
        /// </summary>
        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static)
                {
                    linearVelocity = Vector2.zero;
                    spin = 0f;
                }
                stillTime = 0f;
            }
        }

        public Vector2 velocity
        {
            get { return linearVelocity; }
            set
            {
                linearVelocity = value;
                stillTime = 0f;
            }
        }

        /// <summary>
        /// Degrees per second, counter-clockwise.
        /// </summary>
        public float angularVelocity
        {
            get { return spin; }
            set
            {
                spin = value;
                stillTime = 0f;
            }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set
            {
                transform.position = new Vector3(value.x, value.y, transform.position.z);
                stillTime = 0f;
            }
        }

        /// <summary>
        /// The angle about z in degrees. As in the engine it is not wrapped into 0..360: it stays
        /// next to its last value, so a body turned from 0 to -100 reads -100, not 260.
        /// </summary>
        public float rotation
        {
            get
            {
                var q = transform.rotation;
                var angle = Mathf.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.y * q.y + q.z * q.z)) * Mathf.Rad2Deg;
                lastRotation = angle + 360f * Mathf.Round((lastRotation - angle) / 360f);
                return lastRotation;
            }
            set
            {
                transform.rotation = Quaternion.Euler(0f, 0f, value - rotation) * transform.rotation;
                lastRotation = value;
                stillTime = 0f;
            }
        }

        /// <summary>
        /// The centre of mass is taken to be the body's origin.
        /// </summary>
        public Vector2 worldCenterOfMass
        {
            get { return transform.position; }
        }

        /// <summary>
        /// As in the engine, a body sleeps once it has stayed nearly still for half a second of
        /// simulation; setting its velocity, position or rotation, or pushing it, wakes it.
        /// </summary>
        public bool IsSleeping()
        {
            return stillTime >= TimeToSleep;
        }

        /// <summary>
        /// Changes the velocity only; the torque about the centre of mass is ignored.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
                return;
            var change = force / (mass > 0f ? mass : 1f);
            velocity = linearVelocity + (mode == ForceMode2D.Impulse ? change : change * Time.fixedDeltaTime);
        }

        internal override void OnPhysicsStep(float deltaTime)
        {
            if (!simulated || type == RigidbodyType2D.Static)
                return;
            var joints = type == RigidbodyType2D.Dynamic ? GetComponents<AnchoredJoint2D>() : new AnchoredJoint2D[0];
            foreach (var joint in joints)
                joint.Configure();
            if (type == RigidbodyType2D.Dynamic)
            {
                linearVelocity = linearVelocity * (1f / (1f + drag * deltaTime));
                spin *= 1f / (1f + angularDrag * deltaTime);
            }
            if (linearVelocity != Vector2.zero)
            {
                var p = transform.position;
                transform.position = new Vector3(p.x + linearVelocity.x * deltaTime, p.y + linearVelocity.y * deltaTime, p.z);
            }
            if (spin != 0f)
            {
                var turned = rotation + spin * deltaTime;
                transform.rotation = Quaternion.Euler(0f, 0f, spin * deltaTime) * transform.rotation;
                lastRotation = turned;
            }
            foreach (var joint in joints)
            {
                if (joint.isActiveAndEnabled)
                    joint.PlaceBody();
            }
            var still = linearVelocity.sqrMagnitude <= LinearSleepTolerance * LinearSleepTolerance && Mathf.Abs(spin) <= AngularSleepTolerance;
            stillTime = still ? stillTime + deltaTime : 0f;
        }
    }
}
