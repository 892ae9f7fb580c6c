/*
 * Adds the analytics objects of the main scene and the sound hierarchy. BuildSound walks
 * SoundGroups and, through SoundGroup, gives the MasterAudio object one child per group. Each
 * group holds numbered variations, and each variation carries an AudioSource, a clip of the
 * table's length and a SoundGroupVariation.
 */
using DarkTonic.MasterAudio;
using Elnetec;
using UnityEngine;

namespace Elnetec.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The sound groups of the "Sound" scene: the names the game's objects play, with the length of their clips.
        /// </summary>
        public static readonly (string Group, float Length)[] SoundGroups =
        {
            ("Back", 0.4f),
            ("Hint", 0.6f),
            ("InstrumentsShow", 1.5f),
            ("LeverClick", 0.2f),
            ("MachineWheel", 1f),
            ("Switch", 0.3f),
            ("Banja_voice_Happy", 1f),
            ("Banja_voice_Hello", 1f),
            ("Step", 0.3f),
            ("Step_grass", 0.3f),
            ("Wind", 3f),
            ("Birds", 1.2f),
        };

        /// <summary>
        /// scene.ParentsPage must already be set, because its OnOpen event is subscribed to here.
        /// </summary>
        static partial void BuildAnalytics(MainScene scene)
        {
            var analytics = Object("Analytics");
            scene.Analytics = analytics.AddComponent<AnalyticsTracker>();
            scene.Analytics.SceneAutoLogDiscard = new[] { "LoadingScreen" };
            var events = analytics.AddComponent<TrackSingleEvent>();
            scene.ParentsPage.OnOpen.AddListener(() => events.TrackEvent("parents_page_opened"));
            Object<SearchAdsAttribution>("SearchAdsAttribution");
        }

        static partial void BuildSound()
        {
            var masterAudio = Object<MasterAudio>("MasterAudio");
            foreach (var (group, length) in SoundGroups)
                SoundGroup(masterAudio.transform, group, length);
        }

        /// <summary>
        /// A sound group of Master Audio: a child named like the group with its variations, each holding an AudioSource.
        /// </summary>
        public static Transform SoundGroup(Transform masterAudio, string group, float length, int variations = 2)
        {
            var groupObject = Object(group, masterAudio).transform;
            // Variations are numbered from 1, so the default of 2 gives "Back 1" and "Back 2". A
            // count of zero or less leaves the group with no variations.
            for (int i = 1; i <= variations; i++)
            {
                var variation = Object<AudioSource>(group + " " + i, groupObject);
                // Every variation of a group gets a clip of the same length, named with an
                // underscore, such as "Back_1".
                variation.clip = new AudioClip(group + "_" + i, length);
                variation.gameObject.AddComponent<SoundGroupVariation>();
            }
            return groupObject;
        }
    }

    public partial class MainScene
    {
        public AnalyticsTracker Analytics;
    }
}
