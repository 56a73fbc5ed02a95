// Stand-in for the Unity IAP store SDK: a local store with no network. Products get prices from
// their position in the builder ($0.99, $1.99, ...); purchases are declined unless a test has set
// UnityPurchasing.payForTests, in which case they are paid with a Google Play style receipt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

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
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        UserCancelled,
        PaymentDeclined,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>
    /// Unity IAP's controller also has an InitiatePurchase overload taking a product id string, and
    /// FetchAdditionalProducts; this stub offers neither.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>
    /// Empty here. Unity IAP's IExtensionProvider offers GetExtension&lt;T&gt;() for store-specific
    /// features such as restoring Apple purchases.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module is ignored; Unity IAP uses it to decide which stores the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            foreach (ProductDefinition definition in definitions)
            {
                if (definition.id == id)
                {
                    return this;
                }
            }
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal readonly ProductType type;

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }

        public string storeSpecificId
        {
            get { return id; }
        }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(decimal price)
        {
            localizedPrice = price;
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            // Always US dollars with a dollar sign here. Unity IAP reports the store's own local
            // price, currency code and formatted price string.
            isoCurrencyCode = "USD";
        }

        public decimal localizedPrice { get; }
        public string localizedPriceString { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product is available in this stub. In Unity IAP this flag comes from what the
            // store returns for the product.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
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

    public static class UnityPurchasing
    {
        /// <summary>
        /// Set by tests to make purchases succeed; stays set until a test clears it.
        /// </summary>
        internal static bool payForTests;

        /// <summary>
        /// Products whose ProcessPurchase returned Pending and that are not confirmed yet.
        /// </summary>
        internal static readonly List<Product> pending = new List<Product>();

        static UnityPurchasing()
        {
            // A reset starts a fresh launch with a new store; payForTests is left as the test set it.
            Engine.OnReset += () =>
            {
                // Unconfirmed pending purchases are dropped here and never delivered again. Unity
                // IAP calls ProcessPurchase again for unconfirmed purchases when the store
                // initializes on a later launch.
                pending.Clear();
            };
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }
            List<ProductDefinition> definitions = new List<ProductDefinition>(builder.definitions);
            Engine.Later(0f, () =>
            {
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                List<Product> products = new List<Product>();
                for (int i = 0; i < definitions.Count; i++)
                {
                    products.Add(new Product(definitions[i], new ProductMetadata(0.99m + i)));
                }
                StoreController controller = new StoreController(listener, new ProductCollection(products));
                listener.OnInitialized(controller, controller);
            });
        }
    }

    class StoreController : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            Engine.Later(0f, () =>
            {
                if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
                {
                    Debug.Log("Store: product unavailable");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!UnityPurchasing.payForTests)
                {
                    Debug.Log("Store: payment declined for " + product.definition.id);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string transactionID = Guid.NewGuid().ToString("N");
                product.transactionID = transactionID;
                product.receipt = BuildReceipt(product.definition.id, transactionID);
                Debug.Log("Store: paid " + product.definition.id + ", transaction " + transactionID);
                // Pending until confirmed; a confirm may come before ProcessPurchase returns.
                UnityPurchasing.pending.Add(product);
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    UnityPurchasing.pending.Remove(product);
                }
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            UnityPurchasing.pending.Remove(product);
        }

        /// <summary>
        /// {"Store":"GooglePlay","TransactionID":id,"Payload":"{\"json\":\"...\",\"signature\":\"...\"}"}
        /// where json is itself the purchase data as a JSON object in a string.
        /// </summary>
        static string BuildReceipt(string productId, string transactionID)
        {
            long purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string purchaseData = "{\"orderId\":" + Quote(transactionID)
                + ",\"productId\":" + Quote(productId)
                + ",\"purchaseTime\":" + purchaseTime.ToString(CultureInfo.InvariantCulture)
                + ",\"purchaseState\":0"
                + ",\"purchaseToken\":" + Quote(transactionID)
                + "}";
            // The signature is a plain SHA-256 hash of the purchase data, not one signed by Google
            // Play. So it will not pass a check against a Google Play public key, which real
            // receipts do.
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(purchaseData)));
            string payload = "{\"json\":" + Quote(purchaseData) + ",\"signature\":" + Quote(signature) + "}";
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Quote(transactionID)
                + ",\"Payload\":" + Quote(payload) + "}";
        }

        /// <summary>
        /// The text as a JSON string literal.
        /// </summary>
        static string Quote(string text)
        {
            StringBuilder quoted = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\')
                {
                    quoted.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    quoted.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                }
                else
                {
                    quoted.Append(c);
                }
            }
            return quoted.Append('"').ToString();
        }
    }
}
