/*
 * Exercises the audio components against MasterAudio sound groups from the Sound scene, judging
 * each call by which variations of a group are playing afterwards. Each test builds its subject
 * with the private helpers: an animated character, a named clip or a boxed area. It then drives
 * the subject, advances engine time with EngineHost.Step or Run, and reads the result through
 * Playing. Timing checks depend on the exact order of plays and time steps, so moving a Run call
 * shifts which delay, fade or interval window a later assertion falls into.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Elnetec.Audio;
using Elnetec.Example;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace Elnetec.Tests
{
    public class SoundTests : Host
    {
        /// <summary>
        /// Every test starts from a freshly loaded Sound scene, stepped once so its objects are in
        /// place before the test body runs.
        /// </summary>
        public SoundTests()
        {
            SceneManager.LoadScene("Sound");
            EngineHost.Step();
        }

        [Fact]
        public void AnAnimationEventGroupPlayedTwiceWithinItsMinDelayPlaysOnce()
        {
            var events = Animated<PlaySoundGroupEvent>();
            events.Pitch = 1.5f;
            events.SoundGroupSettings = new[] { new PlaySoundGroupEvent.SoundGroupSetting { SoundGroup = "Banja_voice_Happy", MinDelay = 2f } };
            // The Step comes after the settings are assigned, so they are already in place when
            // the first play call is made.
            EngineHost.Step();

            events.PlaySoundGroup2D("Banja_voice_Happy");
            // The second play comes 0.5 s after the first, inside the 2 s MinDelay, so it starts
            // nothing. The single variation carries the component's Pitch of 1.5.
            EngineHost.Run(0.5f);
            events.PlaySoundGroup2D("Banja_voice_Happy");
            Assert.Single(Playing("Banja_voice_Happy"));
            Assert.Equal(1.5f, Playing("Banja_voice_Happy").Single().VarAudio.pitch);
            // The 1.6 s run brings the total to 2.1 s after the first play, past the 2 s delay.
            // The check only requires one playing variation, not which one it is.
            EngineHost.Run(1.6f);
            events.PlaySoundGroup3D("Banja_voice_Happy");
            Assert.Single(Playing("Banja_voice_Happy"));

            // Step has no SoundGroupSetting entry, so both back-to-back plays start, and both keep
            // pitch 1 instead of taking the 1.5 Pitch.
            events.PlaySoundGroup3D("Step");
            events.PlaySoundGroup3D("Step");
            Assert.Equal(new[] { 1f, 1f }, Playing("Step").Select(v => v.VarAudio.pitch));
        }

        [Fact]
        public void GroupPlayersSkipByChanceTransitionAndSwitchAndAppendTheirVariants()
        {
            var events = Animated<PlaySoundGroupEvent>();
            events.Postfix = "_grass";
            events.SoundGroupSettings = new[] { new PlaySoundGroupEvent.SoundGroupSetting { SoundGroup = "Hint", MinDelay = 5f, ProbabilityOfPlaying = 0f } };
            EngineHost.Step();
            // With ProbabilityOfPlaying at 0, all 20 attempts are skipped. The next play starts at
            // once after the in-place change to 1, so the skipped attempts did not start the 5 s
            // MinDelay.
            for (int i = 0; i < 20; i++)
                events.PlaySoundGroup2D("Hint");
            Assert.Empty(Playing("Hint"));
            events.SoundGroupSettings[0].ProbabilityOfPlaying = 1f;
            events.PlaySoundGroup2D("Hint");
            Assert.Single(Playing("Hint"));

            // The surface variant and the postfix variant both append "_grass" to the group name.
            // Step has no delay, so the second play adds a second variation.
            events.PlaySoundGroup2DWithSurface("Step");
            Assert.Single(Playing("Step_grass"));
            events.PlaySoundGroup3DWithPostfix("Step");
            Assert.Equal(2, Playing("Step_grass").Count());

            // Two separate blocks are tested here: an Animator in transition while
            // DontPlayIfInTransition is set, and Disable. Neither attempt reaches Back.
            events.DontPlayIfInTransition = true;
            events.GetComponent<Animator>().InTransition = true;
            events.PlaySoundGroup2D("Back");
            events.GetComponent<Animator>().InTransition = false;
            events.Disable = true;
            events.PlaySoundGroup3D("Back");
            Assert.Empty(Playing("Back"));

            var player = Animated<AnimatorSoundGroupPlayer>();
            player.SoundGroupSettings = new[] { new AnimatorSoundGroupPlayer.SoundGroupSetting { SoundGroup = "Wind", MinDelay = 1f } };
            player.PlaySoundGroup3D("Wind");
            // The 2D call lands inside the 1 s MinDelay started by the 3D call, so the delay is
            // shared across both kinds of call.
            player.PlaySoundGroup2D("Wind");
            Assert.Single(Playing("Wind"));
            // After a Step, the playing 3D variation sits at the player's new position rather than
            // at the point where it started.
            player.transform.position = new Vector3(4f, 2f, 0f);
            EngineHost.Step();
            Assert.Equal(new Vector3(4f, 2f, 0f), Playing("Wind").Single().transform.position);
            // With PlaySounds off, the player starts nothing.
            player.PlaySounds = false;
            player.PlaySoundGroup2D("Back");
            Assert.Empty(Playing("Back"));
        }

        [Fact]
        public void AClipIsNotRetriggeredWhilePlayingAndShapesVolumeAndPitch()
        {
            var clip = Clip("Banja_voice_Hello");
            clip.UseCurves = true;
            // AllowMultiTrigger is still off, so the second Play2D while the first is playing does
            // not start another variation.
            clip.Play2D(1f);
            clip.Play2D(1f);
            var variation = Playing("Banja_voice_Hello").Single();
            Assert.True(clip.IsPlaying);
            // With UseCurves and strength 1, both volume and pitch read 1.5. UpdateSoundGroup(0,
            // 0.8) then moves them to 0.4 and 0.5 on the same variation.
            Assert.Equal(1.5f, variation.VarAudio.volume, 3);
            Assert.Equal(1.5f, variation.VarAudio.pitch, 3);
            clip.UpdateSoundGroup(0f, 0.8f);
            Assert.Equal(0.4f, variation.VarAudio.volume, 3);
            Assert.Equal(0.5f, variation.VarAudio.pitch, 3);

            EngineHost.Run(1.1f);
            Assert.False(clip.IsPlaying);
            // With AllowMultiTrigger on, a play 0.5 s after another overlaps it, giving two
            // variations. 0.6 s later one has ended while the clip still plays, and Stop clears
            // IsPlaying.
            clip.AllowMultiTrigger = true;
            clip.Play2D(0.5f);
            EngineHost.Run(0.5f);
            clip.Play2D(0.5f);
            Assert.Equal(2, Playing("Banja_voice_Hello").Count());
            EngineHost.Run(0.6f);
            Assert.Single(Playing("Banja_voice_Hello"));
            Assert.True(clip.IsPlaying);
            clip.Stop();
            Assert.False(clip.IsPlaying);

            clip.DoNotPlaySilent = true;
            // This linear curve maps strength 0 to volume 0, and DoNotPlaySilent then skips the
            // play entirely.
            clip.VolumeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            clip.Play2D(0f);
            Assert.Empty(Playing("Banja_voice_Hello"));

            var follow = Scenes.Object("Follow").transform;
            // The clip is parented to Follow, and Play3DAndFollow keeps the variation on Follow's
            // position after Follow moves.
            clip.transform.SetParent(follow, false);
            clip.Play3DAndFollow(1f);
            follow.position = new Vector3(-3f, 1f, 0f);
            EngineHost.Step();
            Assert.Equal(follow.position, Playing("Banja_voice_Hello").Single().transform.position);
        }

        [Fact]
        public void APlayerFadesItsClipsInAndOutInRealTimeAndThrottlesPlays()
        {
            var player = Scenes.Object<SoundClipPlayer>("Player");
            // Both fades are linear over 1 s. At 0.5 s into the fade-in the volume is about 0.5,
            // at 1.1 s it is full, and 0.5 s into the fade-out it is about 0.5 again.
            player.FadeInCurve = new CurveAndDuration(AnimationCurve.Linear(0f, 0f, 1f, 1f), 1f);
            player.FadeOutCurve = new CurveAndDuration(AnimationCurve.Linear(0f, 1f, 1f, 0f), 1f);
            player.MinDelayBetweenPlays = new ThrottledAction { MinPeriod = 2f };
            player.SoundClips = new[] { Clip("Wind") };
            EngineHost.Step();

            player.Play(1f);
            var variation = Playing("Wind").Single();
            EngineHost.Run(0.5f);
            Assert.InRange(variation.VarAudio.volume, 0.45f, 0.55f);
            EngineHost.Run(0.6f);
            Assert.Equal(1f, variation.VarAudio.volume);
            player.FadeOut();
            EngineHost.Run(0.5f);
            Assert.InRange(variation.VarAudio.volume, 0.45f, 0.55f);

            player.Stop();
            // This Play comes 1.6 s after the first, inside the 2 s MinPeriod, so it is refused.
            // After another 0.5 s (2.1 s in total) the next Play is accepted.
            player.Play();
            Assert.False(player.IsPlaying);
            EngineHost.Run(0.5f);
            player.Play();
            Assert.True(player.IsPlaying);
            EngineHost.Run(0.1f);
            Assert.InRange(Playing("Wind").Single().VarAudio.volume, 0.5f, 0.6f);
        }

        [Fact]
        public void AnAreaPlaysAtItsPointNearestTheListenerOnlyWithinItsDistance()
        {
            // The box spans x 5 to 15. With the listener at x = 40, the nearest box point is 25
            // away, beyond MinDistanceToActivate of 10, so nothing plays.
            var listener = Scenes.Object<AudioListener>("Listener");
            listener.transform.position = new Vector3(40f, 1f, 0f);
            var area = Area("Wind").AddComponent<SoundArea>();
            area.Sound = area.GetComponent<SoundClip>();
            area.MinDistanceToActivate = 10f;
            area.Strength = 0.7f;
            EngineHost.Step();
            Assert.Empty(Playing("Wind"));

            // At x = 20 the nearest box point is (15, 1, 0), 5 away and within range. The
            // variation plays there at the Strength of 0.7 as its volume.
            listener.transform.position = new Vector3(20f, 1f, 0f);
            EngineHost.Step();
            var variation = Playing("Wind").Single();
            Assert.Equal(new Vector3(15f, 1f, 0f), variation.transform.position);
            Assert.Equal(0.7f, variation.VarAudio.volume, 3);

            // At x = 30 the distance is 15, beyond 10, so the area stops its sound.
            listener.transform.position = new Vector3(30f, 1f, 0f);
            EngineHost.Step();
            Assert.Empty(Playing("Wind"));
            Assert.False(area.Sound.IsPlaying);
        }

        [Fact]
        public void ARandomAreaSoundPlaysInsideItsBoxAtItsPeriod()
        {
            var area = Area("Birds").AddComponent<RandomAreaSound>();
            area.Sound = area.GetComponent<SoundClip>();
            // Min and max interval are both 2 s, which fixes the period, and a strength range of
            // (0.5, 0.5) fixes the volume at 0.5.
            area.MinInterval = area.MaxInterval = 2f;
            area.StrengthRange = new Vector2(0.5f, 0.5f);
            EngineHost.Step();
            var first = Playing("Birds").Single();
            // The play point must lie within the box: x from 5 to 15 and y from -5 to 5.
            Assert.InRange(first.transform.position.x, 5f, 15f);
            Assert.InRange(first.transform.position.y, -5f, 5f);
            Assert.Equal(0.5f, first.VarAudio.volume, 3);

            // At 1.5 s the first play has ended and the next is not yet due. By 2.1 s, past the 2
            // s period, a new play has started.
            EngineHost.Run(1.5f);
            Assert.Empty(Playing("Birds"));
            EngineHost.Run(0.6f);
            Assert.Single(Playing("Birds"));
        }

        [Fact]
        public void TheMixerAdjusterShiftsAndRestoresTheValuesReadWhenEnabled()
        {
            var mixer = new AudioMixer();
            mixer.ExposedParameters["MusicVolume"] = 0f;
            mixer.ExposedParameters["EffectsVolume"] = -5f;
            // The object is inactive while it is configured, so the values are read when it is
            // enabled with the mixer and list already set.
            var go = new GameObject("Mixer");
            go.SetActive(false);
            var adjuster = go.AddComponent<AudioMixerVariableAdjuster>();
            adjuster.Mixer = mixer;
            adjuster.VariablesToAdjust = new List<string> { "MusicVolume", "EffectsVolume" };
            go.SetActive(true);

            // After two AdjustVariable calls, both variables sit 20 below the values read on
            // enable. RestoreVariable returns them to those read values, not just one step back.
            adjuster.AdjustVariable();
            adjuster.AdjustVariable();
            Assert.Equal(-20f, mixer.ExposedParameters["MusicVolume"]);
            Assert.Equal(-25f, mixer.ExposedParameters["EffectsVolume"]);
            adjuster.RestoreVariable();
            Assert.Equal(0f, mixer.ExposedParameters["MusicVolume"]);
            Assert.Equal(-5f, mixer.ExposedParameters["EffectsVolume"]);

            // Re-enabling re-reads the variables and logs an error for the missing name. The
            // missing name does not stop the other two from being restored.
            adjuster.VariablesToAdjust.Insert(0, "Missing");
            go.SetActive(false);
            go.SetActive(true);
            Assert.True(Logged("Error", "Exposed variable Missing does not exist"));
            adjuster.AdjustVariable();
            adjuster.RestoreVariable();
            Assert.Equal(0f, mixer.ExposedParameters["MusicVolume"]);
            Assert.Equal(-5f, mixer.ExposedParameters["EffectsVolume"]);
        }

        [Fact]
        public void UnsafeCharactersAreEscapedOnce()
        {
            // The ampersand is turned into &amp; only for the source ampersand. The entities
            // produced for the quotes are not escaped a second time.
            Assert.Equal("Tom &amp; &quot;Jerry&apos;s&quot;", UtilStrings.ReplaceUnsafeChars("Tom & \"Jerry's\""));
        }

        [Fact]
        public void AGroupPlaysSpatializedOnlyWhenMasterAudioAsksForIt()
        {
            var plain = MasterAudio.PlaySound("Step").ActingVariation;
            Assert.False(plain.VarAudio.spatialize);
            // Setting useSpatializer affects the next play, which uses a different variation that
            // reports spatialize as true.
            MasterAudio.Instance.useSpatializer = true;
            var spatialized = MasterAudio.PlaySound("Step").ActingVariation;
            Assert.NotSame(plain, spatialized);
            Assert.True(spatialized.VarAudio.spatialize);
        }

        /// <summary>
        /// Finds the group as a child of the MasterAudio object and keeps only variations that are
        /// playing. Find returns null for an unknown group, so the call throws. The Where is lazy,
        /// so each enumeration reflects playback at that moment.
        /// </summary>
        private static IEnumerable<SoundGroupVariation> Playing(string group)
        {
            return MasterAudio.Instance.transform.Find(group).GetComponentsInChildren<SoundGroupVariation>().Where(v => v.IsPlaying);
        }

        /// <summary>
        /// Each call makes a fresh "Character" object carrying an Animator together with the
        /// requested component.
        /// </summary>
        private static T Animated<T>() where T : Component
        {
            var go = Scenes.Object("Character");
            go.AddComponent<Animator>();
            return go.AddComponent<T>();
        }

        private static SoundClip Clip(string group)
        {
            // The object is named after the group plus "Clip", and the group is assigned after the
            // component is fetched.
            var clip = Scenes.Object<SoundClip>(group + "Clip");
            clip.SoundGroup = group;
            return clip;
        }

        /// <summary>
        /// An area box 10 x 10 centred at (10, 0), with its clip of the group.
        /// </summary>
        private static GameObject Area(string group)
        {
            var go = Scenes.Object("Area");
            go.transform.position = new Vector3(10f, 0f, 0f);
            // A z size of 0 keeps the box flat in the z = 0 plane, where the area tests place
            // listeners and check play points.
            go.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 0f);
            go.AddComponent<SoundClip>().SoundGroup = group;
            return go;
        }
    }
}
