// Stand-in for the engine's Instantiate (not the real engine): clones a hierarchy and copies its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static bool cloning;

        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            bool outer = cloning;
            cloning = true;
            GameObject root;
            try
            {
                root = CloneObjects(source, map, made);
            }
            finally
            {
                cloning = outer;
            }
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from)
                    CopyFields(from, pair.Value, from.GetType(), map, 0);

            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            root.transform.localScale = source.transform.localScale;
            if (parent != null)
            {
                if (!worldPositionStays)
                {
                    root.transform.localPosition = source.transform.localPosition;
                    root.transform.localRotation = source.transform.localRotation;
                }
                root.transform.SetParent(parent, worldPositionStays);
            }
            if (Engine.buildingScene == null && !Engine.buildingPrefab)
                Engine.PlacePending(Engine.TakePending().Where(made.Contains));
            return (Object)map[original];
        }

        private static GameObject CloneObjects(GameObject source, Dictionary<object, object> map, List<GameObject> made)
        {
            var clone = new GameObject(source.name);
            made.Add(clone);
            map[source] = clone;
            clone.tag = source.tag;
            clone.layer = source.layer;
            if (!source.activeSelf)
                clone.SetActive(false);
            if (source.transform is RectTransform)
                clone.Attach(new RectTransform());
            var t = clone.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            map[source.transform] = t;
            foreach (var component in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform)
                CloneObjects(child.gameObject, map, made).transform.SetParent(t, false);
            return clone;
        }

        /// <summary>
        /// As the engine's serializer leaves them: no serialized string, array, list or serializable class of a game's component is null.
        /// </summary>
        internal static void FillSerializedDefaults(object target, Type type, int depth = 0)
        {
            for (var t = type; t != null && t.Assembly != engine; t = t.BaseType)
                foreach (var field in t.GetFields(Fields))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !Serialized(field) || !CanCopy(field.FieldType, out _)
                        || field.GetValue(target) != null || typeof(Object).IsAssignableFrom(field.FieldType))
                        continue;
                    var fieldType = field.FieldType;
                    if (fieldType == typeof(string))
                        field.SetValue(target, string.Empty);
                    else if (fieldType.IsArray)
                        field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    else if (!fieldType.IsValueType && !fieldType.IsAbstract && depth < 7 && fieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(fieldType);
                        field.SetValue(target, value);
                        FillSerializedDefaults(value, fieldType, depth + 1);
                    }
                }
        }

        private static Object CloneAsset(Object original)
        {
            // Every field is copied as a reference and no constructor runs, so arrays, lists and
            // serializable class instances stay shared with the original. Unity's Instantiate
            // gives the clone its own copies of serialized data.
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            for (var type = original.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(Fields))
                    field.SetValue(copy, field.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var field in t.GetFields(Fields))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || !Serialized(field))
                        continue;
                    if (CanCopy(field.FieldType, out _))
                        field.SetValue(to, Copy(field.GetValue(from), field.FieldType, map, depth));
                }
        }

        private static bool Serialized(FieldInfo field)
        {
            if (field.DeclaringType.Assembly == engine)
                return !field.Name.Contains("k__BackingField") || !typeof(Delegate).IsAssignableFrom(field.FieldType);
            return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
        }

        private static bool CanCopy(Type type, out Type element)
        {
            element = null;
            if (type.IsArray)
                element = type.GetElementType();
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                element = type.GetGenericArguments()[0];
            if (element != null)
                return CanCopy(element, out _);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)
                || (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsInterface
                    && (type.Namespace == null || !type.Namespace.StartsWith("System")));
        }

        private static object Copy(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || type.IsPrimitive || type.IsEnum || value is decimal)
                return value;
            if (type.IsValueType && type.Assembly == engine)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var element = type.GetElementType();
                var copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), element, map, depth), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    copy.Add(Copy(item, element, map, depth));
                return copy;
            }
            if (depth > 10)
                return null;
            var result = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
            if (value is UnityEventBase events)
                ((UnityEventBase)result).listeners.AddRange(events.listeners.Select(d => Remap(d, map)));
            else
                CopyFields(value, result, value.GetType(), map, depth + 1);
            return result;
        }

        /// <summary>
        /// A listener on an object inside the cloned hierarchy calls the clone, as a serialized listener does.
        /// </summary>
        private static Delegate Remap(Delegate listener, Dictionary<object, object> map)
        {
            if (listener.Target != null && map.TryGetValue(listener.Target, out var target))
                return Delegate.CreateDelegate(listener.GetType(), target, listener.Method);
            return listener;
        }
    }
}
