/*
 * Shows progress as a vertical bar: the sprite height and a top marker both follow Progress. The
 * animate methods interpolate Progress from its current value toward 1 or 0 through
 * Utils.AnimationCoroutine, using the curve and duration set for each direction. They raise Before
 * events at once and After events on completion. Callers must start the returned enumerator
 * themselves.
 */
using UnityEngine;
using System.Collections;
using Elnetec.Utilities;
using System;
using UnityEngine.Events;

namespace Elnetec {
	public class BadgeBookMeter : CustomComponent {
		public CurveAndDuration ToFull;
		public CurveAndDuration ToEmpty;

		public UnityEvent BeforeAnimateToFull;
		public UnityEvent AfterAnimateToFull;

		public UnityEvent BeforeAnimateToEmpty;
		public UnityEvent AfterAnimateToEmpty;

		[Range(0f, 1f)]
		public float Progress;
		public SpriteRenderer BarSprite;
		public Transform BarTop;
		public float BarSpriteFullHeight = 4.66f;
		public float BarTopFullY = 4.5f;
		public float BarTopEmptyY = 0.15f;

		private void Awake() {
		}

		public void AdjustMeter(bool skipSize = false) {
			Vector2 spriteSize = BarSprite.size;
			// Height is clamped: Progress 0.5 with the default height 4.66 gives 2.33.
			spriteSize.y = Mathf.Clamp01(Progress) * BarSpriteFullHeight;
			if (!skipSize) {
				BarSprite.size = spriteSize;
			}
			
			BarTop.transform.localPosition = new Vector3(
				BarTop.transform.localPosition.x,
				Mathf.Lerp(BarTopEmptyY, BarTopFullY, Progress),
				BarTop.transform.localPosition.z
			);
		}
		
		void OnValidate() {
			// Inspector edits move only the top marker and leave the sprite size unchanged.
			AdjustMeter(true);
		}

		public IEnumerator AnimateMeter(float targetProgress, CurveAndDuration curveAndDuration, Action completion = null) {
			// Captured when the method is called, not when the coroutine first runs, because this
			// method is not itself an iterator.
			float startingProgress = Progress;
			Action<float> set = (t) => {
				// Unclamped so a curve going past 1 can overshoot the target.
				Progress = Mathf.LerpUnclamped(startingProgress, targetProgress, t);
				AdjustMeter(false);
			};
			return Utils.AnimationCoroutine(set, curveAndDuration, completion);
		}

		public IEnumerator AnimateMeterToFull(Action completion = null) {
			// Fires immediately on the call, even if the returned coroutine is started later or
			// never.
			if (BeforeAnimateToFull != null) BeforeAnimateToFull.Invoke();
			return AnimateMeter(1f, ToFull, () => {
				if (AfterAnimateToFull != null) AfterAnimateToFull.Invoke();
				if (completion != null) completion.Invoke();
			});
		}

		public IEnumerator AnimateMeterToEmpty(Action completion = null) {
			if (BeforeAnimateToEmpty != null) BeforeAnimateToEmpty.Invoke();
			return AnimateMeter(0f, ToEmpty, () => {
				if (AfterAnimateToEmpty != null) AfterAnimateToEmpty.Invoke();
				if (completion != null) completion.Invoke();
			});
		}
	}
}
