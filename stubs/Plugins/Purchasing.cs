// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: it initialises with the
// products that the game adds, and every purchase answers unpaid (OnPurchaseFailed). Only a test's
// own call, UnityPurchasing.CompletePurchase, completes one, with a receipt of the test's choosing.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        /// <summary>
        /// Always true here; in Unity IAP the store decides whether a product can be bought.
        /// </summary>
        public bool availableToPurchase = true;
        public string transactionID;
        public string receipt;
    }

    public class ProductCollection
    {
        public List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();

        /// <summary>
        /// The module is ignored; in Unity IAP it picks the store that the configuration is built
        /// for.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        static Store store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            store = new Store { listener = listener, products = builder.products };
            // OnInitialized runs before Initialize returns, whereas Unity IAP calls it later, once
            // the store has answered.
            listener.OnInitialized(store, store);
        }

        // Test only: the store completes a purchase of that product with the given receipt.
        public static PurchaseProcessingResult CompletePurchase(string productId, string transactionID, string receipt)
        {
            Product product = store.products.WithID(productId);
            product.transactionID = transactionID;
            product.receipt = receipt;
            return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
