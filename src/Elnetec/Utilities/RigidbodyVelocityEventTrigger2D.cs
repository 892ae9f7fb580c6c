/*
 * Measures how strongly a 2D body moves each physics step and raises start, move and stop events.
 * Strength is either its velocity or its per-step change in position and rotation, each scaled by
 * a factor. Movement starts when strength exceeds Sensitivity. It ends after a countdown of quiet
 * steps, raising OnOutOfRange and then OnStationary with the average of recent strengths. It also
 * ends, with OnOutOfRange alone, when the body leaves MaxDistance of EventReceiver.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec.Utilities
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class RigidbodyVelocityEventTrigger2D : CustomComponent
    {
        [Tooltip("If EventReceiver distance is larger than MaxDistance the script stops producing events and triggers OnOutOfRange")]
        public Transform EventReceiver;
        [Tooltip("Below this strength value the object is considered stationary")]
        public float Sensitivity = 0.02f;
        [Tooltip("StationaryEvent is triggered after sound strength is below Sensitivity for NumOfFramesStationary frames")]
        public int NumOfFramesStationary = 3;
        public float MaxDistance = 20;
        [Tooltip("Multiplies velocity with value. Read logs, try to get strength between 0-1")]
        public float AngularVelocityToStrength;
        [Tooltip("Multiplies velocity with value. Read logs, try to get strength between 0-1")]
        public float VelocityToStrength;
        [Tooltip("If true, all forces count into strength regardless of them actually moving the rigidbody. If false, only actual movement compared to previous frame counts.")]
        public bool UseAllForces;

        public UnityEventFloat OnStartMovement;
        public UnityEventFloat OnMove;
        public UnityEvent OnOutOfRange;
        public UnityEventFloat OnStationary;

        private Rigidbody2D rb;

        private int stationary;
        private bool isMoving;
        private Vector2 previousPosition;
        private float previousRotation;
        /// <summary>
        /// Holds the last ten strengths of the current movement and is cleared when a movement
        /// starts.
        /// </summary>
        private FixedSizedQueue strMemory = new FixedSizedQueue(10);

        private Transform al;

        void FixedUpdate()
        {
            // Setting the previous pose on the first step makes that step's position and rotation
            // change zero.
            if (rb == null)
            {
                rb = GetComponent<Rigidbody2D>();
                previousPosition = rb.position;
                previousRotation = rb.rotation;
            }

            // Sleeping steps return before the previous pose is updated, so the first awake step's
            // change covers everything since the last update.
            if (rb.IsSleeping())
                return;

            if (EventReceiver != null)
            {
                var distance = rb.position - (Vector2) EventReceiver.position;
                if (distance.sqrMagnitude > MaxDistance * MaxDistance)
                {
                    if (isMoving)
                        OnOutOfRange.Invoke();

                    isMoving = false;
                    // Resyncing the pose means that re-entering range does not count the distance
                    // travelled outside as one step's movement.
                    previousPosition = rb.position;
                    previousRotation = rb.rotation;
                    return;
                }
            }

            var positionDiff = rb.position - previousPosition;
            var rotationDiff = Mathf.Abs(rb.rotation - previousRotation);

            // Example with UseAllForces off: moving 0.05 units and turning 2 degrees in one step,
            // with factors 10 and 0.1, gives 0.5 + 0.2 = 0.7.
            var strength = UseAllForces ?
                (rb.velocity.magnitude * VelocityToStrength + Mathf.Abs(rb.angularVelocity) * AngularVelocityToStrength) :
                (positionDiff.magnitude * VelocityToStrength + rotationDiff * AngularVelocityToStrength);

            if (strength > Sensitivity)
            {
                if (!isMoving)
                {
                    isMoving = true;
                    OnStartMovement.Invoke(strength);
                    // The countdown is set only here, so quiet steps during one movement add up
                    // even when moving steps separate them.
                    stationary = NumOfFramesStationary;
                    strMemory.Clear();
                }

                OnMove.Invoke(strength);
                strMemory.Enqueue(strength);
            }
            else
            {
                // Instead of directly triggering the Stop event, we condition it on a couple of stationary frames and do extra
                // checks when necessary.
                if (isMoving && stationary == 0)
                {
                    // Reached on the quiet step after the countdown hits 0: with
                    // NumOfFramesStationary 3, three quiet steps count 3 down to 0 and the fourth
                    // ends the movement.
                    isMoving = false;
                    OnOutOfRange.Invoke();
                    // Reports the mean of up to the last ten strengths of this movement.
                    OnStationary.Invoke(strMemory.Average());
                }
                else if (stationary > 0)
                {
                    --stationary;
                }
            }

            previousPosition = rb.position;
            previousRotation = rb.rotation;
        }

        class FixedSizedQueue
        {
            public int Limit { get; set; }

            public FixedSizedQueue(int limit)
            {
                Limit = limit;
            }

            private Queue<float> q = new Queue<float>();

            public void Enqueue(float value)
            {
                q.Enqueue(value);
                // Drops the oldest values beyond Limit; with 10, the eleventh value pushes out the
                // first.
                while (q.Count > Limit)
                    q.Dequeue();
            }

            public float Average()
            {
                // The sum is divided by the count of samples. Three samples of 0.6 give 1.8 / 3 =
                // 0.6; with none it is 0.
                return q.Sum() / Mathf.Max(q.Count, 1);
            }

            public void Clear()
            {
                q.Clear();
            }
        }
    }
}
