/*
 * Raises OnStationary2D once the body's speed and angular speed have stayed under their limits for
 * FrameCounter consecutive physics steps.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec.Utilities
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class StationaryEventTrigger2D : CustomComponent
    {
        public UnityEvent OnStationary2D = new UnityEvent();

        public float MaxVelocity = 0.1f;
        public float MaxAngularVelocity = 0.1f;
        public int FrameCounter = 6;
        
        private int counter;
        private Rigidbody2D rb;

        private void OnEnable()
        {
            // Re-enabling starts the count over.
            counter = 0;
        }

        void Start()
        {
            rb = GetComponent<Rigidbody2D>();
        }

        void FixedUpdate()
        {
            if (rb.velocity.magnitude <= MaxVelocity && Mathf.Abs(rb.angularVelocity) < MaxAngularVelocity)
            {
                // The counter keeps rising, so with 6 the event fires on the sixth still step and
                // on every still step after it.
                if (++counter >= FrameCounter)
                {
                    OnStationary2D.Invoke();
                }
            }
            else
            {
                counter = 0;
            }
        }
    }
}
