/*
 * Drifts a cloud sideways at a random speed. When it passes the limit X, it jumps back to the
 * reset X with a new random scale, speed and height. At start it is placed anywhere along its
 * path.
 */
using UnityEngine;
using Elnetec.Utilities;

namespace Elnetec {
	public class Cloud : MonoBehaviour {
		public bool DirectionLeft = true;
		public RandomFloat Speed;
		public RandomFloat Scale;
		public RandomFloat PositionY;
		public float PositionLimitX;
		public float PositionResetX;
		private float currentSpeed;

		void Awake() {
			// For left-moving clouds the two ends are swapped. Limit 10 and Reset -10 become Limit
			// -10 and Reset 10, so the cloud starts right and wraps at the left.
			if (DirectionLeft) {
				float tempLimit = PositionLimitX;
				PositionLimitX = PositionResetX;
				PositionResetX = tempLimit;
			}

			ResetPosition(true);
			ResetScale();
			ResetSpeed();
		}

		private void ResetSpeed() {
			currentSpeed = Speed.Random() * (DirectionLeft ? -1 : 1);
		}

		private void ResetScale() {
			float randomScale = Scale.Random();
			transform.localScale = new Vector3(randomScale, randomScale, randomScale);
		}

		private void ResetPosition(bool randomXWithinLimits = false) {
			Vector3 position = transform.localPosition;
			if (randomXWithinLimits) {
				// Random.Range accepts either order, so the swapped ends still work.
				position.x = Random.Range(PositionResetX, PositionLimitX);
			} else {
				position.x = PositionResetX;
			}
			position.y = PositionY.Random();
			transform.localPosition = position;
		}

		void Update() {
			// Translate defaults to local space, so the cloud moves along its own right axis.
			transform.Translate(Vector3.right * currentSpeed * Time.deltaTime);

			// Since && binds tighter than ||, each direction is checked against its own end.
			if (DirectionLeft && transform.localPosition.x <= PositionLimitX
				|| !DirectionLeft && transform.localPosition.x >= PositionLimitX) {

				ResetPosition();
				ResetScale();
				ResetSpeed();
			}
		}
	}
}
