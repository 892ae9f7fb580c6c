/*
 * Plays a SoundClip at a random point inside this object's BoxCollider, at random intervals and
 * with a random strength.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec.Audio
{
    [RequireComponent(typeof(BoxCollider))]
    public class RandomAreaSound : CustomComponent
    {
        [Elnetec.Utilities.MinMaxSlider(0, 1)]
        public Vector2 StrengthRange = new Vector2(0, 1);

        public float MinInterval = 1;
        public float MaxInterval = 3;

        BoxCollider bc;

        public SoundClip Sound;
        /// <summary>
        /// Starts below any Time.time, so the first Update plays at once.
        /// </summary>
        float nextPlay = -1;

        void Update()
        {

            if (Time.time > nextPlay)
            {
                PlaySound();
                // When MinInterval is not below MaxInterval, MinInterval is used as a fixed
                // interval. The strength range in PlaySound is handled the same way.
                nextPlay =  MinInterval >= MaxInterval ? Time.time + MinInterval : Time.time + Random.Range(MinInterval, MaxInterval);
            }   
        }

        private void PlaySound()
        {
            if (bc == null)
            {
                bc = GetComponent<BoxCollider>();
            }

            // The point is picked in the collider's local space and then moved to world space;
            // center (0,1,0) with size (4,2,4) gives a box from (-2,0,-2) to (2,2,2).
            var minBounds = bc.center - 0.5f * bc.size;
            var maxBounds = bc.center + 0.5f * bc.size;
            var randPos = new Vector3(Random.Range(minBounds.x, maxBounds.x), Random.Range(minBounds.y, maxBounds.y), Random.Range(minBounds.z, maxBounds.z));
            var worldRandPos = transform.TransformPoint(randPos);
            var strength = StrengthRange.x >= StrengthRange.y ? StrengthRange.x : Random.Range(StrengthRange.x, StrengthRange.y);
            Sound.Play3DAt(strength, worldRandPos);
        }
    }
}
