/*
 * Keeps a child "Sound" object at the point of this object's BoxCollider nearest the
 * AudioListener. A SoundClip there is started or stopped depending on how far that point is from
 * the listener. Each FixedUpdate fills in missing references, moves the child, then compares
 * distances.
 */
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec.Audio
{
    [RequireComponent(typeof(BoxCollider))]
    public class SoundArea : CustomComponent
    {
        [Range(0, 1)]
        public float Strength = 1;
        public float MinDistanceToActivate = 20;
        public SoundClip Sound;

        AudioListener al;
        BoxCollider bc;
        Transform soundSource;

        void FixedUpdate()
        {
            if (al == null)
            {
                // The search runs again every FixedUpdate while no listener is found, and nothing
                // else happens until one exists.
                al = FindObjectOfType<AudioListener>();
            }

            if (bc == null)
            {
                bc = GetComponent<BoxCollider>();
            }

            if (al == null)
            {
                return;
            }

            if (soundSource == null)
            {
                soundSource = new GameObject("Sound").transform;
                soundSource.SetParent(transform, false);
            }

            Vector3 listenerPosition = al.transform.position;
            Vector3 localListenerPosition = transform.InverseTransformPoint(listenerPosition);
            Bounds localBounds = new Bounds(bc.center, bc.size);
            // Worked out in local space so the box's rotation and scale are respected; a listener
            // inside the box gives its own position and a distance of zero.
            soundSource.transform.localPosition = localBounds.ClosestPoint(localListenerPosition);

            // Squared values are compared, so the default of 20 means a limit of 400.
            if (soundSource.DistanceSqr(al.transform) <= MinDistanceToActivate * MinDistanceToActivate)
            {
                if (!Sound.IsPlaying)
                {
                    Sound.Play(Strength, soundSource);
                }
            }
            else
            {
                if (Sound.IsPlaying)
                {
                    Sound.Stop();
                }
            }
        }
    }
}
