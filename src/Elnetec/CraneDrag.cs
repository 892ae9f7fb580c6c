/*
 * Runs a chase of lights on a crane while it is being dragged, and lets other code pin the crane's
 * joint to a fixed world point. Start switches every light off. DragStarted restarts the light
 * coroutine, and DragEnded stops it and clears the lights. AttachToWorldPoint turns off dragging
 * before it sets connectedAnchorTarget. Detach undoes that only when dragging had been turned off.
 */
using System.Collections;
using UnityEngine;

namespace Elnetec
{
    public class CraneDrag : FixedJoint2DDrag
    {
        [Header("Lights")]
        public GameObject[] Lights;

        /// <summary>
        /// Handle to the running chase, kept so the next drag event can stop it before another
        /// starts.
        /// </summary>
        private Coroutine lightCoroutine;
        /// <summary>
        /// Seconds each light stays lit; with three lights and 1 second, one full cycle takes 3
        /// seconds.
        /// </summary>
        public float LightPeriod = 1f;

        protected override void Start()
        {
            base.Start();

            foreach (GameObject light in Lights)
            {
                light.SetActive(false);
            }
        }

        private IEnumerator LightCoroutine()
        {
            // Lights turn on one at a time, each for LightPeriod seconds, cycling until stopped.
            // With no lights there is nothing to chase.
            if (Lights.Length == 0)
                yield break;
            while (true)
            {
                foreach (GameObject light in Lights)
                {
                    light.SetActive(true);
                    yield return new WaitForSeconds(LightPeriod);
                    light.SetActive(false);
                }
            }
        }

        protected override void DragStarted()
        {
            base.DragStarted();

            StopCoroutine(lightCoroutine);
            lightCoroutine = StartCoroutine(LightCoroutine());
        }

        protected override void DragEnded()
        {
            base.DragEnded();

            // Stopping the coroutine mid-wait leaves the current light lit, so every light is
            // switched off afterwards.
            StopCoroutine(lightCoroutine);
            foreach (GameObject light in Lights)
            {
                light.SetActive(false);
            }
        }

        public void AttachToWorldPoint(Vector2 worldPoint, bool jump = false)
        {
            // Dragging is turned off first, so the player cannot take the crane back while it is
            // pinned.
            AllowDragging = false;
            ForcePointerUp();
            connectedAnchorTarget = worldPoint;

            if (jump)
            {
                JumpToConnectedAnchor();
            }
        }

        public void Detach()
        {
            // Only acts after AttachToWorldPoint has turned dragging off; called while dragging is
            // allowed, it changes nothing.
            if (!AllowDragging)
            {
                connectedAnchorTarget = null;
                AllowDragging = true;
            }
        }
    }
}
