// Stand-in for Unity IAP (UnityEngine.Purchasing and its Security part). The store answers
// unpaid: a purchase fails as declined, unless a test's own call has approved the next one, in
// which case ProcessPurchase gets a receipt that this store issued. The validator accepts only
// such receipts; the tangles hold no key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) byStore[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP it reflects whether the store offers the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> products = new List<Product>();

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id || p.definition.storeSpecificId == id); }

        public Product[] all { get { return products.ToArray(); } }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        /// <summary>This store is neither Apple's nor Google's, so the general id is the store's id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = StandInStore.Current = new StandInStore(listener, builder.definitions);
            Debug.Log("[Store] initialized with " + store.products.all.Length + " products");
            // OnInitialized runs before Initialize returns, while Unity IAP reports the result
            // asynchronously, after the store answers.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The stand-in store: it answers unpaid unless a test approved the next purchase.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool approveNext;
        internal static readonly HashSet<string> issued = new HashSet<string>();
        public static readonly List<string> Pending = new List<string>();

        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            // Each product's title and description are its id and its price string is empty,
            // whereas Unity IAP fills the metadata from the store.
            foreach (ProductDefinition d in definitions)
                collection.products.Add(new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedTitle = d.id, localizedDescription = d.id, localizedPriceString = string.Empty }
                });
        }

        public static StandInStore Current { get; internal set; }

        /// <summary>Only a test calls this: the next purchase is paid.</summary>
        public static void ApproveNextPurchase() { approveNext = true; }

        /// <summary>Only a test calls this: a purchase arrives with a receipt of the test's own making.</summary>
        public PurchaseProcessingResult Deliver(string productId, string receipt)
        {
            Product product = collection.WithID(productId);
            product.receipt = receipt;
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            if (!approveNext)
            {
                Debug.Log("[Store] purchase of " + product.definition.id + " declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            approveNext = false;
            string transaction = Guid.NewGuid().ToString("N");
            issued.Add(transaction);
            product.receipt = new JObject { ["Store"] = "StandInStore", ["TransactionID"] = transaction, ["ProductID"] = product.definition.id }.ToString();
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                Pending.Add(product.definition.id);
        }

        public void ConfirmPendingPurchase(Product product) { Pending.Remove(product.definition.id); }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>Nothing was bought that could be restored.</summary>
        public void RestoreTransactions(Action<bool> callback) { callback(true); }

        /// <summary>
        /// The callback is dropped and never called; in Unity IAP it is called when an Apple
        /// purchase is deferred, as with Ask to Buy.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    class StandInReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
        public string transactionID { get; set; }
    }

    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The Google key, Apple certificate and bundle id are ignored; Unity's validator checks
        /// receipts with them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        /// <summary>Accepts only a receipt that the stand-in store issued.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject receipt;
            try { receipt = JObject.Parse(unityIAPReceipt ?? string.Empty); }
            catch (Newtonsoft.Json.JsonException) { throw new IAPSecurityException("receipt unreadable"); }
            string transaction = (string)receipt["TransactionID"];
            if (transaction == null || !StandInStore.issued.Contains(transaction)) throw new IAPSecurityException("receipt not issued by this store");
            // purchaseDate is the time of validation, not the time of purchase as in a Unity
            // receipt.
            return new IPurchaseReceipt[] { new StandInReceipt { productID = (string)receipt["ProductID"], purchaseDate = DateTime.UtcNow, transactionID = transaction } };
        }
    }
}
