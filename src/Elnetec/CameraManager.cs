/*
 * Moves the main camera to child CameraPosition markers chosen by screen, either instantly or
 * animated, after an optional delay. MoveTo is the static entry point and cancels any move in
 * progress first. A second manager destroys itself in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Elnetec.Utilities;
using System;

namespace Elnetec {
	public class CameraManager : MonoBehaviour {
		public CurveAndDuration Move;
		static CameraManager Instance;

		public Camera MainCamera;
		Dictionary<CameraPosition.Screen, CameraPosition> positions;
		GameObject target;

		void Start() {
			// The Instance == this test lets Start run again safely on the registered manager.
			if (Instance == null || Instance == this) {
				Instance = this;
			} else {
				Destroy(gameObject);
				return;
			}

			positions = new Dictionary<CameraPosition.Screen, CameraPosition>();
			foreach (CameraPosition position in GetComponentsInChildren<CameraPosition>()) {
				// If two markers share a screen, the later one in the hierarchy wins.
				positions[position.ForScreen] = position;
			}
		}

		public IEnumerator MoveToCoroutine(CameraPosition.Screen screen, float delay = 0f, bool animated = true, Action completion = null, bool inFixedUpdate = false) {
			// Looked up before the delay, so a screen with no marker fails immediately with
			// KeyNotFoundException.
			CameraPosition position = positions[screen];

			yield return new WaitForSeconds(delay);
			
			if (animated) {
				yield return StartCoroutine(MainCamera.transform.AnimatePosition(position.transform.position, this.Move, completion, inFixedUpdate: inFixedUpdate));
			} else {
				MainCamera.transform.position = position.transform.position;
			}
		}

		public static void MoveTo(CameraPosition.Screen screen, float delay = 0f, bool animated = true, Action completion = null, bool inFixedUpdate = false) {
			// With no manager present, completion still runs at once, so callers can chain on it.
			if (Instance == null) {
				if (completion != null) completion();
				return;
			}
			// Stopping every coroutine also drops the callback of any cancelled move.
			Instance.StopAllCoroutines();
			Instance.StartCoroutine(Instance.MoveToCoroutine(screen, delay, animated, completion, inFixedUpdate));
		}
	}
}
