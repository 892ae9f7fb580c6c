/*
 * Tracks one pointer at a time and exposes its world position to subclasses. Pointer callbacks
 * store the screen point, and Update converts it with the chosen camera each frame. Pointer up,
 * ForcePointerUp or disabling the component clear the point and raise the end hooks and events.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Elnetec.DragSystem
{
	public class BaseDrag : CustomComponent, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public UnityEvent OnDragStarted;
		public UnityEvent OnDragEnded;

		protected Vector3? currentTouchPoint;
		protected Vector3? currentScreenPoint;
		
		protected Camera camera;

		private int? pointerId;

		public bool IsDragged
		{
			get
			{
				return currentTouchPoint.HasValue;
			}
		}

		protected virtual void DragStarted()
		{
			
		}

		protected virtual void DragEnded()
		{
			
		}


		private void Start ()
		{
			camera = transform.root.GetComponentInChildren<Camera>();

			if (!camera)
			{
				camera = Camera.main;
			}
		}

		protected void Update()
		{
			if (currentTouchPoint.HasValue)
			{
				// Recomputed from the stored screen point so the world point follows a moving
				// camera even when the pointer is still.
				currentTouchPoint = camera.ScreenToWorldPoint(currentScreenPoint.Value);
			}
		}


		public void OnPointerDown(PointerEventData eventData)
		{
			// A second pointer is ignored until the first one is released.
			if (pointerId.HasValue)
			{
				return;
			}

			pointerId = eventData.pointerId;

			currentScreenPoint = eventData.position;
			currentTouchPoint = camera.ScreenToWorldPoint(eventData.position);

			this.DragStarted();
			this.OnDragStarted.Invoke();
		}

		public void OnDrag(PointerEventData eventData)
		{
			// With no drag in progress pointerId is null, which never equals an int, so stray drag
			// events are ignored.
			if (pointerId != eventData.pointerId)
			{
				return;
			}

			currentScreenPoint = eventData.position;
			currentTouchPoint = camera.ScreenToWorldPoint(eventData.position);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			this.OnPointerUp(eventData.pointerId);
		}

		public void ForcePointerUp()
		{
			if (pointerId.HasValue)
			{
				this.OnPointerUp(pointerId.Value);
			}
		}

		private void OnPointerUp(int eventPointerId)
		{
			if (pointerId != eventPointerId)
			{
				return;
			}

			currentScreenPoint = null;
			currentTouchPoint = null;
			pointerId = null;

			this.DragEnded();
			this.OnDragEnded.Invoke();
		}

		private void OnDisable ()
		{
			this.ForcePointerUp();
		}
	}
}
