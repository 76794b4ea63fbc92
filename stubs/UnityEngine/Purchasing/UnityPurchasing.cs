// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises with the products asked for, unless a test makes it fail; a purchase fails
// unpaid unless a test allows it.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore }
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Pending }
    public enum PurchaseFailureReason { UserCancelled, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : class; }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public class StandardPurchasingModule
    {
        internal string store;

        public static StandardPurchasingModule Instance(AppStore store = AppStore.NotSpecified)
        {
            return new StandardPurchasingModule { store = store == AppStore.GooglePlay ? GooglePlay.Name : store == AppStore.AmazonAppStore ? AmazonApps.Name : AppleAppStore.Name };
        }
    }

    public class IDs
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var store in stores) byStore[store] = id; }
    }

    public class ConfigurationBuilder
    {
        internal string store;
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder { store = module.store }; }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            if (!storeIDs.byStore.TryGetValue(store, out storeId)) storeId = id;
            // The stand-in store has no price list: every product sells at 0.99 USD.
            products.Add(new Product {
                definition = new ProductDefinition { id = id, storeSpecificId = storeId },
                metadata = new ProductMetadata { localizedTitle = id, localizedDescription = "", localizedPrice = 0.99m, localizedPriceString = "$0.99", isoCurrencyCode = "USD" }
            });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        // A test's own hook: while true, purchases succeed and reach ProcessPurchase with a receipt.
        public static bool TestPurchasesSucceed;

        // A test's own hook: while true, initialising fails as on a device whose store is unavailable.
        public static bool TestInitializeFails;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController { listener = listener, store = builder.store, products = new ProductCollection { all = builder.products.ToArray() } };
            EngineLoop.Defer(() => { if (TestInitializeFails) listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable); else listener.OnInitialized(controller, controller); });
        }

        class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            internal string store;
            public ProductCollection products { get; internal set; }

            public void InitiatePurchase(Product product)
            {
                EngineLoop.Defer(() => {
                    if (!TestPurchasesSucceed) {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                        return;
                    }
                    string id = Guid.NewGuid().ToString("N");
                    string payload = store == GooglePlay.Name
                        ? JsonConvert.SerializeObject(new { json = JsonConvert.SerializeObject(new { orderId = id, productId = product.definition.storeSpecificId, purchaseToken = id }), signature = "test-signature" })
                        : store == AmazonApps.Name ? JsonConvert.SerializeObject(new { userId = "test-user", receiptId = id })
                        : Convert.ToBase64String(Encoding.UTF8.GetBytes(id));
                    product.receipt = JsonConvert.SerializeObject(new { Store = store, TransactionID = id, Payload = payload });
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                });
            }

            // The stand-in keeps no pending transactions to redeliver, so there is nothing to close.
            public void ConfirmPendingPurchase(Product product) { }

            public T GetExtension<T>() where T : class { return this as T; }

            // Nothing was bought before on this store, so the restore finds nothing.
            public void RestoreTransactions(Action<bool> callback) { EngineLoop.Defer(() => callback(true)); }
        }
    }
}
