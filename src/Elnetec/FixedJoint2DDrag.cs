/*
 * Lets a pointer drag a 2D physics body by a local anchor point. A press claims the drag, and each
 * drag event turns the screen position into a clamped world target. FixedUpdate then eases the
 * joint's connected anchor toward that target, so the joint pulls the body along. Only the first
 * pointer to press is tracked, until it is released or ForcePointerUp runs. The pointer handlers
 * rely on the joint and the smoothing helper that Start creates.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Elnetec
{
	public class FixedJoint2DDrag : CustomComponent, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public UnityEvent OnDragStarted;

		public UnityEvent OnDragEnded;

		public Camera MainCamera;

		public Vector2 Anchor;

		[Header("Viewport Limit")]
		public float MinViewportX;

		public float MinViewportY;

		/// <summary>
		/// Id of the pointer that owns the current drag, or null when no drag is active; other
		/// pointers are ignored while it is set.
		/// </summary>
		private int? pointerId;

		/// <summary>
		/// World point the connected anchor eases toward. It is set on press and cleared on
		/// release, and FixedUpdate enables the joint only while it has a value.
		/// </summary>
		protected Vector2? connectedAnchorTarget;

		private Vector2SmoothDamp connectedAnchorSmoothDamp;

		private FixedJoint2D joint;

		public bool AllowDragging = true;

		[Header("Smooth Damp")]
		public float SmoothDampTime = 0.1f;

		[Header("Fixed Joint")]
		public float DampingRatio = 1f;

		public float Frequency = 1f;

		public float MaxViewportX = 1f;

		public float MaxViewportY = 1f;

		protected virtual void DragStarted()
		{
		}

		protected virtual void DragEnded()
		{
		}

		public Vector2 AnchorWorldPosition
		{
			get
			{
				return base.transform.TransformPoint(Anchor);
			}
		}

		protected virtual void Start()
		{
			joint = base.gameObject.AddComponent<FixedJoint2D>();
			// The connected anchor is driven by hand each physics step, so automatic configuration
			// is turned off.
			joint.autoConfigureConnectedAnchor = false;
			joint.dampingRatio = DampingRatio;
			joint.frequency = Frequency;
			joint.anchor = Anchor;
			// The joint stays off until a drag supplies a target.
			joint.enabled = false;
			connectedAnchorSmoothDamp = new Vector2SmoothDamp(Vector3.zero, SmoothDampTime);
		}

		/// <summary>
		/// Snaps the smoothed value to the current target with zero velocity, so the next
		/// FixedUpdate places the anchor there without easing; does nothing when no drag is active.
		/// </summary>
		public void JumpToConnectedAnchor()
		{
			if (connectedAnchorTarget.HasValue)
			{
				connectedAnchorSmoothDamp.Value = connectedAnchorTarget.Value;
				connectedAnchorSmoothDamp.Velocity = Vector2.zero;
			}
		}

		protected virtual void FixedUpdate()
		{
			if (!(joint == null))
			{
				if (connectedAnchorTarget.HasValue)
				{
					joint.enabled = true;
					// Smoothing turns a sudden pointer jump into a gradual pull instead of a snap.
					joint.connectedAnchor = connectedAnchorSmoothDamp.Update(connectedAnchorTarget.Value, Time.fixedDeltaTime);
				}
				else
				{
					joint.enabled = false;
				}
			}
		}

		private void SetConnectedAnchorTarget(Vector3 screenPoint)
		{
			Vector3 viewportPoint = MainCamera.ScreenToViewportPoint(screenPoint);
			// Clamping in viewport space keeps the target inside the given rectangle at any screen
			// size. For example, with the default 0 to 1 limits, a pointer at viewport x 1.3 is
			// held at x 1.
			viewportPoint = new Vector2(Mathf.Clamp(viewportPoint.x, MinViewportX, MaxViewportX), Mathf.Clamp(viewportPoint.y, MinViewportY, MaxViewportY));
			connectedAnchorTarget = MainCamera.ViewportToWorldPoint(viewportPoint);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!AllowDragging)
			{
				return;
			}
			if (!pointerId.HasValue)
			{
				pointerId = eventData.pointerId;
				// Smoothing starts from the anchor's current world position with zero velocity, so
				// the body isn't pulled toward a value left over from an earlier drag.
				connectedAnchorSmoothDamp.Value = base.transform.TransformPoint(Anchor);
				connectedAnchorSmoothDamp.Velocity = Vector2.zero;
				SetConnectedAnchorTarget(eventData.position);
				DragStarted();
				OnDragStarted.Invoke();
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Only the pointer that started the drag moves the target.
			if (AllowDragging && pointerId.GetValueOrDefault() == eventData.pointerId && pointerId.HasValue)
			{
				SetConnectedAnchorTarget(eventData.position);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (AllowDragging)
			{
				OnPointerUp(eventData.pointerId);
			}
		}

		/// <summary>
		/// Ends the active drag as if its pointer were released, even when AllowDragging is false.
		/// </summary>
		public void ForcePointerUp()
		{
			if (pointerId.HasValue)
			{
				OnPointerUp(pointerId.Value);
			}
		}

		private void OnPointerUp(int eventPointerId)
		{
			// Clearing the target makes the next FixedUpdate disable the joint, and clearing
			// pointerId lets a new press start a drag.
			if (pointerId.GetValueOrDefault() == eventPointerId && pointerId.HasValue)
			{
				connectedAnchorTarget = null;
				pointerId = null;
				DragEnded();
				OnDragEnded.Invoke();
			}
		}

		/// <summary>
		/// Ends any drag in progress, so the drag-ended callbacks still fire when the component is
		/// switched off mid-drag.
		/// </summary>
		private void OnDisable()
		{
			ForcePointerUp();
			// FixedUpdate no longer runs, so the joint is released here.
			if (joint != null && !connectedAnchorTarget.HasValue)
			{
				joint.enabled = false;
			}
		}
	}
}
