// Stand-in for the engine's Component, Behaviour and MonoBehaviour (not the real engine): components, enabling and coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject attachedTo;
        [NonSerialized] internal bool awakeCalled;
        [NonSerialized] internal bool startCalled;

        public GameObject gameObject { get { return attachedTo; } }

        public Transform transform { get { return attachedTo.transform; } }

        public override string name
        {
            get { return attachedTo.name; }
            set { attachedTo.name = value; }
        }

        public string tag
        {
            get { return attachedTo.tag; }
            set { attachedTo.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return attachedTo.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return attachedTo.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return attachedTo.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return attachedTo.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return attachedTo.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return attachedTo.GetComponentInParent<T>();
        }

        /// <summary>
        /// Called once per fixed step, after the FixedUpdate messages, on components of live objects.
        /// </summary>
        internal virtual void OnPhysicsStep(float deltaTime)
        {
        }

        /// <summary>
        /// Whether the engine sends this component its messages now.
        /// </summary>
        internal virtual bool ReceivesUpdates
        {
            get { return !destroyed && attachedTo.IsLive; }
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                    return;
                bool wasLive = isEnabled && awakeCalled && gameObject.IsLive;
                isEnabled = value;
                if (!awakeCalled || !gameObject.IsLive)
                    return;
                if (value && !wasLive)
                    Engine.Call(this, "OnEnable");
                else if (!value && wasLive)
                    Engine.Call(this, "OnDisable");
            }
        }

        public bool isActiveAndEnabled
        {
            get { return isEnabled && !destroyed && gameObject.activeInHierarchy; }
        }

        internal override bool ReceivesUpdates
        {
            get { return isEnabled && base.ReceivesUpdates; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        /// <summary>
        /// Unity also has StartCoroutine(string, object), which passes one argument to the method.
        /// This stub has no such overload and always invokes the method with no arguments.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        /// <summary>
        /// Unity also has StopCoroutine overloads that take a method name or the IEnumerator. This
        /// stub stops a coroutine only through its Coroutine handle.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
