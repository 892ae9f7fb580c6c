/*
 * Drives several SoundClips as one sound. Play starts all of them with the same factor and
 * location, and Update then passes each clip a shared factor and a fade multiplier through
 * UpdateSoundGroup every frame. The factor is Factor plus an optional random offset that is
 * redrawn at random periods, optionally smoothed with SmoothDamp. FadeIn and FadeOut record a
 * start time and the multiplier reached so far, and UpdateFades turns these into the multiplier
 * used as each clip's volume. Nothing is adjusted before the callback set up in OnEnable has run,
 * or once no clip is playing.
 */
using UnityEngine;
using Elnetec.Utilities;
using System;

namespace Elnetec.Audio
{
    /// <summary>
    /// This class takes a bunch of SoundClip's and uses them together
    /// </summary>
    public class SoundClipPlayer : CustomComponent
    {
        public bool AutoPlay;

        public CurveAndDuration FadeInCurve;
        public CurveAndDuration FadeOutCurve;

        // prevent players from playing the same sound twice at the same time
        public ThrottledAction MinDelayBetweenPlays;

        [Header("Positioning")]
        [Tooltip("Leave empty for basic 2D sounds")]
        public Transform LocationFor3DSound;
        [Tooltip("Only if LocationFor3DSound is set")]
        public bool FollowTransform;

        [Header("Random")]
        public bool UseRandom;  
        public RandomFloat RandomFactorAmplitude;
        public RandomFloat RandomFactorPeriod;
        float currentRandomAmplitude = 0f;
        float currentRandomTime = 0f;

        [Header("Smooth Damp")]
        public bool UseSmoothDamp;
        public float SmoothDampTime = 0.1f;

        [Header("Debug")]
        [Range(0, 1)]
        public float Factor;

        [SerializeField, Range(0, 1)]
        float SmoothFactor;

        public SoundClip[] SoundClips;

        float? playTimestamp;
        float? stopTimestamp;
        float fadeOutStartingFadeMultiplier = 1;
        float fadeInStartingFadeMultiplier = 0;
        float currentFadeMultiplier = 0;
        float smoothDampVelocity;

        bool fadingIn;
        bool prepared;

