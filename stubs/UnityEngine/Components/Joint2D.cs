// Stand-in for the engine's 2D joints (not the real engine): a joint with no connected body pins its anchor to a world point; nothing more.
using System;

namespace UnityEngine
{
    public enum JointLimitState2D
    {
        Inactive = 0,
        LowerLimit = 1,
        UpperLimit = 2,
        EqualLimits = 3
    }

    [Serializable]
    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponent<Rigidbody2D>(); }
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        private Vector2 connectedPoint;
        [NonSerialized] private bool configured;

        /// <summary>
        /// The point on this body, in its local space.
        /// </summary>
        public Vector2 anchor { get; set; }

        public bool autoConfigureConnectedAnchor { get; set; } = true;

        /// <summary>
        /// With no connected body, the world point the anchor is held on. When configured
        /// automatically, it is where the anchor was when the joint came into the physics world.
        /// </summary>
        public Vector2 connectedAnchor
        {
            get
            {
                Configure();
                return connectedPoint;
            }
            set { connectedPoint = value; }
        }

        private void OnEnable()
        {
            configured = false;
        }

        internal void Configure()
        {
            if (configured || !isActiveAndEnabled)
                return;
            configured = true;
            OnConfigure();
        }

        internal virtual void OnConfigure()
        {
            if (!autoConfigureConnectedAnchor)
                return;
            var world = transform.TransformPoint(anchor);
            connectedPoint = connectedBody != null ? (Vector2)connectedBody.transform.InverseTransformPoint(world) : (Vector2)world;
        }

        /// <summary>
        /// Called by the dynamic body on the fixed step: moves it so that its anchor sits on the
        /// connected anchor. Joints to another body are not solved.
        /// </summary>
        internal void PlaceBody()
        {
            if (connectedBody != null)
                return;
            var target = connectedAnchor;
            var shift = target - (Vector2)transform.TransformPoint(anchor);
            var p = transform.position;
            transform.position = new Vector3(p.x + shift.x, p.y + shift.y, p.z);
        }
    }

    public class FixedJoint2D : AnchoredJoint2D
    {
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        private float reference;

        public bool useLimits { get; set; }
        public JointAngleLimits2D limits { get; set; }

        /// <summary>
        /// The body's angle (less the connected body's) when the joint came into the physics world.
        /// </summary>
        public float referenceAngle
        {
            get
            {
                Configure();
                return reference;
            }
        }

        public float jointAngle
        {
            get { return RelativeRotation() - referenceAngle; }
        }

        /// <summary>
        /// Degrees per second of the body about the hinge, relative to the connected body.
        /// </summary>
        public float jointSpeed
        {
            get
            {
                var body = attachedRigidbody;
                return (body != null ? body.angularVelocity : 0f) - (connectedBody != null ? connectedBody.angularVelocity : 0f);
            }
        }

        /// <summary>
        /// Which limit the joint angle is at or beyond, when limits are used. Limits are reported,
        /// not enforced.
        /// </summary>
        public JointLimitState2D limitState
        {
            get
            {
                if (!useLimits)
                    return JointLimitState2D.Inactive;
                if (Mathf.Abs(limits.max - limits.min) < 0.01f)
                    return JointLimitState2D.EqualLimits;
                var angle = jointAngle;
                if (angle <= limits.min)
                    return JointLimitState2D.LowerLimit;
                return angle >= limits.max ? JointLimitState2D.UpperLimit : JointLimitState2D.Inactive;
            }
        }

        internal override void OnConfigure()
        {
            base.OnConfigure();
            reference = RelativeRotation();
        }

        private float RelativeRotation()
        {
            var body = attachedRigidbody;
            return (body != null ? body.rotation : 0f) - (connectedBody != null ? connectedBody.rotation : 0f);
        }
    }
}
