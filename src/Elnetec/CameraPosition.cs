/*
 * Marks where the camera should sit for one screen; the context menu copies the camera's current
 * position onto the marker.
 */
using UnityEngine;

namespace Elnetec {
	public class CameraPosition : MonoBehaviour {
		public Camera MainCamera;
		public Screen ForScreen;
		public enum Screen {
			Garbage,
			Roof,
			Machine,
			Picnic
		}

		[ContextMenu("Move To Camera")]
		void MoveToCamera() {
			transform.position = MainCamera.transform.position;
		}
	}
}
