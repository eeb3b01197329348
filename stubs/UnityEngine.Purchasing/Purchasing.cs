// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): the store's billing service is not
// rebuilt. Initialize answers at once with the products added to the ConfigurationBuilder (price
// "$0.99", USD). Every purchase answers unpaid: OnPurchaseFailed(product, PurchasingUnavailable).
// Nothing but a test's own call to StandInStore.PayNextPurchaseForTest() makes the next purchase pay;
// no setting or environment variable does.
// The answers to Initialize and to a purchase come half a second of game time later when the listener is a
// MonoBehaviour (as a store answers after its own round trip, once the caller's frame is over), else at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return _instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> Products = new List<string>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Remove(id);
            Products.Add(id);
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { storeSpecificId = id; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string id)
        {
            localizedPrice = 0.99m;
            localizedPriceString = "$0.99";
            isoCurrencyCode = "USD";
            localizedTitle = id;
            localizedDescription = id;
        }

        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
    }

    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata(id);
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>Set only by a paid purchase (test-only): Unity's receipt JSON {Store, TransactionID, Payload}.</summary>
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _all;
        internal ProductCollection(List<Product> all) { _all = all; }

        public Product WithID(string id)
        {
            return _all.Find(p => p.definition.storeSpecificId == id);
        }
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
            var products = builder.Products.ConvertAll(id => new Product(id));
            StandInStore.Answer(listener, () => listener.OnInitialized(new StandInStore.Controller(listener, new ProductCollection(products)), new StandInStore.Extensions()));
        }
    }

    /// <summary>The stand-in store's records and its one test-only hook.</summary>
    public static class StandInStore
    {
        private static readonly List<string> _initiated = new List<string>();
        private static readonly List<Product> _confirmed = new List<Product>();
        private static bool _payNext;

        /// <summary>Product ids of every InitiatePurchase, in order.</summary>
        public static IReadOnlyList<string> InitiatedPurchases { get { return _initiated; } }

        /// <summary>Products passed to ConfirmPendingPurchase, in order.</summary>
        public static IReadOnlyList<Product> ConfirmedPurchases { get { return _confirmed; } }

        /// <summary>
        /// Only a test's own call may set this: the next InitiatePurchase pays, i.e. calls
        /// ProcessPurchase with a transaction id and a receipt, instead of OnPurchaseFailed.
        /// </summary>
        public static void PayNextPurchaseForTest()
        {
            _payNext = true;
        }

        /// <summary>Clears the records and an unused pay flag (for tests).</summary>
        public static void Reset()
        {
            _initiated.Clear();
            _confirmed.Clear();
            _payNext = false;
        }

        internal sealed class Extensions : IExtensionProvider { }

        internal static void Answer(IStoreListener listener, Action answer)
        {
            var behaviour = listener as MonoBehaviour;
            if (!ReferenceEquals(behaviour, null))
                behaviour.StartCoroutine(Later(answer));
            else
                answer();
        }

        private static IEnumerator Later(Action answer)
        {
            yield return new WaitForSeconds(0.5f);
            answer();
        }

        internal sealed class Controller : IStoreController
        {
            private readonly IStoreListener _listener;

            public Controller(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                _initiated.Add(product.definition.storeSpecificId);
                bool pay = _payNext;
                _payNext = false;
                Answer(_listener, () =>
                {
                    if (pay)
                    {
                        Pay(product);
                        _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    }
                });
            }

            public void ConfirmPendingPurchase(Product product)
            {
                _confirmed.Add(product);
            }

            // Plain escapes (\" rather than \u0022), as a store's receipt reads.
            private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

            private static void Pay(Product product)
            {
                var id = product.definition.storeSpecificId;
                var transaction = "STANDIN." + Guid.NewGuid().ToString("N");
                var purchase = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", transaction },
                    { "productId", id },
                    { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                    { "purchaseState", 0 },
                    { "purchaseToken", Guid.NewGuid().ToString("N") },
                }, _json);
                var payload = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "json", purchase },
                    { "signature", string.Empty },
                }, _json);
                product.transactionID = transaction;
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", GooglePlay.Name },
                    { "TransactionID", transaction },
                    { "Payload", payload },
                }, _json);
            }
        }
    }
}
