/*
 * Repeats a scale and/or position nudge on this object to draw attention, pausing while none of
 * its renderers is visible. StartHinting starts one looping coroutine and StopHinting stops it;
 * the coroutine field marks which state it is in. While hinting, optional objects and canvases are
 * shown and the child Rigidbody2Ds under RigidBodiesParent are made Static. Stopping hides those
 * objects again and restores the bodies' original types after a short delay. Pointer handlers stop
 * or restart hinting according to the When to disable flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Elnetec.Utilities;

namespace Elnetec
{
    public class PeriodicHint : CustomComponent, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [Header("General settings")]
        public bool AutoStart = true;
        public bool AutoStartOnEnable;
        public float InitialDelay;
        public float TimeBetweenHints = 5f;
        public bool ResetScaleOnDisable = true;
        public bool ResetPositionOnDisable = true;

        [Header("Manage rigidbody states")]
        public bool SetRigidbodyStatic;
        public GameObject RigidBodiesParent;

        [Header("Scale hint animations")]
        public float ScaleHintDuration;
        public Vector3 ScaleHintTargetDelta;
        public VectorAnimationCurve ScaleHintCurves;

        [Header("Position hint animations")]
        public float PositionHintDuration;
        public VectorAnimationCurve PositionHintCurves;
        public Vector3 PositionHintTargetDelta;

        [Header("Rotation hint animations")]

        [Header("When to disable")]
        public bool DisableOnPointerDown;
        public bool DisableOnDrag;
        public bool DisableOnPointerUp;
        public bool DisableWhileDragging;

        [Header("External ref's to disable")]
        public bool DisableAtStart;
        public GameObject[] DisableGameObjects;
        public Canvas[] DisableCanvases;

        [Header("Sounds")]
        public string HintSound;

        [Header("Particles")]
        public ParticleSystem Particles;

        /// <summary>
        /// Original body type for each Rigidbody2D under RigidBodiesParent, recorded once in Awake
        /// so it can be restored after hinting.
        /// </summary>
        private Dictionary<Rigidbody2D, RigidbodyType2D> rigidbodiesStates = new Dictionary<Rigidbody2D, RigidbodyType2D>();
        private Coroutine coroutine;
        /// <summary>
        /// Rest scale and position of this transform. They are taken again at each hint cycle, and
        /// StopHinting snaps back to them.
        /// </summary>
        Vector3 initialLocalScale;
        Vector3 initialLocalPosition;
        RigidbodyType2D initialRigidbodyType;

        private void Awake()
        {
            // Rigidbody handling switches off when there is no parent or it has no Rigidbody2D
            // children, so the later steps only run when there are bodies to change.
            if (!RigidBodiesParent)
            {
                SetRigidbodyStatic = false;
            }
            if (SetRigidbodyStatic)
            {
                CollectRigidbodiesStates();
                if (rigidbodiesStates.Count == 0)
                {
                    SetRigidbodyStatic = false;
                }
            }

            // The extra objects start hidden; StartHinting shows them and StopHinting hides them
            // again.
            if (DisableAtStart)
            {
                foreach (GameObject go in DisableGameObjects)
                {
                    go.SetActive(false);
                }
                foreach (Canvas c in DisableCanvases)
                {
                    c.enabled = false;
                }
            }
        }

        void Start()
        {
            if (AutoStart)
            {
                StartHinting();
            }
        }

        private void OnEnable()
        {
            if (AutoStartOnEnable)
            {
                StartHinting();
            }
        }

        [ContextMenu("Start hinting")]
        public void StartHinting()
        {
            // A coroutine cannot be started on an inactive object, so the call does nothing then.
            // OnEnable with AutoStartOnEnable covers starting once the object is active.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // A non-null coroutine means hinting is running, so repeated calls don't restart it or
            // overwrite the saved rest pose.
            if (coroutine == null)
            {
                initialLocalScale = transform.localScale;
                initialLocalPosition = transform.localPosition;

                // A body type restore still pending from the last stop is dropped, so it cannot
                // undo the static state set below.
                StopAllCoroutines();
                coroutine = StartCoroutine(DoHints());

                foreach (GameObject go in DisableGameObjects)
                {
                    go.SetActive(true);
                }

                foreach (Canvas c in DisableCanvases)
                {
                    c.enabled = true;
                }

                if (SetRigidbodyStatic)
                {
                    SetRigidbodiesStatesStatic();
                }
            }
        }

        void SetRigidbodiesStatesStatic()
        {
            foreach (Rigidbody2D r in rigidbodiesStates.Keys)
            {
                r.bodyType = RigidbodyType2D.Static;
            }
        }

        void CollectRigidbodiesStates()
        {
            rigidbodiesStates = new Dictionary<Rigidbody2D, RigidbodyType2D>();
            foreach (Rigidbody2D r in RigidBodiesParent.GetComponentsInChildren<Rigidbody2D>())
            {
                rigidbodiesStates[r] = r.bodyType;
            }
        }

        void ResetRigidbodiesStates()
        {
            foreach (Rigidbody2D r in rigidbodiesStates.Keys)
            {
                r.bodyType = rigidbodiesStates[r];
            }
        }

        private void OnDisable()
        {
            // Leaving through OnDisable skips the delayed body type restore. Bodies made Static
            // stay Static until StopHinting(false) runs after a later start.
            StopHinting(true);
        }

        [ContextMenu("Stop hinting")]
        public void StopHinting()
        {
            StopHinting(false);
        }

        public void StopHinting(bool FromLeavingScene)
        {
            if (coroutine != null)
            {
                StopAllCoroutines();
                coroutine = null;

                // Only restores what a hint animates. With a zero duration that property is left
                // as it is.
                if (ResetScaleOnDisable && ScaleHintDuration > 0)
                {
                    transform.localScale = initialLocalScale;
                }
                if (ResetPositionOnDisable && PositionHintDuration > 0)
                {
                    transform.localPosition = initialLocalPosition;
                }

                // Wait with setting the rigidbody types back on to avoid calling this too much and also avoid unwanted view changes
                if (!FromLeavingScene)
                {
                    // Body types come back 0.2 s after the stop. This delayed restore is what the
                    // StopAllCoroutines in StartHinting drops when hinting restarts within that
                    // time.
                    float delay = 0.2f;
                    if (SetRigidbodyStatic)
                    {
                        CallAfter(delay, () =>
                        {
                            ResetRigidbodiesStates();
                        });
                    }
                }

                foreach (GameObject go in DisableGameObjects)
                {
                    go.SetActive(false);
                }

                foreach (Canvas c in DisableCanvases)
                {
                    c.enabled = false;
                }

                if (Particles != null)
                {
                    Particles.Stop();
                }
            }
        }

        IEnumerator DoHints()
        {
            // InitialDelay applies only once, before the first hint.
            yield return new WaitForSeconds(InitialDelay);

            // Renderers are collected once, so children added later are not part of the visibility
            // check.
            Renderer[] renderers = GetComponentsInChildren<Renderer>();

            while (true)
            {
                // Hints wait while no renderer is visible. With no renderers at all the loop never
                // waits.
                while (renderers.Length > 0 && renderers.All(r => !r.isVisible))
                {
                    yield return null;
                }

                // The cycle waits for the longer animation, then TimeBetweenHints. For example,
                // position 0.4 s and scale 0.6 s with the default 5 s start a hint every 5.6 s.
                float waitTime = Mathf.Max(PositionHintDuration, ScaleHintDuration);

                if (Particles != null)
                {
                    Particles.Play();
                }

                if (PositionHintDuration > 0)
                {
                    // Taken again each cycle so the animation's end callback snaps back to the
                    // pose at the start of this cycle.
                    initialLocalPosition = transform.localPosition;
                    StartCoroutine(transform.AnimateLocalPositionWithCurves(
                        initialLocalPosition + PositionHintTargetDelta, PositionHintDuration, PositionHintCurves,
                        () => { transform.localPosition = initialLocalPosition; }
                    ));
                }

                if (ScaleHintDuration > 0)
                {
                    initialLocalScale = transform.localScale;
                    StartCoroutine(transform.AnimateLocalScaleWithCurves(
                        initialLocalScale + ScaleHintTargetDelta, ScaleHintDuration, ScaleHintCurves,
                        () => { transform.localScale = initialLocalScale; }
                    ));
                }

                if (waitTime > 0)
                {
                    yield return new WaitForSeconds(waitTime);
                }

                yield return new WaitForSeconds(TimeBetweenHints);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // DisableWhileDragging pauses hinting for the length of a press; OnPointerUp starts it
            // again.
            if (DisableOnPointerDown || DisableWhileDragging)
            {
                StopHinting();
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (DisableOnDrag)
            {
                StopHinting();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // DisableWhileDragging takes priority, so DisableOnPointerUp has no effect when both
            // flags are set.
            if (DisableWhileDragging)
            {
                StartHinting();
            }
            else if (DisableOnPointerUp)
            {
                StopHinting();
            }
        }
    }
}
