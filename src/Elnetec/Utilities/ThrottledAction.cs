/*
 * Runs a callback only when at least MinPeriod real-time seconds have passed since its last run,
 * regardless of time scale.
 */
using System;
using UnityEngine;

namespace Elnetec.Utilities
{
    [Serializable]
    public class ThrottledAction
    {
        /// <summary>
        /// Starting at float.MinValue lets the first call always run.
        /// </summary>
        private float lastTimestamp = float.MinValue;
        public float MinPeriod;

        public void Execute(Action action)
        {
            if (Time.realtimeSinceStartup >= lastTimestamp + MinPeriod)
            {
                lastTimestamp = Time.realtimeSinceStartup;
                action();
            }
        }
    }
}
