/*
 * Inspector-set product types, collision tags and events for a used product, with no logic of its
 * own.
 */
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Elnetec
{
    public class UsedProductEventConfig : MonoBehaviour
    {
        public ProductType[] Types;
        public string[] CollisionTags;
        public UnityEventFloat OnCollision;
        public UnityEvent OnDragStarted;
        public UnityEvent OnEatingStarted;

    }
}
