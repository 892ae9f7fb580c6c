/*
 * Transform helpers for distance, hierarchy tests and bulk child changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elnetec.Utilities
{
    public static class TransformExtensions
    {
        public static float Distance(this Transform me, Transform other)
        {
            return (me.position - other.position).magnitude;
        }

        public static float DistanceSqr(this Transform me, Transform other)
        {
            // Skips the square root, so it suits comparisons: distances 3 and 4 compare as 9 and
            // 16.
            return (me.position - other.position).sqrMagnitude;
        }

        /// <summary>
        /// Walks up from other, counting other itself, so a transform is its own ancestor; a null
        /// me returns true for any other.
        /// </summary>
        public static bool IsAncestorOf(this Transform me, Transform other)
        {
            if (me == null)
            {
                return true;
            }

            while (other != null)
            {
                if (other == me)
                {
                    return true;
                }

                other = other.parent;
            }

            return false;
        }

        public static bool IsDescendantOf(this Transform me, Transform other)
        {
            return other.IsAncestorOf(me);
        }

        public static void SortChildrenByName(this Transform t)
        {
            var children = new List<Transform>(t.childCount);

            for (var c = 0; c < t.childCount; c++)
            {
                children.Add(t.GetChild(c));
            }

            // Children are listed first because detaching changes childCount and indexes;
            // reattaching in sorted order makes each the last sibling, so b, a, c end as a, b, c,
            // and false keeps local position, rotation and scale.
            foreach (var c in children)
            {
                c.SetParent(null, false);
            }

            children.Sort((t1, t2) => t1.gameObject.name.CompareTo(t2.gameObject.name));

            foreach (var c in children)
            {
                c.SetParent(t, false);
            }
        }

        public static void DestroyChildren(this Transform parent)
        {
            var children = new List<Transform>();

            // Collected first; Object.Destroy is deferred to the end of the frame, so the children
            // still count until then.
            foreach (Transform child in parent)
            {
                children.Add(child);
            }

            for (var c = 0; c < children.Count; c++)
            {
                UnityEngine.Object.Destroy(children[c].gameObject);
            }
        }
    }
}
