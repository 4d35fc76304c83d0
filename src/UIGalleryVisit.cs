/*
 * Shows the visit record list with story, quest and dream tabs, and for a chosen record the shop
 * or replay panel. A state machine drives it: Init is idle, VisitList builds the header, tabs and
 * list cells, and Panel opens the shop window for the record held in _Data. Cells are cloned from
 * two hidden templates under ListPanel and tracked in _ItemList, so switching tabs or leaving the
 * list destroys them. The scroll position is saved when the list is left and reapplied in
 * LateUpdate when the list is rebuilt after the panel.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// ギャラリーの来訪記録を作る
/// </summary>
public class UIGalleryVisit : UIMonoBehaviour
{
	[Serializable]
	private class StateMachine : global::StateMachine<State>
	{
	}

	/// <summary>
	/// 来訪記録か記念品棚のカテゴリー
	/// </summary>
	private enum Category
	{
		/// <summary>
		/// Story, Quest and Dream are 0, 1 and 2, which matches the order the tabs are created in
		/// SetupTabPanel, so (int)category is used directly as the tab index.
		/// </summary>
		Story,
		Quest,
		Dream,
	}

	/// <summary>
	/// 状態
	/// </summary>
	private enum State
	{
		Init,           //初期化
		VisitList,      //来訪記録リスト
		Panel,          //記念品棚
	}

	// リソース
	private GameObject _TitleObjOrigin = null;  //タイトルオブジェクト
	private GameObject _PanelObjOrigin = null;  //リストオブジェクト

	// コンポーネント
	private Transform _ParentTransform = null;  //リストの親トランスフォーム
	private ScrollRect _ScrollRect = null;      //スクロールレクト

	// 実体
	private List<GameObject> _ItemList = new List<GameObject>();    //インスタンス

	private StateMachine _StateMachine = new StateMachine();    //ステートマシン

	/// <summary>
	/// The record the panel shows. A cell click sets it, or Open(true) sets it from
	/// UIMan.GlalleryVisitData, and both Panel callbacks and the memorial dialog read it.
	/// </summary>
	private VisitTableMan.VisitTableData _Data = null;   //来訪記録のデータ

	/// <summary>
	/// Starting at 10 keeps LateUpdate idle until SetScrollVertical resets the count to 0. After
	/// that the rate is written on two LateUpdates, at counts 0 and 1, and stops at 2.
	/// </summary>
	private int _Count = 10;                //スクロール位置を反映したフレーム数。２フレーム分反映する
	/// <summary>
	/// Normalized vertical position to apply: 1 is the top of the list and 0 the bottom.
	/// </summary>
	private float _ScrollRectRate = 1.0f;   //スクロールレクト

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		_TitleObjOrigin = this.GetDeepChildObject("ListPanel/ListTitle");
		_PanelObjOrigin = this.GetDeepChildObject("ListPanel/List_01");
		_ParentTransform = this.GetDeepChildComponent<Transform>("ListPanel");
		_ScrollRect = GetComponent<ScrollRect>();

		//初期化
		_TitleObjOrigin.SetActive(false);
		_PanelObjOrigin.SetActive(false);

		SetupState();
	}


	/// <summary>
	/// ステートを更新する
	/// </summary>
	void Update()
	{
		_StateMachine.UpdateState();
	}

	/// <summary>
	/// １フレーム中に演算された座標を最後にスクロールレクトを操作する
	/// </summary>
	private void LateUpdate()
	{
		if (_Count < 2)
		{
			_Count++;
			_ScrollRect.verticalNormalizedPosition = _ScrollRectRate;
			// Zeroing velocity stops scroll inertia from moving the view away from the position
			// just set.
			_ScrollRect.velocity = Vector2.zero;
		}
	}

	/// <summary>
	/// スクロールの割合を設定する
	/// </summary>
	private void SetScrollVertical(float rate)
	{
		_ScrollRectRate = rate;
		_Count = 0;
	}

	/// <summary>
    /// 開く時に呼ぶ
    /// リストからとパネルからで処理を変える
    /// </summary>
	public void Open(bool isToPanel = false)
	{
		gameObject.SetActive(true);
		// With isToPanel, the record comes back from UIMan.GlalleryVisitData, which the replay
		// action stored before the replay began. The replay flags are cleared before the panel
		// opens.
		if (isToPanel)
		{
			_Data = UIMan.GlalleryVisitData;
            UIMan.IsGalleryVisit = false;
            UIMan.IsForceEndGalleryVisit = false;
			_StateMachine.SetState(State.Panel, true, true);
		}
		else
		{
			_StateMachine.SetState(State.VisitList, true, true);
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
		_StateMachine.SetState(State.Init, true, true);
	}

	/// <summary>
	/// ステートを設定する
	/// </summary>
	private void SetupState()
	{
		_StateMachine.SetStateMachineName(this);
		SetupStateInit();
		SetupStateVisitList();
		SetupStatePanel();
	}

	/// <summary>
	/// ステート初期化を設定する
	/// </summary>
	private void SetupStateInit()
	{
		State state = State.Init;
		// Init does no work. Its empty callbacks only register it as the state Close switches to.
		Action act1 = () => { };
		Action act2 = () => { };
		Action act3 = () => { };
		_StateMachine.Add(state, act1, act2, act3);

	}

	/// <summary>
	/// ステート来訪記録リストを設定する
	/// </summary>
	private void SetupStateVisitList()
	{
		State state = State.VisitList;

		// 状態に入る毎の更新
		Action<State> enter = (pre) =>
		{
			//ヘッダーの開始
            UISabotStatusBar.Open();
            UISabotStatusBar.Header.OpenCategoryNameAndOneTab
            (
				localization.GetInstance().getKey("ctc_mainmenu_menu_gallery"),
				localization.GetInstance().getKey("ctc_cs_GalleryVisit_text")
			);

            //タブを開始
			SetupTabPanel();

            // 戻るボタンをセットする
            Singleton<CornerButton>.Ins.SetAction(Singleton<SABOT_OS>.Ins.GallerySys.SetStateGalleryTop, null, null, Singleton<SABOT_OS>.Ins.ReturnMainMenu);

			//カテゴリー
			Category category;

			// Coming back from the panel restores the record's category and the scroll position
			// saved when the list was left. Any other entry starts on the story tab at the top.
			if (pre == State.Panel)
			{
				category = ToCategory(_Data.Type);
				//表示
				CreateVisitationList(category);
                SetScrollVertical(UIMan.ScrollRectVerticalRate);
			}
			else
			{
                //先頭のタブを選択
                UIMan.SaboHeaderTab.SelectButton(0);
				//表示
				CreateStoryList();
				
				SetScrollVertical(1);
			}

		};

		// 状態中の更新
        Action update = () => { };

		// 状態から出る毎の更新
		Action<State> leave = (next) =>
		{
            // 画面を閉じた時に保持しているスクロールレクトの値を覚えておく
            UIMan.ScrollRectVerticalRate = _ScrollRect.verticalNormalizedPosition;

            DestroyCopy();
        };

		_StateMachine.Add(state, enter, update, leave);
	}

	/// <summary>
	/// ステート記念品棚を設定する
	/// </summary>
	private void SetupStatePanel()
	{
		State state = State.Panel;
		// 状態に入る毎の更新
		Action<State> enter = (pre) =>
		{
            // 新着を消す
            Singleton<GalleryVisitMan>.Ins.ClearNew(_Data.ID);
			// The record's new mark is cleared on every entry to Panel, including re-entries from
			// the shop answers below. Then the shop window is rebuilt.
			OpenShopWindow();
            UISabotStatusBar.OpenOnlyHeader
			(
				localization.GetInstance().getKey("ctc_mainmenu_menu_gallery")
			);
		};

		// 状態中の更新
        Action update = () => { };

		// 状態から出る毎の更新
		Action<State> leave = (next) =>
		{
			// Leaving Panel closes the shop window, and each entry opens it again.
			UIShopInfo.Close();
		};

		_StateMachine.Add(state, enter, update, leave);
	}

	/// <summary>
	/// データタイプからカテゴリーに変換する
	/// </summary>
	private Category ToCategory(VisitTableMan.Type type)
	{
		// Scenario and Ending share the story tab, and any type not listed falls back to Story.
		switch (type)
		{
		case VisitTableMan.Type.Scenario:
			return Category.Story;

		case VisitTableMan.Type.Ending:
			return Category.Story;

		case VisitTableMan.Type.Monitor:
			return Category.Quest;

		case VisitTableMan.Type.DL:
			return Category.Dream;

		default:
			return Category.Story;
		}
	}

	/// <summary>
	/// ギャラリーショップの参照先を変更して各デレゲートを準備する
	/// </summary>
	private void OpenShopWindow()
	{
		//リプレイボタンを押した時の処理
		Action replayAction = () =>
		{
			// SE
			SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
			//鑑賞モードに
			Singleton<VisitTableMan>.Ins.StartGalleryVisit(_Data.ID);
			// Storing the record lets Open(true) reopen this panel after the replay.
			UIMan.GlalleryVisitData = _Data;
            UIMan.IsGalleryVisit = true;
			UIShopInfo.Close();
		};
		//補充ボタンを押した時の処理
		Action<ShopItemMan.Data> supplementAction = (data) =>
		{
            // カーソル音
            SoundMan.RequestSE(200, null);

			// はい
			Action buyOk = () => 
			{
				//ショップから購入
				_StateMachine.SetState(State.Panel, true, true);
				SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			};
			// いいえ
			Action buyNo = () => 
			{
				_StateMachine.SetState(State.Panel, true, true);
			};
			// やめる
			Action buyQuit = () => 
			{
				_StateMachine.SetState(State.Panel, true, true);
			};

			bool isPlaySe = true;
			// All three answers re-enter Panel, which rebuilds the shop window. Only the yes
			// answer also plays a beep.
			UIShopInfo.OpenShop(data, buyOk, buyQuit, buyNo, isPlaySe);
		};

		Singleton<UIShopInfo>.Ins.SetupVisit(_Data, replayAction, supplementAction);


		//閉じるの動作を作る
		bool isBuy = Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(_Data.ID);
		//シナリオ以外で未購入なら購入ウインドウを開く
		if (!isBuy && _Data.Type != VisitTableMan.Type.Scenario)
		{
			// Records that are not bought and are not Scenario open straight into the purchase
			// window for the shop item tied to the record ID. Scenario records and bought ones get
			// the info window instead.
			var data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(_Data.ID);

			//やめる
			Action quit = () =>
			{
				_StateMachine.SetState(State.Panel, true, true);
			};

			//はい
			Action yes = () =>
			{
				_StateMachine.SetState(State.VisitList, true, true);
			};

			//いいえ
			Action no = () =>
			{
				_StateMachine.SetState(State.VisitList, true, true);
			};

			// Quit keeps the panel open, while yes and no return to the list. This window passes
			// isPlaySe false, unlike the supplement flow.
			bool isPlaySe = false;
            UIShopInfo.OpenShop(data, quit, yes, no, isPlaySe);
		}
		//購入済みなら表示窓を開く
		else
		{
			Action back = () =>
			{
				_StateMachine.SetState(State.VisitList, true, true);
			};
			// Back returns to the list, whose enter callback restores the saved category and
			// scroll.
			UIShopInfo.Open(back);
		}
	}

	/// <summary>
	/// ストーリー・クエスト・ドリームを切り替えるタブを作る
	/// </summary>
	private void SetupTabPanel()
	{
		//新着マーク
		bool isNewStory = IsNewStory();

		//ストーリータブ
		Action orizin = () => 
		{
			//SE
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			//リストを削除
			DestroyCopy();
			//リストを作る
			CreateStoryList();
			//新着マーク
			bool isNew = IsNewStory();
			// Tab indexes 0, 1 and 2 follow the CreateButton order below. Each tab action destroys
			// the old cells, builds its list, refreshes its own mark and scrolls to the top.
			UIMan.SaboHeaderTab.UpdateNewIcon(0, isNew);
			SetScrollVertical(1);
		};

		//クエストタブ
		//新着マーク
		bool isNewQuest = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.MemorialVisitation);
		Action sister = () => 
		{
			//SE
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			//リストを削除
			DestroyCopy();
			//リストを作る
			CreateQuestList();
			//新着マーク
			bool isNew = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.MemorialVisitation);
			UIMan.SaboHeaderTab.UpdateNewIcon(1, isNew);
			SetScrollVertical(1);
		};

		//ドリームタブ
		//新着マーク
		bool isNewDream = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.SpecialVisitation);
		Action brother = () => 
		{	
			//SE
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			//リストを削除
			DestroyCopy();
			//リストを作る
			CreateDreamList();
			//新着マーク
			bool isNew = Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.SpecialVisitation);
			UIMan.SaboHeaderTab.UpdateNewIcon(2, isNew);
			SetScrollVertical(1);
		};

		UIMan.SaboHeaderTab.Open();
		// The old tabs are cleared before the three tabs are created on each entry to VisitList.
		// Their new marks were computed above, before any list was built.
		UIMan.SaboHeaderTab.Clear();
		UIMan.SaboHeaderTab.CreateButton
        (
			localization.GetInstance().getKey("ctc_title_detail_stroy"),
			orizin,
			isNewStory
		);
        UIMan.SaboHeaderTab.CreateButton
        (
            localization.GetInstance().getKey("ctc_cs_GalleryVisit_text_01"), 
			sister,
			isNewQuest
		);
        UIMan.SaboHeaderTab.CreateButton
        (
            localization.GetInstance().getKey("ctc_cs_GalleryVisit_text_02"), 
			brother,
			isNewDream
		);
	}

	/// <summary>
	/// ストーリーに新着情報が含まれているかどうか
	/// </summary>
	private bool IsNewStory()
	{
		// エンディング
		if (Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.Ending)) return true;
		// 裏エピソード
		if (Singleton<GalleryVisitMan>.Ins.IsNew(UIDef.ContentType.ExtraVisitation)) return true;
		// Only Ending and ExtraVisitation content count toward the story tab's new mark.
		return false;
	}

	/// <summary>
	/// コピーしたモデルを削除する
	/// </summary>
	private void DestroyCopy()
	{
		// Entries that are already destroyed are skipped, because Unity's overloaded == treats
		// them as null. ToList copies the filtered items before Destroy runs on them.
		_ItemList.Where(obj => obj != null).ToList().ForEach(obj => Destroy(obj));
		_ItemList.Clear();
	}

	/// <summary>
	/// カテゴリーの来訪記録を作る
	/// </summary>
	private void CreateVisitationList(Category category)
	{
		switch(category)
		{
		case Category.Story:
			CreateStoryList();
			break;
		case Category.Quest:
			CreateQuestList();
			break;
		case Category.Dream:
			CreateDreamList();
			break;
		}
        // タブを選択
        UIMan.SaboHeaderTab.SelectButton((int)category);
	}

	/// <summary>
	/// ストーリーの来訪記録を作る
	/// </summary>
	private void CreateStoryList()
	{
		//ギャラリーセーブのキャラクター情報
		var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		// Visit flags are read from the gallery save data.
		GallerySystem.GalleryInfo info = data.GetCharacterInfo();
		//シナリオとエンディングから来訪済みの要素を取り出す
		var linqFirstUse = Singleton<VisitTableMan>.Ins.TableDataList.Where(v => v.Type == VisitTableMan.Type.Scenario || v.Type == VisitTableMan.Type.Ending).Where(v => info.VisitFlag.ContainsKey(v.ID) == true).Where(v => info.VisitFlag[v.ID] == true).ToList();

		//空なら何もしない
		if (Deque.isEmpty(linqFirstUse)) {
			// A Scenario or Ending record is listed only if its ID is in VisitFlag and flagged
			// true. If none qualify, the method returns and no headers or cells are made.
			return;
		}

		// -1 matches no episode number, so the first item always gets a header. A header is added
		// whenever the number differs from the previous item's, so items sharing a number must be
		// adjacent in TableDataList to share a header. For example, numbers 0, 0, 1, 7 give a
		// prologue header, an episode 1 header and an ending header, with four cells.
		int episodeNo = -1;
		foreach (var item in linqFirstUse)
		{
			//ナンバーを出す
			int num = item.ID.SubStringLast(4, 2).ToInt();
			//更新先を変更する
			if (num != episodeNo)
			{
				episodeNo = num;
				//エピソードヘッダーの作成
				var titleCell = CreateEpisodeHeader(episodeNo);
				_ItemList.Add(titleCell);
			}
			//１セル作成
			var cell = CreateVisitItem(item);
			_ItemList.Add(cell);
		}
	}

	/// <summary>
	/// クエストの来訪記録を作る
	/// </summary>
	private void CreateQuestList()
	{
		// Unlike the story list, every Monitor record is listed without checking visit flags.
		// Access is checked only when a cell is clicked.
		var linqFirstUse = Singleton<VisitTableMan>.Ins.TableDataList.Where(v => v.Type == VisitTableMan.Type.Monitor);
		foreach (var item in linqFirstUse)
		{
			//１セル作成
			var cell = CreateVisitItem(item);
			_ItemList.Add(cell);
		}
	}

	/// <summary>
	/// ドリームの来訪記録を作る
	/// </summary>
	private void CreateDreamList()
	{
		// Every DL record is listed, also without checking visit flags.
		var linqFirstUse = Singleton<VisitTableMan>.Ins.TableDataList.Where(v => v.Type == VisitTableMan.Type.DL);
		foreach (var item in linqFirstUse)
		{
			//１セル作成
			var cell = CreateVisitItem(item);
			_ItemList.Add(cell);
		}
	}

	/// <summary>
	/// エピソードヘッダーを作る
	/// </summary>
	private GameObject CreateEpisodeHeader(int episodeNo)
	{
		// Number 7 gets the ending header instead of a numbered one.
		if (episodeNo == 7)
		{
			return CreateEndingHeader();
		}

		// For example, episode 3 gives a clone named EP_3, labeled with the episode text followed
		// by 3. Episode 0 uses the prologue text instead.
		var ins = _TitleObjOrigin.Clone("EP_" + episodeNo);
		ins.SetActive(true);
		// SetParent with false keeps the template's local layout instead of its world position.
		ins.transform.SetParent(_ParentTransform,false);
		//プロローグかエピソードか
		string episode = episodeNo == 0 ? localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_prologue") : localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + episodeNo;
		//テキスト
		var text = ins.GetDeepChildComponent<Text>("Text");
		text.text = episode;

		return ins;
	}

	/// <summary>
	/// エンディングヘッダーを作る
	/// </summary>
	private GameObject CreateEndingHeader()
	{
		var ins = _TitleObjOrigin.Clone("EP_ENDING");
		ins.SetActive(true);
		ins.transform.SetParent(_ParentTransform, false);
		//エンディング
		string episode = localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_ending");
		//テキスト
		var text = ins.GetDeepChildComponent<Text>("Text");
		text.text = episode;

		return ins;
	}

	/// <summary>
	/// リストを作る
	/// </summary>
	private GameObject CreateVisitItem(VisitTableMan.VisitTableData data)
	{
		// Each cell is cloned from the hidden template, named after the record and given the
		// record data. Its click action captures that record.
		var ins = _PanelObjOrigin.Clone(data.Name);
		ins.SetActive(true);
		ins.transform.SetParent(_ParentTransform, false);
		var item = ins.GetComponent<VisitItem>();
		item.SetData(data);

		Action action = () => {

			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			// _Data is set before any check, so the dialog below shows this record's name.
			_Data = data;

			//特殊来訪者記念館で未取得なら取得ダイアログを作る（取得がここに依存しているので仕方ない）
			if (data.Type == VisitTableMan.Type.Monitor)
			{
				const int CATEGORY_TYPE = 4; //記念館
				// Finds the category 4 topic whose SetSPVisitID equals this record's ID, then
				// checks its flag and the shop purchase.
				var topicSaveData = Singleton<TopicMan>.Ins.TableDataList[CATEGORY_TYPE].Where(d => d.SetSPVisitID == data.ID).FirstOrDefault();
				//達成済みか
				bool isCom = Singleton<TopicMan>.Ins.TopicFlags[CATEGORY_TYPE][topicSaveData.ID] == TopicMan.TopicState.Complete;
				//購入済みか
				bool isBuy = Singleton<ShopItemMan>.Ins.IsBuyFromEtcID(data.ID);
				//未達成ではいダイアログを開く
				if (isCom == false && isBuy == false)
				{
					// If the topic is not completed and the item is not bought, the dialog opens
					// and the new mark stays. The panel opens only from the dialog's first button.
					CreateMemorialDialog(data.ID);
					return;
				}
			}
			//購入済み、記念の品達成済みなら記念品棚を表示する
			Singleton<GalleryVisitMan>.Ins.ClearNew(data.ID);
			_StateMachine.SetState(State.Panel, true, true);
		};
		item.SetupAction(action);

		return ins;
	}

	/// <summary>
	/// 記念品棚パネルを表示させる時のダイアログを作る
	/// </summary>
	private void CreateMemorialDialog(string id)
	{
		var eventMap = new DialogSystem.ButtonEvents();
		// The first button clears the record's new mark and opens the panel. The second button has
		// an empty action.
		eventMap.button0event = () => 
		{
			Singleton<GalleryVisitMan>.Ins.ClearNew(id);
			_StateMachine.SetState(State.Panel, true, true);
		};
		eventMap.button1event = () => { };
		// _Data.Name fills the dialog text's argument. The cell click that led here set _Data.
		Singleton<DialogSystem>.Ins.CreateDialog("dia_1400", eventMap, string.Empty, new string[]{ _Data.Name});
	}

}
