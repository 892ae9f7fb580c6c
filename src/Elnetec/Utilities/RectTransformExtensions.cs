/*
 * RectTransform helpers: converting a screen point to a rectangle's local space as a nullable
 * result, and changing the pivot without moving the rectangle visually.
 */
using UnityEngine;

namespace Elnetec.Utilities
{
    public static class RectTransformExtensions
    {
        public static Vector2? ScreenPointToLocalPointInRectangle(this RectTransform rectTransform, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPosition;
            var success = RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, cam, out localPosition);
            // Null when the screen ray does not hit the rectangle's plane. cam should be null for
            // a screen-space overlay canvas.
            return success ? (Vector2?)localPosition : null;
        }
        
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            if (rectTransform == null)
            {
                return;
            }

            Vector2 size = rectTransform.rect.size;
            Vector2 deltaPivot = rectTransform.pivot - pivot;
            // The pivot shift is scaled by the rect size. For example, a 100×50 rect moving its
            // pivot from (0.5, 0.5) to (0, 0) has a delta of (0.5, 0.5), which gives (50, 25).
            Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
            rectTransform.pivot = pivot;
            // Subtracting that offset keeps the rectangle where it was. In the example,
            // localPosition moves by (-50, -25) onto the new pivot corner.
            rectTransform.localPosition -= deltaPosition;
        }
    }
}
