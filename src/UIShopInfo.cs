/*
 * The item info window of the shop, the gallery and the visit: a banner (or the episode label, or
 * the accessory picture), the title and text, the price and category marks, the sub texts, and a
 * buy, play or supplement button; the corner button's back runs the back action. It shows either
 * an item for sale (OpenShop, OpenShopNoCheckTier) or something the player owns and can play (a
 * visit record after SetupVisit and Open, an owned phone call after SetupTelephone). OpenShop first
 * fetches the item's store data (dia_3000 while waiting; a failure or the 10 s timeout gives
 * dia_0004 and the failure action). Buying goes through Purchaser: on success the buy action runs,
 * on failure dia_0004 is shown and the window is set up again, still unbought.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopInfo : Singleton<UIShopInfo>
{
	/// <summary>
	/// Binds the shared generic state machine to this window's State enum.
	/// </summary>
	[Serializable]
	private class StateMachine : global::StateMachine<State>
	{
	}

	/// <summary>
	/// OpenShopWindow enters CheckTier, which moves on to Info once the store data arrives, or back
	/// to Init through Close on failure. OpenWindow goes straight to Info. Close returns to Init
	/// from any state.
	/// </summary>
	private enum State
	{
		/// <summary>閉じている</summary>
		Init,
		/// <summary>ストアの商品情報を待つ</summary>
		CheckTier,
		/// <summary>表示中</summary>
		Info,
	}

	/// <summary>
	/// Advanced only from Update, so CheckTier's polling stops whenever the object is inactive.
	/// </summary>
	private StateMachine _StateMachine = new StateMachine();

	// コンポーネント
	private GameObject _Window;
	private Text _TitleText;
	private Text _InfoText;
	private UIShopInfoBanner _Banner;
	private UIShopInfoEpsode _Episode;
	private UIShopInfoAccessory _Accessory;
	private UIShopInfoCategoryIcon _CategoryIcon;
	private UIShopInfoSubText _SubText;
	private GameObject _BuyRibbon;
	private UIButton _BuyButton;
	private UIButton _PlayButton;
	private UIButton _SupplementButton;

	/// <summary>
	/// 購入する商品
	/// </summary>
	private ShopItemMan.Data _Data;

	/// <summary>
	/// Info に入るたびに窓の中身を作る
	/// </summary>
	private Action _SetupWindow;

	/// <summary>
	/// Runs after a successful purchase. The OpenWindow paths pass null here, but their windows
	/// hide the buy button.
	/// </summary>
	private Action _BuyEvent;
	private Action _BackEvent;
	/// <summary>
	/// Set only by OpenShopWindow. CheckTier copies it into a local before building the dialog, so
	/// a later open that replaces this field does not change what the dialog button runs.
	/// </summary>
	private Action _FailuerEvent;
	/// <summary>
	/// 購入の窓から来訪を見に行く(セット販売の電話)
	/// </summary>
	private Action _ToShopEvent;
	/// <summary>
	/// Taken from OpenShop's argument, cleared by OpenWindow, and consumed the first time Info
	/// begins.
	/// </summary>
	private bool _IsPlaySe;

	// SetupVisit の来訪記録
	private VisitTableMan.VisitTableData _VisitData;
	private Action _ReplayEvent;
	private Action<ShopItemMan.Data> _SupplementEvent;

	/// <summary>
	/// Reset each time CheckTier begins and advanced in its update. Running out counts as a failed
	/// fetch.
	/// </summary>
	private GameTimer _FailuerTimer = new GameTimer(10f, false);

	private void Awake()
	{
		_Window = GetDeepChildObject("Window");
		_TitleText = GetDeepChildComponent<Text>("Window/Title");
		_InfoText = GetDeepChildComponent<Text>("Window/Info");
		_Banner = GetDeepChildComponent<UIShopInfoBanner>("Window/Banner");
		_Episode = GetDeepChildComponent<UIShopInfoEpsode>("Window/Episode");
		_Accessory = GetDeepChildComponent<UIShopInfoAccessory>("Window/Accessory");
		_CategoryIcon = GetDeepChildComponent<UIShopInfoCategoryIcon>("Window/CategoryIcon");
		_SubText = GetDeepChildComponent<UIShopInfoSubText>("Window/SubText");
		_BuyRibbon = GetDeepChildObject("Window/BuyRibbon");
		_BuyButton = GetDeepChildComponent<UIButton>("Window/Button/BuyButton");
		_PlayButton = GetDeepChildComponent<UIButton>("Window/Button/PlayButton");
		_SupplementButton = GetDeepChildComponent<UIButton>("Window/Button/SupplementButton");

		// Must come before Close, because Close sets the Init state, which only exists once
		// SetupState has registered it.
		SetupState();
		// Closing here, while the object is still active, also caches Ins.
		Close();
	}

	private void Update()
	{
		// Runs the update handler of the current state; only CheckTier's does any work.
		_StateMachine.UpdateState();
	}

	#region 開く・閉じる

	/// <summary>
	/// SetupVisit の来訪記録を表示する
	/// </summary>
	public static void Open(Action back)
	{
		// Buy is null because the visit window never shows the buy button; SetupVisit must have
		// stored the record first.
		Ins.OpenWindow(Ins.SetupVisitWindow, null, back);
	}

	/// <summary>
	/// 商品情報を取得してから購入の窓を開く。取得できなければ failuer
	/// </summary>
	public static void OpenShop(ShopItemMan.Data data, Action buy, Action back, Action failuer, bool isPlaySe = true)
	{
		// Clears any set-sale link left over from SetupTelephoneVisitSet, so a plain shop item
		// shows no link to the visit.
		Ins._ToShopEvent = null;
		Ins.OpenShopWindow(data, buy, back, failuer, isPlaySe);
	}

	/// <summary>
	/// 商品情報を取得済みのときに購入の窓を開く
	/// </summary>
	public static void OpenShopNoCheckTier(ShopItemMan.Data data, Action buy, Action back)
	{
		// Goes straight to Info without fetching, so the price shown is whatever Purchaser already
		// holds for this product. The failure action is left as it was.
		Ins._Data = data;
		Ins._ToShopEvent = null;
		Ins.OpenWindow(Ins.SetupBuyWindow, buy, back);
	}

	public static void Close()
	{
		// Also the way out of CheckTier after a failed fetch. The dialog stays up while the window
		// hides.
		Ins._StateMachine.SetState(State.Init, true, true);
		Ins.gameObject.SetActive(false);
	}

	private void OpenShopWindow(ShopItemMan.Data data, Action buy, Action back, Action failuer, bool isPlaySe)
	{
		_Data = data;
		_SetupWindow = SetupBuyWindow;
		_BuyEvent = buy;
		_BackEvent = back;
		_FailuerEvent = failuer;
		_IsPlaySe = isPlaySe;
		gameObject.SetActive(true);
		// CheckTier's begin hides the window, starts the fetch and shows the waiting dialog.
		_StateMachine.SetState(State.CheckTier, true, true);
	}

	private void OpenWindow(Action setupWindow, Action buy, Action back)
	{
		_SetupWindow = setupWindow;
		_BuyEvent = buy;
		_BackEvent = back;
		// Windows opened this way never play the opening sound.
		_IsPlaySe = false;
		gameObject.SetActive(true);
		_StateMachine.SetState(State.Info, true, true);
	}

	#endregion

	#region ギャラリー

	/// <summary>
	/// 来訪記録を設定する。表示は Open、未購入の商品は OpenShop で開く
	/// </summary>
	public void SetupVisit(VisitTableMan.VisitTableData data, Action replay, Action<ShopItemMan.Data> supplement)
	{
		// Only stores the record and callbacks. SetupVisitWindow reads them when Open later enters
		// Info.
		_VisitData = data;
		_ReplayEvent = replay;
		_SupplementEvent = supplement;
	}

	/// <summary>
	/// 電話の窓を開く。持っていれば通話、なければ購入
	/// </summary>
	public void SetupTelephone(string id, Action push, Action buy, Action back)
	{
		// Refreshes the owned flags before HaveList is read, so a call bought just before counts
		// as owned.
		Singleton<TelephoneTableMan>.Ins.CheckAndSetHave();
		var shopData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(id);
		if (Singleton<TelephoneTableMan>.Ins.HaveList[id])
		{
			_Data = shopData;
			// Owned call: the shop record gives the title and text, and there is no buy action.
			OpenWindow(() => SetupTelephoneWindow(push), null, back);
			return;
		}
		_ToShopEvent = null;
		// Back doubles as the failure action, so a failed fetch returns the same way as the back
		// button, without the opening sound.
		OpenShopWindow(shopData, buy, back, back, false);
	}

	/// <summary>
	/// 来訪とセット販売の電話の窓を開く。来訪を買っていれば通話、なければ来訪の購入と来訪を見に行くボタン
	/// </summary>
	public void SetupTelephoneVisitSet(TelephoneTableMan.TelephoneTableData data, Action push, Action buy, Action back, Action displayVisit)
	{
		var setSaleData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.SetSaleVisitID);
		// Ownership is decided by the set-sale visit, not by the call itself.
		if (Singleton<ShopItemMan>.Ins.IsBuy(setSaleData))
		{
			// Once the visit is owned, the window shows the call's own record; the buy path below
			// shows the visit's record instead.
			_Data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.ID);
			OpenWindow(() => SetupTelephoneWindow(push), null, back);
			return;
		}
		// A non-null action turns on the sub text's link to the visit in SetupBuyWindow.
		_ToShopEvent = displayVisit;
		OpenShopWindow(setSaleData, buy, back, back, false);
	}

	#endregion

	#region ステート

	private void SetupState()
	{
		_StateMachine.SetStateMachineName(this);
		SetupStateInit();
		SetupStateCheckTier();
		SetupStateInfo();
	}

	private void SetupStateInit()
	{
		Action act = () => { };
		// Init does nothing on entry, update or exit; the window is already hidden by Close.
		_StateMachine.Add(State.Init, act, act, act);
	}

	private void SetupStateCheckTier()
	{
		Action begin = () =>
		{
			// Hidden while waiting, so the previous item's content never shows under the loading
			// dialog.
			_Window.SetActive(false);
			Singleton<Purchase.Purchaser>.Ins.StartTierDownload(new List<string> { _Data.ProductID });
			Singleton<DialogSystem>.Ins.CreateDialog("dia_3000");
			Singleton<DialogSystem>.Ins.OpenLoadingDialog(false);
			_FailuerTimer.ResetTime();
		};
		Action update = () =>
		{
			_FailuerTimer.Update(1f);
			// Success is checked first, so if the fetch has both ended and failed in the same
			// frame, the window still opens.
			if (Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd())
			{
				_StateMachine.SetState(State.Info, true, true);
			}
			else if (Singleton<Purchase.Purchaser>.Ins.IsTireFailuer() || _FailuerTimer.IsTimeUp())
			{
				var failuer = _FailuerEvent;
				DialogSystem.ButtonEvents buttonEvents = new DialogSystem.ButtonEvents();
				buttonEvents.button0event = () => { failuer.Call(); };
				Singleton<DialogSystem>.Ins.CreateDialog("dia_0004", buttonEvents);
				Close();
			}
		};
		Action end = () =>
		{
			// Runs on any exit from CheckTier, whether to Info or through Close, so the loading
			// dialog never outlives the wait.
			Singleton<DialogSystem>.Ins.CloseLoadingDialog();
		};
		_StateMachine.Add(State.CheckTier, begin, update, end);
	}

	private void SetupStateInfo()
	{
		Action begin = () =>
		{
			_Window.SetActive(true);
			// Rebuilds the content on every entry, including ReloadState after a failed purchase,
			// so the buttons always match the current ownership.
			_SetupWindow();
			// The corner button's back plays the cancel sound, then runs the back action given at
			// open.
			Singleton<CornerButton>.Ins.SetAction(() =>
			{
				SoundMan.RequestSE(SoundDefine.SEList.UI_CANCEL);
				_BackEvent.Call();
			});
			// Only on opening, not when the window is set up again after a failed purchase.
			if (_IsPlaySe)
			{
				_IsPlaySe = false;
				SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			}
		};
		Action act = () => { };
		_StateMachine.Add(State.Info, begin, act, act);
	}

	#endregion

	#region 窓の中身

	/// <summary>
	/// 購入の窓。買っていなければ価格と購入ボタン、買っていれば購入済みの印
	/// </summary>
	private void SetupBuyWindow()
	{
		// Ownership decides every branch below: an owned item gets the bought ribbon, and an
		// unowned one gets the price and the buy button.
		var isBuy = Singleton<ShopItemMan>.Ins.IsBuyConsiderFullpack(_Data);
		SetupContent(_Data.Content, TextReplace.ReplaceStr(_Data.ContentName), _Data.ContentInfo);
		if (_Data.Content == UIDef.ContentType.Accessory)
		{
			_Accessory.Open();
			_Accessory.SetupImage(_Data.EtcID);
		}

		// Owned items show no price. The price-down mark shows only on an unowned item that
		// IsPriceDown reports.
		var price = isBuy ? string.Empty : Singleton<Purchase.Purchaser>.Ins.GetPrice(_Data.ProductID);
		_CategoryIcon.SetupCategory(price, UIDef.ToIconType(_Data.VisitType), !isBuy && Singleton<ShopItemMan>.Ins.IsPriceDown(_Data));
		_BuyRibbon.SetActive(isBuy);

		_SubText.SetupSubText(ToSubTextType(_Data.Content), _Data.ID);
		_SubText.SetupExtend(false, false);
		_SubText.SetupToShop(_ToShopEvent != null, _ToShopEvent);
		_SubText.SetupItemDetail(false, string.Empty, string.Empty);

		_BuyButton.gameObject.SetActive(!isBuy);
		// The button still shows for an unowned item whose product Purchaser does not know, but it
		// cannot be pressed.
		_BuyButton.SetInteractive(Singleton<Purchase.Purchaser>.Ins.IsExistProductID(_Data.ProductID));
		_BuyButton.SetupAction(Buy);
		_PlayButton.gameObject.SetActive(false);
		_SupplementButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// 来訪記録の窓。再生ボタンと、延長を買っていなければ補充ボタン
	/// </summary>
	private void SetupVisitWindow()
	{
		var shopData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(_VisitData.ID);
		// A visit with no shop record shows empty text, and isExtension below is false for it.
		var info = shopData == null ? string.Empty : shopData.ContentInfo;
		SetupContent(UIDef.ToContentType(_VisitData.Type), _VisitData.Name, info);

		_CategoryIcon.SetupCategory(string.Empty, UIDef.ToIconType(UIDef.ToVisitType(_VisitData.Trend)), false);
		_BuyRibbon.SetActive(false);

		// 延長は来訪のままでも再生でき、買うと延長した来訪になる
		var isExtension = shopData != null && shopData.Content == UIDef.ContentType.ExtraVisitation;
		// Example: an extension visit not yet bought shows the extend sub text and the supplement
		// button; once bought, the second SetupExtend flag is true and the supplement button
		// hides.
		var isBuyExtension = isExtension && Singleton<ShopItemMan>.Ins.IsBuy(shopData);
		_SubText.SetupSubText(UIShopInfoSubText.Type.VISIT_PLAY);
		_SubText.SetupExtend(isExtension && !isBuyExtension, isBuyExtension);
		_SubText.SetupToShop(false);
		_SubText.SetupItemDetail(false, string.Empty, string.Empty);

		_BuyButton.gameObject.SetActive(false);
		_PlayButton.gameObject.SetActive(true);
		_PlayButton.SetupAction(_ReplayEvent);
		_SupplementButton.gameObject.SetActive(isExtension && !isBuyExtension);
		// Passes the visit's shop record, so the supplement action knows which extension to sell.
		_SupplementButton.SetupAction(() => { _SupplementEvent(shopData); });
	}

	/// <summary>
	/// 持っている電話の窓。通話ボタン
	/// </summary>
	private void SetupTelephoneWindow(Action push)
	{
		// The content type is fixed to TelephoneEvent, whatever _Data.Content holds, so the banner
		// is always the call's.
		SetupContent(UIDef.ContentType.TelephoneEvent, TextReplace.ReplaceStr(_Data.ContentName), _Data.ContentInfo);

		_CategoryIcon.SetupCategory(string.Empty, UIShopInfoCategoryIcon.Type.NONE, false);
		_BuyRibbon.SetActive(false);

		_SubText.SetupSubText(UIShopInfoSubText.Type.TELEPHONE_PLAY, _Data.ID);
		_SubText.SetupExtend(false, false);
		_SubText.SetupToShop(false);
		_SubText.SetupItemDetail(false, string.Empty, string.Empty);

		_BuyButton.gameObject.SetActive(false);
		_PlayButton.gameObject.SetActive(true);
		_PlayButton.SetupAction(push);
		_SupplementButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// エピソードはキャラクターのエピソード表記、ほかはバナー
	/// </summary>
	private void SetupContent(UIDef.ContentType content, string title, string info)
	{
		_TitleText.text = title;
		_InfoText.text = info;
		_Accessory.Close();
		// Episodes show the current character's episode label in place of the banner. Accessories
		// add their picture after this call, in SetupBuyWindow.
		if (content == UIDef.ContentType.Episode)
		{
			_Banner.Close();
			_Episode.Open();
			_Episode.SetupEpsode(UIMan.CurrentChara);
		}
		else
		{
			_Episode.Close();
			_Banner.Open();
			_Banner.SetupBanner(UIMan.CurrentChara, content);
		}
	}

	/// <summary>
	/// MemorialVisitation and SpecialVisitation both map to VISIT_BUY; any content not listed gets
	/// NONE.
	/// </summary>
	private static UIShopInfoSubText.Type ToSubTextType(UIDef.ContentType content)
	{
		switch (content)
		{
		case UIDef.ContentType.TelephoneEvent:
			return UIShopInfoSubText.Type.TELEPHONE_BUY;
		case UIDef.ContentType.ExtraVisitation:
			return UIShopInfoSubText.Type.VITIT_BUY_EXTENSION;
		case UIDef.ContentType.MemorialVisitation:
		case UIDef.ContentType.SpecialVisitation:
			return UIShopInfoSubText.Type.VISIT_BUY;
		default:
			return UIShopInfoSubText.Type.NONE;
		}
	}

	#endregion

	#region 購入

	private void Buy()
	{
		SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
		// Both purchase callbacks close this loading dialog.
		Singleton<DialogSystem>.Ins.OpenLoadingDialog(false);
		Singleton<Purchase.Purchaser>.Ins.BuyProductID(_Data.ProductID, OnBuySucceeded, OnBuyFailed);
	}

	private void OnBuySucceeded()
	{
		Singleton<DialogSystem>.Ins.CloseLoadingDialog();
		// 購入したコンテンツを取りに行く
		Singleton<Purchase.Purchaser>.Ins.BeginAllDownLoad();
		// Ownership is refreshed before the buy action runs, so that action already sees the item
		// as bought.
		Singleton<ShopItemMan>.Ins.CheckAndSetHave();
		_BuyEvent.Call();
	}

	/// <summary>
	/// 買えなかった。窓を作り直すと未購入のまま
	/// </summary>
	private void OnBuyFailed()
	{
		Singleton<DialogSystem>.Ins.CloseLoadingDialog();
		Singleton<DialogSystem>.Ins.CreateDialog("dia_0004");
		// Rebuilds only if the window is still showing; if it was closed meanwhile, only the
		// dialog appears.
		if (_StateMachine.CurrentState == State.Info)
		{
			// Reruns Info's begin, and so SetupBuyWindow, with the item still unbought. _IsPlaySe
			// is already false, so no sound plays again.
			_StateMachine.ReloadState();
		}
	}

	#endregion
}
