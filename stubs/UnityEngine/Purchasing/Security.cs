// Stand-in for the purchasing package's receipt security (UnityEngine.Purchasing.Security): validates nothing and decodes nothing; not the real thing.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        // This stand-in never validates: every receipt is refused.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("Receipt not validated: the store stand-in validates no receipt");
        }
    }

    public static class Obfuscator
    {
        // Decodes nothing: the data comes back as it was given.
        public static byte[] DeObfuscate(byte[] data, int[] order, int key)
        {
            return data;
        }
    }
}
