// Stand-in for Unity IAP's receipt validation (namespace UnityEngine.Purchasing.Security): the store's
// signing keys are not rebuilt and none is made. The tangles hold no key and CrossPlatformValidator
// refuses every receipt by throwing (the caller's catch turns that into a failed validation).
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Always throws: without a store key no receipt can be shown to be genuine.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new InvalidOperationException("Receipt refused: the stand-in validator holds no store key");
        }
    }
}
