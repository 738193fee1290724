// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. Products initialise unpaid (no receipts, no
// store price) and every purchase ends in OnPurchaseFailed. Only a test's own call (CompletePurchaseForTest, visible
// to the tests alone) makes one succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    /// <summary>
    /// Unity IAP has several more failure reasons, and several initialisation failure reasons where
    /// this stub has none.
    /// </summary>
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; } = 0;
        public string localizedPriceString { get; } = "";
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true in this stub, while in Unity IAP it follows what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        internal Product(ProductDefinition d) { definition = d; metadata.localizedTitle = d.id; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all => list.ToArray();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored, so no store is chosen by them as in Unity IAP.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static Store store;

        /// <summary>The store answers on a later frame, as a real store does.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            store = new Store(listener, builder);
            bool answered = false;
            Engine.frameHooks.Add(() =>
            {
                if (answered) return;
                answered = true;
                listener.OnInitialized(store, new Extensions());
            });
        }

        /// <summary>For tests only: the store reports the purchase of this product as paid.</summary>
        internal static void CompletePurchaseForTest(string productId)
        {
            Product p = store.products.WithID(productId);
            p.hasReceipt = true; p.receipt = "test-receipt"; p.transactionID = Guid.NewGuid().ToString();
            store.listener.ProcessPurchase(new PurchaseEventArgs(p));
        }

        class Extensions : IExtensionProvider { }

        class Store : IStoreController
        {
            internal readonly IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            internal Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                this.listener = listener;
                foreach (ProductDefinition d in builder.products) products.list.Add(new Product(d));
            }
            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
