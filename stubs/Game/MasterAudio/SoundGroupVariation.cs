// Stand-in for Master Audio's SoundGroupVariation (one playable sound of a group); not the real plug-in.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Plays on its own AudioSource for the clip's length (a looping source until stopped; no
    /// clip: until the next frame), then stops the source and raises SoundFinished once. The
    /// random ranges are offsets added to the pitch and volume of a play.
    /// </summary>
    public class SoundGroupVariation : MonoBehaviour
    {
        public delegate void SoundFinishedEventHandler();

        public bool useRandomPitch;
        public float randomPitchMin;
        public float randomPitchMax;
        public bool useRandomVolume;
        public float randomVolumeMin;
        public float randomVolumeMax;

        public event SoundFinishedEventHandler SoundFinished;

        private AudioSource varAudio;
        private float? originalPitch;
        private bool isPlaying;
        private float timeLeft;
        private int startFrame;
        private Transform followTransform;

        public AudioSource VarAudio
        {
            get
            {
                if (varAudio == null)
                {
                    varAudio = GetComponent<AudioSource>();
                }
                return varAudio;
            }
        }

        public float OriginalPitch
        {
            get
            {
                if (!originalPitch.HasValue)
                {
                    originalPitch = VarAudio != null ? VarAudio.pitch : 1f;
                }
                return originalPitch.Value;
            }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        public void AdjustVolume(float volume)
        {
            if (VarAudio != null)
            {
                VarAudio.volume = volume;
            }
        }

        private void Awake()
        {
            if (!originalPitch.HasValue && VarAudio != null)
            {
                originalPitch = VarAudio.pitch;
            }
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }
            if (followTransform != null)
            {
                transform.position = followTransform.position;
            }
            if (Time.frameCount == startFrame || (VarAudio != null && VarAudio.loop))
            {
                return;
            }

            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0f)
            {
                Stop();
            }
        }

        /// <summary>
        /// A given pitch wins; otherwise the original pitch, plus a random offset when useRandomPitch.
        /// A variation that is still playing is stopped first, so its listeners hear it finish.
        /// </summary>
        internal void Play(float volume, float? pitch, Transform follow)
        {
            Stop();

            float newPitch = pitch ?? OriginalPitch;
            if (!pitch.HasValue && useRandomPitch)
            {
                newPitch += UnityEngine.Random.Range(randomPitchMin, randomPitchMax);
            }
            if (useRandomVolume)
            {
                volume += UnityEngine.Random.Range(randomVolumeMin, randomVolumeMax);
            }

            AudioSource audio = VarAudio;
            timeLeft = 0f;
            if (audio != null)
            {
                audio.pitch = newPitch;
                audio.volume = volume;
                SpatializerHelper.TurnOnSpatializerIfEnabled(audio);
                audio.Play();
                if (audio.clip != null)
                {
                    timeLeft = audio.clip.length;
                }
            }
            followTransform = follow;
            startFrame = Time.frameCount;
            isPlaying = true;
        }

        internal void Stop()
        {
            if (!isPlaying)
            {
                return;
            }

            isPlaying = false;
            followTransform = null;
            if (VarAudio != null)
            {
                VarAudio.Stop();
            }
            if (SoundFinished != null)
            {
                SoundFinished();
            }
        }
    }
}
