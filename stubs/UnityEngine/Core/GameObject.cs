// Stand-in for the engine's GameObject (not the real engine): components, activation, tags and scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool isPrefab;
        internal bool placed;
        private bool active = true;

        /// <summary>
        /// Any string can be assigned here, while Unity's tag setter throws UnityException for a
        /// tag that is not defined in the Tag Manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            Engine.Register(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get; private set; }

        public Scene scene { get { return new Scene(transform.root.gameObject.sceneData); } }

        public bool activeSelf { get { return active; } }

        /// <summary>
        /// Active along the whole parent chain (a prefab's objects count as active here, but never live).
        /// </summary>
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Receives engine messages: active, not destroyed, in a scene and not a prefab.
        /// </summary>
        internal bool IsLive
        {
            get { return !destroyed && activeInHierarchy && !transform.root.gameObject.isPrefab && placed; }
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            var before = Engine.LiveSnapshot(this);
            active = value;
            Engine.ApplyActivation(this, before);
        }

        /// <summary>
        /// This only compares strings, while Unity also logs an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string value)
        {
            return tag == value;
        }

        internal void Attach(Component component)
        {
            component.attachedTo = this;
            if (component is Transform t)
            {
                if (transform != null)
                {
                    t.CopyFrom(transform);
                    components[components.IndexOf(transform)] = t;
                }
                else
                    components.Add(t);
                transform = t;
            }
            else
                components.Add(component);
        }

        internal void MoveToScene(SceneData target)
        {
            sceneData = target;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && !required.IsAbstract && GetComponent(required) == null)
                        AddComponent(required);

            if (type == typeof(Transform) || (type == typeof(RectTransform) && transform is RectTransform))
                return transform;
            var component = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(component, type);
            Attach(component);
            if (component is Transform)
                return component;
            if (IsLive)
                Engine.Awaken(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (var child in t.children)
                Collect(child, includeInactive, found);
        }

        /// <summary>
        /// Every ancestor is searched whether it is active or not, unlike Unity's parameterless
        /// GetComponentInParent, which skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                received |= Engine.Send(c, methodName, value);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
