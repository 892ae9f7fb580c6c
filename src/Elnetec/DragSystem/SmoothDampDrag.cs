/*
 * Moves an object toward the drag point with Vector2.SmoothDamp in its parent's local space,
 * optionally clamped to a rectangle and tilted by horizontal speed. The BaseDrag hooks set the
 * grab Offset and, on release, can send the target back to the start position. Update picks the
 * target and applies the damping every frame.
 */
using System;
using Elnetec.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Elnetec.DragSystem
{
	public class SmoothDampDrag : BaseDrag
	{
		[Tooltip("Use this for start target if UseActualPositionAtStart == false")]
		public Vector2 StartLocalPosition;
		[Tooltip("Use actual position at OnEnable if UseActualPositionAtStart == true")]
		public bool UseActualPositionAtStart;

		[Tooltip("Animate back to start position (based on UseActualPositionAtStart) on release")]
		public bool BackToStartWhenReleased;

		[Tooltip("false = Drag relative to pivot, true = move object by its pivot")]
		public bool CompensateOffsetToPivot;
		[Tooltip("To avoid a finger hiding a dragged asset on a touchscreen")]
		public bool UseDraggingOffset = false;
		public Vector2 DraggingOffset = new Vector2(0, 1);

		public bool DragIsEnabled = true;

		public float SmoothTime = 0.1f;

		[Tooltip("False: position is only updated while dragged or BackToStartWhenReleased is true and not dragged")]
		public bool AlwaysUpdatePosition = true;

		[Header("Constraints")]
		public bool LimitLocalPosition;
		public Rect AllowedLocalPosition;

		[Header("Rotation")]
		public Vector3 StartLocalEulerAngles;
		public AnimationCurve RotationCurve = new AnimationCurve (new Keyframe (-10, -10), new Keyframe (10, 10));
		public bool RotateToZeroOnDrag;
		public bool HorizontalMovementRotation;

		private Vector2 targetLocalPosition;

		private Vector2 currentVelocity = Vector2.zero;

		#region Properties

		public Vector2 Offset { get; private set; }
		public Vector2 CurrentVelocity { get { return this.currentVelocity; } }

		#endregion

		#region BaseDrag

		protected override void DragStarted ()
		{
			base.DragStarted ();
			// Compensating keeps the grab point. A pivot at (2, 1) touched at (2.5, 1) gives an
			// Offset of (-0.5, 0), so for an unparented object the target starts at the pivot and
			// the object does not jump.
			Offset = CompensateOffsetToPivot ? (Vector2)(transform.position - this.currentTouchPoint.Value) : (UseDraggingOffset ? DraggingOffset : Vector2.zero);
		}

		protected override void DragEnded ()
		{
			base.DragEnded ();
			if (BackToStartWhenReleased)
			{
				// Without this flag the target stays at the last drag point and the object settles
				// there.
				this.targetLocalPosition = this.StartLocalPosition;
				if (RotateToZeroOnDrag)
				{
					transform.localEulerAngles = StartLocalEulerAngles;
				}
				Offset = Vector3.zero;
			}
		}

		#endregion

		#region MonoBehaviour

		private void OnEnable ()
		{
			StartLocalPosition = UseActualPositionAtStart ? new Vector2 (transform.localPosition.x, transform.localPosition.y) : StartLocalPosition;
			targetLocalPosition = StartLocalPosition;
		}

		private void Update()
		{
			// Refreshes the world touch point before it is read below.
			base.Update();

			if (base.currentTouchPoint.HasValue && DragIsEnabled)
			{
				this.targetLocalPosition = base.currentTouchPoint.Value;

				if (RotateToZeroOnDrag)
				{
					transform.localEulerAngles = Vector3.zero;
				}

				if (transform.parent != null)
				{
					this.targetLocalPosition = transform.parent.InverseTransformPoint(this.targetLocalPosition);
				}

				// The clamp applies before Offset is added, so the object's own position can
				// settle outside the rectangle by Offset.
				if (LimitLocalPosition)
				{
					this.targetLocalPosition.x = Mathf.Clamp(this.targetLocalPosition.x, AllowedLocalPosition.xMin, AllowedLocalPosition.xMax);
					this.targetLocalPosition.y = Mathf.Clamp(this.targetLocalPosition.y, AllowedLocalPosition.yMin, AllowedLocalPosition.yMax);
				}
			}

			// True when AlwaysUpdatePosition is set, when the object is returning home after
			// release, or when it is being dragged with dragging enabled.
			if (AlwaysUpdatePosition || (BackToStartWhenReleased && !base.IsDragged || (base.currentTouchPoint.HasValue && DragIsEnabled)))
			{
				Vector3 position = Vector2.SmoothDamp(transform.localPosition, targetLocalPosition + Offset, ref currentVelocity, SmoothTime);
				// SmoothDamp works in 2D, so the z coordinate is restored to keep the object's
				// depth.
				position.z = transform.localPosition.z;
				transform.localPosition = position;
			}

			if (HorizontalMovementRotation)
			{
				// With the default curve, an x velocity of 3 units per second tilts the object by
				// 3 degrees.
				var eulerAngle = RotationCurve.Evaluate (CurrentVelocity.x);
				transform.localEulerAngles = new Vector3(0, 0, eulerAngle);
			}
		}

		private void OnDrawGizmosSelected()
		{
			if (LimitLocalPosition && transform.parent)
			{
				Utils.DrawGizmoRect (transform.parent, AllowedLocalPosition);
			}
		}

		#endregion

		public void SetTargetLocalPosition(Vector2 newPosition)
		{
			targetLocalPosition = newPosition;
		}
	}
}
