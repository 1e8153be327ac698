// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security) and its generated Tangle classes.
// The store initialises from Resources "IAPProductCatalog" on a later frame; every purchase answers unpaid
// (OnPurchaseFailed) unless a test calls Stubs.Store.LetNextPurchaseThrough. The receipt check refuses every receipt:
// no key is held. Catalog: {"products":[{"id":"consume000","type":"Consumable"|0,"storeSpecificId":s?,"price":120,
// "currency":"JPY"?,"payouts":[{"t":"Currency"|1,"st":"paid","q":40}]}]}
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PayoutType { Other, Currency, Item, Resource }
    public enum PurchaseProcessingResult { Complete, Pending }
    /// <summary>
    /// Only PaymentDeclined exists here, and every failed purchase reports it; Unity IAP's enum
    /// also has other reasons, such as UserCancelled.
    /// </summary>
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public class PayoutDefinition
    {
        public PayoutType type { get; }
        public string subtype { get; }
        public double quantity { get; }
        public PayoutDefinition(PayoutType type, string subtype, double quantity) { this.type = type; this.subtype = subtype; this.quantity = quantity; }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public IEnumerable<PayoutDefinition> payouts { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type, IEnumerable<PayoutDefinition> payouts)
        { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; this.payouts = payouts; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
        public ProductMetadata(decimal localizedPrice, string isoCurrencyCode) { this.localizedPrice = localizedPrice; this.isoCurrencyCode = isoCurrencyCode; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; }
        internal Product(ProductDefinition definition, ProductMetadata metadata, string receipt) { this.definition = definition; this.metadata = metadata; this.receipt = receipt; }
    }

    public class ProductCollection
    {
        /// <summary>
        /// Only the array is offered; Unity IAP's collection can also look a product up by id with
        /// WithID.
        /// </summary>
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    /// <summary>
    /// Only these two members exist; Unity IAP's controller also has ConfirmPendingPurchase, which
    /// finishes a purchase that ProcessPurchase answered with Pending.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    /// <summary>
    /// Empty here; in Unity IAP this provider hands out store-specific extensions through
    /// GetExtension&lt;T&gt;().
    /// </summary>
    public interface IExtensionProvider { }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        /// <summary>
        /// The module argument is ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
    }

    public class ProductCatalog
    {
        internal readonly List<Product> products = new List<Product>();

        public static ProductCatalog LoadDefaultCatalog()
        {
            var catalog = new ProductCatalog();
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            if (asset == null) return catalog;
            using var doc = JsonDocument.Parse(asset.text);
            foreach (var p in doc.RootElement.GetProperty("products").EnumerateArray())
            {
                string id = p.GetProperty("id").GetString();
                var payouts = new List<PayoutDefinition>();
                if (p.TryGetProperty("payouts", out var list))
                    foreach (var q in list.EnumerateArray())
                        payouts.Add(new PayoutDefinition(Named<PayoutType>(q, "t"), Text(q, "st", ""), q.TryGetProperty("q", out var n) ? n.GetDouble() : 0));
                var definition = new ProductDefinition(id, Text(p, "storeSpecificId", id), Named<ProductType>(p, "type"), payouts);
                var metadata = new ProductMetadata(p.TryGetProperty("price", out var price) ? price.GetDecimal() : 0m, Text(p, "currency", "JPY"));
                catalog.products.Add(new Product(definition, metadata, null));
            }
            return catalog;
        }

        static string Text(JsonElement e, string name, string fallback) => e.TryGetProperty(name, out var v) ? v.GetString() : fallback;

        static T Named<T>(JsonElement e, string name) where T : struct, Enum
        {
            if (!e.TryGetProperty(name, out var v)) return default;
            return v.ValueKind == JsonValueKind.Number ? (T)Enum.ToObject(typeof(T), v.GetInt32()) : Enum.Parse<T>(v.GetString(), true);
        }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog) => builder.products.AddRange(catalog.products);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.ToArray();
            Stubs.Plugins.After(0f, () =>
            {
                if (products.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                var store = new StubStore(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
            });
        }

        sealed class StubStore : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public StubStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                bool paid = Stubs.Store.TakeReceipt(out string receipt);
                Debug.Log("IAP stand-in: purchase " + product.definition.id + (paid ? " let through by the test" : " answers unpaid"));
                Stubs.Plugins.After(0f, () =>
                {
                    // The listener's answer is ignored, so a Pending result is never delivered
                    // again, unlike Unity IAP, which keeps such a purchase open and hands it back
                    // on a later initialisation. The receipt rides on a new Product, so the
                    // product in the controller's products keeps a null receipt, whereas Unity IAP
                    // sets the receipt on that collection's own product.
                    if (paid) listener.ProcessPurchase(new PurchaseEventArgs(new Product(product.definition, product.metadata, receipt)));
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        // This stand-in holds no store key and checks no signature, so it cannot show any receipt to be genuine.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("receipt refused: no store key to check it against");
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }

    public static class AppleTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }
}

namespace Stubs
{
    // Test switch: the next purchase the game starts goes through (ProcessPurchase) with this receipt, once.
    public static class Store
    {
        static bool armed;
        static string nextReceipt;

        public static void LetNextPurchaseThrough(string receipt) { armed = true; nextReceipt = receipt; }

        internal static bool TakeReceipt(out string receipt)
        {
            receipt = nextReceipt;
            bool was = armed;
            armed = false;
            nextReceipt = null;
            return was;
        }
    }
}
