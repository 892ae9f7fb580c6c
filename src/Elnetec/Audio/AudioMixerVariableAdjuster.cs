/*
 * Shifts a set of exposed AudioMixer parameters by a fixed amount and puts them back later.
 * OnEnable records each parameter's current value in OriginalValues, index for index with
 * VariablesToAdjust. AdjustVariable adds AdjustVariableBy to the current values, and
 * RestoreVariable writes the recorded values back.
 */
using System.Collections.Generic;
using Elnetec.Utilities;
using UnityEngine;
using UnityEngine.Audio;

namespace Elnetec.Audio
{
    public class AudioMixerVariableAdjuster : CustomComponent
    {
        public AudioMixer Mixer;
        [Tooltip("Has to be a list of exposed variables of AudioMixer")]
        public List<string> VariablesToAdjust;
        [Tooltip("This amount will be added to the variable when calling AdjustVariable method")]
        public float AdjustVariableBy = -10f;
        List<float> OriginalValues;

        void OnEnable()
        {
            OriginalValues = new List<float>(VariablesToAdjust.Count);
            
            for (int i = 0; i < VariablesToAdjust.Count; i++)
            {
                float value;
                if (Mixer.GetFloat(VariablesToAdjust[i], out value))
                {
                    OriginalValues.Add(value);
                }
                else
                {
                    // The entry keeps its place, so each later value stays paired with its name.
                    OriginalValues.Add(value);
                    LogError("Exposed variable", VariablesToAdjust[i], "does not exist");
                }
            }
        }

        /// <summary>
        /// Adds to the current value rather than the recorded one, so two calls with the default
        /// -10 lower a parameter by 20 in all. Names the mixer does not expose are skipped.
        /// </summary>
        public void AdjustVariable()
        {
            for (int i = 0; i < VariablesToAdjust.Count; i++)
            {
                float currentValue;
                if (Mixer.GetFloat(VariablesToAdjust[i], out currentValue))
                {
                    Mixer.SetFloat(VariablesToAdjust[i], currentValue + AdjustVariableBy);
                }
            }
        }

        /// <summary>
        /// Relies on OnEnable having already filled OriginalValues with one entry per name.
        /// </summary>
        public void RestoreVariable()
        {
            for (int i = 0; i < VariablesToAdjust.Count; i++)
            {
                Mixer.SetFloat(VariablesToAdjust[i], OriginalValues[i]);
            }
        }
    }
}
