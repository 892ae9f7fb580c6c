/*
 * Moves a pupil away from its resting local position toward TransformToLookAt each frame, scaling
 * the unit direction by separate x and y limits; with no target it returns to rest. A target
 * straight to the right gives direction (1, 0, 0) and, with the defaults, an offset of (0.25, 0).
 */
using UnityEngine;

namespace Elnetec
{
    public class TrashBinPupil : MonoBehaviour
    {
        private Vector3 originalLocalPosition;
        public Transform TransformToLookAt;
        
        public float MaxXOffset = 0.25f;
        public float MaxYOffset = 0.1f;

        void Start()
        {
            originalLocalPosition = transform.localPosition;
        }
        
        void Update()
        {
            if (TransformToLookAt)
            {
                // The resting point is converted through the parent so the direction is measured
                // from where the pupil rests, not from its current shifted position.
                var p = transform.parent.TransformPoint(originalLocalPosition);
                var v = TransformToLookAt.position - p;
                // The vector is normalized in three dimensions, so depth difference shrinks the x
                // and y parts; a target at the resting point normalizes to zero and leaves the
                // pupil at rest.
                v.Normalize();
                
                Vector2 offset = new Vector2(MaxXOffset * v.x, MaxYOffset * v.y);
                
                transform.localPosition = originalLocalPosition + (Vector3)offset;
            }
            else
            {
                transform.localPosition = originalLocalPosition;
            }
        }
    }
}
