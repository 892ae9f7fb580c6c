/*
 * Forwards 2D trigger callbacks to Inspector events. Each callback fires a plain event with the
 * collider and a second event that also passes this GameObject as the source. Entered and exited
 * colliders are remembered in sets and the stay report in a flag, all cleared in Update. Within
 * one rendered frame, each collider's enter and exit is therefore raised once, and only one stay
 * is raised.
 */
using System;
using System.Collections.Generic;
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

        private HashSet<Collider2D> enteredThisFrame = new HashSet<Collider2D>();
        /// <summary>
        /// A single flag, not a set: only the first collider reported as staying in a frame gets a
        /// stay event, and other colliders that frame are dropped.
        /// </summary>
        private bool stayedThisFrame;
        private HashSet<Collider2D> exitedThisFrame = new HashSet<Collider2D>();

        /// <summary>
        /// The flags clear once per rendered frame. Several physics steps in one frame therefore
        /// share a single event of each kind for each collider.
        /// </summary>
        void Update()
        {
            enteredThisFrame.Clear();
            stayedThisFrame = false;
            exitedThisFrame.Clear();
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            // Each collider's enter is reported once in a frame.
            if (!enteredThisFrame.Add(collider))
                return;

            OnTriggerEnterEvent2D.Invoke(collider);
            OnTriggerEnterWithSource2D.Invoke(gameObject, collider);
        }

        void OnTriggerStay2D(Collider2D collider)
        {
            if (stayedThisFrame)
                return;

            OnTriggerStayEvent2D.Invoke(collider);
            OnTriggerStayWithSource2D.Invoke(gameObject, collider);
            stayedThisFrame = true;
        }

        void OnTriggerExit2D(Collider2D collider)
        {
            // Enter and exit use separate sets, so a collider can raise both in one frame, but a
            // second enter by the same collider that frame is dropped.
            if (!exitedThisFrame.Add(collider))
                return;

            OnTriggerExitEvent2D.Invoke(collider);
            OnTriggerExitWithSource2D.Invoke(gameObject, collider);
        }
    }

    [System.Serializable]
    public class TriggerWithSourceEvent2D : UnityEngine.Events.UnityEvent<GameObject, Collider2D> { }
}
