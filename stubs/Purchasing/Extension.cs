// Stands in for the billing API's store-writing surface (UnityEngine.Purchasing.Extension): modules, stores and their callbacks, as a custom store implements them.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Purchasing.Extension
{
    /// <summary>What a module registers its stores with.</summary>
    public interface IPurchasingBinder
    {
        void RegisterStore(string name, IStore store);
    }

    /// <summary>A module that supplies stores to the billing system.</summary>
    public interface IPurchasingModule
    {
        void Configure(IPurchasingBinder binder);
    }

    /// <summary>Base for modules: Configure registers the module's stores through RegisterStore.</summary>
    public abstract partial class AbstractPurchasingModule : IPurchasingModule
    {
        protected IPurchasingBinder m_Binder;

        public void Configure(IPurchasingBinder binder)
        {
            m_Binder = binder;
            Configure();
        }

        public abstract void Configure();

        protected void RegisterStore(string name, IStore store)
        {
            if (m_Binder != null)
            {
                m_Binder.RegisterStore(name, store);
            }
        }
    }

    /// <summary>A store: it retrieves product descriptions and makes purchases, answering through its callback.</summary>
    public interface IStore
    {
        void Initialize(IStoreCallback callback);
        void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
        void Purchase(ProductDefinition product, string developerPayload);
        void FinishTransaction(ProductDefinition product, string transactionId);
    }

    /// <summary>How a store answers the billing system.</summary>
    public interface IStoreCallback
    {
        void OnSetupFailed(InitializationFailureReason reason);
        void OnProductsRetrieved(List<ProductDescription> products);
        void OnPurchaseSucceeded(string storeSpecificId, string receipt, string transactionIdentifier);
        void OnPurchaseFailed(PurchaseFailureDescription desc);
    }

    /// <summary>A product as a store describes it.</summary>
    public partial class ProductDescription
    {
        public ProductDescription(string id, ProductMetadata metadata) : this(id, metadata, null, null)
        {
        }

        public ProductDescription(string id, ProductMetadata metadata, string receipt, string transactionId)
        {
            storeSpecificId = id;
            this.metadata = metadata;
            this.receipt = receipt;
            this.transactionId = transactionId;
        }

        public string storeSpecificId { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; private set; }
        public string transactionId { get; set; }
    }

    /// <summary>A failed purchase as a store reports it.</summary>
    public partial class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId;
            this.reason = reason;
            this.message = message;
        }

        public string productId { get; private set; }
        public PurchaseFailureReason reason { get; private set; }
        public string message { get; private set; }
    }
}
