/*
 * Draws an editor gizmo sphere at the spot, colored by flower size: red for Small, orange for
 * Medium and yellow for Big.
 */
using UnityEngine;

namespace Elnetec
{
	public class FlowerSpot : MonoBehaviour
	{
		public enum Type
		{
			Small,
			Medium,
			Big
		}

		public Type FlowerType;

		private void OnDrawGizmos()
		{
			// Red stays at 1 and blue at 0; only green changes.
			Color color = new Color(1f, 1f, 0f);
			if (FlowerType == Type.Small)
			{
				color.g = 0f;
			}
			if (FlowerType == Type.Medium)
			{
				color.g = 0.7f;
			}
			if (FlowerType == Type.Big)
			{
				color.g = 1f;
			}
			Gizmos.color = color;
			Gizmos.DrawSphere(base.transform.position, 0.25f);
		}
	}
}
