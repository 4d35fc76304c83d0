/*
 * Connects to the store at Start, and later the listener callbacks fill in the controller and set
 * the initialized flag. Callers then poll flags: StartTierDownload and RestoreAndroid reset the
 * end and failure flags, and the store callbacks set them. Each purchase is tracked through
 * _BuyingID and its two callbacks. ProcessPurchase records every purchased or restored product in
 * InPurchaseData and answers the pending buyer only when the store IDs match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using NativePlugin;

namespace Purchase
{
	/// <summary>
	/// 課金処理(Unity IAP)。
	/// Start でストアに接続し、商品情報(価格など)は StartTierDownload で商品IDを指定して取得する。
	/// 取得できた商品はセーブデータ(InPurchaseData)にローカルの購入可能リストとして残す。
	/// 購入・復元された商品は InPurchaseData に購入済みとして記録する。
	/// 商品IDは ShopItemMan の ProductID、ストア上のIDは "[パッケージ名].[ProductID]"
	/// </summary>
	public class Purchaser : Singleton<Purchaser>, IStoreListener
	{
		/// <summary>
		/// ストアから取得した商品
		/// </summary>
		public class ProductData
		{
			/// <summary>
			/// ストア上の商品ID
			/// </summary>
			public string ProductID;
		}

		/// <summary>
		/// 販売しない商品の ProductID
		/// </summary>
		private const string _NotForSale = "none";

		private IStoreController _Controller;
		private IExtensionProvider _Extensions;

		/// <summary>
		/// ストアへの接続が終わったか(成否は問わない)
		/// </summary>
		private bool _IsInitialized;

		/// <summary>
		/// After a failed fetch only the failure flag is set and the end flag stays false, so a
		/// caller waiting for the end must also check the failure flag.
		/// </summary>
		private bool _IsTierDownloadEnd;
		private bool _IsTierFailuer;
		private List<ProductData> _CurrentProductList = new List<ProductData>();

		/// <summary>
		/// 購入中の商品ID(ストア上)と結果の通知先
		/// </summary>
		private string _BuyingID;
		/// <summary>
		/// While _BuyingID is non-null a purchase is in flight and BuyProductID refuses any other;
		/// ClearBuying resets all three fields together.
		/// </summary>
		private Action _OnBuySucceeded;
		private Action _OnBuyFailed;

		/// <summary>
		/// 直前の StartTierDownload で取得できた商品
		/// </summary>
		public List<ProductData> CurrentProductList { get { return _CurrentProductList; } }

		/// <summary>
		/// 購入したコンテンツのダウンロードを始められるか
		/// </summary>
		public bool IsStartDownLoad { get { return IsNetworkAndEndInitialized(); } }

		/// <summary>
		/// 購入したコンテンツをダウンロード中か
		/// </summary>
		public bool IsAllDownloading { get { return HostingDownloader.IsDownloadingContents; } }

		void Start()
		{
			// Initialization is asynchronous, and either OnInitialized or OnInitializeFailed sets
			// _IsInitialized later.
			UnityPurchasing.Initialize(this, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()));
		}

		/// <summary>
		/// ストアへの接続が終わったか(失敗を含む)
		/// </summary>
		public bool IsInitialized()
		{
			return _IsInitialized;
		}

		/// <summary>
		/// ストアに接続できているか
		/// </summary>
		public bool IsNetworkAndEndInitialized()
		{
			return _IsInitialized && _Controller != null;
		}

		/// <summary>
		/// 商品情報(価格)を取得する。終わると IsTierDownloadEnd、失敗すると IsTireFailuer が立つ。
		/// ストアに接続できていなければ、その場で endEvent を呼ぶ(ショップの DialogAndroid)
		/// </summary>
		public void StartTierDownload(List<string> productIDs, Action endEvent = null)
		{
			_IsTierDownloadEnd = false;
			_IsTierFailuer = false;
			// Cleared before the connection check, so a call that fails leaves CurrentProductList
			// empty.
			_CurrentProductList.Clear();

			if (!IsNetworkAndEndInitialized())
			{
				_IsTierFailuer = true;
				if (endEvent != null) { endEvent(); }
				return;
			}

			// Products marked "none" are left out, and duplicates are fetched once; every product
			// is defined as NonConsumable under its store ID.
			var ids = productIDs.Where(id => id != _NotForSale).Distinct().ToList();
			var definitions = new HashSet<ProductDefinition>(ids.Select(id => new ProductDefinition(ToStoreID(id), ProductType.NonConsumable)));
			_Controller.FetchAdditionalProducts(definitions,
				() => OnTierDownloaded(ids),
				(reason) =>
				{
					Debug.LogError("Purchaser : Tier download failed. " + reason);
					_IsTierFailuer = true;
				});
		}

		private void OnTierDownloaded(List<string> productIDs)
		{
			var save = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
			foreach (var id in productIDs)
			{
				// An ID the store does not know is stored as false in the local list, so
				// IsExistProductIDFromLocal also reports it missing later without a connection.
				var product = _Controller.products.WithID(ToStoreID(id));
				bool available = product != null && product.availableToPurchase;
				if (available)
				{
					_CurrentProductList.Add(new ProductData { ProductID = product.definition.id });
				}
				save.LoacalAvailableToPurchase[id] = available;
			}
			SaveDataManager.I.SetSaveData<Save.InPurchaseData>(save);
			SaveDataManager.I.Save<Save.InPurchaseData>();

			_IsTierDownloadEnd = true;
		}

		/// <summary>
		/// 商品情報の取得(または復元)が終わったか
		/// </summary>
		public bool IsTierDownloadEnd()
		{
			return _IsTierDownloadEnd;
		}

		/// <summary>
		/// 商品情報の取得(または復元)に失敗したか
		/// </summary>
		public bool IsTireFailuer()
		{
			return _IsTierFailuer;
		}

		/// <summary>
		/// ストアで購入できる商品か(取得済みの商品情報から)
		/// </summary>
		public bool IsExistProductID(string productID)
		{
			if (_Controller == null) { return false; }
			var product = _Controller.products.WithID(ToStoreID(productID));
			return product != null && product.availableToPurchase;
		}

		/// <summary>
		/// ローカルに残した購入可能リストにある商品か
		/// </summary>
		public bool IsExistProductIDFromLocal(string productID)
		{
			var list = SaveDataManager.I.GetSaveData<Save.InPurchaseData>().LoacalAvailableToPurchase;
			return list.ContainsKey(productID) && list[productID];
		}

		/// <summary>
		/// ストアの表示価格。商品情報が無ければ空文字
		/// </summary>
		public string GetPrice(string productID)
		{
			var product = _Controller == null ? null : _Controller.products.WithID(ToStoreID(productID));
			return product == null ? string.Empty : product.metadata.localizedPriceString;
		}

		/// <summary>
		/// 購入する。結果は onSucceeded か onFailed で返す
		/// </summary>
		public void BuyProductID(string productID, Action onSucceeded, Action onFailed)
		{
			// Fails at once, calling onFailed synchronously, when the product is not purchasable
			// or another purchase is still pending.
			if (!IsExistProductID(productID) || _BuyingID != null)
			{
				if (onFailed != null) { onFailed(); }
				return;
			}
			_BuyingID = ToStoreID(productID);
			_OnBuySucceeded = onSucceeded;
			_OnBuyFailed = onFailed;
			// The result comes later, through ProcessPurchase or OnPurchaseFailed, which match it
			// against _BuyingID.
			_Controller.InitiatePurchase(_BuyingID);
		}

		/// <summary>
		/// 購入の復元(Android)。終わると IsTierDownloadEnd、失敗すると IsTireFailuer が立つ
		/// </summary>
		public void RestoreAndroid()
		{
			_IsTierDownloadEnd = false;
			_IsTierFailuer = false;

			if (!IsNetworkAndEndInitialized())
			{
				_IsTierFailuer = true;
				return;
			}

			// Restored products also arrive through ProcessPurchase and are recorded there; this
			// callback only sets the two flags from the overall result.
			_Extensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions((result) =>
			{
				_IsTierDownloadEnd = result;
				_IsTierFailuer = !result;
			});
		}

		/// <summary>
		/// 購入したコンテンツのダウンロードを始める
		/// </summary>
		public void BeginAllDownLoad()
		{
			var save = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
			// Turns each bought save entry's ID into its ProductID, and Download removes
			// duplicates when shop items share a product.
			HostingDownloader.Download(save.InPurchaseList.Where(s => s.IsBuy).Select(s => Singleton<ShopItemMan>.Ins.GetProductID(s.ID)));
		}

		private static string ToStoreID(string productID)
		{
			// Example: identifier "a.b.app" and product "item01" give "a.b.app.item01".
			return Application.identifier + "." + productID;
		}

		#region IStoreListener

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_Controller = controller;
			_Extensions = extensions;
			_IsInitialized = true;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogError("Purchaser : Initialize failed. " + error);
			// Set even on failure so waiting callers can move on; _Controller stays null, so
			// IsNetworkAndEndInitialized stays false.
			_IsInitialized = true;
		}

		/// <summary>
		/// 購入・復元された商品を購入済みとして記録する
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			string storeID = e.purchasedProduct.definition.id;
			// Keeps the text after the last dot: "a.b.app.item01" gives "item01".
			string productID = storeID.Split('.').Last();

			var save = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
			// Every shop entry with this ProductID is marked bought; restored products that match
			// no pending purchase are recorded without any callback.
			foreach (var data in Singleton<ShopItemMan>.Ins.AllDataList.FindAll(d => d.ProductID == productID))
			{
				save.SetIsBuy(data.ID);
			}
			SaveDataManager.I.SetSaveData<Save.InPurchaseData>(save);
			SaveDataManager.I.Save<Save.InPurchaseData>();

			if (storeID == _BuyingID)
			{
				// The callback is taken before ClearBuying, so it can start another purchase
				// without being refused.
				var onSucceeded = _OnBuySucceeded;
				ClearBuying();
				if (onSucceeded != null) { onSucceeded(); }
			}
			// Complete tells Unity IAP the purchase has been handled, since it is already saved
			// above.
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.Log("Purchaser : Purchase failed. " + product.definition.id + " " + reason);
			// Failures of a product other than the pending one are only logged.
			if (product.definition.id != _BuyingID) { return; }

			var onFailed = _OnBuyFailed;
			ClearBuying();
			if (onFailed != null) { onFailed(); }
		}

		private void ClearBuying()
		{
			_BuyingID = null;
			_OnBuySucceeded = null;
			_OnBuyFailed = null;
		}

		#endregion
	}
}
