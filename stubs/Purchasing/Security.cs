// Stands in for the billing API's local receipt validation (UnityEngine.Purchasing.Security) and its generated key classes: accepts only receipts the stand-in store issued and signed.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public partial class IAPSecurityException : Exception
    {
        public IAPSecurityException()
        {
        }

        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    /// <summary>The receipt is not the store's JSON, or misses a part.</summary>
    public partial class InvalidReceiptDataException : IAPSecurityException
    {
        public InvalidReceiptDataException(string message) : base(message)
        {
        }
    }

    /// <summary>The receipt's signature is not the store's, or the store never issued it.</summary>
    public partial class InvalidSignatureException : IAPSecurityException
    {
        public InvalidSignatureException(string message) : base(message)
        {
        }
    }

    /// <summary>The receipt was issued to another app.</summary>
    public partial class InvalidBundleIdException : IAPSecurityException
    {
        public InvalidBundleIdException(string message) : base(message)
        {
        }
    }

    /// <summary>The receipt names a store this validator does not check.</summary>
    public partial class StoreNotSupportedException : IAPSecurityException
    {
        public StoreNotSupportedException(string message) : base(message)
        {
        }
    }

    public enum GooglePurchaseState
    {
        Purchased = 0,
        Cancelled = 1,
        Refunded = 2,
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public partial class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.packageName = packageName;
            this.purchaseToken = purchaseToken;
            purchaseDate = purchaseTime;
            this.purchaseState = purchaseState;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    /// <summary>An Apple in-app receipt; the stand-in store never issues one.</summary>
    public partial class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
        public int quantity { get; internal set; }
    }

    /// <summary>
    /// Checks a unified receipt locally. The key data is not read: a receipt is valid when the
    /// stand-in store signed and issued it for this app. Anything else throws an IAPSecurityException.
    /// </summary>
    public partial class CrossPlatformValidator
    {
        private readonly string m_googleBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) : this(googlePublicKey, appleRootCert, appBundleId, appBundleId)
        {
        }

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string googleBundleId, string appleBundleId)
        {
            m_googleBundleId = googleBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt;
            JObject payload;
            try
            {
                receipt = JObject.Parse(unityIAPReceipt ?? string.Empty);
                payload = JObject.Parse((string)receipt["Payload"] ?? string.Empty);
            }
            catch (Exception e) when (e is JsonException || e is ArgumentException || e is InvalidCastException)
            {
                throw new InvalidReceiptDataException("Receipt is not valid JSON: " + e.Message);
            }

            string store = (string)receipt["Store"];
            if (store != StandInStore.StoreName)
            {
                throw new StoreNotSupportedException("Store not supported: " + store);
            }

            string json = (string)payload["json"];
            string signature = (string)payload["signature"];
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(signature))
            {
                throw new InvalidReceiptDataException("Receipt payload has no signed data");
            }
            if (!StandInStore.VerifySignedData(json, signature))
            {
                throw new InvalidSignatureException("Receipt was not issued by the store");
            }

            JObject data = JObject.Parse(json);
            string packageName = (string)data["packageName"];
            if (packageName != m_googleBundleId)
            {
                throw new InvalidBundleIdException("Receipt is for " + packageName + ", not " + m_googleBundleId);
            }
            string transactionId = (string)data["orderId"];
            if ((string)receipt["TransactionID"] != transactionId)
            {
                throw new InvalidReceiptDataException("Receipt transaction id does not match its signed data");
            }

            DateTime purchaseTime = DateTimeOffset.FromUnixTimeMilliseconds((long)data["purchaseTime"]).UtcDateTime;
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt((string)data["productId"], transactionId, packageName, (string)data["purchaseToken"], purchaseTime, (GooglePurchaseState)(int)data["purchaseState"]),
            };
        }
    }

    /// <summary>The generated Google Play key class the validator is built with; it holds no key.</summary>
    public static partial class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>The generated Apple root certificate class the validator is built with; it holds no key.</summary>
    public static partial class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
