/*
 * Plays MasterAudio sound groups by name, as 3D sounds at this object's transform or as 2D sounds,
 * with optional name suffixes. The wrapper methods build the final group name from the caller's
 * group, the Postfix field and a fixed surface suffix, then pass it to PlaySoundGroup3D or
 * PlaySoundGroup2D. Both of those apply the same gates: the Disable flag, an optional skip while
 * the Animator's base layer is in a transition, and a per-group minimum delay and play
 * probability. After a sound plays, AdjustPitch scales its pitch when the group name contains
 * PitchSubstring.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Elnetec.Utilities;
using UnityEngine;

namespace Elnetec
{
	public class PlaySoundGroupEvent : CustomComponent
	{
		public string Postfix;

		[Tooltip("Disable functionality, useful when adding an animation from another project that plays sounds, but for some reason shouldn't play those sounds in this project")]
		public bool Disable;

		public float Pitch = 1F;

		public string PitchSubstring = "_voice_";

		public bool DontPlayIfInTransition;

		public SoundGroupSetting[] SoundGroupSettings;

		private Animator _animator;
		private Transform source;

		/// <summary>
		/// Holds the Time.time of the last play for each configured group. A group is recorded only
		/// when it actually plays, so skipped or unconfigured groups never get an entry.
		/// </summary>
		private Dictionary<string, float> lastPlayed = new Dictionary<string, float>();

		[System.Serializable]
		public class SoundGroupSetting
		{
			public string SoundGroup;
			public float MinDelay;
			public float ProbabilityOfPlaying = 1F;
		}

		/// <summary>
		/// Looks up the Animator on first use and caches it. While no Animator is found, every
		/// access repeats the GetComponent call.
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

		private void Start()
		{
			source = transform;
		}

		/// <summary>
		/// Returns a constant suffix, so every "WithSurface" variant appends the same text.
		/// </summary>
		private string GetSurfacePostfix()
		{
			return "_grass";
		}

		/// <summary>
		/// Suffixes are appended in the order group, Postfix, surface, and the SoundGroupSettings
		/// lookup matches against this full combined name.
		/// </summary>
		public void PlaySoundGroup3DWithPostfixAndSurface(string group)
		{
			PlaySoundGroup3D(group + Postfix + GetSurfacePostfix());
		}

		public void PlaySoundGroup2DWithPostfixAndSurface(string group)
		{
			PlaySoundGroup2D(group + Postfix + GetSurfacePostfix());
		}

		public void PlaySoundGroup3DWithPostfix(string group)
		{
			PlaySoundGroup3D(group + Postfix);
		}

		public void PlaySoundGroup2DWithPostfix(string group)
		{
			PlaySoundGroup2D(group + Postfix);
		}

		public void PlaySoundGroup3DWithSurface(string group)
		{
			PlaySoundGroup3D(group + GetSurfacePostfix());
		}

		public void PlaySoundGroup2DWithSurface(string group)
		{
			PlaySoundGroup2D(group + GetSurfacePostfix());
		}

		/// <summary>
		/// Scales the pitch of the variation that MasterAudio chose, multiplying whatever pitch it
		/// already has. For example, group "hero_voice_jump" with Pitch 1.2 gets pitch times 1.2,
		/// while a group without the substring keeps its pitch. A null result or a null variation
		/// is ignored.
		/// </summary>
		private void AdjustPitch(PlaySoundResult result, string group)
		{
			if (result != null && result.ActingVariation != null && result.ActingVariation.VarAudio != null)
			{
				if (!string.IsNullOrEmpty(PitchSubstring) && group != null && group.Contains(PitchSubstring))
				{
					result.ActingVariation.VarAudio.pitch *= Pitch;
				}
			}
		}

		public void PlaySoundGroup3D(string group)
		{
			if (Disable)
			{
				return;
			}
			
			// A missing Animator only logs an error and the sound still plays. The transition
			// check applies only when an Animator exists.
			if (animator == null)
			{
				LogError("Animator is null, that's real weird");
			}
			else if (DontPlayIfInTransition && animator.IsInTransition(0))
			{
				return;
			}
			
			SoundGroupSetting setting = GetSetting(group);
			
			// Groups with no matching setting play on every call with no delay or probability
			// check, and are not recorded in lastPlayed.
			if (setting == null)
			{
				AdjustPitch(MasterAudio.PlaySound3DAtTransform(group, source), group);
				return;
			}
			
			float lastTime;
			// Example: MinDelay 0.5 and a last play at 10.0. A call at 10.3 is too soon, while a
			// call at 10.6 goes on to the probability roll. A group never played before is never
			// too soon.
			bool isTooSoon = lastPlayed.TryGetValue(group, out lastTime) && ((Time.time - lastTime) < setting.MinDelay);
			// Random.value is drawn only after the delay check passes, so a ProbabilityOfPlaying
			// of 0.25 plays about a quarter of the calls that are not too soon.
			if ( !isTooSoon && Random.value < setting.ProbabilityOfPlaying)
			{
				AdjustPitch(MasterAudio.PlaySound3DAtTransform(group, source), group);
				lastPlayed[group] = Time.time;
			}
		}

		/// <summary>
		/// Same gating as PlaySoundGroup3D, except the sound is played with MasterAudio.PlaySound
		/// and has no position.
		/// </summary>
		public void PlaySoundGroup2D(string group)
		{
			if (Disable)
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
			
			SoundGroupSetting setting = GetSetting(group);
			
			if (setting == null)
			{
				AdjustPitch(MasterAudio.PlaySound(group), group);
				return;
			}
			
			float lastTime;
			bool isTooSoon = lastPlayed.TryGetValue(group, out lastTime) && ((Time.time - lastTime) < setting.MinDelay);
			if ( !isTooSoon && Random.value < setting.ProbabilityOfPlaying)
			{
				AdjustPitch(MasterAudio.PlaySound(group), group);
				lastPlayed[group] = Time.time;
			}
		}
		
		/// <summary>
		/// Linear search by exact, case-sensitive string equality. The first matching entry wins,
		/// so later duplicates of the same group are ignored.
		/// </summary>
		private SoundGroupSetting GetSetting(string group)
		{
			for (int i = 0; i < SoundGroupSettings.Length; i++)
			{
				if (SoundGroupSettings[i].SoundGroup == group)
				{
					return SoundGroupSettings[i];
				}
			}
			
			return null;
		}
	}
}
