/*
 * Maps a progress value to the width of its own RectTransform.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
    public class RectTransformWidthProgress : MonoBehaviour
    {
        public float MinWidth = 0;
        public float MaxWidth = 100;

        private float _Progress = 0;
        public float Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                _Progress = value;
                // Lerp clamps, so with 0..100 a value of 0.25 gives 25 and 1.5 gives 100, while
                // Progress still returns 1.5.
                float width = Mathf.Lerp(MinWidth, MaxWidth, value);
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            }
        }

    }
}
