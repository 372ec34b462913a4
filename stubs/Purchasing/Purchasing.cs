// Stands in for the app store billing API (UnityEngine.Purchasing): products with a price of their own, purchases that answer unpaid unless a test sets StandInStore.Paid, receipts signed by this process.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    /// <summary>A marker for the store-specific extensions a store hands out.</summary>
    public interface IStoreExtension
    {
    }

    /// <summary>The store's extensions, by interface.</summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>The Apple store's extension: restoring earlier transactions.</summary>
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>What the game hands the billing system: initialization and purchase callbacks.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>The initialized store: its products and the way to buy one.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public partial class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is ProductDefinition other && other.id == id;
        }

        public override int GetHashCode()
        {
            return id == null ? 0 : id.GetHashCode();
        }
    }

    public partial class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public partial class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public partial class ProductCollection
    {
        private readonly List<Product> m_products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            m_products = products.ToList();
        }

        public Product[] all { get { return m_products.ToArray(); } }
        public HashSet<Product> set { get { return new HashSet<Product>(m_products); } }

        /// <summary>The product with this id or store-specific id, or null.</summary>
        public Product WithID(string id)
        {
            if (id == null)
            {
                return null;
            }
            return m_products.FirstOrDefault(p => p.definition.id == id) ?? m_products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }

    public partial class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    /// <summary>The products to ask the store for, and the modules that configure it.</summary>
    public partial class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
        private readonly List<IPurchasingModule> m_modules = new List<IPurchasingModule>();

        private ConfigurationBuilder(IEnumerable<IPurchasingModule> modules)
        {
            m_modules.AddRange(modules.Where(m => m != null));
            var binder = new StandInBinder();
            foreach (IPurchasingModule module in m_modules)
            {
                module.Configure(binder);
            }
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(new[] { first }.Concat(rest ?? new IPurchasingModule[0]));
        }

        public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(m_products); } }

        internal IList<ProductDefinition> Definitions { get { return m_products; } }

        /// <summary>Adds a product once; a second add of the same id is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!string.IsNullOrEmpty(id) && m_products.All(p => p.id != id))
            {
                m_products.Add(new ProductDefinition(id, type));
            }
            return this;
        }

        /// <summary>Records the stores modules register; the stand-in sells through its own store.</summary>
        private sealed class StandInBinder : IPurchasingBinder
        {
            /// <summary>
            /// This only logs and then drops the store, whereas Unity IAP keeps the registered
            /// store and routes purchases through it.
            /// </summary>
            public void RegisterStore(string name, IStore store)
            {
                Debug.Log("Purchasing: module registered store " + name + (store == null ? " (none on this platform)" : ""));
            }
        }
    }

    /// <summary>The module of the platform's own app store.</summary>
    public partial class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static StandardPurchasingModule s_instance;

        public static StandardPurchasingModule Instance()
        {
            if (s_instance == null)
            {
                s_instance = new StandardPurchasingModule();
            }
            return s_instance;
        }

        /// <summary>
        /// This registers no store, unlike Unity IAP, whose standard module binds the platform's
        /// app store here.
        /// </summary>
        public override void Configure()
        {
        }
    }

    /// <summary>Starts the billing system: the listener hears OnInitialized on the next frame.</summary>
    public static partial class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }
            List<ProductDefinition> definitions = builder.Definitions.ToList();
            Debug.Log("Purchasing: initializing with " + definitions.Count + " products");
            StandInStore.Later(() =>
            {
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var controller = new StandInStore.Controller(listener, definitions.Select(d => new Product(d, StandInStore.MetadataFor(d.id))));
                listener.OnInitialized(controller, controller);
            });
        }
    }
}
