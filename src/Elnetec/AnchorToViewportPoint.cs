/*
 * Places this object at a camera viewport point with a fixed world Z, both in play and edit mode,
 * whenever it is enabled or from the context menu.
 */
using UnityEngine;
using UnityEngine.Events;
using Elnetec.Utilities;

namespace Elnetec {
	[ExecuteInEditMode]
	public class AnchorToViewportPoint : MonoBehaviour {
		public Vector2 ViewportPoint;
		public float WorldZ;
		public Camera MainCamera;

		[ContextMenu("Adjust Now")]
		public void Adjust() {
			if (MainCamera) {
				Vector3 world = MainCamera.ViewportToWorldPoint(ViewportPoint);
				// The Vector2 becomes a Vector3 with z 0, so depth is taken from WorldZ instead.
				world.z = WorldZ;
				transform.position = world;
			}
		}
		void OnEnable() {
			Adjust();
		}
	}
}
