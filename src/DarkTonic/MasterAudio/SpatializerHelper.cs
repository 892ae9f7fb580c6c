/*
 * Turns on the spatialize flag of an AudioSource, but only when a MasterAudio instance exists and
 * has useSpatializer on; otherwise the source is left as it is.
 */
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public static class SpatializerHelper {
        #region Unity->Editor
        public static bool SpatializerOptionExists { get { return true; } }
        #endregion


        public static void TurnOnSpatializerIfEnabled(AudioSource source) {
            // SpatializerOptionExists always returns true, so this guard never exits.
            if (!SpatializerOptionExists) {
                return;
            }

            if (MasterAudio.SafeInstance == null) {
                return;
            }

            if (!MasterAudio.Instance.useSpatializer) {
                return;
            }

            source.spatialize = true;
		}
	}
}
