// Stand-in for the engine's uGUI event system (UnityEngine.EventSystems) with a host entry point for touches; not the real thing.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Pointer handler interfaces, their event data and a UI base class, plus PointerHost, which
    /// gives a test's touch straight to the object it names, with no raycast choosing the target.
    /// </summary>
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>
    /// Unity's PointerEventData is built from an EventSystem and also carries the button, press and
    /// raycast data; this one has only a settable id and position.
    /// </summary>
    public class PointerEventData
    {
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour { }

    // The host's touches. Each call goes, as the engine's event system does, to the first object
    // from the target up its parents that has a component handling it (a Behaviour only while
    // active and enabled), and runs every such component there. Returns that object, or null.
    public static class PointerHost
    {
        public static GameObject Down(GameObject target, Vector2 screenPosition, int pointerId = 0)
        {
            return Send<IPointerDownHandler>(target, screenPosition, pointerId, (h, e) => h.OnPointerDown(e));
        }

        public static GameObject Up(GameObject target, Vector2 screenPosition, int pointerId = 0)
        {
            return Send<IPointerUpHandler>(target, screenPosition, pointerId, (h, e) => h.OnPointerUp(e));
        }

        public static GameObject Click(GameObject target, Vector2 screenPosition, int pointerId = 0)
        {
            return Send<IPointerClickHandler>(target, screenPosition, pointerId, (h, e) => h.OnPointerClick(e));
        }

        public static GameObject Drag(GameObject target, Vector2 screenPosition, int pointerId = 0)
        {
            return Send<IDragHandler>(target, screenPosition, pointerId, (h, e) => h.OnDrag(e));
        }

        public static GameObject Exit(GameObject target, Vector2 screenPosition, int pointerId = 0)
        {
            return Send<IPointerExitHandler>(target, screenPosition, pointerId, (h, e) => h.OnPointerExit(e));
        }

        public static void Press(GameObject target, Vector2 screenPosition, int pointerId = 0)
        {
            Down(target, screenPosition, pointerId);
            Up(target, screenPosition, pointerId);
            Click(target, screenPosition, pointerId);
        }

        private static GameObject Send<T>(GameObject target, Vector2 position, int pointerId, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return null;
            var eventData = new PointerEventData { pointerId = pointerId, position = position };
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (var c in t.gameObject.GetComponents<Component>())
                {
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                        handlers.Add(h);
                }
                if (handlers.Count == 0)
                    continue;
                foreach (var h in handlers)
                    call(h, eventData);
                return t.gameObject;
            }
            return null;
        }
    }
}
