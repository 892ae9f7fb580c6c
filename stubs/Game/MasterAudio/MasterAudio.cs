// Stand-in for Master Audio's MasterAudio (plays sound groups on their variations); not the real plug-in.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Each child of this object is a sound group named like the group; its children hold the
    /// group's SoundGroupVariations. Delays, scheduling and chaining are not modelled: a sound
    /// starts at once.
    /// </summary>
    public class MasterAudio : MonoBehaviour
    {
        [System.Serializable]
        public class Playlist
        {
            public string playlistName;
            public List<string> clipNames = new List<string>();
        }

        public bool useSpatializer;

        private static MasterAudio instance;

        public static MasterAudio Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MasterAudio>();
                }
                return instance;
            }
        }

        public static MasterAudio SafeInstance
        {
            get
            {
                MasterAudio current = Instance;
                if (current == null)
                {
                    Debug.LogError("There is no Master Audio object in the scene.");
                }
                return current;
            }
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            return Play(sType, volumePercentage, pitch, variationName, null, null);
        }

        public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            return Play(sType, volumePercentage, pitch, variationName, sourceTrans == null ? (Vector3?)null : sourceTrans.position, null);
        }

        public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            return Play(sType, volumePercentage, pitch, variationName, sourcePosition, null);
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            return Play(sType, volumePercentage, pitch, variationName, sourceTrans == null ? (Vector3?)null : sourceTrans.position, sourceTrans);
        }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
        {
            return PlaySound3DFollowTransform(sType, sourceTrans, volumePercentage, pitch, delaySoundTime, variationName, timeToSchedulePlay) != null;
        }

        /// <summary>
        /// Stops every playing variation of the group; each raises its SoundFinished.
        /// </summary>
        public static void StopAllOfSound(string sType)
        {
            foreach (SoundGroupVariation variation in GetVariations(sType))
            {
                variation.Stop();
            }
        }

        /// <summary>
        /// Plays the named variation, else the first one not playing, else the first one. An
        /// unknown or empty group logs a warning and gives null.
        /// </summary>
        private static PlaySoundResult Play(string sType, float volumePercentage, float? pitch, string variationName, Vector3? position, Transform followTransform)
        {
            List<SoundGroupVariation> variations = GetVariations(sType);
            if (variations.Count == 0)
            {
                return null;
            }

            SoundGroupVariation chosen = null;
            if (!string.IsNullOrEmpty(variationName))
            {
                chosen = variations.Find(v => v.name == variationName);
            }
            if (chosen == null)
            {
                chosen = variations.Find(v => !v.IsPlaying) ?? variations[0];
            }

            if (position.HasValue)
            {
                chosen.transform.position = position.Value;
            }
            chosen.Play(volumePercentage, pitch, followTransform);
            return new PlaySoundResult { ActingVariation = chosen };
        }

        private static List<SoundGroupVariation> GetVariations(string sType)
        {
            List<SoundGroupVariation> variations = new List<SoundGroupVariation>();
            MasterAudio current = SafeInstance;
            if (current == null)
            {
                return variations;
            }

            Transform group = string.IsNullOrEmpty(sType) ? null : current.transform.Find(sType);
            if (group != null)
            {
                foreach (Transform child in group)
                {
                    SoundGroupVariation variation = child.GetComponent<SoundGroupVariation>();
                    if (variation != null && child.gameObject.activeInHierarchy)
                    {
                        variations.Add(variation);
                    }
                }
            }

            if (variations.Count == 0)
            {
                Debug.LogWarning("Master Audio has no sound group '" + sType + "' with a variation.");
            }
            return variations;
        }
    }
}
