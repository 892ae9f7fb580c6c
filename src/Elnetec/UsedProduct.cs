/*
 * Governs a draggable physics product through its life: dragging, impacts, being eaten into a
 * mouth and being spat back out. Child UsedProductEventConfig components are gathered in Start and
 * matched by product type, where a null or empty Types list matches every type. Collision events
 * also filter by tag and pass the impact strength as a value from 0 to 1. Eat turns simulation and
 * dragging off while shrinking the product into the mouth; Spit turns simulation back on and
 * re-enables dragging once the product has grown back.
 */
using System;
using System.Linq;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class UsedProduct : Rigidbody2DDrag
    {
        public ProductType Type;
        
        [Header("Eating")]
        public CurveAndDuration Eating;
        public CurveAndDuration Spitting;

        private UsedProductEventConfig[] eventConfig;
        
        [Header("Collision sound")]
        public float MaxImpactMagnitude = 10f;

        /// <summary>
        /// The setter switches the body between Dynamic and Kinematic and enables or disables only
        /// non-trigger colliders, so triggers keep firing; the setter does not run at startup, so
        /// the initial body type is whatever the object already has.
        /// </summary>
        public bool HasPhysics
        {
            get { return _HasPhysics; }
            set
            {
                _HasPhysics = value;

                GetComponent<Rigidbody2D>().bodyType = _HasPhysics ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic;
                
                foreach (var collider in GetComponentsInChildren<Collider2D>())
                {
                    if (!collider.isTrigger)
                    {
                        collider.enabled = _HasPhysics;
                    }
                }
            }
        }

        private bool _HasPhysics = true;
        
        protected override void Start()
        {
            base.Start();

            eventConfig = GetComponentsInChildren<UsedProductEventConfig>();

            OnDragStarted.AddListener(DragStarted);
        }

        private void DragStarted()
        {
            foreach (var config in eventConfig)
            {
                if (config.Types == null || config.Types.Length == 0 || config.Types.Contains(Type))
                {
                    if (config.OnDragStarted != null)
                    {
                        config.OnDragStarted.Invoke();
                    }
                }
            }
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            // Collisions can arrive before Start has gathered the configs, and this check skips
            // them until then.
            if (eventConfig == null)
            {
                return;
            }

            foreach (var config in eventConfig)
            {
                if (config.Types == null || config.Types.Length == 0 || config.Types.Contains(Type))
                {
                    if (config.CollisionTags == null || config.CollisionTags.Length == 0 || config.CollisionTags.Any(t => collision.gameObject.CompareTag(t)))
                    {
                        var impactMagnitude = collision.relativeVelocity.magnitude;
                        // For example, with MaxImpactMagnitude 10, a relative speed of 4 gives
                        // 0.4, and a speed of 15 clamps to 1.
                        var ratio = Mathf.Clamp01(impactMagnitude / MaxImpactMagnitude);
                            
                        if (config.OnCollision != null)
                        {
                            config.OnCollision.Invoke(ratio);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both animations share the Eating curve, and completion is tied to the move, not the
        /// shrink; the product ends at zero scale and stays undraggable.
        /// </summary>
        public void Eat(Transform mouth, Action completion = null)
        {
            CanDrag = false;
            draggedRigidbody.simulated = false;
            
            StartCoroutine(transform.AnimateLocalScale(Vector3.zero, Eating));

            var worldPosition = mouth.transform.position;
            // The mouth's world position is converted into the parent's space, because
            // AnimateLocalPosition works in local coordinates; z is set to 0 to stay on the 2D
            // plane.
            var localPosition = transform.parent.InverseTransformPoint(worldPosition);
            localPosition.z = 0;
            
            StartCoroutine(transform.AnimateLocalPosition(localPosition, Eating, completion));

            foreach (var config in eventConfig)
            {
                if (config.Types == null || config.Types.Length == 0 || config.Types.Contains(Type))
                {
                    if (config.OnEatingStarted != null)
                    {
                        config.OnEatingStarted.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Grows the product to unit scale, whatever its scale was before Eat, and allows dragging
        /// again only after that growth completes.
        /// </summary>
        public void Spit(Vector2 velocity)
        {
            draggedRigidbody.simulated = true;
            draggedRigidbody.velocity = velocity;
            StartCoroutine(transform.AnimateLocalScale(Vector3.one, Spitting, () =>
            {
                CanDrag = true;
            }));
            
        }
    }
}
