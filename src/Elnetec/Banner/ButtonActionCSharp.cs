/*
 * Sends a "ButtonExecute" message to this object when the mouse is pressed over its collider and
 * held for WaitTime seconds. A press starts a delayed coroutine. Any mouse release, anywhere,
 * clears passyield and stops all coroutines on this component, so releasing before the wait ends
 * sends nothing.
 */
using System.Collections;
using UnityEngine;

namespace Elnetec.Banner
{
    public class ButtonActionCSharp : MonoBehaviour
    {
        private string ButtonFunction = "ButtonExecute";
        public float WaitTime = 0f;

        public bool passyield = false;

        private Ray ray;
        private RaycastHit hit;

        private IEnumerator ButtonAction(float WaitTime)
        {
            Debug.Log("Clicked Button");
            yield return new WaitForSeconds(WaitTime);
            if (passyield)
            {
                // SendMessage calls that method on every component of this GameObject that has it.
                gameObject.SendMessage(ButtonFunction);
            }
            else
            {
                Debug.Log("Deactivated");
            }
        }

        private void Update()
        {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out hit) && hit.collider.gameObject == gameObject)
            {
                Select();
            }

            if (Input.GetMouseButtonUp(0))
            {
                Release();
            }
        }

        public void Select()
        {
            passyield = true;
            StartCoroutine(ButtonAction(WaitTime));
        }

        public void Release()
        {
            passyield = false;
            StopAllCoroutines();
        }
    }
}
