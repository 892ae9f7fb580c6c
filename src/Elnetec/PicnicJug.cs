/*
 * Animates the height of the jug's content sprite from its current value to TargetHeight, showing
 * the content going down. The starting size is recorded in Awake and restored on every enable.
 */
using UnityEngine;
using Elnetec.Utilities;
using UnityEngine.Events;

namespace Elnetec
{
    public class PicnicJug : MonoBehaviour
    {
        public float TargetHeight = 1f;

        public SpriteRenderer ContentSprite;
        public CurveAndDuration ScaleDown;
        public UnityEvent OnStartedScalingDown;
        public UnityEvent OnFinishedScalingDown;

        private Vector2 originalSize;

        private void Awake()
        {
            originalSize = ContentSprite.size;
        }

        private void OnEnable()
        {
            ContentSprite.size = originalSize;
        }

        public void StartScaling()
        {
            if (OnStartedScalingDown != null)
            {
                OnStartedScalingDown.Invoke();
            }
            // Starts from the current height rather than the original one, so a second call
            // continues from wherever the last animation left it.
            var startHeight = ContentSprite.size.y;
            StartCoroutine(Utils.AnimationCoroutine(t =>
            {
                var size = ContentSprite.size;
                // LerpUnclamped lets curve values outside 0..1 overshoot past TargetHeight or the
                // start height instead of being cut off. Only y changes; the width stays as it is.
                size.y = Mathf.LerpUnclamped(startHeight, TargetHeight, t);
                ContentSprite.size = size;
            }, ScaleDown, () =>
            {
                if (OnFinishedScalingDown != null)
                {
                    OnFinishedScalingDown.Invoke();
                }
            }));
        }
    }
}
