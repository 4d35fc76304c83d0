// Stand-in for the app store behind Unity IAP (not Unity's code, nor a store's): a billing stand-in.
// It lists every product the game asks for, at the one price tier of its catalog; it answers every
// purchase unpaid (the listener's purchase-failed path); a restore gives back only the products that a
// test marked bought through MarkBought, and nothing else marks them. Each reply comes on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public sealed class FakeStore : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        /// <summary>The catalog's price for every product, in yen.</summary>
        const int ListPrice = 480;

        static readonly List<string> Bought = new List<string>();

        readonly IStoreListener _Listener;
        readonly ProductCollection _Products = new ProductCollection();

        /// <summary>For tests only: the player's store account owns this product (by store ID) from now on.</summary>
        public static void MarkBought(string productId) { if (!Bought.Contains(productId)) Bought.Add(productId); }

        internal static void Reset() { Bought.Clear(); }

        internal FakeStore(IStoreListener listener)
        {
            _Listener = listener;
            Host.Later(() => _Listener.OnInitialized(this, this));
        }

        Product List(string id)
        {
            var product = _Products.WithID(id);
            if (product == null)
            {
                product = new Product(new ProductDefinition(id, ProductType.NonConsumable), new ProductMetadata("¥" + ListPrice.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture)), true);
                _Products._Products[id] = product;
            }
            return product;
        }

        ProductCollection IStoreController.products { get { return _Products; } }

        void IStoreController.FetchAdditionalProducts(HashSet<ProductDefinition> products, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            Host.Later(() =>
            {
                foreach (var d in products) List(d.id);
                successCallback();
            });
        }

        void IStoreController.InitiatePurchase(string productId)
        {
            Host.Later(() =>
            {
                var product = _Products.WithID(productId);
                if (product == null) _Listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.NonConsumable), new ProductMetadata(string.Empty), false), PurchaseFailureReason.ProductUnavailable);
                else _Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        T IExtensionProvider.GetExtension<T>() { return this is T extension ? extension : default(T); }

        void IGooglePlayStoreExtensions.RestoreTransactions(Action<bool> callback)
        {
            Host.Later(() =>
            {
                foreach (var id in Bought.ToArray()) _Listener.ProcessPurchase(new PurchaseEventArgs(List(id)));
                callback(true);
            });
        }
    }
}
