// Stands in for Unity IAP (namespace UnityEngine.Purchasing): the catalogue the game builds, priced from the
// setting store_prices; every purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a test sets
// StandIn.Store.AnswerPaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    /// <summary>A product's ids per store.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) byStore[s] = id; }
        internal string For(string store) => byStore.TryGetValue(store, out string id) ? id : null;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price, string currency, string title)
        {
            localizedPrice = price; isoCurrencyCode = currency; localizedTitle = title;
            localizedPriceString = Store.PriceText(price);
        }
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        /// <summary>
        /// This is always empty here. Unity fills it from the description the store reports.
        /// </summary>
        public string localizedDescription => "";
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(Store.PriceOf(definition.storeSpecificId), Store.Currency, definition.id);
        }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// This is fixed at true. In Unity it reflects whether the store reported the product as
        /// available.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }
        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => products.FirstOrDefault(p => p.definition.storeSpecificId == id);
        public Product[] all => products.ToArray();
        public HashSet<Product> set => new HashSet<Product>(products);
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// Both module arguments are ignored. Unity uses them to pick the store the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public HashSet<ProductDefinition> products => new HashSet<ProductDefinition>(definitions);

        public ConfigurationBuilder AddProduct(string id, ProductType type) => AddProduct(id, type, null);
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            definitions.RemoveAll(d => d.id == id);
            // Only the Google Play id is taken as the store-specific id. Unity picks the id for
            // whichever store is active.
            definitions.Add(new ProductDefinition(id, storeIDs?.For(GooglePlay.Name) ?? id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers later: OnInitialized with the catalogue, or OnInitializeFailed offline or with no products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d)).ToList();
            Later.Run(() =>
            {
                if (!Later.Online) { Debug.Log("[iap] initialize failed: offline"); listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable); }
                else if (products.Count == 0) { Debug.Log("[iap] initialize failed: no products"); listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); }
                else
                {
                    Debug.Log("[iap] initialized: " + string.Join(", ", products.Select(p => p.definition.storeSpecificId + "=" + p.metadata.localizedPriceString)));
                    var store = new StandInStore(listener, products);
                    listener.OnInitialized(store, store);
                }
            });
        }
    }

    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        static int transactions;
        internal StandInStore(IStoreListener listener, List<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }

        public ProductCollection products { get; }
        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId), "");
        public void InitiatePurchase(string productId, string payload) => InitiatePurchase(products.WithID(productId), payload);
        public void InitiatePurchase(Product product) => InitiatePurchase(product, "");
        public void InitiatePurchase(Product product, string payload)
        {
            Later.Run(() =>
            {
                if (product == null) { Debug.Log("[iap] purchase of an unknown product"); return; }
                if (!Store.AnswerPaid || !Later.Online)
                {
                    Debug.Log("[iap] purchase " + product.definition.storeSpecificId + ": unpaid");
                    listener.OnPurchaseFailed(product, Later.Online ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                product.transactionID = "GPA.standin-" + ++transactions;
                product.receipt = new JObject { ["Store"] = GooglePlay.Name, ["TransactionID"] = product.transactionID, ["Payload"] = product.definition.storeSpecificId }
                    .ToString(Newtonsoft.Json.Formatting.None);
                Debug.Log("[iap] purchase " + product.definition.storeSpecificId + ": paid (test switch)");
                // The PurchaseProcessingResult this returns is ignored. Unity keeps a Pending
                // purchase open until ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
        /// <summary>
        /// This only logs. Unity finishes the pending transaction with the store.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) => Debug.Log("[iap] confirmed " + product?.definition.storeSpecificId);

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);
        /// <summary>
        /// This always reports success and delivers nothing. Unity's restore replays earlier
        /// purchases through ProcessPurchase before calling back.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) => Later.Run(() => callback?.Invoke(true));
    }
}
