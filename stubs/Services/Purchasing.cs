// Plain stand-in for Unity IAP (a billing service): it answers unpaid. Written from what the game calls.
// Only a test's own call to UnityPurchasing.MarkPaidForTest marks a product paid.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        PaymentDeclined
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedTitle, string localizedPriceString)
        {
            this.localizedTitle = localizedTitle;
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedTitle { get; }
        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id, "-");
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product WithID(string id)
        {
            return _products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    /// <summary>Store ids per store; only carried along, since no store is reached.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                _ids.Add(new KeyValuePair<string, string>(store, id));
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>A second product with the same id is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (!Products.Exists(p => p.id == id))
            {
                Products.Add(new ProductDefinition(id, type));
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static readonly HashSet<string> _paidForTest = new HashSet<string>();
        // Bought non-consumables and subscriptions, which the store account keeps.
        private static readonly HashSet<string> _owned = new HashSet<string>();

        /// <summary>
        /// Hands the listener, at once, a controller holding the builder's products; as in Unity, a
        /// non-consumable or subscription bought before has its receipt from the start.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.Products);
            listener.OnInitialized(controller, controller);
        }

        /// <summary>
        /// Test hook, and the only way anything gets paid: from now on a purchase of this product
        /// is delivered through ProcessPurchase instead of failing.
        /// </summary>
        public static void MarkPaidForTest(string productId)
        {
            lock (_paidForTest)
            {
                _paidForTest.Add(productId);
            }
        }

        /// <summary>Test hook: forgets what tests marked paid and bought, as a new store account.</summary>
        public static void ClearPaidForTest()
        {
            lock (_paidForTest)
            {
                _paidForTest.Clear();
                _owned.Clear();
            }
        }

        internal static bool IsPaid(string productId)
        {
            lock (_paidForTest)
            {
                return _paidForTest.Contains(productId);
            }
        }

        private class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;
            private readonly HashSet<Product> _pending = new HashSet<Product>();

            public StoreController(IStoreListener listener, List<ProductDefinition> definitions)
            {
                _listener = listener;
                lock (_paidForTest)
                {
                    products = new ProductCollection(definitions.ConvertAll(d => new Product(d) { hasReceipt = _owned.Contains(d.id) }));
                }
            }

            public ProductCollection products { get; }

            /// <summary>
            /// Answers at once: declined unless a test marked the product paid, in which case it is
            /// delivered (with a receipt from then on) and stays pending until confirmed.
            /// </summary>
            public void InitiatePurchase(Product product)
            {
                if (product == null || !IsPaid(product.definition.id))
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }

                product.hasReceipt = true;
                if (product.definition.type != ProductType.Consumable)
                {
                    lock (_paidForTest)
                    {
                        _owned.Add(product.definition.id);
                    }
                }
                _pending.Add(product);
                if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    _pending.Remove(product);
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null)
                {
                    _pending.Remove(product);
                }
            }
        }
    }
}
