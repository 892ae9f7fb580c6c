/*
 * Pairs a progress curve with a duration in seconds. Utils.AnimationCoroutine plays Curve over
 * Duration seconds and falls back to Default when given null.
 */
namespace Elnetec.Utilities {
    using System;
    using UnityEngine;

    /// <summary>
    /// A tuple which contains a progress curve and a duration in seconds.
    /// </summary>
    [Serializable]
    public class CurveAndDuration
    {
        public AnimationCurve Curve;
        public float Duration;

        public CurveAndDuration()
        {
            this.Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            this.Duration = 1;
        }

        public CurveAndDuration(AnimationCurve curve, float duration)
        {
            this.Curve = curve;
            this.Duration = duration;
        }

        /// <summary>
        /// These shared instances have public fields, so editing one changes it for every user.
        /// </summary>
        public static readonly CurveAndDuration Default = new CurveAndDuration();

        /// <summary>
        /// Duration 0 makes AnimationCoroutine skip its loop and apply progress 1 once.
        /// </summary>
        public static readonly CurveAndDuration Instant = new CurveAndDuration(AnimationCurve.Linear(0, 0, 1, 1), 0);

        public static readonly CurveAndDuration Linear = new CurveAndDuration(AnimationCurve.Linear(0, 0, 1, 1), 1);

        public static readonly CurveAndDuration EaseInOut = new CurveAndDuration(AnimationCurve.EaseInOut(0, 0, 1, 1), 1);
    }
}
