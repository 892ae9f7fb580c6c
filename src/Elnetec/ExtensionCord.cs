/*
 * Plays a one-shot cord sequence. After a delay the hatch opens, and the cord sprite's width grows
 * from CordMinSize to CordMaxSize. After a pause it shrinks back, and then the whole object
 * destroys itself. Start sets the closed look. StartExtending can reparent the object, then starts
 * the sequence. Each stage fires a UnityEvent so other objects can time sound or motion to it.
 */
using System.Collections;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class ExtensionCord : MonoBehaviour
    {
        public CurveAndDuration Extend;
        public float WaitBeforeOpening = 0.5f;
        public float WaitBeforeExtending = 0.5f;
        public float WaitBeforeMovingBack;
        public CurveAndDuration MoveBack;

        public SpriteRenderer Hole;
        public SpriteRenderer Closed;
        public SpriteRenderer Open;
        public SpriteRenderer Cord;

        /// <summary>
        /// These are X sizes written straight into Cord.size, so extending grows the width's
        /// magnitude from 0.7 to 10.4 with the defaults.
        /// </summary>
        public float CordMinSize = -0.7f;
        public float CordMaxSize = -10.4f;

        public UnityEvent OnOpened;
        public UnityEvent OnStartedExtending;
        public UnityEvent OnFinishedExtending;
        public UnityEvent OnStartedMovingBack;
        public UnityEvent OnFinishedMovingBack;

        private void Start()
        {
            Hole.gameObject.SetActive(true);
            Closed.gameObject.SetActive(true);
            Open.gameObject.SetActive(false);
            Cord.gameObject.SetActive(false);
        }

        [ContextMenu("Start Extending")]
        public void DebugStartExtending()
        {
            StartExtending();
        }

        public void StartExtending(Transform newParent = null)
        {
            // Unity's bool check on a Transform treats null as false, so a call with no parent
            // keeps the current one.
            if (newParent)
            {
                transform.SetParent(newParent);
            }

            StartCoroutine(ExtensionCoroutine());
        }

        private IEnumerator ExtensionCoroutine()
        {
            yield return new WaitForSeconds(WaitBeforeOpening);

            if (OnOpened != null)
            {
                OnOpened.Invoke();
            }

            Closed.gameObject.SetActive(false);
            Open.gameObject.SetActive(true);
            Cord.gameObject.SetActive(true);
            // The cord is reset to its minimum width before it is shown, so it starts short.
            Cord.size = new Vector2(CordMinSize, Cord.size.y);

            yield return new WaitForSeconds(WaitBeforeExtending);

            if (OnStartedExtending != null)
            {
                OnStartedExtending.Invoke();
            }

            // Yielding the nested coroutine holds OnFinishedExtending back until the growth ends.
            // LerpUnclamped lets the curve overshoot: a curve value of 1.1 gives -0.7 + 1.1 ×
            // (-9.7) = -11.37.
            yield return StartCoroutine(Utils.AnimationCoroutine(t =>
            {
                Cord.size = new Vector2(Mathf.LerpUnclamped(CordMinSize, CordMaxSize, t), Cord.size.y);
            }, Extend.Duration, Extend.Curve));

            if (OnFinishedExtending != null)
            {
                OnFinishedExtending.Invoke();
            }

            yield return new WaitForSeconds(WaitBeforeMovingBack);

            if (OnStartedMovingBack != null)
            {
                OnStartedMovingBack.Invoke();
            }

            // The same lerp runs in reverse, so a curve ending at 1 leaves the width at
            // CordMinSize.
            yield return StartCoroutine(Utils.AnimationCoroutine(t =>
            {
                Cord.size = new Vector2(Mathf.LerpUnclamped(CordMaxSize, CordMinSize, t), Cord.size.y);
            }, MoveBack.Duration, MoveBack.Curve));

            if (OnFinishedMovingBack != null)
            {
                OnFinishedMovingBack.Invoke();
            }

            // The object is single-use; each new cord sequence needs a new instance.
            Destroy(gameObject);
        }
    }
}
