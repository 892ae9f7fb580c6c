/*
 * GameObject helpers for finding or adding components, listing direct children, and instantiating
 * prefabs under a parent at a local position. CloneGameObject builds on
 * InstantiateAtLocalPosition.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Elnetec.Utilities
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
        {
            var existingComponent = obj.GetComponent<T>();
            // Unity's overloaded != treats a destroyed component as missing, so a fresh one is
            // added in that case.
            return existingComponent != null ? existingComponent : obj.AddComponent<T>();
        }

        public static void DestroyChildren(this GameObject obj)
        {
            obj.transform.DestroyChildren();
        }

        public static IEnumerable<GameObject> GetChildren(this GameObject obj)
        {
            // Lazy and covers direct children only. The children are enumerated when the sequence
            // is iterated, not when this method is called.
            return obj.transform.Cast<Transform>().Select(t => t.gameObject);
        }

        // Allocation-free way of gathering the children
        public static void GetChildren(this GameObject go, ref List<GameObject> list)
        {
            // A passed list is cleared and reused; a fresh list is created only when null. The ref
            // lets the caller receive that new list.
            if (list == null)
            {
                list = new List<GameObject>();
            }
            else
            {
                list.Clear();
            }

            for (int i = 0; i < go.transform.childCount; ++i)
            {
                list.Add(go.transform.GetChild(i).gameObject);
            }
        }

        public static T InstantiateAtLocalPosition<T>(this GameObject original, Transform parent, Vector3 localPosition, string name = null)
        {
            // worldPositionStays is false, so localPosition below is relative to parent.
            GameObject instance = Object.Instantiate(original, parent, false);
            instance.transform.localPosition = localPosition;
            // Assigning a name avoids Unity's default "(Clone)" suffix. By default the copy keeps
            // the original's name.
            instance.name = name ?? original.name;
            // Returns null-equivalent if the instance has no component of type T.
            return instance.GetComponent<T>();
        }

        public static T InstantiateAtLocalPosition<T>(this GameObject prefab, GameObject parent)
        {
            return prefab.InstantiateAtLocalPosition<T>(parent.transform, Vector3.zero);
        }

        public static T CloneGameObject<T>(this GameObject go)
        {
            // The clone goes under the same parent at the same local position and keeps the
            // original's name.
            var clone = go.InstantiateAtLocalPosition<Transform>(go.transform.parent, go.transform.localPosition);
            clone.transform.localPosition = go.transform.localPosition;
            return clone.GetComponent<T>();
        }
    }
}
