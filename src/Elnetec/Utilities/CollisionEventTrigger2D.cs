/*
 * Turns this body's 2D contacts into strength events. A collision enter reports impact speed
 * scaled to 0..1, and is skipped when the body is beyond MaxDistance from EventReceiver. Each
 * contact step reports a smoothed sliding strength. After exit, a fixed-step coroutine keeps
 * reporting that strength as it decays toward zero, then raises OnSlideEnd. The slide timer and
 * the smoothed strength are shared by the stay callback and that coroutine.
 */
namespace Elnetec.Utilities
{
    using System.Collections;
    using UnityEngine;

    [RequireComponent(typeof(Rigidbody2D))]
    public class CollisionEventTrigger2D : CustomComponent
    {
        [Header("Collision")]
        [Tooltip("If EventReceiver distance is larger than MaxDistance the script stops producing events")]
        public Transform EventReceiver;
        /// <summary>
        /// Compared as squared distances, and only collision-enter events check it; sliding events
        /// do not.
        /// </summary>
        public float MaxDistance = 10f;

        /// <summary>
        /// Impact speed that gives full strength: with 3, a hit at 1.5 gives 0.5 and anything from
        /// 3 up gives 1.
        /// </summary>
        public float MaxImpactMagnitude = 3f;
        public UnityEventFloat OnCollisionEnter;
        
        [Header("Sliding")]
        public float SlideTimeThreshold = 0.1f;
        /// <summary>
        /// The sliding target is speed squared over this value squared, unclamped: at 1, speed 0.5
        /// gives 0.25 and speed 2 gives 4.
        /// </summary>
        public float MaxSlidingVelocity = 1f;
        public float SlidingSmoothTime;
        public UnityEventFloat OnSlideStay;
        public UnityEngine.Events.UnityEvent OnSlideEnd;

        private Rigidbody2D rb;
        
        /// <summary>
        /// Fixed time at which the current parallel slide began; -1 means no slide is being timed.
        /// </summary>
        private float slideStarted = -1;

        private float slidingStrength;
        private float slidingVelocity;
        private Coroutine fadeOut;

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (rb == null)
                rb = GetComponent<Rigidbody2D>();

            if (rb != null && OnCollisionEnter != null && collision != null)
            {
                if (EventReceiver != null)
                {
                    var deltaPos = rb.position - (Vector2) EventReceiver.position;
                    if (deltaPos.sqrMagnitude > MaxDistance * MaxDistance)
                        return;
                }

                var impactMagnitude = collision.relativeVelocity.magnitude;
                var strength = Mathf.Clamp01(impactMagnitude / MaxImpactMagnitude);
                OnCollisionEnter.Invoke(strength);
            }
        }

        private void OnCollisionStay2D(Collision2D coll)
        {
            // Contact goes on, so a fade from an earlier exit stops without raising OnSlideEnd.
            StopCoroutine(fadeOut);
            if (OnSlideStay != null)
            {
                OnSlideStay.Invoke(SlidingStrength(coll));
            }
        }

        private void OnCollisionExit2D(Collision2D coll)
        {
            slideStarted = -1;
            // When the object is inactive in the hierarchy no fade starts, so OnSlideEnd is not
            // raised for this exit.
            if (gameObject.activeInHierarchy)
            {
                // A fade already running is replaced, so only one fade raises OnSlideEnd.
                StopCoroutine(fadeOut);
                fadeOut = StartCoroutine(FadeOut());
            }
        }

        private IEnumerator FadeOut()
        {
            var wait = new WaitForFixedUpdate();
            // If the strength is already at 0.001 or below, OnSlideEnd is raised at once without
            // any OnSlideStay call.
            while (slidingStrength > 0.001f)
            {
                // A null collision makes the target 0, so each call pulls the strength further
                // down.
                OnSlideStay.Invoke(SlidingStrength(null));
                yield return wait;
            }

            OnSlideEnd.Invoke();
        }

        private float SlidingStrength(Collision2D coll)
        {
            if (rb == null)
                rb = GetComponent<Rigidbody2D>();

            var target = 0f;
            if (coll != null && rb != null)
            {
                var ct = coll.contacts;
                var v = rb.velocity;

                bool isParallel;
                if (v.sqrMagnitude < 0.0001f)
                {
                    isParallel = false;
                }
                else if (ct.Length > 1)
                {
                    // The unit direction between the first two contact points is compared with the
                    // velocity; their 2D cross product is speed times the sine of the angle
                    // between them, so parallel means it is under 0.1.
                    var n = (ct[0].point - ct[1].point).normalized;
                    isParallel = Mathf.Abs(n.x * v.y - n.y * v.x) < 0.1f;
                }
                else
                {
                    // With one contact, motion counts as parallel when the velocity component
                    // along the normal is below 0.1, including any component against it.
                    var n = ct[0].normal;
                    isParallel = Vector3.Dot(n, v) < 0.1f;
                }

                if (isParallel)
                {
                    if (slideStarted < 0)
                        slideStarted = Time.fixedTime;

                    var t = Time.fixedTime - slideStarted;
                    target = t < SlideTimeThreshold ? 0f : v.sqrMagnitude / (MaxSlidingVelocity * MaxSlidingVelocity);
                }
                else
                {
                    // Returns before smoothing, leaving slidingStrength, its SmoothDamp velocity
                    // and slideStarted unchanged for the next contact.
                    return 0f;
                }
            }

            slidingStrength = Mathf.SmoothDamp(slidingStrength, target, ref slidingVelocity, SlidingSmoothTime, float.PositiveInfinity, Time.fixedDeltaTime);
            return slidingStrength;
        }
    }

    /// <summary>
    /// Non-generic subclasses, so Unity can serialize these events and show them in the Inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventGameObject : UnityEngine.Events.UnityEvent<GameObject> {
    }

    [System.Serializable]
    public class UnityEventTransform : UnityEngine.Events.UnityEvent<Transform> {
    }

    [System.Serializable]
    public class UnityEventCollider2D : UnityEngine.Events.UnityEvent<Collider2D> {
    }

    [System.Serializable]
    public class UnityEventVector3 : UnityEngine.Events.UnityEvent<Vector3> {
    }

    [System.Serializable]
    public class UnityEventVector2 : UnityEngine.Events.UnityEvent<Vector2> {
    }

    [System.Serializable]
    public class UnityEventString : UnityEngine.Events.UnityEvent<string> {
    }

    [System.Serializable]
    public class UnityEventFloat : UnityEngine.Events.UnityEvent<float> {
    }

    [System.Serializable]
    public class UnityEventInt : UnityEngine.Events.UnityEvent<int> {
    }

    [System.Serializable]
    public class UnityEventBool : UnityEngine.Events.UnityEvent<bool> {
    }
}
