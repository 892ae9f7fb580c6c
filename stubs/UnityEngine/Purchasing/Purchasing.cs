// Stand-in for the in-app purchasing package (UnityEngine.Purchasing): a store that answers unpaid; not the real thing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }

    public abstract class AbstractPurchasingModule : IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public sealed class StandardPurchasingModule : AbstractPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        /// <summary>
        /// The modules passed in are ignored and every configuration ends up with the StandInStore,
        /// while Unity IAP uses these modules to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!definitions.Any(d => d.id == id))
                definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once: every configured product is on sale at a stand-in price.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Both listener calls happen before Initialize returns, while Unity IAP answers later,
            // after the store has sent back its products.
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var products = builder.definitions.Select(d => new Product(d, new ProductMetadata
            {
                localizedPrice = 2.99m, localizedPriceString = "$2.99", localizedTitle = d.id, localizedDescription = string.Empty, isoCurrencyCode = "USD"
            }));
            var store = new StandInStore(listener, new ProductCollection(products.ToArray()));
            listener.OnInitialized(store, store);
        }
    }

    // Only a test calls this: the next purchase, whichever product, answers paid (ProcessPurchase
    // with a receipt) instead of failing. Off by default and again after that one purchase.
    public static class StoreTestHook
    {
        internal static bool nextPurchasePaid;

        public static void AnswerNextPurchasePaid() { nextPurchasePaid = true; }
    }

    // The store, its extensions and the Apple extension in one: purchases fail as declined and a
    // restore succeeds with nothing restored.
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
                return;
            // The answer, declined or paid, reaches the listener before InitiatePurchase returns,
            // while Unity IAP answers later, once the store has replied.
            bool paid = StoreTestHook.nextPurchasePaid;
            StoreTestHook.nextPurchasePaid = false;
            if (!paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"test answer\"}";
            // The PurchaseProcessingResult returned here is ignored, so Pending changes nothing,
            // while Unity IAP keeps such a purchase pending until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // The callback runs before RestoreTransactions returns, while Unity IAP calls it only
            // once the store has answered.
            callback(true);
        }
    }
}
