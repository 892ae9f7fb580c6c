/*
 * Toggles between two states by swapping which object groups are active, raising OnSetOn or
 * OnSetOff unless the change came from an event. Reset re-enables the button and applies StartOn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Elnetec.Utilities;

namespace Elnetec {
	public class ButtonTrigger : CustomComponent {
		public GameObject[] ActivateStateOn;
		public GameObject[] ActivateStateOff;

		public bool StartOn;

		public UnityEvent OnSetOn;
		public UnityEvent OnSetOff;

		bool isOn;
		private Button button;

		void Awake() {
			button = GetComponent<Button>();
			
			if (!button) {
				LogError("No button component found!", gameObject);
			}
		}
		
		public void Reset() {
			button.interactable = true;
			// The opposite state is set first, so the starting state is always applied.
			isOn = !StartOn;
			if (StartOn) SetOn(false);
			else SetOff(false);
		}

		public void SetOn(bool fromEvent = false) {
			// Repeat calls do nothing, so the events never fire twice for the same state.
			if (isOn) return;
			isOn = true;
			ActivateStateOn.SetActive(true);
			ActivateStateOff.SetActive(false);
			// Passing true changes the visuals silently, so an event handler can call back here
			// without looping.
			if (!fromEvent) {
				if (OnSetOn != null) OnSetOn.Invoke();
			}
		}

		public void SetOff(bool fromEvent = false) {
			if (!isOn) return;
			isOn = false;
			ActivateStateOff.SetActive(true);
			ActivateStateOn.SetActive(false);
			if (!fromEvent) {
				if (OnSetOff != null) OnSetOff.Invoke();
			}
		}

		public void FlipState(bool fromEvent) {
			if (isOn) {
				SetOff(fromEvent);
			} else {
				SetOn(fromEvent);
			}
		}
	}
}
