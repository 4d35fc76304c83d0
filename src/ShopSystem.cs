/*
 * Runs the shop screen as a state machine: each state registers begin, stay and end handlers, and
 * Update ticks the current state every frame. Picking a category on the top panel stores the
 * target list state in _NextState and enters CheckTier. CheckTier asks the purchaser to download
 * store data for that category's product IDs, then waits for success, failure or a timeout. Each
 * list state builds banners from ShopItemMan's item data, filtered by store availability, scenario
 * progress and ownership. A tap stores the item in _TmpData and enters the matching info state,
 * whose back and close actions return to _BackListState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopSystem : BaseSystem
{
	/// <summary>
	/// Found in Init before SetupTopAction runs, because the button wiring there dereferences it.
	/// </summary>
	private UIShopTop _Top;

	/// <summary>
	/// Accessories use this scene-local list, while episodes, visits and phone events share the
	/// UIShopItemList singleton.
	/// </summary>
	private UIItemList _AccessoriesList;

	/// <summary>
	/// Item the player last tapped. It is always assigned before an info state is entered, and
	/// OpenShopWindow and the VisitationInfo header read it.
	/// </summary>
	private ShopItemMan.Data _TmpData;

	/// <summary>
	/// List state chosen on the top panel. CheckTier switches to it on success, and so does the
	/// second button of the dialog raised from DialogAndroid.
	/// </summary>
	private ShopSystem.State _NextState;

	/// <summary>
	/// Written by every list state's begin handler, so closing or backing out of an info window
	/// returns to the list it was opened from.
	/// </summary>
	private ShopSystem.State _BackListState;

	private ShopSystem.State _BackInfoState;

	/// <summary>
	/// Selected visitation tab. Its integer value is passed to SelectButton, so the enum order must
	/// match the order the three tabs are created in OpenAndSetupHeader.
	/// </summary>
	private ShopSystem.Category _Category;

	private ShopSystem.StateMachine _StateMachine = new ShopSystem.StateMachine();

	/// <summary>
	/// Makes Init run once even though both Awake and Activate call it.
	/// </summary>
	private bool _IsEndInit;

	private static readonly string EpisodeIntro = "彼とあなたで紡ぐストーリー。\nこの先のエピソードを購入できます。";

	/// <summary>
	/// ToShopIntro maps the three visitation categories to this text and the next two.
	/// </summary>
	private static readonly string ExtendIntro = "ストーリーの面会を延長できます。延長した\n面会では彼とより親密な会話が楽しめます。";

	private static readonly string MemorialIntro = "監視クエストの後日談が楽しめる面会です。\n普段の面会では見られない彼が見られるかも。";

	private static readonly string SpecialIntro = "彼との仲が深まった状態で楽しむ面会です。\n変わったシチュエーションの面会も……？";

	private static readonly string AcceIntro = "夢アプリで彼に付けるアクセサリーです。\n見た目だけでなく言葉遣いまでそれらしく！？";

	private static readonly string TelIntro = "もしも彼と電話ができたら……恋人同士の\nように彼との電話が楽しめるイベントです。";

	private void Awake()
	{
		// Unity does not run Awake on an inactive object, so Activate also calls Init; the flag
		// keeps the second call from doing anything.
		this.Init();
	}

	private void Update()
	{
		// Forwards each frame to the current state's stay handler.
		this._StateMachine.UpdateState();
	}

	private void Init()
	{
		if (this._IsEndInit)
		{
			return;
		}
		// Both components are looked up by child object name, so renaming those objects breaks
		// Init.
		this._Top = base.GetDeepChildComponent<UIShopTop>("SelectContentsUI");
		this._AccessoriesList = base.GetDeepChildComponent<UIItemList>("ItemPanelUI");
		// The accessories list starts hidden and is opened only by the AccessoriesList state.
		this._AccessoriesList.Close();
		// Action wiring needs _Top, so it must come after the lookups; states come last because
		// their handlers use both lists.
		this.SetupAction();
		this.SetupState();
		this._IsEndInit = true;
	}

	public void Activate(bool active)
	{
		// Init runs before SetActive because Activate can be reached while the object is still
		// inactive and Awake has not yet run.
		this.Init();
		if (active)
		{
			base.gameObject.SetActive(true);
			UIMan.SaboHeaderTab.Open();
			// Showing the shop always restarts at the top panel, whatever state it was left in.
			this._StateMachine.SetState(ShopSystem.State.Top, true, true);
		}
		else
		{
			base.gameObject.SetActive(false);
			UIMan.SaboHeaderTab.Close();
			// The Init state's handlers are empty, so this switch only runs the current state's
			// end handler, which closes that state's UI.
			this._StateMachine.SetState(ShopSystem.State.Init, true, true);
		}
	}

	private void SetupAction()
	{
		this.SetupTopAction();
	}

	private void SetupTopAction()
	{
		// All four category buttons share one path: record the target list and load store data
		// first. No list is ever shown without passing through CheckTier.
		System.Action episodeEvent = delegate
		{
			this.SetNextAndToCheckTier(ShopSystem.State.EpisodeList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};
		System.Action visitationEvent = delegate
		{
			this.SetNextAndToCheckTier(ShopSystem.State.VisitationList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};
		System.Action accessoriesEvent = delegate
		{
			this.SetNextAndToCheckTier(ShopSystem.State.AccessoriesList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};
		System.Action telephoneEvent = delegate
		{
			this.SetNextAndToCheckTier(ShopSystem.State.TelephoneList);
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};
		this._Top.SetupButtonAction(episodeEvent, visitationEvent, accessoriesEvent, telephoneEvent);
	}

	private void SetNextAndToCheckTier(ShopSystem.State nextState)
	{
		// Must be stored before the state change, because CheckTier's begin handler reads
		// _NextState at once to choose the product IDs.
		this._NextState = nextState;
		this._StateMachine.SetState(ShopSystem.State.CheckTier, true, true);
	}

	private void SetupState()
	{
		// Every state is registered here once. A State value with no Add call below cannot be
		// entered.
		this._StateMachine.SetStateMachineName<ShopSystem>(this, string.Empty, true);
		this.SetupStateInit();
		this.SetupStateTop();
		this.SetupStateCheckTier();
		this.SetupStateDialogAndroid();
		this.SetupStateEpisodeList();
		this.SetupStateEpisodeInfo();
		this.SetupStateVisitationList();
		this.SetupStateVisitationInfo();
		this.SetupStateAccessoriesList();
		this.SetupStateAccessoriesInfo();
		this.SetupStateTelephoneList();
		this.SetupStateTelephoneInfo();
	}

	private void SetupStateInit()
	{
		ShopSystem.State key = ShopSystem.State.Init;
		System.Action begin = delegate
		{
		};
		System.Action stay = delegate
		{
		};
		System.Action end = delegate
		{
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	private void SetupStateTop()
	{
		ShopSystem.State key = ShopSystem.State.Top;
		System.Action begin = delegate
		{
			// On the top panel, both corner actions leave the shop for the main menu.
			Singleton<CornerButton>.Ins.SetAction(delegate
			{
				Singleton<SABOT_OS>.Ins.ReturnMainMenu();
			}, null, null, delegate
			{
				Singleton<SABOT_OS>.Ins.ReturnMainMenu();
			});
			UISabotStatusBar.Header.OpenTimeZoneAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_shop"));
			this._Top.Open();
		};
		System.Action stay = delegate
		{
		};
		System.Action end = delegate
		{
			this._Top.Close();
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	private void BackTop()
	{
		this._StateMachine.SetState(ShopSystem.State.Top, true, true);
	}

	private void SetupStateCheckTier()
	{
		ShopSystem.State key = ShopSystem.State.CheckTier;
		// These timers are created once and captured by the handlers, so every visit to CheckTier
		// reuses them; begin resets them so each attempt starts from zero.
		GameTimer timer = new GameTimer(0.5f, false);
		GameTimer failuerTimer = new GameTimer(10f, false);
		System.Action begin = delegate
		{
			// Called by the purchaser at once when the store is not connected. It sends the machine
			// to DialogAndroid instead of the chosen list.
			System.Action endEvent = delegate
			{
				this._StateMachine.SetState(ShopSystem.State.DialogAndroid, true, true);
			};
			System.Collections.Generic.List<string> productList = this.GetProductList(this._NextState);
			// Starts the store request for the IDs of the category in _NextState; for visits that
			// is three content types merged.
			Singleton<Purchase.Purchaser>.Ins.StartTierDownload(productList, endEvent);
			Singleton<DialogSystem>.Ins.CreateDialog("dia_3000", default(DialogSystem.ButtonEvents), string.Empty, new string[0]);
			// A loading dialog covers the screen until the end handler closes it.
			Singleton<DialogSystem>.Ins.OpenLoadingDialog(false);
			timer.ResetTime();
			failuerTimer.ResetTime();
		};
		System.Action stay = delegate
		{
			// Advances the failure timer on each frame spent waiting; once it reports time-up, the
			// attempt is abandoned.
			failuerTimer.Update(1f);
			// Success is checked first, so a download that finishes on the same frame as a
			// reported failure or timeout still opens the list.
			if (Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd())
			{
				this._StateMachine.SetState(this._NextState, true, true);
			}
			else if (Singleton<Purchase.Purchaser>.Ins.IsTireFailuer() || failuerTimer.IsTimeUp())
			{
				// On failure or timeout, the error dialog is shown and the screen falls back to
				// the top panel; the dialog's own button also returns to Top.
				this.CreateConnectFailuerDialog("商品情報が取得できませんでした");
				this._StateMachine.SetState(ShopSystem.State.Top, true, true);
			}
		};
		System.Action end = delegate
		{
			Debug.Log("StartCloseLoadingDialog");
			// Runs on every exit from CheckTier, success or failure, so the loading dialog never
			// outlives the wait.
			Singleton<DialogSystem>.Ins.CloseLoadingDialog();
			Debug.Log("EndCloseLoadingDialog");
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	/// <summary>
	/// Maps a list state to the product IDs CheckTier must load. For example, VisitationList yields
	/// ExtraVisitation IDs, then MemorialVisitation, then SpecialVisitation, in that order.
	/// </summary>
	private System.Collections.Generic.List<string> GetProductList(ShopSystem.State state)
	{
		if (state == ShopSystem.State.AccessoriesList)
		{
			return this.GetProductList(UIDef.ContentType.Accessory);
		}
		if (state == ShopSystem.State.TelephoneList)
		{
			return this.GetProductList(UIDef.ContentType.TelephoneEvent);
		}
		if (state == ShopSystem.State.EpisodeList)
		{
			return this.GetProductList(UIDef.ContentType.Episode);
		}
		if (state == ShopSystem.State.VisitationList)
		{
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			list.AddRange(this.GetProductList(UIDef.ContentType.ExtraVisitation));
			list.AddRange(this.GetProductList(UIDef.ContentType.MemorialVisitation));
			list.AddRange(this.GetProductList(UIDef.ContentType.SpecialVisitation));
			return list;
		}
		// Any other state logs an error and gets an empty list, so the download is started with no
		// IDs.
		Debug.LogError("TIERのチェックができません");
		return new System.Collections.Generic.List<string>();
	}

	private System.Collections.Generic.List<string> GetProductList(UIDef.ContentType content)
	{
		// Collects ProductID from every item whose Content matches, keeping item order and any
		// duplicates.
		return (from data in Singleton<ShopItemMan>.Ins.CharaDataList
		where data.Content == content
		select data.ProductID).ToList<string>();
	}

	private void SetupStateDialogAndroid()
	{
		ShopSystem.State key = ShopSystem.State.DialogAndroid;
		// Counter captured by both handlers, and reset on every entry.
		int count = 0;
		System.Action begin = delegate
		{
			count = 0;
		};
		System.Action stay = delegate
		{
			count++;
			// Fires exactly once, on the second frame after entering the state. The counter keeps
			// rising afterwards, so it never matches 2 again during that visit.
			if (count == 2)
			{
				// Closes the loading dialog again before showing the next one.
				Singleton<DialogSystem>.Ins.CloseLoadingDialog();
				this.CreateDialogOneWeekKill();
			}
		};
		System.Action end = delegate
		{
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	/// <summary>
	/// Button 0 quits the application. Button 1 goes on to the list the player originally chose.
	/// </summary>
	private void CreateDialogOneWeekKill()
	{
		Debug.Log("StartCreateDiaologOneWeekKill");
		DialogSystem.ButtonEvents buttonEvents = default(DialogSystem.ButtonEvents);
		buttonEvents.button0event = delegate
		{
			Application.Quit();
		};
		buttonEvents.button1event = delegate
		{
			this._StateMachine.SetState(this._NextState, true, true);
		};
		Singleton<DialogSystem>.Ins.CreateDialog("dia_4000", buttonEvents, string.Empty, new string[0]);
		Debug.Log("EndCreateDiaologOneWeekKill");
	}

	private void SetupStateEpisodeList()
	{
		ShopSystem.State state = ShopSystem.State.EpisodeList;
		System.Action<ShopSystem.State> begin = delegate(ShopSystem.State pre)
		{
			Singleton<CornerButton>.Ins.SetAction(delegate
			{
				// On list screens, the first corner action returns to the top panel; the last
				// still goes to the main menu.
				this.BackTop();
			}, null, null, delegate
			{
				Singleton<SABOT_OS>.Ins.ReturnMainMenu();
			});
			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_shop"), localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode"));
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_EpisodeIntro"));
			UIShopItemList.Open();
			this.CreateShopItemList(ShopSystem.State.EpisodeInfo, UIDef.ContentType.Episode);
			this._BackListState = state;
			// False only on the first entry straight after the price load; true when coming back
			// from an info screen.
			bool vertical = pre != ShopSystem.State.CheckTier;
			Singleton<UIShopItemList>.Ins.SetScrollVertical(vertical);
		};
		System.Action stay = delegate
		{
			// Once the player scrolls the list, the footer intro text is moved out.
			if (Singleton<UIShopItemList>.Ins.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};
		System.Action end = delegate
		{
			UIShopItemList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};
		this._StateMachine.Add(state, begin, stay, end);
	}

	private void SetupStateEpisodeInfo()
	{
		ShopSystem.State key = ShopSystem.State.EpisodeInfo;
		System.Action<ShopSystem.State> begin = delegate(ShopSystem.State pre)
		{
			// Uses the same header key as the top panel's episode button.
			UISabotStatusBar.OpenOnlyHeader(localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn1"));
			this.OpenShopWindow();
		};
		System.Action stay = delegate
		{
		};
		System.Action<ShopSystem.State> end = delegate(ShopSystem.State next)
		{
			UIShopInfo.Close();
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	private void SetupStateVisitationList()
	{
		ShopSystem.State state = ShopSystem.State.VisitationList;
		System.Action<ShopSystem.State> begin = delegate(ShopSystem.State pre)
		{
			Singleton<CornerButton>.Ins.SetAction(delegate
			{
				this.BackTop();
			}, null, null, delegate
			{
				Singleton<SABOT_OS>.Ins.ReturnMainMenu();
			});
			UIShopItemList.Open();
			// A fresh entry from CheckTier always starts on the Story tab. Returning from
			// VisitationInfo keeps the tab the player last used.
			if (pre == ShopSystem.State.CheckTier)
			{
				this._Category = ShopSystem.Category.Story;
			}
			// Builds the list before the tab header, so the header's selected button matches the
			// content already shown.
			this.CreateShopItemList(this._Category);
			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryName(localization.GetInstance().getKey("ctc_mainmenu_menu_shop"), false);
			string intro = this.ToShopIntro(this._Category);
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_intro"));
			this.OpenAndSetupHeader();
			this._BackListState = state;
			bool vertical = pre != ShopSystem.State.CheckTier;
			Singleton<UIShopItemList>.Ins.SetScrollVertical(vertical);
		};
		System.Action stay = delegate
		{
			if (Singleton<UIShopItemList>.Ins.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};
		System.Action<ShopSystem.State> end = delegate(ShopSystem.State next)
		{
			UIShopItemList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};
		this._StateMachine.Add(state, begin, stay, end);
	}

	/// <summary>
	/// Story maps to the extend text, Quest to memorial and Dream to special. Any other value gives
	/// an empty string.
	/// </summary>
	private string ToShopIntro(ShopSystem.Category category)
	{
		switch (category)
		{
		case ShopSystem.Category.Story:
			return ShopSystem.ExtendIntro;
		case ShopSystem.Category.Quest:
			return ShopSystem.MemorialIntro;
		case ShopSystem.Category.Dream:
			return ShopSystem.SpecialIntro;
		default:
			return string.Empty;
		}
	}

	private void CreateShopItemList(ShopSystem.Category category)
	{
		// Story selects ExtraVisitation, Quest selects MemorialVisitation, and every other
		// category selects SpecialVisitation; all of them open VisitationInfo on tap.
		UIDef.ContentType contentType = (category != ShopSystem.Category.Story) ? ((category != ShopSystem.Category.Quest) ? UIDef.ContentType.SpecialVisitation : UIDef.ContentType.MemorialVisitation) : UIDef.ContentType.ExtraVisitation;
		this.CreateShopItemList(ShopSystem.State.VisitationInfo, contentType);
	}

	private void OpenAndSetupHeader()
	{
		// The tabs are cleared and rebuilt on every entry, so buttons from an earlier visit never
		// pile up.
		UIMan.SaboHeaderTab.Open();
		UIMan.SaboHeaderTab.Clear();
		// Each tab's new badge is read once, when the header is built, so it is not refreshed
		// until the list is entered again.
		bool flag = Singleton<ShopItemMan>.Ins.IsNew(UIDef.ContentType.ExtraVisitation);
		System.Action clicked = delegate
		{
			// A tab click rebuilds the list in place without a state change, so the begin handler
			// and _BackListState stay as they were.
			this.CreateShopItemList(ShopSystem.State.VisitationInfo, UIDef.ContentType.ExtraVisitation);
			this._Category = ShopSystem.Category.Story;
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_ExtendIntro"));
			Singleton<UIShopItemList>.Ins.SetScrollVertical(false);
		};
		bool flag2 = Singleton<ShopItemMan>.Ins.IsNew(UIDef.ContentType.MemorialVisitation);
		System.Action clicked2 = delegate
		{
			this.CreateShopItemList(ShopSystem.State.VisitationInfo, UIDef.ContentType.MemorialVisitation);
			this._Category = ShopSystem.Category.Quest;
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_MemorialIntro"));
			Singleton<UIShopItemList>.Ins.SetScrollVertical(false);
		};
		bool flag3 = Singleton<ShopItemMan>.Ins.IsNew(UIDef.ContentType.SpecialVisitation);
		System.Action clicked3 = delegate
		{
			this.CreateShopItemList(ShopSystem.State.VisitationInfo, UIDef.ContentType.SpecialVisitation);
			this._Category = ShopSystem.Category.Dream;
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_SpecialIntro"));
			Singleton<UIShopItemList>.Ins.SetScrollVertical(false);
		};
		UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_effect_TextEffVisitation01"), clicked, flag);
		UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_cs_GalleryVisit_text_01"), clicked2, flag2);
		UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_cs_GalleryVisit_text_02"), clicked3, flag3);
		// The cast relies on Story, Quest and Dream being 0, 1 and 2 in tab order.
		UIMan.SaboHeaderTab.SelectButton((int)this._Category);
	}

	private void SetupStateVisitationInfo()
	{
		ShopSystem.State key = ShopSystem.State.VisitationInfo;
		System.Action begin = delegate
		{
			// The header title comes from the tapped item's content type, so it needs _TmpData to
			// be set first.
			string intro2 = UIDef.ToString(this._TmpData.Content);
			UISabotStatusBar.OpenOnlyHeader(intro2);
			this.OpenShopWindow();
		};
		System.Action stay = delegate
		{
		};
		System.Action end = delegate
		{
			UIShopInfo.Close();
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	private void SetupStateAccessoriesList()
	{
		ShopSystem.State state = ShopSystem.State.AccessoriesList;
		System.Action<ShopSystem.State> begin = delegate(ShopSystem.State pre)
		{
			Singleton<CornerButton>.Ins.SetAction(delegate
			{
				this.BackTop();
			}, null, null, delegate
			{
				Singleton<SABOT_OS>.Ins.ReturnMainMenu();
			});
			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_shop"), localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn3"));
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_AcceIntro"));
			// The list is opened before it is filled, and the scroll setting is applied after
			// filling.
			this._AccessoriesList.Open(true);
			this.CreateAccessoriesList();
			this._AccessoriesList.SetScrollVertical(pre != ShopSystem.State.CheckTier);
			this._BackListState = state;
		};
		System.Action stay = delegate
		{
			if (this._AccessoriesList.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};
		System.Action end = delegate
		{
			this._AccessoriesList.SetScrollTemporarily();
			this._AccessoriesList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};
		this._StateMachine.Add(state, begin, stay, end);
	}

	private void CreateAccessoriesList()
	{
		System.Action<ShopItemMan.Data> push = delegate(ShopItemMan.Data data)
		{
			// Items already bought, checked by ID, ignore taps, so no info window opens for them.
			if (Singleton<ShopItemMan>.Ins.IsBuy(data.ID))
			{
				return;
			}
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			this._TmpData = data;
			this._StateMachine.SetState(ShopSystem.State.AccessoriesInfo, true, true);
		};
		// Items unlock strictly below the current scenario. With currentScenario 5, an item at
		// ScenarioNum 4 is listed; one at 5 appears only if it is already bought.
		int currentScenario = Singleton<ShopItemMan>.Ins.ToInt(SaveDataManager.I.GetSaveData<Save.Scenario>().ScenarioID);
		List<UIItemParam> itemList = (from data in Singleton<ShopItemMan>.Ins.CharaDataList
		where data.ProductID != "none"
		where data.Content == UIDef.ContentType.Accessory
		where data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuy(data)
		select UIItemParam.Convert(data, push)).ToList<UIItemParam>();
		this._AccessoriesList.CreateItemList(itemList);
	}

	private void SetupStateAccessoriesInfo()
	{
		ShopSystem.State key = ShopSystem.State.AccessoriesInfo;
		System.Action begin = delegate
		{
			UISabotStatusBar.OpenOnlyHeader(localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn3"));
			this.OpenShopWindow();
		};
		System.Action stay = delegate
		{
		};
		System.Action end = delegate
		{
			UIShopInfo.Close();
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	private void SetupStateTelephoneList()
	{
		ShopSystem.State state = ShopSystem.State.TelephoneList;
		System.Action<ShopSystem.State> begin = delegate(ShopSystem.State pre)
		{
			Singleton<CornerButton>.Ins.SetAction(delegate
			{
				this.BackTop();
			}, null, null, delegate
			{
				Singleton<SABOT_OS>.Ins.ReturnMainMenu();
			});
			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_shop"), localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn4"));
			UISabotStatusBar.Footer.OpenShopText(localization.GetInstance().getKey("ctc_cs_ShopSystem_TelIntro"));
			UIShopItemList.Open();
			this.CreateShopItemList(ShopSystem.State.TelephoneInfo, UIDef.ContentType.TelephoneEvent);
			this._BackListState = state;
			bool vertical = pre != ShopSystem.State.CheckTier;
			Singleton<UIShopItemList>.Ins.SetScrollVertical(vertical);
		};
		System.Action stay = delegate
		{
			if (Singleton<UIShopItemList>.Ins.IsChangeScroll)
			{
				UISabotStatusBar.Footer.OutShopText();
			}
		};
		System.Action end = delegate
		{
			UIShopItemList.Close();
			UISabotStatusBar.Footer.CloseShopText();
		};
		this._StateMachine.Add(state, begin, stay, end);
	}

	private void SetupStateTelephoneInfo()
	{
		ShopSystem.State key = ShopSystem.State.TelephoneInfo;
		System.Action begin = delegate
		{
			UISabotStatusBar.OpenOnlyHeader(localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn4"));
			this.OpenShopWindow();
		};
		System.Action stay = delegate
		{
		};
		System.Action end = delegate
		{
			UIShopInfo.Close();
		};
		this._StateMachine.Add(key, begin, stay, end);
	}

	/// <summary>
	/// Scenario, Ending and any unlisted type map to Story, Monitor to Quest, and DL to Dream.
	/// </summary>
	private ShopSystem.Category ToCategory(VisitTableMan.Type type)
	{
		switch (type)
		{
		case VisitTableMan.Type.Scenario:
			return ShopSystem.Category.Story;
		case VisitTableMan.Type.Ending:
			return ShopSystem.Category.Story;
		case VisitTableMan.Type.Monitor:
			return ShopSystem.Category.Quest;
		case VisitTableMan.Type.DL:
			return ShopSystem.Category.Dream;
		default:
			return ShopSystem.Category.Story;
		}
	}

	/// <summary>
	/// Builds one category's banner list and the tap handler shared by its banners; next is the
	/// info state a tap opens.
	/// </summary>
	private void CreateShopItemList(ShopSystem.State next, UIDef.ContentType contentType)
	{
		System.Action<ShopItemMan.Data> push = delegate(ShopItemMan.Data data)
		{
			// Taps on owned items, with full-pack ownership taken into account, do nothing.
			if (Singleton<ShopItemMan>.Ins.IsBuyConsiderFullpack(data))
			{
				return;
			}
			if (data.Content == UIDef.ContentType.MemorialVisitation)
			{
				// Memorial visits are tied to the topic table at index 4, found by the row whose
				// SetSPVisitID equals the item's EtcID.
				int eventIndex = 4;
				Debug.Log(data.ID);
				TopicMan.TopicTableData table = (from d in Singleton<TopicMan>.Ins.TableDataList[eventIndex]
				where d.SetSPVisitID == data.EtcID
				select d).FirstOrDefault<TopicMan.TopicTableData>();
				bool flag = Singleton<TopicMan>.Ins.TopicFlags[eventIndex][table.ID] == TopicMan.TopicState.Complete;
				bool flag2 = Singleton<ShopItemMan>.Ins.IsBuy(data);
				// A memorial visit is locked while its topic is not Complete and it is not bought.
				// Tapping then asks first, and the info window opens only if the player agrees.
				if (!flag && !flag2)
				{
					this.CreateMemorialDialog(next, data);
					return;
				}
			}
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			this._TmpData = data;
			this._StateMachine.SetState(next, true, true);
		};
		// Runs on every list build, including tab switches, before the ownership filters in
		// ToDataList are evaluated.
		Singleton<ShopItemMan>.Ins.CheckAndSetHave();
		List<UIShopItemBanner.Data> dataList = this.ToDataList(contentType, push);
		UIShopItemList.UpdateItemList(dataList, contentType);
	}

	/// <summary>
	/// Filters ShopItemMan's items for one content type. In every branch, an item must exist in the
	/// downloaded store data, except free episodes.
	/// </summary>
	private List<UIShopItemBanner.Data> ToDataList(UIDef.ContentType contentType, System.Action<ShopItemMan.Data> push)
	{
		if (contentType == UIDef.ContentType.ExtraVisitation)
		{
			Save.GalleryData saveData = SaveDataManager.I.GetSaveData<Save.GalleryData>();
			GallerySystem.GalleryInfo info = saveData.GetCharacterInfo();
			// Extra visits are unlocked by the gallery visit flag, not by scenario number. Each
			// item is listed if bought or if its EtcID flag is true.
			List<UIShopItemBanner.Data> list = (from data in Singleton<ShopItemMan>.Ins.CharaDataList
			where data.Content == contentType
			where Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID)
			where Singleton<ShopItemMan>.Ins.IsBuy(data) || info.VisitFlag.ContainsKey(data.EtcID) == true
			where Singleton<ShopItemMan>.Ins.IsBuy(data) || info.VisitFlag[data.EtcID] == true
			select UIShopItemBanner.Data.Convert(data, push)).ToList<UIShopItemBanner.Data>();
			return list;
		}
		Debug.Log("[ShopSystem][ToDataList]00");
		int currentScenario = Singleton<ShopItemMan>.Ins.ToInt(SaveDataManager.I.GetSaveData<Save.Scenario>().ScenarioID);
		Debug.Log("[ShopSystem][ToDataList]01");
		// Full-pack entries disappear once episode 2 is bought. The rest follow the scenario
		// unlock rule and are sorted by Order.
		if (contentType == UIDef.ContentType.Episode)
		{
			Debug.Log("[ShopSystem][ToDataList]02");
			bool isBuyEpisode2 = Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.Episode.EP2);
			Debug.Log("[ShopSystem][ToDataList]03");
			List<UIShopItemBanner.Data> list2 = (from data in Singleton<ShopItemMan>.Ins.CharaDataList
			where data.Content == contentType
			where !data.IsFullpack || !isBuyEpisode2
			where Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID) || Singleton<ShopItemMan>.Ins.IsFree(data)
			where data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuyConsiderFullpack(data)
			orderby data.Order
			select UIShopItemBanner.Data.Convert(data, push)).ToList<UIShopItemBanner.Data>();
			Debug.Log("[ShopSystem][ToDataList]04");
			// Logs each listed title.
			list2.ForEach(delegate(UIShopItemBanner.Data d)
			{
				Debug.Log("[ShopSystem][ToDataList]05 : " + d.Title);
			});
			return list2;
		}
		// Phone events also need the unlock rule, and their telephone table row must not be marked
		// IsSetSale.
		if (contentType == UIDef.ContentType.TelephoneEvent)
		{
			List<UIShopItemBanner.Data> list3 = (from data in Singleton<ShopItemMan>.Ins.CharaDataList
			where data.Content == contentType
			where Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID)
			where data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuy(data)
			where !Singleton<TelephoneTableMan>.Ins.GetTableData(data.EtcID).IsSetSale
			select UIShopItemBanner.Data.Convert(data, push)).ToList<UIShopItemBanner.Data>();
			return list3;
		}
		// Memorial and special visits: with currentScenario 3, an item at ScenarioNum 2 is listed,
		// and one at 3 only if bought.
		List<UIShopItemBanner.Data> list4 = (from data in Singleton<ShopItemMan>.Ins.CharaDataList
		where data.Content == contentType
		where Singleton<Purchase.Purchaser>.Ins.IsExistProductID(data.ProductID)
		where data.ScenarioNum < currentScenario || Singleton<ShopItemMan>.Ins.IsBuy(data)
		select UIShopItemBanner.Data.Convert(data, push)).ToList<UIShopItemBanner.Data>();
		return list4;
	}

	/// <summary>
	/// Confirmation for a locked memorial visit; the item's ContentName fills the dialog text.
	/// </summary>
	private void CreateMemorialDialog(ShopSystem.State next, ShopItemMan.Data data)
	{
		DialogSystem.ButtonEvents buttonEvents = default(DialogSystem.ButtonEvents);
		// Agreeing stores the item and opens the info state, the same way an unlocked tap does.
		buttonEvents.button0event = delegate
		{
			this._TmpData = data;
			this._StateMachine.SetState(next, true, true);
		};
		// Declining does nothing further, and the list stays as it is.
		buttonEvents.button1event = delegate
		{
		};
		Singleton<DialogSystem>.Ins.CreateDialog("dia_1400", buttonEvents, string.Empty, new string[]
		{
			data.ContentName
		});
	}

	/// <summary>
	/// Shared by all four info states. It clears the item's new mark, then opens the info window
	/// for _TmpData.
	/// </summary>
	private void OpenShopWindow()
	{
		System.Action backEvent = delegate
		{
			// Back and close both return to the list recorded in _BackListState.
			this._StateMachine.SetState(this._BackListState, true, true);
		};
		System.Action closeEvent = delegate
		{
			this._StateMachine.SetState(this._BackListState, true, true);
		};
		Singleton<ShopItemMan>.Ins.ClearNew(this._TmpData.ID);
		UIShopInfo.OpenShopNoCheckTier(this._TmpData, backEvent, closeEvent);
	}

	private void CreateConnectFailuerDialog(string error)
	{
		DialogSystem.ButtonEvents buttonEvents = default(DialogSystem.ButtonEvents);
		// Its only button returns to the top panel, matching the state CheckTier has already
		// switched to.
		buttonEvents.button0event = delegate
		{
			this._StateMachine.SetState(ShopSystem.State.Top, true, true);
		};
		Singleton<DialogSystem>.Ins.CreateDialog("dia_0004", buttonEvents, string.Empty, new string[0]);
	}

	[System.Serializable]
	private class StateMachine : global::StateMachine<ShopSystem.State>
	{
	}

	/// <summary>
	/// Order matters: the integer values are used as tab indexes in OpenAndSetupHeader.
	/// </summary>
	private enum Category
	{
		Story,
		Quest,
		Dream
	}

	private enum State
	{
		/// <summary>
		/// Inert state used while the shop is hidden; all its handlers are empty.
		/// </summary>
		Init,
		Top,
		CheckTier,
		DialogAndroid,
		EpisodeList,
		EpisodeInfo,
		VisitationList,
		VisitationInfo,
		AccessoriesList,
		AccessoriesInfo,
		TelephoneList,
		TelephoneInfo
	}
}
