using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec.Utilities
{
    /// <summary>
    /// Follows a target from a set offset, smoothly - has many options.
    /// </summary>
    public class SmoothFollow : MonoBehaviour
    {
        public enum Updates
        {
            Update = 0,
            FixedUpdate = 1,
            LateUpdate = 2,
        }

        /// <summary>
        /// When do you want this script to run?
        /// It's recommended to leave this on LateUpdate, for smooth follow.
        /// But if your scene has jitters, this might help to eliminate some.
        /// </summary>
        public Updates InUpdate = Updates.LateUpdate;
        /// <summary>
        /// The GameObject to follow
        /// </summary>
     
        [Tooltip("If empty it will move to the default OnEnable position without offset. Disable the script to stop following.")]
        public Transform Target;

        /// <summary>
        /// The default offset between target and camera.
        /// </summary>
        public Vector3 Offset = new Vector3(0, 5, 10);

        /// <summary>
        /// The speed of the SmoothFollow
        /// </summary>
        public float SmoothTime = .3f;
        /// <summary>
        /// If the target is inactive should the script stop the follow?
        /// </summary>
        [Tooltip("If true and Target is inactive it will move to the default OnEnable position without offset. If false, it will follow an inactive GameObject as well.")]
        public bool OnlyIfActive = true;


        [Header("Axes")]
        /// <summary>
        /// Follows on the X-axis
        /// </summary>
        public bool X = true;
        /// <summary>
        /// Follows on the Y-axis
        /// </summary>
        public bool Y = true;
        /// <summary>
        /// Follows on the Z-axis
        /// </summary>
        public bool Z = false;

        /// <summary>
        /// The velocity of the camera, modified by SmoothDamp every frame.
        /// </summary>
        private Vector3 velocity = Vector3.zero;

        /// <summary>
        /// Captured on every enable, so re-enabling makes the current spot the new fallback.
        /// </summary>
        private Vector3 originalPosition;

        void OnEnable()
        {
            originalPosition = transform.position;
        }

        /// <summary>
        /// Moves this instance, by dirty lerping
        /// </summary>
        private void AdjustPosition()
        {
            // Falls back to the enable-time position when there is no target or it is inactive and
            // OnlyIfActive is set.
            var target = originalPosition;

            if (Target)
            {
                if (!OnlyIfActive || Target.gameObject.activeInHierarchy)
                {
                    // Offset is in the target's local space, so it rotates and scales with the
                    // target.
                    target = Target.TransformPoint(Offset);
                }
            }

            // Disabled axes target the current position, so they stay where they are.
            var destination = new Vector3(X ? target.x : transform.position.x, Y ? target.y : transform.position.y, Z ? target.z : transform.position.z);
            // Velocity persists between calls; SmoothDamp uses Time.deltaTime, which equals the
            // fixed step inside FixedUpdate.
            transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, SmoothTime);
        }

        void Update()
        {
            if (InUpdate == Updates.Update)
            {
                AdjustPosition();
            }

        }

        void FixedUpdate()
        {
            if (InUpdate == Updates.FixedUpdate)
            {
                AdjustPosition();
            }

        }

        void LateUpdate()
        {
            if (InUpdate == Updates.LateUpdate)
            {
                AdjustPosition();
            }
        }
    }
}
