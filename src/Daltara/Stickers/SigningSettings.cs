/*
 * Serializable signing options holding an automatic-signing flag and the provisioning profile's
 * identifier and name, with no logic of its own.
 */
using System;
using UnityEngine;

namespace Daltara.Stickers
{
    [Serializable]
    public class SigningSettings
    {
        public bool AutomaticSigning;
        [Tooltip("The UUID of the provisioning profile")]
        public string ProvisioningProfile;
        [Tooltip("The name of the provisioning profile")]
        public string ProvisioningProfileSpecifier;
    }
}
