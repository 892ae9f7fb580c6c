/*
 * Turns one held pointer into a timed hold: the first pointer down starts a timer, Update reports
 * progress each frame and fires the hold event once RequiredDuration elapses, and release or exit
 * cancels it.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Elnetec
{
    public class PressAndHoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public float RequiredDuration = 3;

        public UnityEvent OnPressAndHoldEvent;
        public UnityEvent OnPointerDownEvent;
        public UnityEvent OnPointerUpEvent;
        public UnityEventFloat OnProgressEvent;

        public float? pointerDownTime;
        private int? pointerId;

        public void OnPointerDown(PointerEventData eventData)
        {
            // Other pointers are ignored while one is tracked.
            if (pointerId.HasValue)
                return;

            pointerId = eventData.pointerId;
            // Real time is used, so Time.timeScale does not slow or pause the hold.
            pointerDownTime = Time.realtimeSinceStartup;

            if (OnPointerDownEvent != null)
                OnPointerDownEvent.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!pointerId.HasValue)
                return;

            if (pointerId.Value != eventData.pointerId)
                return;

            PointerUp();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the button counts as letting go.
            OnPointerUp(eventData);
        }

        private void PointerUp()
        {
            pointerId = null;
            pointerDownTime = null;

            if (OnPointerUpEvent != null)
                OnPointerUpEvent.Invoke();
        }

        private void Update()
        {
            if (pointerDownTime.HasValue)
            {
                float loweredDuration = Time.realtimeSinceStartup - pointerDownTime.Value;
                // With RequiredDuration 3 and 1.5 s held, progress is 0.5; past 3 s it stays 1.
                float progress = Mathf.Clamp01(loweredDuration / RequiredDuration);
                if (OnProgressEvent != null)
                    OnProgressEvent.Invoke(progress);

                if (loweredDuration >= RequiredDuration)
                {
                    if (OnPressAndHoldEvent != null)
                        OnPressAndHoldEvent.Invoke();
                    // A completed hold also raises OnPointerUpEvent and resets, so a pointer still
                    // held cannot fire it again.
                    PointerUp();
                }
            }
        }

        private void OnDisable()
        {
            // Clears the hold without raising OnPointerUpEvent.
            pointerId = null;
            pointerDownTime = null;
        }
    }
}
