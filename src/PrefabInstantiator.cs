/*
 * Spawns a prefab as a child at this object's local origin and destroys it after
 * DestroyAfterSeconds.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour
{
	public float DestroyAfterSeconds = 5F;

	public void InstantiatePrefab(GameObject prefab)
	{
		var instance = Instantiate(prefab, transform);

		instance.transform.localPosition = Vector3.zero;
		
		Destroy(instance, DestroyAfterSeconds);
	}
}
