/*
 * Raises OnOutOfScreen with this object when its renderer turns invisible, once it has been seen.
 */
using UnityEngine;

namespace Elnetec.Utilities
{
    [RequireComponent(typeof(Renderer))]
    public class OutOfScreenEventTrigger : CustomComponent
    {
        public UnityEventGameObject OnOutOfScreen = new UnityEventGameObject();
        public bool DontTriggerWhenParentScaleIsZero;

        private bool hasBeenVisible;

        private void OnBecameVisible()
        {
            hasBeenVisible = true;
        }

        private void OnBecameInvisible()
        {
            // hasBeenVisible is never reset, so every later invisibility also fires, unless the
            // parent's scale vector length is below 0.05.
            if (!hasBeenVisible || (DontTriggerWhenParentScaleIsZero && transform.parent.localScale.magnitude < 0.05))
                return;

            OnOutOfScreen.Invoke(gameObject);
        }
    }
}
