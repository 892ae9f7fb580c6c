/*
 * Responds to UI pointer down, up and click events on this object. For each event it spawns the
 * matching particle prefabs at the pointer's world position and then invokes the matching
 * UnityEvent. Every spawned particle object is scheduled for destruction after
 * DestroyParticlesAfterSeconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PointerEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
{
	public GameObject[] PointerDownParticlePrefabs;
	public UnityEvent OnPointerDownEvent;
	public GameObject[] PointerUpParticlePrefabs;
	public UnityEvent OnPointerUpEvent;
	public GameObject[] PointerClickParticlePrefabs;
	public UnityEvent OnPointerClickEvent;

	/// <summary>
	/// The z value replaces the depth from ScreenToWorldPoint, so particles are placed in a fixed
	/// plane.
	/// </summary>
	public float ParticlesZPosition = -5F;
	public float DestroyParticlesAfterSeconds = 5F;

	/// <summary>
	/// A null prefab array spawns nothing. The screen point is converted through Camera.main, so
	/// the main-tagged camera must be the one rendering this UI.
	/// </summary>
	private void InstantiateParticles(PointerEventData eventData, GameObject[] prefabs)
	{
		if (prefabs == null)
		{
			return;
		}

		foreach (var prefab in prefabs)
		{
			GameObject instance = Instantiate(prefab);
			// Destruction is scheduled right after creation, so each particle object lives
			// DestroyParticlesAfterSeconds no matter when it is positioned.
			Destroy(instance, DestroyParticlesAfterSeconds);
			Vector3 position = Camera.main.ScreenToWorldPoint(eventData.position);
			position.z = ParticlesZPosition;
			instance.transform.position = position;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		InstantiateParticles(eventData, PointerDownParticlePrefabs);
		
		if (OnPointerDownEvent != null)
		{
			OnPointerDownEvent.Invoke();
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		InstantiateParticles(eventData, PointerUpParticlePrefabs);

		if (OnPointerUpEvent != null)
		{
			OnPointerUpEvent.Invoke();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		InstantiateParticles(eventData, PointerClickParticlePrefabs);

		if (OnPointerClickEvent != null)
		{
			OnPointerClickEvent.Invoke();
		}
	}
}
