// Stands in for the device's app store behind the billing API: list prices, the purchase answer (unpaid unless a test sets Paid) and the receipts it signs with a process-local secret.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The app store of this device. Purchases answer unpaid (OnPurchaseFailed with FailureReason)
    /// unless a test has set Paid, when the store issues a signed receipt and calls ProcessPurchase.
    /// </summary>
    public static partial class StandInStore
    {
        /// <summary>The name the receipts give as their store.</summary>
        public const string StoreName = "GooglePlay";

        public const string CurrencyCode = "USD";

        private static readonly byte[] s_secret = RandomNumberGenerator.GetBytes(32);
        private static readonly HashSet<string> s_issued = new HashSet<string>();
        private static int s_nextOrder = 1;

        /// <summary>When true, purchases are paid and receipts issued. Only tests set it.</summary>
        public static bool Paid { get; set; }

        /// <summary>The reason an unpaid purchase is reported with.</summary>
        public static PurchaseFailureReason FailureReason { get; set; } = PurchaseFailureReason.PaymentDeclined;

        /// <summary>Back to the unpaid store (receipts already issued stay valid).</summary>
        public static void Reset()
        {
            Paid = false;
            FailureReason = PurchaseFailureReason.PaymentDeclined;
        }

        /// <summary>The store's price of a product: the one the game's product list gives it.</summary>
        public static decimal PriceOf(string productId)
        {
            return GameServerStandIn.GameServer.Current.ListPrice(productId, CurrencyCode);
        }

        /// <summary>The price as the store shows it, e.g. "$1.99".</summary>
        public static string PriceStringOf(string productId)
        {
            return "$" + PriceOf(productId).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Whether this store issued a receipt with this transaction id.</summary>
        public static bool IsIssued(string transactionId)
        {
            return transactionId != null && s_issued.Contains(transactionId);
        }

        /// <summary>
        /// Whether the signed data (the receipt payload's "json") carries this store's signature
        /// and names a transaction it issued; the server stand-in can check receipts with it.
        /// </summary>
        public static bool VerifySignedData(string signedData, string signature)
        {
            if (string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature))
            {
                return false;
            }
            byte[] expected = Sign(signedData);
            byte[] given;
            try
            {
                given = Convert.FromBase64String(signature);
            }
            catch (FormatException)
            {
                return false;
            }
            if (!CryptographicOperations.FixedTimeEquals(expected, given))
            {
                return false;
            }
            try
            {
                return IsIssued((string)JObject.Parse(signedData)["orderId"]);
            }
            catch (JsonException)
            {
                return false;
            }
        }

        internal static ProductMetadata MetadataFor(string productId)
        {
            return new ProductMetadata(PriceStringOf(productId), productId, productId, CurrencyCode, PriceOf(productId));
        }

        internal static void Later(Action action)
        {
            UniRx.FrameClock.After(TimeSpan.Zero, action);
        }

        private static byte[] Sign(string data)
        {
            using (var hmac = new HMACSHA256(s_secret))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
            }
        }

        /// <summary>A unified receipt: {"Store", "TransactionID", "Payload": "{\"json\", \"signature\"}"}.</summary>
        private static string IssueReceipt(Product product, out string transactionId)
        {
            transactionId = "GPA.0000-" + (s_nextOrder++).ToString("0000") + "-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var data = new JObject
            {
                ["orderId"] = transactionId,
                ["packageName"] = Application.identifier,
                ["productId"] = product.definition.storeSpecificId,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["purchaseToken"] = Guid.NewGuid().ToString("N"),
            };
            string json = data.ToString(Formatting.None);
            var payload = new JObject
            {
                ["json"] = json,
                ["signature"] = Convert.ToBase64String(Sign(json)),
            };
            var receipt = new JObject
            {
                ["Store"] = StoreName,
                ["TransactionID"] = transactionId,
                ["Payload"] = payload.ToString(Formatting.None),
            };
            s_issued.Add(transactionId);
            return receipt.ToString(Formatting.None);
        }

        /// <summary>The initialized store handed to the listener; answers come on a later frame.</summary>
        internal sealed class Controller : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener m_listener;
            private readonly ProductCollection m_products;
            private bool m_purchasing;

            internal Controller(IStoreListener listener, IEnumerable<Product> products)
            {
                m_listener = listener;
                m_products = new ProductCollection(products);
            }

            public ProductCollection products { get { return m_products; } }

            public void InitiatePurchase(string productId)
            {
                Product product = m_products.WithID(productId);
                if (product == null)
                {
                    Debug.LogError("Purchasing: unknown product " + productId);
                    return;
                }
                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.LogError("Purchasing: InitiatePurchase with no product");
                    return;
                }
                if (!product.availableToPurchase)
                {
                    Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (m_purchasing)
                {
                    Later(() => m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                m_purchasing = true;
                bool paid = Paid;
                PurchaseFailureReason reason = FailureReason;
                Debug.Log("Purchasing: " + product.definition.id + " at " + product.metadata.localizedPriceString + (paid ? " (paid)" : " (unpaid)"));
                Later(() =>
                {
                    m_purchasing = false;
                    if (!paid)
                    {
                        m_listener.OnPurchaseFailed(product, reason);
                        return;
                    }
                    product.receipt = IssueReceipt(product, out string transactionId);
                    product.transactionID = transactionId;
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (typeof(T) == typeof(IAppleExtensions))
                {
                    return (T)(object)new AppleExtensions();
                }
                return default(T);
            }
        }

        /// <summary>Restoring finds nothing to restore and reports success on the next frame.</summary>
        private sealed class AppleExtensions : IAppleExtensions
        {
            public void RestoreTransactions(Action<bool> callback)
            {
                Later(() => callback?.Invoke(true));
            }
        }
    }
}
