// Stand-in for Unity IAP (UnityEngine.Purchasing), the in-app billing service: a store that initializes at
// once with the products it is given, where no product has a receipt and every purchase fails as declined
// by the user (nothing is paid). Only a test's own call to StandInStore may approve purchases or give a
// product a receipt; nothing in the game or the Player does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { UserCancelled }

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

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase => true;
        public bool hasReceipt => StandInStore.receipts.Contains(definition.id);
    }

    public class ProductCollection
    {
        readonly List<Product> products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var d in definitions) products.Add(new Product(d));
        }

        internal IEnumerable<Product> all => products;

        public Product WithID(string id) => products.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        // A product id given twice is kept once.
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var d in definitions)
                if (!products.Exists(p => p.id == d.id)) products.Add(d);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Initializes at once: the listener gets a controller holding the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStoreController(listener, new ProductCollection(builder.products));
            Debug.Log("Store: initialized with " + builder.products.Count + " products");
            listener.OnInitialized(store, store);
        }
    }

    // The test hooks of the billing stand-in. Only tests set them.
    public static class StandInStore
    {
        internal static readonly HashSet<string> receipts = new HashSet<string>();

        // When true, a purchase goes through (ProcessPurchase) instead of failing as declined.
        public static bool ApprovePurchases;
    }

    class StandInStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        // Declined by the user unless a test approved purchases; a bought non-consumable gets its receipt.
        public void InitiatePurchase(Product product)
        {
            if (!StandInStore.ApprovePurchases)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            Debug.Log("Store: purchase of " + product.definition.id + " approved");
            if (product.definition.type == ProductType.NonConsumable) StandInStore.receipts.Add(product.definition.id);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

        // Hands every product that has a receipt to the listener again, then reports success.
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (var product in products.all)
                if (product.hasReceipt) listener.ProcessPurchase(new PurchaseEventArgs(product));
            callback(true);
        }
    }
}
