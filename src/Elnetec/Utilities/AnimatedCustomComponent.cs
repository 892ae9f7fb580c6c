/*
 * Exposes the Transform animation routines for rotation, position and scale as methods on this
 * component. Each method starts the matching Transform extension coroutine on this component and
 * passes the target, curve and duration, completion callback and initial delay through unchanged.
 */
using UnityEngine;
using System;

namespace Elnetec.Utilities
{
	public class AnimatedCustomComponent : CustomComponent
	{
		/// <summary>
		/// The returned Coroutine can be given to StopCoroutine on this component to cancel the
		/// animation. Because the coroutine runs on this component, it ends if the component is
		/// destroyed or its GameObject is deactivated.
		/// </summary>
		public Coroutine AnimateLocalRotation (Quaternion targetLocalRotation, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimateLocalRotation (targetLocalRotation, curveAndDuration, completion, initialDelay));
		}

		public Coroutine AnimateRotation (Quaternion targetRotation, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimateRotation (targetRotation, curveAndDuration, completion, initialDelay));
		}

		public Coroutine AnimateRotationToTransform (Transform targetTransform, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimateRotationToTransform (targetTransform, curveAndDuration, completion, initialDelay));
		}

		public Coroutine AnimatePosition (Vector3 targetPosition, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimatePosition (targetPosition, curveAndDuration, completion, initialDelay));
		}

		public Coroutine AnimateLocalPosition (Vector3 targetLocalPosition, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimateLocalPosition (targetLocalPosition, curveAndDuration, completion, initialDelay));
		}

		public Coroutine AnimatePositionToTransform (Transform targetTransform, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimatePositionToTransform (targetTransform, curveAndDuration, completion, initialDelay));
		}

		public Coroutine AnimateLocalScale (Vector3 targetLocalScale, CurveAndDuration curveAndDuration = null, Action completion = null, float initialDelay = 0.0f)
		{
			return StartCoroutine (transform.AnimateLocalScale (targetLocalScale, curveAndDuration, completion, initialDelay));
		}
	}
}
