/*
 * Wraps one MasterAudio sound group and plays it in 2D, at a position, or following a transform,
 * then keeps adjusting the playing variation's volume and pitch. A play is refused while IsPlaying
 * is set unless AllowMultiTrigger is on. HandlePlaySoundResult stores the result, samples random
 * volume and pitch offsets from the variation, sets IsPlaying and subscribes to the variation's
 * SoundFinished, which clears IsPlaying again. UpdateSoundGroup is called after each play and by
 * other code, and uses these values to set volume and pitch.
 */
using DarkTonic.MasterAudio;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec.Audio
{
    public class SoundClip : CustomComponent
    {
        [SoundGroup]
        public string SoundGroup;

        /// <summary>
        /// Set only by HandlePlaySoundResult and cleared only by StoppedPlayingCallback.
        /// </summary>
        public bool IsPlaying
        {
            get;
            private set;
        }

        PlaySoundResult currentPlaySoundResult;
        SoundGroupVariation trackedVariation;
        [Header("Volume and Pitch")]
        public bool UseCurves;
        public float DefaultVolume = 1f;
        [Tooltip("Set it to true for sounds that should not start playing below volume 0.01f for performance reasons")]
        public bool DoNotPlaySilent;
        [Tooltip("Set to true to allow new sounds being triggered even if currently already playing this sound group")]
        public bool AllowMultiTrigger;

        /// <summary>
        /// With UseCurves on, the factor passes through this curve, so the default maps 0 to 0.5
        /// and 1 to 1.5.
        /// </summary>
        public AnimationCurve VolumeCurve = AnimationCurve.Linear(0f, .5f, 1f, 1.5f);
        public AnimationCurve PitchCurve = AnimationCurve.Linear(0f, .5f, 1f, 1.5f);

        /// <summary>
        /// Sampled once per play and added on every UpdateSoundGroup call.
        /// </summary>
        float randomPitch;
        float randomVolume;

        public void Play2D()
        {
            Play2D(DefaultVolume);
        }

        public void Play2D(float factor)
        {
            if (AllowMultiTrigger || !IsPlaying)
            {
                Play(factor);
            }

            // Runs even when the play was refused, which reapplies the volume to the sound that is
            // already playing.
            UpdateSoundGroup(factor, DefaultVolume);
        }

        public void Play3D(float factor)
        {
            if (AllowMultiTrigger || !IsPlaying)
            {
                Play(factor, transform);
            }
            UpdateSoundGroup(factor, DefaultVolume);
        }
        public void Play3DAndFollow(float factor)
        {
            if (AllowMultiTrigger || !IsPlaying)
            {
                Play(factor, transform, true);
            }
            UpdateSoundGroup(factor, DefaultVolume);
        }

        public void Play(float factor, Transform tr = null, bool followTransform = false)
        {
            if(!AllowMultiTrigger && IsPlaying)
            {
                return;
            }

            if (UseCurves)
            {
                factor = VolumeCurve.Evaluate(factor);
            }

            // The check comes after the curve, so with UseCurves and the default curve a factor of
            // 0 maps to 0.5 and still plays.
            if (DoNotPlaySilent && factor <= 0.01f)
            {
                return;
            }

            if (tr == null)
            {               
                currentPlaySoundResult = MasterAudio.PlaySound(SoundGroup, factor);
            }
            else
            {
                if (followTransform)
                {
                    currentPlaySoundResult = MasterAudio.PlaySound3DFollowTransform(SoundGroup, tr, factor);
                }
                else
                {
                    // Without followTransform the sound is placed at the transform's position at
                    // this moment only.
                    currentPlaySoundResult = MasterAudio.PlaySound3DAtVector3(SoundGroup, tr.position, factor);
                }
            }

            HandlePlaySoundResult();
        }

        public void Play3DAt(float factor, Vector3 worldPosition)
        {
            if (!AllowMultiTrigger && IsPlaying)
            {
                return;
            }

            if (UseCurves)
            {
                factor = VolumeCurve.Evaluate(factor);
            }

            if (DoNotPlaySilent && factor <= 0.01f)
            {
                return;
            }           

            currentPlaySoundResult = MasterAudio.PlaySound3DAtVector3(SoundGroup, worldPosition, factor);
            HandlePlaySoundResult();
        }

        void HandlePlaySoundResult()
        {
            // If the variation is not reported as playing, nothing is tracked and IsPlaying keeps
            // its earlier value.
            if (currentPlaySoundResult != null 
                && currentPlaySoundResult.ActingVariation != null 
                && currentPlaySoundResult.ActingVariation.IsPlaying)
            {
                SoundGroupVariation variation = currentPlaySoundResult.ActingVariation;
                randomVolume = variation.useRandomVolume ? Random.Range(variation.randomVolumeMin, variation.randomVolumeMax) : 0f;
                randomPitch = variation.useRandomPitch ? Random.Range(variation.randomPitchMin, variation.randomPitchMax) : 0f;
                IsPlaying = true;
                // The handler removes itself in StoppedPlayingCallback. A variation tracked by an
                // earlier play is let go, so only the newest play's finish is heard.
                if (trackedVariation != null)
                {
                    trackedVariation.SoundFinished -= StoppedPlayingCallback;
                }
                trackedVariation = variation;
                variation.SoundFinished += StoppedPlayingCallback;
            }
        }
        public void Stop()
        {
            // Stops every sound of the group through MasterAudio, not only this clip's; IsPlaying
            // falls only when SoundFinished fires.
            MasterAudio.StopAllOfSound(SoundGroup);
        }

        void StoppedPlayingCallback()
        {
            IsPlaying = false;
            if (trackedVariation != null)
            {
                trackedVariation.SoundFinished -= StoppedPlayingCallback;
                trackedVariation = null;
                currentPlaySoundResult = null;
            }
        }

        /// <summary>
        /// Should be called from outside
        /// </summary>
        /// <param name="factor"></param>
        public void UpdateSoundGroup(float factor, float newVolume)
        {
            // Nothing happens until a play has been tracked.
            if (currentPlaySoundResult == null || !IsPlaying)
            {
                return;
            }

            if (UseCurves)
            {
                var volumeFactor = VolumeCurve.Evaluate(factor);
                newVolume *= volumeFactor;
            }           

            float randomizedVolume = newVolume + randomVolume;
            // Example: volume 1, curve value 0.8 and random offset -0.05 give 0.75; any sum under
            // 0.01 is set to 0.
            currentPlaySoundResult.ActingVariation.AdjustVolume(randomizedVolume < 0.01f ? 0f : randomizedVolume);

            if (UseCurves)
            {
                float startPitch = currentPlaySoundResult.ActingVariation.OriginalPitch;
                var pitchFactor = PitchCurve.Evaluate(factor);
                // Example: original pitch 1 and factor 0.5 on the default curve give 1.0, plus the
                // random pitch offset.
                float newPitch = startPitch * pitchFactor + randomPitch;
                currentPlaySoundResult.ActingVariation.VarAudio.pitch = newPitch;               
            }
        }
    }
}
