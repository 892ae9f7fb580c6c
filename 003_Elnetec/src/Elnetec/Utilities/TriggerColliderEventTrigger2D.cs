using System;
using UnityEngine;

namespace Elnetec.Utilities
{
    public class TriggerColliderEventTrigger2D : CustomComponent
    {
        public UnityEventCollider2D OnTriggerEnterEvent2D = new UnityEventCollider2D();
        public UnityEventCollider2D OnTriggerStayEvent2D = new UnityEventCollider2D();
        public UnityEventCollider2D OnTriggerExitEvent2D = new UnityEventCollider2D();

        public TriggerWithSourceEvent2D OnTriggerEnterWithSource2D = new TriggerWithSourceEvent2D();
        public TriggerWithSourceEvent2D OnTriggerStayWithSource2D = new TriggerWithSourceEvent2D();
        public TriggerWithSourceEvent2D OnTriggerExitWithSource2D = new TriggerWithSourceEvent2D();

        private bool enteredThisFrame;
        private bool stayedThisFrame;
        private bool exitedThisFrame;

        /// <summary>
        /// The flags clear once per rendered frame. Several physics steps in one frame therefore
        /// share a single event of each kind.
        /// </summary>
        void Update()
        {
            enteredThisFrame = false;
            stayedThisFrame = false;
            exitedThisFrame = false;
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            // Only the first collider to enter in a frame is reported. Others entering in the same
            // frame are dropped.
            if (enteredThisFrame)
                return;

            OnTriggerEnterEvent2D.Invoke(collider);
            OnTriggerEnterWithSource2D.Invoke(gameObject, collider);
            enteredThisFrame = true;
        }

        void OnTriggerStay2D(Collider2D collider)
        {
            // Stay is reported for one collider per frame, whichever the physics engine calls
            // first.
            if (stayedThisFrame)
                return;

            OnTriggerStayEvent2D.Invoke(collider);
            OnTriggerStayWithSource2D.Invoke(gameObject, collider);
            stayedThisFrame = true;
        }

        void OnTriggerExit2D(Collider2D collider)
        {
            if (exitedThisFrame)
                return;

            OnTriggerExitEvent2D.Invoke(collider);
            OnTriggerExitWithSource2D.Invoke(gameObject, collider);
            exitedThisFrame = true;
        }
    }

    [System.Serializable]
    public class TriggerWithSourceEvent2D : UnityEngine.Events.UnityEvent<GameObject, Collider2D> { }
}
