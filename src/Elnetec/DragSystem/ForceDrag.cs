using UnityEngine;

namespace Elnetec.DragSystem
{
	public class ForceDrag : BaseDrag
	{
		public float DistanceRatio = 1;
		public float MaxMagnitude = 1;
		public bool LimitDragDuration;
		public float MaxDragDuration = 0.5f;
		
		public bool DebugDrawLine;
		
		/// <summary>
		/// Use the center of mass or the drag start touch position as the basis of the force vector
		/// </summary>
		[Tooltip("Use the center of mass or the drag start touch position as the basis of the force vector")]
		public bool DragCenter = true;

		/// <summary>
		/// Only allow horizontal movement
		/// </summary>
		[Tooltip("Only allow horizontal movement")]
		public bool ConstrainY = false;
		
		/// <summary>
		/// Only allow movement towards the right
		/// </summary>
		[Tooltip("Only allow movement towards the right")]
		public bool ConstrainLeft = false;

		// The start position relative to the GameObject's space
		private Vector3 localStartPosition;
		private float startTime;
		private new Rigidbody2D rigidbody;

		private void Awake()
		{
			rigidbody = GetComponent<Rigidbody2D>();
		}

		protected override void DragStarted()
		{
			if (base.currentTouchPoint.HasValue)
			{
				localStartPosition = rigidbody.transform.InverseTransformPoint(base.currentTouchPoint.Value);
				// Real time is used, so the duration limit keeps running even when the time scale
				// is slowed or set to zero.
				startTime = Time.realtimeSinceStartup;
			}
		}

		/// <summary>
		/// The force is applied as an impulse in every physics step, so its total effect scales
		/// with the physics rate.
		/// </summary>
		private void FixedUpdate()
		{
			var isDragged = base.currentTouchPoint.HasValue;

			// Once the limit passes, the push stops while the pointer is still down. The drag
			// itself only ends on release.
			if (LimitDragDuration && Time.realtimeSinceStartup - startTime > MaxDragDuration)
			{
				isDragged = false;
			}

			if (isDragged)
			{
				var touchPointVector = (Vector2)currentTouchPoint.Value;
				// The local start point is transformed back into world space, so the grab point
				// moves and rotates with the body.
				var startPointVector = DragCenter ? rigidbody.worldCenterOfMass : (Vector2)rigidbody.transform.TransformPoint(localStartPosition);

				// For example, with a distance of 3, a ratio of 1 and a MaxMagnitude of 1, the
				// impulse has length 1. Clamping happens before the axis constraints, so zeroing y
				// can shorten the result further.
				var force = Vector2.ClampMagnitude((touchPointVector - startPointVector) * DistanceRatio, MaxMagnitude);
				// ConstrainLeft keeps only rightward x. ConstrainY removes the vertical part
				// entirely.
				force = new Vector2(ConstrainLeft ? Mathf.Max(0f, force.x) : force.x, ConstrainY ? 0f : force.y);

				rigidbody.AddForceAtPosition(force, startPointVector, ForceMode2D.Impulse);

				if (DebugDrawLine)
				{
					for (float x = -0.05f; x < 0.051f; x += 0.02f)
									for (float y = -0.05f; y < 0.051f; y += 0.02f)
										Debug.DrawRay(startPointVector + new Vector2(x, y), force, Color.red);
				}
			}
		}
	}
}
