/*
 * Plays MasterAudio sound groups by name, either following this transform in 3D or as plain 2D
 * sounds. Both paths first check the PlaySounds switch and, if DontPlayIfInTransition is set, skip
 * the sound while the Animator's base layer is mid-transition. A group listed in
 * SoundGroupSettings is throttled by its MinDelay and gated by a random roll, with lastPlayed
 * holding the time of each group's last accepted play. A group that is not listed plays on every
 * call.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec.Audio
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorSoundGroupPlayer : CustomComponent
    {
        public bool DontPlayIfInTransition;
        public bool PlaySounds = true;

        public SoundGroupSetting[] SoundGroupSettings;
        /// <summary>
        /// Keyed by group name and written only when a play passes the random roll, so a failed
        /// roll does not restart the delay.
        /// </summary>
        Dictionary<string, float> lastPlayed = new Dictionary<string, float>();

        Animator _animator;
        /// <summary>
        /// Fetches the Animator on first use and caches it.
        /// </summary>
        Animator animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }

                return _animator;
            }
        }

        [System.Serializable]
        public class SoundGroupSetting{
            [SoundGroup]
            public string SoundGroup;
            public float MinDelay;
            public float ProbabilityOfPlaying = 1f;
        }

        public void PlaySoundGroup3D(string group)
        {
            if (!PlaySounds)
            {
                return;
            }
            
            if (animator == null)
            {
                // Execution goes on after this error, so the sound still plays without the
                // transition check.
                LogError("Animator is null, that's real weird");
            }
            else if (DontPlayIfInTransition && animator.IsInTransition(0))
            {
                return;
            }

            var setting = GetSetting(group);
            if (setting == null)
            {
                MasterAudio.PlaySound3DFollowTransformAndForget(group, transform, 1f);
            }
            else
            {
                float lastTimePlayed;
                // Example: MinDelay 2, last played at 10 s, now 11.5 s; 1.5 < 2, so the call is
                // dropped. A group that has never played has no entry and passes.
                var hasPlayedrecently = lastPlayed.TryGetValue(group, out lastTimePlayed) && Time.time - lastTimePlayed < setting.MinDelay;
                if (hasPlayedrecently)
                {
                    return;
                }
                // With ProbabilityOfPlaying 0 this branch is never taken.
                if (UnityEngine.Random.value < setting.ProbabilityOfPlaying)
                {
                    lastPlayed[group] = Time.time;
                    MasterAudio.PlaySound3DFollowTransformAndForget(group, transform, 1f);
                }

            }

        }

        public void PlaySoundGroup2D(string group)
        {
            if (!PlaySounds)
            {
                return;
            }
            
            if (animator == null)
            {
                LogError("Animator is null, that's real weird");
            }
            else if (DontPlayIfInTransition && animator.IsInTransition(0))
            {
                return;
            }

            var setting = GetSetting(group);
            if (setting == null)
            {
                MasterAudio.PlaySound(group, 1f);
            }
            else
            {
                float lastTimePlayed;
                var hasPlayedrecently = lastPlayed.TryGetValue(group, out lastTimePlayed) && Time.time - lastTimePlayed < setting.MinDelay;
                if (hasPlayedrecently)
                {
                    return;
                }
                if (UnityEngine.Random.value < setting.ProbabilityOfPlaying)
                {
                    lastPlayed[group] = Time.time;
                    MasterAudio.PlaySound(group, 1f);
                }

            }
        }
        /// <summary>
        /// Linear search that returns the first entry whose SoundGroup matches exactly, or null
        /// when none does.
        /// </summary>
        SoundGroupSetting GetSetting(string group) {
            for (int i = 0; i < SoundGroupSettings.Length; i++) {
                if (SoundGroupSettings[i].SoundGroup == group) {
                    return SoundGroupSettings[i];
                }
            }
            return null;
        }
    }
}
