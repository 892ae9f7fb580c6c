// Stand-in for the engine's Transform and RectTransform (not the real engine): hierarchy, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Local position, rotation and scale are stored fields, and world values are rebuilt on every
    /// read by walking the parent chain; a few members below compute less than the engine's do.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] private Vector3 localPos;
        [NonSerialized] private Quaternion localRot = Quaternion.identity;
        [NonSerialized] private Vector3 localScl = Vector3.one;

        internal virtual void CopyFrom(Transform other)
        {
            localPos = other.localPos;
            localRot = other.localRot;
            localScl = other.localScl;
            parentTransform = other.parentTransform;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            children.AddRange(other.children);
            foreach (var child in children)
                child.parentTransform = this;
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Multiplies local scales component by component up the chain, ignoring rotation;
            // Unity derives lossyScale from the world matrix, so under a rotated, unevenly scaled
            // parent the two differ.
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPos + localRot * Vector3.Scale(localScl, point);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            var unrotated = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Divide(unrotated.x, localScl.x), Divide(unrotated.y, localScl.y), Divide(unrotated.z, localScl.z));
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            return TransformPoint(vector) - TransformPoint(Vector3.zero);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
                return;
            var before = Engine.LiveSnapshot(gameObject);
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            DetachFromParent();
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            Engine.ApplyActivation(gameObject, before);
        }

        internal void DetachFromParent()
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            if (!gameObject.isPrefab && parentTransform.root.gameObject.sceneData != null)
                gameObject.MoveToScene(parentTransform.root.gameObject.sceneData);
            parentTransform = null;
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// The position of the pivot relative to the anchors; with both anchors at the parent's pivot it is the local position.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Rect rect
        {
            // Uses sizeDelta and pivot alone; Unity adds the parent's size times the anchor
            // spread, so the two agree only when the anchors coincide.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
                sizeDelta = new Vector2(size, sizeDelta.y);
            else
                sizeDelta = new Vector2(sizeDelta.x, size);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Always returns true and, with a camera, projects through ScreenToWorldPoint at the
        /// rect's depth; Unity casts a ray onto the rect's plane and returns false when it misses.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            if (cam != null)
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
