/*
 * Scene singleton that decides whether the game counts as free and which product types that build
 * offers.
 */
using UnityEngine;

namespace Elnetec
{
    public class VersionConfig : MonoBehaviour
    {

        public GameVersion Version;
        public ProductType[] FreeVersionTypes;
        public static VersionConfig Instance { get; private set; }

        void OnEnable()
        {
            // The first enabled instance wins and later ones destroy their whole GameObject; a
            // destroyed instance compares equal to null here, so a new one can take over.
            if (Instance == null || Instance == this)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public static bool IsFree
        {
            get
            {
                if (Instance && Instance.Version == GameVersion.Free) return true;
                if (Instance && Instance.Version == GameVersion.Full) return false;
                // Freemium stays free until the full version is unlocked; with no instance the
                // game counts as free.
                return !Instance || Instance.Version != GameVersion.Freemium || !LimitedVersionManager.FullVersionWasUnlocked;
            }
        }

        public static ProductType[] Types
        {
            get
            {
                // With no instance IsFree is true, yet this still falls through to all types.
                if (Instance && IsFree) return Instance.FreeVersionTypes;
                return ProductConfig.AllTypes;
            }
        }
    }
}