        /// <summary>
        /// True as soon as any non-null clip reports that it is playing.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                for (int i = 0; i < SoundClips.Length; i++)
                {
                    if (SoundClips[i] != null && SoundClips[i].IsPlaying)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        Coroutine startSoundCoroutine;

        /// <summary>
        /// Editor defaults: an instant fade-in and a linear fade-out from 1 to 0 over 0.1 seconds.
        /// </summary>
        void Reset()
        {
            FadeInCurve = CurveAndDuration.Instant;
            FadeOutCurve = new CurveAndDuration
            {
                Curve = AnimationCurve.Linear(0f, 1f, 1f, 0f),
                Duration = 0.1f,
            };
        }

        public void SetFactor(float factor) {
            Factor = factor;
        }
        public void Play(float factor) {
            Factor = factor;
            Play();
        }

        /// <summary>
        /// FadeIn is called before the clips start, so the first Update already sees the fade
        /// running.
        /// </summary>
        public void Play()
        {
			MinDelayBetweenPlays.Execute (() => {
				FadeIn ();

				for (int i = 0; i < SoundClips.Length; i++) {
					if (SoundClips [i] != null) {
						SoundClips [i].Play (Factor, LocationFor3DSound, FollowTransform);
					}
				}
			});
        }

        public void Stop()
        {
            for (int i = 0; i < SoundClips.Length; i++)
            {
                if (SoundClips[i] != null)
                {
                    SoundClips[i].Stop();
                }
            }
        }

        public void FadeIn()
        {
            // A second FadeIn while fading in keeps the original start time.
            if (fadingIn)
            {
                return;
            }

            playTimestamp = Time.realtimeSinceStartup;
            stopTimestamp = null;
            // Starting from the current multiplier lets a fade-in interrupt a fade-out without a
            // jump.
            fadeInStartingFadeMultiplier = currentFadeMultiplier;
            fadingIn = true;
        }


        public void FadeOut()
        {
            // Ignored unless FadeIn has run since the last FadeOut.
            if (!fadingIn)
            {
                return;
            }
            playTimestamp = null;
            stopTimestamp = Time.realtimeSinceStartup;
            fadeOutStartingFadeMultiplier = currentFadeMultiplier;
            fadingIn = false;
        }

        void OnEnable()
        {
            // Update waits for this callback, which sets prepared and starts the clips if AutoPlay
            // is on.
            startSoundCoroutine = CallNextFrame(() => {
                prepared = true;

                if (AutoPlay)
                {
                    Play();
                }
            });
        }
        void OnDisable()
        {
            StopCoroutine(startSoundCoroutine);
            for (int i = 0; i < SoundClips.Length; i++)
            {
                if (SoundClips[i] != null)
                {
                    SoundClips[i].Stop();
                }
            }
        }

        void Update()
        {
            if (!prepared || !IsPlaying)
            {
                return;
            }

            var fadeMultiplier = UpdateFades();

            if (UseRandom)
            {
                // Counts down the current period; when it runs out, a new period length and a new
                // amplitude are drawn.
                currentRandomTime -= Time.deltaTime;
                if (currentRandomTime <= 0)
                {
                    currentRandomTime = RandomFactorPeriod.Random();
                    currentRandomAmplitude = RandomFactorAmplitude.Random();
                }
            }
            // The last offset stays in place after UseRandom is turned off, since nothing resets
            // it, and the sum can leave the 0 to 1 range.
            var targetFactor = Factor + currentRandomAmplitude;
            if (UseSmoothDamp)
            {
                // A maxSpeed of float.MaxValue leaves the smoothing speed unlimited.
                SmoothFactor = Mathf.SmoothDamp(SmoothFactor, targetFactor, ref smoothDampVelocity, SmoothDampTime, float.MaxValue);
                targetFactor = SmoothFactor;
            }

            for (int i = 0; i < SoundClips.Length; i++)
            {
                if (SoundClips[i] != null)
                {
                    SoundClips[i].UpdateSoundGroup(targetFactor, fadeMultiplier);
                }
            }
        }

        float UpdateFades()
        {
            // With no fade in progress, the multiplier is 1 after FadeIn and 0 after FadeOut.
            currentFadeMultiplier = fadingIn ? 1 : 0;
            if (playTimestamp != null)
            {
                var t = Time.realtimeSinceStartup;
                var progress = 1f;
                if (FadeInCurve.Duration > 0f)
                {
                    progress = (t - playTimestamp.Value) / FadeInCurve.Duration;
                }

                // Example: a start of 0.4 with the curve at 0.5 gives 0.4 + 0.6 × 0.5 = 0.7. With
                // Duration 0, progress is 1 at once.
                currentFadeMultiplier = fadeInStartingFadeMultiplier + (1f - fadeInStartingFadeMultiplier) * FadeInCurve.Curve.Evaluate(progress);

                if (progress >= 1f)
                {
                    // done
                    playTimestamp = null;
                }
            }

            if (stopTimestamp != null)
            {
                var t = Time.realtimeSinceStartup;
                var progress = 1f;
                if (FadeOutCurve.Duration > 0f)
                {
                    progress = (t - stopTimestamp.Value) / FadeOutCurve.Duration;
                }

                // Example: with the default fade-out curve and Duration 0.1, progress is 0.5 at
                // 0.05 s after FadeOut, so a start of 0.8 gives 0.4.
                currentFadeMultiplier = fadeOutStartingFadeMultiplier * FadeOutCurve.Curve.Evaluate(progress);

                if (progress >= 1f)
                {
                    // done
                    stopTimestamp = null;
                }
            }

            return currentFadeMultiplier;
        }
    }
}
