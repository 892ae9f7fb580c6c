/*
 * Interpolates each axis of a Vector3 through its own curve, falling back to plain linear progress
 * for any axis whose curve is null.
 */
namespace Elnetec.Utilities {
    using System;
    using UnityEngine;

    /// <summary>
    /// Separate animation curves for each of the three r3 axis-components.
    /// </summary>
    [Serializable]
    public class VectorAnimationCurve
    {
        public AnimationCurve CurveX;
        public AnimationCurve CurveY;
        public AnimationCurve CurveZ;

        public VectorAnimationCurve(AnimationCurve curveX = null, AnimationCurve curveY = null, AnimationCurve curveZ = null)
        {
            CurveX = curveX;
            CurveY = curveY;
            CurveZ = curveZ;
        }

        public Vector3 Evaluate(Vector3 from, Vector3 to, float t)
        {
            // LerpUnclamped lets curve values outside 0..1 overshoot: from 0 to 10, a curve value
            // of 1.2 gives 12 and -0.1 gives -1.
            return new Vector3(
                Mathf.LerpUnclamped(from.x, to.x, CurveX == null ? t : CurveX.Evaluate(t)),
                Mathf.LerpUnclamped(from.y, to.y, CurveY == null ? t : CurveY.Evaluate(t)),
                Mathf.LerpUnclamped(from.z, to.z, CurveZ == null ? t : CurveZ.Evaluate(t)));
        }

        /// <summary>
        /// Shared instances with public curve fields, so editing one affects every user; Linear
        /// matches null curves only for t in 0..1, since the curves hold their end values outside
        /// that range.
        /// </summary>
        public static readonly VectorAnimationCurve Linear = new VectorAnimationCurve(
            AnimationCurve.Linear(0, 0, 1, 1),
            AnimationCurve.Linear(0, 0, 1, 1),
            AnimationCurve.Linear(0, 0, 1, 1));

        public static readonly VectorAnimationCurve EaseInOut = new VectorAnimationCurve(
            AnimationCurve.EaseInOut(0, 0, 1, 1),
            AnimationCurve.EaseInOut(0, 0, 1, 1),
            AnimationCurve.EaseInOut(0, 0, 1, 1));
    }
}
