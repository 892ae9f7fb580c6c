/*
 * Shortcuts for UI components to reach their RectTransform, their parent's RectTransform, position
 * and size.
 */
using UnityEngine;

namespace Elnetec.Utilities
{
    public class RectTransformMonoBehaviour : CustomComponent
    {
        private RectTransform _rectTransform;

        public RectTransform rectTransform
        {
            get
            {
                // Unity's null check also refetches after the cached component is destroyed; a
                // missing RectTransform leaves null and retries on every access.
                if (!_rectTransform)
                {
                    _rectTransform = this.GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }

        public RectTransform parent
        {
            // Throws at the root, where transform.parent is null.
            get { return transform.parent.GetComponent<RectTransform>(); }
        }

        public Vector2 anchoredPosition
        {
            get { return rectTransform.anchoredPosition; }
            set { rectTransform.anchoredPosition = value; }
        }

        public void SetRectTransformWidth(float width)
        {
            // Sets the rect's size along one axis while leaving its anchors in place.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        public void SetRectTransformHeight(float height)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
