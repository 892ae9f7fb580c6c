/*
 * Shows the buns being eaten by stepping through a series of child objects one at a time. OnEnable
 * resets the series to its first state, and StartEating runs a coroutine that moves to the next
 * state every StateDuration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class PicnicBuns : MonoBehaviour
    {
        public UnityEvent OnStartEating;
        public UnityEvent OnStateChanged;

        public GameObject[] States;
        public float StateDuration = 0.5f;

        IEnumerator EatingCoroutine()
        {
            // Each step hides the previous state and shows the next one. With 4 states and the
            // default 0.5 s, three steps happen over 1.5 s, ending on the last state. With fewer
            // than 2 states nothing changes.
            for (int nextStateIndex = 1; nextStateIndex < States.Length; nextStateIndex++)
            {
                yield return new WaitForSeconds(StateDuration);
                States[nextStateIndex - 1].SetActive(false);
                States[nextStateIndex].SetActive(true);
                if (OnStateChanged != null)
                {
                    OnStateChanged.Invoke();
                }
            }
        }

        private void OnEnable()
        {
            // Showing only the first state on enable lets the eating sequence replay each time the
            // object is shown.
            foreach (var state in States)
            {
                state.SetActive(false);
            }
            if (States.Length > 0)
            {
                States[0].SetActive(true);
            }
        }

        public void StartEating()
        {
            if (OnStartEating != null)
            {
                OnStartEating.Invoke();
            }
            StartCoroutine(EatingCoroutine());
        }
    }
}
