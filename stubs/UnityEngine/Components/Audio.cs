// Stand-in for the engine's audio (not the real engine): sources record what they are told and keep time; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Not part of the engine's API: a silent clip of the given length in seconds (0: unknown, never ends).
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private float position;

        /// <summary>
        /// Not part of the engine's API: the clips given to PlayOneShot, in order.
        /// </summary>
        [NonSerialized] public List<AudioClip> OneShots = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool spatialize { get; set; }

        /// <summary>
        /// From Play until Stop, or until a clip of known length has run out when not looping.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// As in the engine, a disabled source or one on an inactive object does not play.
        /// </summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playing = clip != null;
            position = 0f;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && isActiveAndEnabled)
                OneShots.Add(clip);
        }

        private void Update()
        {
            if (!playing || clip == null || clip.length <= 0f)
                return;
            position += Time.deltaTime * Mathf.Abs(pitch);
            if (position < clip.length)
                return;
            if (loop)
                position %= clip.length;
            else
                Stop();
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>
        /// Not part of the engine's API: the exposed parameters and their values, set up by the host.
        /// </summary>
        public Dictionary<string, float> ExposedParameters = new Dictionary<string, float>();

        /// <summary>
        /// As in the engine, false for a name the mixer does not expose.
        /// </summary>
        public bool GetFloat(string name, out float value)
        {
            return ExposedParameters.TryGetValue(name, out value);
        }

        public bool SetFloat(string name, float value)
        {
            if (!ExposedParameters.ContainsKey(name))
                return false;
            ExposedParameters[name] = value;
            return true;
        }
    }
}
