/*
 * Coroutine helpers that tween Transform, RectTransform, Image, SpriteRenderer and Text
 * properties, plus one that waits for an Animator state to end. Most methods read the starting
 * value right away, because they are plain methods that return Utils.AnimationCoroutine's
 * enumerator rather than iterators, and then hand it a per-step lambda. That lambda receives a
 * progress value t and writes an unclamped interpolation from start to target. The caller must run
 * the returned enumerator, for example with StartCoroutine. The shaping comes either from a
 * CurveAndDuration or from a raw duration plus per-axis curves applied inside the lambda.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Utilities
{
    public static class AnimationExtensions
    {
        /// <summary>
        /// Checks only layer 0 of the Animator, once per frame. When clipName is empty the
        /// state-name test is skipped, so it waits only for any transition to end and the current
        /// state's normalizedTime to reach 1. The completion callback is invoked without a null
        /// check, so callers must supply one.
        /// </summary>
        public static IEnumerator WaitUntilAnimatorFinishes(this Animator a, Action completion, string clipName = "")
        {
            // Keeps waiting while:
            //  - the specified clip hasn't become the current state yet, or
            //  - the animator is transitioning or the current state hasn't finished
            while (clipName != string.Empty && !a.GetCurrentAnimatorStateInfo(0).IsName(clipName) || a.IsInTransition(0) || a.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                // Yielding null resumes on the next frame, so the state is re-checked every frame
                // until all three conditions clear.
                yield return null;
            }

            completion();
        }

        /// <summary>
        /// Selects the local axis that the degree-based AnimateLocalRotation overload spins around.
        /// </summary>
        public enum RotationAxis
        {
            X,
            Y,
            Z
        }

        /// <summary>
        /// Rotates by a relative angle rather than toward a target orientation, so full turns are
        /// kept. For example, degrees 720 at t = 0.5 gives 360, one complete spin so far, where a
        /// slerp would treat that as no change.
        /// </summary>
        public static IEnumerator AnimateLocalRotation(this Transform transform, float degrees, CurveAndDuration curveAndDuration = null, RotationAxis axis = RotationAxis.Z, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            // Captured when this method is called, before any initialDelay elapses, so changes to
            // the rotation during the delay are overwritten once the animation runs.
            var startRotation = transform.localRotation;
            return Utils.AnimationCoroutine((t) =>
            {
                // Unity's bool conversion is false for a destroyed Transform, so the step silently
                // does nothing if the object dies mid-animation.
                if (transform)
                {
                    var rotation = degrees * t;

                    if (axis == RotationAxis.Z)
                    {
                        // Multiplying on the right applies the extra rotation around the object's
                        // own axis in its starting orientation, not around the parent's axis.
                        transform.localRotation = startRotation * Quaternion.Euler(0, 0, rotation);
                    }

                    if (axis == RotationAxis.X)
                    {
                        transform.localRotation = startRotation * Quaternion.Euler(rotation, 0, 0);
                    }

                    if (axis == RotationAxis.Y)
                    {
                        transform.localRotation = startRotation * Quaternion.Euler(0, rotation, 0);
                    }
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateLocalRotation(this Transform transform, Quaternion targetLocalRotation, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Quaternion startRotation = transform.localRotation;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    // SlerpUnclamped lets t values outside 0..1 overshoot or undershoot the target
                    // orientation instead of stopping at it.
                    transform.localRotation = Quaternion.SlerpUnclamped(startRotation, targetLocalRotation, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateRotation(this Transform transform, Quaternion targetRotation, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startRotation = transform.rotation;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    transform.rotation = Quaternion.SlerpUnclamped(startRotation, targetRotation, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateRotationToTransform(this Transform transform, Transform targetTransform, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startRotation = transform.rotation;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    // targetTransform.rotation is read on every step, so the rotation follows a
                    // target that moves or turns during the animation.
                    transform.rotation = Quaternion.SlerpUnclamped(startRotation, targetTransform.rotation, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        // Position movement: move to an absolute world position
        public static IEnumerator AnimatePosition(this Transform transform, Vector3 targetPosition, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            // The world position is captured at call time. Values of t above 1 (from an
            // overshooting curve) carry the object past targetPosition along the same line.
            var startPosition = transform.position;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    transform.position = Vector3.LerpUnclamped(startPosition, targetPosition, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        // Position movement: move to an absolute local position
        public static IEnumerator AnimateLocalPosition(this Transform transform, Vector3 targetLocalPosition, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startLocalPosition = transform.localPosition;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    transform.localPosition = Vector3.LerpUnclamped(startLocalPosition, targetLocalPosition, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimatePositionToTransform(this Transform transform, Transform targetTransform, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startPosition = transform.position;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    // The target's position is re-read each step, so the end point tracks a moving
                    // target and is reached when t is 1.
                    transform.position = Vector3.LerpUnclamped(startPosition, targetTransform.position, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        // Position movement with curves: move to an absolute world position, but with animation curves on the interpolation value
        public static IEnumerator AnimatePositionWithCurves(this Transform transform, Vector3 targetPosition, float duration, AnimationCurve curveX = null, AnimationCurve curveY = null, AnimationCurve curveZ = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startPosition = transform.position;
            // The duration is passed with null in the curve slot. All easing comes from
            // curveX/curveY/curveZ inside the lambda.
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                // Each axis is eased on its own. A null curve falls back to the raw t for that
                // axis, so curveY alone can give an arc while x and z stay linear.
                transform.position = new Vector3(Mathf.LerpUnclamped(startPosition.x, targetPosition.x, curveX == null ? t : curveX.Evaluate(t)),
                                                 Mathf.LerpUnclamped(startPosition.y, targetPosition.y, curveY == null ? t : curveY.Evaluate(t)),
                                                 Mathf.LerpUnclamped(startPosition.z, targetPosition.z, curveZ == null ? t : curveZ.Evaluate(t)));
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimatePositionWithCurves(this Transform transform, Vector3 targetPosition, float duration, VectorAnimationCurve curves, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Vector3 startPosition = transform.position;
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                // The interpolation is left entirely to the VectorAnimationCurve, which receives
                // both end points and t.
                transform.position = curves.Evaluate(startPosition, targetPosition, t);
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimatePositionWithJump(this Transform transform, Vector3 targetPosition, float extraY, float duration, AnimationCurve positionCurve, AnimationCurve jumpYCurve = null,
            Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            // The default jump curve starts at 0, peaks at 1 when t is 0.5 and returns to 0 at t =
            // 1. Its tangents of 4 and -4 make it rise and fall steeply at the ends.
            jumpYCurve = jumpYCurve ?? new AnimationCurve(new Keyframe(0, 0, 0, 4), new Keyframe(0.5f, 1), new Keyframe(1, 0, -4, 0));
            Vector3 startPosition = transform.position;
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                // The height offset is added on top of the eased straight-line path. For example,
                // extraY 2 at t = 0.5 with the default jump curve puts the object 2 units above
                // the midpoint. positionCurve has no fallback and must be non-null.
                transform.position = Vector3.LerpUnclamped(startPosition, targetPosition, positionCurve.Evaluate(t)) + new Vector3(0f, extraY * jumpYCurve.Evaluate(t), 0f);
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateLocalPositionWithCurves(this Transform transform, Vector3 targetLocalPosition, float duration, AnimationCurve curveX = null, AnimationCurve curveY = null, AnimationCurve curveZ = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startLocalPosition = transform.localPosition;
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                // Same per-axis easing as AnimatePositionWithCurves, but in the parent's space, so
                // moving the parent during the animation moves the path with it.
                transform.localPosition = new Vector3(Mathf.LerpUnclamped(startLocalPosition.x, targetLocalPosition.x, curveX == null ? t : curveX.Evaluate(t)),
                                                 Mathf.LerpUnclamped(startLocalPosition.y, targetLocalPosition.y, curveY == null ? t : curveY.Evaluate(t)),
                                                 Mathf.LerpUnclamped(startLocalPosition.z, targetLocalPosition.z, curveZ == null ? t : curveZ.Evaluate(t)));
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateLocalPositionWithCurves(this Transform transform, Vector3 targetLocalPosition, float duration, VectorAnimationCurve curves, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Vector3 startLocalPosition = transform.localPosition;
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                transform.localPosition = curves.Evaluate(startLocalPosition, targetLocalPosition, t);
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateLocalScale(this Transform transform, Vector3 targetLocalScale, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startLocalScale = transform.localScale;
            return Utils.AnimationCoroutine(t =>
            {
                if (transform)
                {
                    // Unclamped lerp lets an overshooting curve briefly scale past the target, for
                    // example for a bounce.
                    transform.localScale = Vector3.LerpUnclamped(startLocalScale, targetLocalScale, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateLocalScaleWithCurves(this Transform transform, Vector3 targetLocalScale, float duration, AnimationCurve curveX = null, AnimationCurve curveY = null, AnimationCurve curveZ = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            var startLocalScale = transform.localScale;
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                // Per-axis scale easing: a null curve means that axis follows t directly.
                transform.localScale = new Vector3(Mathf.LerpUnclamped(startLocalScale.x, targetLocalScale.x, curveX == null ? t : curveX.Evaluate(t)),
                                                   Mathf.LerpUnclamped(startLocalScale.y, targetLocalScale.y, curveY == null ? t : curveY.Evaluate(t)),
                                                   Mathf.LerpUnclamped(startLocalScale.z, targetLocalScale.z, curveZ == null ? t : curveZ.Evaluate(t)));
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateLocalScaleWithCurves(this Transform transform, Vector3 targetLocalScale, float duration, VectorAnimationCurve curves, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Vector3 startLocalScale = transform.localScale;
            return Utils.AnimationCoroutine(t =>
            {
                if (!transform)
                {
                    return;
                }

                transform.localScale = curves.Evaluate(startLocalScale, targetLocalScale, t);
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateAlpha(this Image image, float targetAlpha, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            // The Color struct is copied once, so only alpha changes. The RGB values in effect at
            // call time are written back on every step, overriding any tint applied to the image
            // meanwhile.
            var color = image.color;
            float startAlpha = color.a;
            return Utils.AnimationCoroutine(t =>
            {
                if (!image)
                {
                    return;
                }

                color.a = Mathf.LerpUnclamped(startAlpha, targetAlpha, t);
                image.color = color;
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateColor(this SpriteRenderer spriteRenderer, Color targetColor, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Color startColor = spriteRenderer.color;
            return Utils.AnimationCoroutine(t =>
            {
                if (spriteRenderer)
                {
                    // All four channels, including alpha, are interpolated together.
                    spriteRenderer.color = Color.LerpUnclamped(startColor, targetColor, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateColor(this Image image, Color targetColor, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Color startColor = image.color;
            return Utils.AnimationCoroutine(t =>
            {
                if (image)
                {
                    image.color = Color.LerpUnclamped(startColor, targetColor, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateColor(this Text text, Color targetColor, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Color startColor = text.color;
            return Utils.AnimationCoroutine(t =>
            {
                if (text)
                {
                    text.color = Color.LerpUnclamped(startColor, targetColor, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        /// <summary>
        /// Unlike the others, this is an iterator, so nothing runs, including the delay, until the
        /// enumerator is first advanced. Each sprite stays for 1/fps seconds; for example, 10
        /// sprites at fps 20 take 0.5 s. The last sprite remains shown after completion.
        /// </summary>
        public static IEnumerator AnimateSprite(this Image image, Sprite[] sprites, float fps, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            if (initialDelay > 0)
            {
                yield return new WaitForSeconds(initialDelay);
            }
            for (int i = 0; i < sprites.Length; i++)
            {
                image.sprite = sprites[i];
                // The wait comes after each assignment, so completion fires a full frame-time
                // after the last sprite appears.
                yield return new WaitForSeconds(1f / fps);
            }

            completion?.Invoke();
        }

        #region RectTransformExtensions methods

        public static IEnumerator AnimateAnchoredPosition(this RectTransform rectTransform, Vector2 targetPosition, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Vector2 startPosition = rectTransform.anchoredPosition;
            return Utils.AnimationCoroutine(t =>
            {
                if (rectTransform)
                {
                    rectTransform.anchoredPosition = Vector2.LerpUnclamped(startPosition, targetPosition, t);
                }
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateAnchoredPositionWithCurves(this RectTransform rectTransform, Vector2 targetPosition, float duration, AnimationCurve curveX, AnimationCurve curveY, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            Vector2 startPosition = rectTransform.anchoredPosition;
            return Utils.AnimationCoroutine(t =>
            {
                if (!rectTransform)
                {
                    return;
                }

                // Unlike the Transform variants, curveX and curveY are evaluated without null
                // checks, so both must be provided.
                rectTransform.anchoredPosition = new Vector2(Mathf.LerpUnclamped(startPosition.x, targetPosition.x, curveX.Evaluate(t)),
                    Mathf.LerpUnclamped(startPosition.y, targetPosition.y, curveY.Evaluate(t)));
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateAnchoredPositionWithJump(this RectTransform rectTransform, Vector2 targetPosition, float extraY, float duration, AnimationCurve positionCurve, AnimationCurve jumpYCurve = null,
            Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            jumpYCurve = jumpYCurve ?? new AnimationCurve(new Keyframe(0, 0, 0, 4), new Keyframe(0.5f, 1), new Keyframe(1, 0, -4, 0));
            Vector2 startPosition = rectTransform.anchoredPosition;
            return Utils.AnimationCoroutine(t =>
            {
                if (!rectTransform)
                {
                    return;
                }

                // The Vector2 values are widened to Vector3 for the lerp and jump offset. The sum
                // is narrowed back to Vector2, dropping z.
                rectTransform.anchoredPosition = Vector3.LerpUnclamped(startPosition, targetPosition, positionCurve.Evaluate(t)) + new Vector3(0f, extraY * jumpYCurve.Evaluate(t), 0f);
            }, duration, null, completion, initialDelay, inFixedUpdate);
        }

        public static IEnumerator AnimateSize(this RectTransform rectTransform, Vector2 targetSize, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0, bool inFixedUpdate = false)
        {
            // Starts from the current rect size, not sizeDelta, so it works the same whether or
            // not the anchors are stretched.
            Vector2 startSize = rectTransform.rect.size;
            return Utils.AnimationCoroutine(t =>
            {
                if (!rectTransform)
                {
                    return;
                }

                Vector2 size = Vector2.LerpUnclamped(startSize, targetSize, t);
                // Each axis is resized separately relative to the current anchors, so width and
                // height are applied as two calls per step.
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            }, curveAndDuration, completion, initialDelay, inFixedUpdate);
        }

        #endregion
    }
}
