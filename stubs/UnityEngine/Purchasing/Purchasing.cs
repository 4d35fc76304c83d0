// Stand-in for Unity IAP (UnityEngine.Purchasing), not Unity's code: the types through which the game
// initializes the store, fetches products, buys and restores. The store behind them is FakeStore.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    /// <summary>
    /// Unity IAP's enum has more reasons, UserCancelled among them. This stub keeps only the two
    /// that FakeStore reports.
    /// </summary>
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public override bool Equals(object obj) { return obj is ProductDefinition d && d.id == id; }
        public override int GetHashCode() { return id.GetHashCode(); }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        internal ProductMetadata(string priceString) { localizedPriceString = priceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata, bool available)
        {
            this.definition = definition; this.metadata = metadata; availableToPurchase = available;
        }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> _Products = new Dictionary<string, Product>();

        /// <summary>The product with this store ID, or null.</summary>
        public Product WithID(string id) { return _Products.TryGetValue(id, out var p) ? p : null; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule _Instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return _Instance; }
    }

    /// <summary>The products to declare at initialization (the game declares them later, by fetching).</summary>
    public class ConfigurationBuilder
    {
        /// <summary>
        /// This stub ignores the modules it is given and returns a new, empty builder, which has no
        /// AddProduct. In Unity IAP the builder is bound to the module and carries the declared
        /// products into initialization.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void FetchAdditionalProducts(HashSet<ProductDefinition> products, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Connects to the store; the listener hears of it on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) { new FakeStore(listener); }
    }
}
