/*
 * Lets one pointer drag a 2D rigidbody. While dragging, physics is switched off and the object is
 * smoothed toward a target point in world space. On release, physics resumes with the recent
 * velocity. OnDrag clamps the pointer to a viewport rectangle, pushes the point out of blocking
 * colliders, and adds Offset. Update both moves the object and keeps a running velocity estimate,
 * which OnPointerUp uses as the throw velocity.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class Rigidbody2DDrag : CustomComponent, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public Collider2D[] BlockingColliders;
	[Header("Dragging")]
	public float SmoothDampTime = 0.1F;
	public Vector2 Offset = new Vector2 (0, 0.5F);
	[Header("Release")]
	public float ReleaseVelocityFactor = 1F;
	public float ReleaseMaxSpeed = 20F;
	public float MaxViewportX = 1F;
	public float MaxViewportY = 1F;
	[Header("Viewport Limit")]
	public float MinViewportX;
	public float MinViewportY;
	public UnityEvent OnDragStarted;
	public UnityEvent OnDragEnded;

	/// <summary>
	/// Running average of per-frame velocity. Each frame it becomes the mean of itself and the
	/// newest sample, so older frames fade by half every frame.
	/// </summary>
	public Vector2 currentVelocity = Vector2.zero;
	public bool IsDragging;
	public bool CanDrag = true;

	protected Camera camera;

	/// <summary>
	/// The id of the pointer doing the drag, or null when idle. Events from any other pointer are
	/// ignored.
	/// </summary>
	private int? pointerId;
	protected Rigidbody2D draggedRigidbody;
	private float startingZ;
	private Vector2? lastPosition;
	private Vector3 targetWorldPosition;
	private Vector3SmoothDamp worldPositionSmoothDamp;
	
	protected virtual void Awake()
	{
		draggedRigidbody = GetComponent<Rigidbody2D>();
		startingZ = transform.position.z;
		targetWorldPosition = transform.position;
		worldPositionSmoothDamp = new Vector3SmoothDamp(targetWorldPosition, SmoothDampTime);
	}

	protected virtual void Start()
	{
		// The camera is found among the children of the root object, not through Camera.main.
		camera = transform.root.GetComponentInChildren<Camera>();
	}

	protected virtual void Update()
	{
		if (IsDragging)
		{
			transform.position = worldPositionSmoothDamp.Update(targetWorldPosition);
		}

		if (lastPosition != null)
		{
			// The velocity is measured from the actual position change, so it covers both dragging
			// and free physics motion. Only samples that pass IsReal are averaged in.
			Vector2 velocity = (((Vector2)transform.position) - lastPosition.Value) / Time.deltaTime;

			if (velocity.IsReal())
			{
				currentVelocity = (currentVelocity + velocity) / 2F;
			}
		}
		lastPosition = transform.position;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		if (!CanDrag)
		{
			return;
		}

		if (pointerId != null)
		{
			return;
		}
		pointerId = eventData.pointerId;

		// Turning off simulation stops gravity and collisions from fighting the smoothed dragging.
		draggedRigidbody.simulated = false;
		
		IsDragging = true;
		OnDragStarted.Invoke();
		
		// Resetting the smoother to the current position with zero velocity keeps the object from
		// jumping or carrying old momentum when a new drag starts.
		worldPositionSmoothDamp.Value = transform.position;
		worldPositionSmoothDamp.Velocity = Vector3.zero;
		
		// Sets a target right away so the object starts moving on the press itself, without
		// waiting for the first drag event.
		OnDrag(eventData);
	}

	bool IsWorldPointBlockedByColliders(Vector3 worldPoint)
	{
		foreach (Collider2D blocker in BlockingColliders)
		{
			if (blocker.OverlapPoint(worldPoint))
			{
				return true;
			}
		}
		return false;
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (pointerId != eventData.pointerId || pointerId == null)
		{
			return;
		}

		if (!CanDrag)
		{
			// Turning CanDrag off during a drag releases the object on the next drag event.
			ForcePointerUp();
			return;
		}

		Vector3 viewportPoint = camera.ScreenToViewportPoint(eventData.position);
		
		// Example: a pointer past the right edge at viewport x 1.3 is clamped to MaxViewportX 1.
		// The new Vector2 drops the viewport z.
		viewportPoint = new Vector2(Mathf.Clamp(viewportPoint.x, MinViewportX, MaxViewportX), Mathf.Clamp(viewportPoint.y, MinViewportY, MaxViewportY));

		Vector3 worldPoint = camera.ViewportToWorldPoint(viewportPoint);
		
		worldPoint.z = startingZ;

		// Moves the point 0.01 units toward the world origin until it leaves every blocker. If the
		// origin itself is blocked, it stops there.
		while (IsWorldPointBlockedByColliders(worldPoint) && ((Vector2)worldPoint).magnitude > 0.01F)
		{
			worldPoint.z = 0F;
			float magnitude = worldPoint.magnitude;
			float newMagnitude = magnitude - 0.01F;
			worldPoint = worldPoint.normalized * newMagnitude;
			worldPoint.z = startingZ;
		}
		
		// Offset is added after the blocker search.
		targetWorldPosition = worldPoint + (Vector3)Offset;
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		OnPointerUp(eventData.pointerId);
	}

	/// <summary>
	/// Releases the current drag, if any, as if its own pointer were lifted.
	/// </summary>
	public void ForcePointerUp()
	{
		if (pointerId != null)
		{
			OnPointerUp(pointerId.Value);
		}
	}

	private void OnPointerUp(int eventPointerId)
	{
		if (pointerId != eventPointerId || pointerId == null)
		{
			return;
		}
		pointerId = null;
		
		draggedRigidbody.simulated = true;
		// The release velocity is scaled, then capped in magnitude. With a factor of 1 and a max
		// of 20, a velocity of (30, 0) becomes (20, 0).
		draggedRigidbody.velocity = Vector2.ClampMagnitude(currentVelocity * ReleaseVelocityFactor, ReleaseMaxSpeed);
		
		IsDragging = false;
		OnDragEnded.Invoke();
	}

	private void OnDisable()
	{
		// Releasing on disable makes sure the rigidbody is simulated again and OnDragEnded fires.
		ForcePointerUp();
	}
}
