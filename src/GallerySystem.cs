/*
 * Runs the gallery as a state machine that shows one section panel at a time: the top menu, story
 * visits, stills, items, the phone-call list, a call's info and purchase panel, or call playback.
 * Awake builds and hides every panel, then registers the top-menu buttons and each state's begin,
 * update and end callbacks. Activate picks the entry state from flags on UIMan. Update advances
 * the machine every frame. The phone states use per-state flags and fades, so a call opens only
 * after a black fade-out has finished and returns with a fade-in. Item taps write not-new flags to
 * save data, and GalleryInfo holds the seen flags for the save file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Save;
using Purchase;

public class GallerySystem : BaseSystem
{
    private UIGalleryTop _Top;
    private UIGalleryVisit _Visit;
    private UIGalleryStill _Still;
    private UIItemList _Item;
    private UIGalleryTelephoneMenu _telephoneMenu;
    private UIGalleryTelephone _telephone;

    /// <summary>
    /// True while an item dialog is open; the item tap handler ignores taps while it is set, and
    /// both dialog buttons clear it.
    /// </summary>
    private bool _IsItemDialog;

    /// <summary>
    /// One state per gallery screen; Init has empty callbacks and is the state used while the
    /// gallery is inactive.
    /// </summary>
    private enum State
    {
        Init,

        Top,
        Visit,
        Still,
        Item,
        TelephoneMenu,
        TelephoneInfo,
        Telephone,
    }
    [Serializable]
    private class StateMachine : global::StateMachine<State>
    {

    }
    /// <summary>
    /// Each state registered on this machine owns the panel it opens in begin and closes in end.
    /// </summary>
    private StateMachine _StateMachine = new StateMachine();


    private void Awake()
    {
        // Every panel is created from Resources under this object and closed at once, so only the
        // state's begin callback makes one visible.
        _Top = CreateFromResources<UIGalleryTop>("Prefabs/UI/SelectContentsUI", transform);
        _Visit = CreateFromResources<UIGalleryVisit>("Prefabs/UI/Gallery/GalleryList_01", transform);
        _Still = CreateFromResources<UIGalleryStill>("Prefabs/UI/StillPanelUI", transform);
        _Item = CreateFromResources<UIItemList>("Prefabs/UI/Item/ItemPanelUI", transform);
        _telephoneMenu = CreateFromResources<UIGalleryTelephoneMenu>("Prefabs/UI/Gallery/GalleryList_02", transform);
        _telephone = CreateFromResources<UIGalleryTelephone>("Prefabs/UI/Gallery/TelephoneEvent", transform);

        _Top.Close();
        _Visit.Close();
        _Still.Close();
        _Item.Close();
        _telephoneMenu.Close();
        _telephone.Close();

        // The top-menu buttons and the state callbacks must both be in place before Activate runs,
        // since Activate goes straight into a state.
        SetupAction();
        SetupState();
    }
    private void Update()
    {
        _StateMachine.UpdateState();
    }
    /// <summary>
    /// On activation the entry state is chosen by priority: a pending phone call requested from a
    /// visit comes first, then a direct visit, otherwise the top menu. Only the top-menu path opens
    /// the header tab and may start the gallery tutorial. Deactivation closes the header and moves
    /// to Init.
    /// </summary>
    public override void Activate(bool active)
    {
        if (active)
        {
            if (UIMan.IsRequestTelephoneFromVisit)
            {
                // Telephone's begin reads SelectID, so it has to be set before the state change.
                TelephoneEventMan.Ins.SelectID = UIMan.RequestTelephoneFromVisitID;
                _StateMachine.SetState(State.Telephone);
            }
            else
            if (UIMan.IsGalleryVisit)
            {
                _StateMachine.SetState(State.Visit);
            }
            else
            {
                _StateMachine.SetState(State.Top);

                //ヘッダー開く
                UIMan.SaboHeaderTab.Open();

                // ギャラリーチュートリアル
                if (TutorialMan.Ins.CheckGalleryTutorial())
                {
                    TutorialController.Ins.TutorialStart();
                }
            }
        }
        else
        {
            //ヘッダー閉じる
            UIMan.SaboHeaderTab.Close();

            // Switching to Init leaves the current section, and Init opens nothing of its own.
            _StateMachine.SetState(State.Init);
        }
    }
    /// <summary>ギャラリーのトップに戻るときに呼ばれる</summary>
    public void SetStateGalleryTop()
    {
        SABOT_OS.Ins.SetFront();    //先頭にする
        _StateMachine.SetState(State.Top);
    }
    private void SetupState()
    {
        _StateMachine.SetStateMachineName(this);

        SetupStateInit();

        SetupStateTop();
        SetupStateVisit();
        SetupStateStill();
        SetupStateItem();
        SetupStateTelephoneMenu();
        SetupStateTelephoneInfo();
        SetupStateTelephone();
    }
    private void SetupStateInit()
    {
        System.Action begin = () =>
        {
        };
        System.Action update = () =>
        {
        };
        System.Action end = () =>
        {
        };
        _StateMachine.Add(State.Init, begin, update, end);
    }
    private void SetupStateTop()
    {
        System.Action begin = () =>
        {
            // Save data is written each time the top menu is entered.
            SaveDataManager.I.SaveMainMenu();

            // On the top menu both assigned corner-button slots return to the main menu; the inner
            // sections instead point their first slot back to Top.
            CornerButton.Ins.SetAction(Singleton<SABOT_OS>.Ins.ReturnMainMenu, null, null, Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Header.OpenTimeZoneAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_gallery"));

            _Top.Open();
        };
        System.Action update = () =>
        {

        };
        System.Action end = () =>
        {
            _Top.Close();
        };
        _StateMachine.Add(State.Top, begin, update, end);
    }

    private void SetupStateVisit()
    {
        System.Action begin = () =>
        {
            CornerButton.Ins.SetAction(
                 () => { _StateMachine.SetState(State.Top); },
                 null,
                 null, 
                 Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            // The visit panel gets the direct-visit flag, which the call info and call states set
            // before they switch to Visit.
            _Visit.Open(UIMan.IsGalleryVisit);
        };
        System.Action update = () =>
        {

        };
        System.Action end = () =>
        {
            _Visit.Close();
        };
        _StateMachine.Add(State.Visit, begin, update, end);
    }
    private void SetupStateStill()
    {
        System.Action begin = () =>
        {
            CornerButton.Ins.SetAction(
                 () => { _StateMachine.SetState(State.Top); },
                 null,
                 null, 
                 Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_gallery"), localization.GetInstance().getKey("ctc_ui_SelectContentsUI_Btn_02"));

            _Still.Open();
        };
        System.Action update = () =>
        {

        };
        System.Action end = () =>
        {
            _Still.Close();
        };
        _StateMachine.Add(State.Still, begin, update, end);
    }
    private void SetupStateItem()
    {
        System.Action begin = () =>
        {
            CornerButton.Ins.SetAction(
                 () => { _StateMachine.SetState(State.Top); },
                 null,
                 null, 
                 Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_gallery"), localization.GetInstance().getKey("ctc_ui_SelectContentsUI_Btn_03"));

            _Item.Open(false);

            // The list is rebuilt on every entry, so item state and flags changed elsewhere show
            // up each time.
            CreateItemList();
        };
        System.Action update = () =>
        {

        };
        System.Action end = () =>
        {
            // SetScrollTemporarily is called before Close on leaving the item section.
            _Item.SetScrollTemporarily();
            _Item.Close();
        };
        _StateMachine.Add(State.Item, begin, update, end);
    }

    private void CreateItemList()
    {
        // Reset so a dialog left open from an earlier visit cannot block taps in the new list.
        _IsItemDialog = false;

        System.Action<ItemMan.ItemData> push = (ItemMan.ItemData data) =>
        {
            if (_IsItemDialog) return;
            // Taps are also ignored while a still image is displayed.
            if (Singleton<StillController>.Ins.IsDispStill) return;

            // New表示を消す
            data.IsNotNew = true;
            _Item.ClearNew(data.ID);

            // セーブデータ
            ItemData saveData = SaveDataManager.I.GetSaveData<ItemData>();
            // The save bit index is the item's position in ItemMan.DataList, not its position in
            // the shown list, so it stays the same however the list is filtered.
            int index = ItemMan.Ins.DataList.FindIndex((ItemMan.ItemData d) => { return d.ID == data.ID; });
            saveData.NotNewFlag.SetFlag(index, data.IsNotNew);
            SaveDataManager.I.SetSaveData(saveData);

            // 効果音
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);

            // ダイアログ
            string dialogID = "dia_1402";
            DialogSystem.ButtonEvents btnEvent = new DialogSystem.ButtonEvents();
            // Both dialog buttons clear the flag, so the next item tap is accepted once the dialog
            // is dismissed.
            btnEvent.button0event = () =>
            {
                _IsItemDialog = false;
            };
            btnEvent.buttonCancel = () =>
            {
                _IsItemDialog = false;
            };

            var Galleryymmy = ToGalleryData(data.ID);

            // Gallery entries without an image use the numbered dialog; every other gallery type
            // opens the loupe dialog, with the same name and description arguments.
            if (Galleryymmy.GalleryType == ItemMan.ItemGalleryType.None)
            {
                Singleton<DialogSystem>.Ins.CreateDialog(dialogID, btnEvent, data.IconID, new string[] { data.Name, data.Description });
                _IsItemDialog = true;
            }
            else
            {
                Singleton<DialogSystem>.Ins.CreateDialogLoupe(btnEvent, data.IconID, new string[] { data.Name, data.Description });
                _IsItemDialog = true;
            }

        };

        // Only gallery entries whose item has HadFlag set are shown, in GalleryDataList order,
        // each mapped to its ItemData.
        var itemDatas = ItemMan.Ins.GalleryDataList.Where((ItemMan.ItemGalleryData data) => { return IsHadFlag(data.ID); }).Select((ItemMan.ItemGalleryData d) => ToData(d.ID)).ToList();

        // When two or more wine items are held, only the last one in list order is kept. For
        // example, [A, Wine1, B, Wine2] becomes [A, B, Wine2]. With a single wine item the list is
        // unchanged.
        if(itemDatas.Count(d=>d.ItemType == ItemMan.PossesNum.Wine) >= 2)
        {
            var wineDatas = itemDatas.Where(d => d.ItemType == ItemMan.PossesNum.Wine).ToList();
            ItemMan.ItemData lastWineItem = wineDatas[wineDatas.Count - 1];
            itemDatas = itemDatas.Where(d => d.ItemType!= ItemMan.PossesNum.Wine || d ==lastWineItem).ToList();
        }

        // Each row is converted with the same tap handler, which receives that row's ItemData.
        var list = itemDatas.Select((ItemMan.ItemData data) => {
            return UIItemParam.Convert(data, push);
        }).ToList();

        _Item.CreateItemList(list);
    }

    /// <summary>
    /// Looks up the item in ItemMan.DataList by ID and returns its HadFlag; an ID that is not found
    /// is logged as an error first.
    /// </summary>
    private bool IsHadFlag(string ID)
    {
        var data = ItemMan.Ins.DataList.FirstOrDefault((ItemMan.ItemData d) => d.ID == ID);
        if (data == null)
        {
            Debug.LogError("GallerySystem IsHadFlag(): ItemMan.Ins.DataList not found id:" + ID);
        }

        return data.HadFlag;
    }
    /// <summary>
    /// Returns the first ItemMan.DataList entry with the ID, logging an error when there is none.
    /// </summary>
    private ItemMan.ItemData ToData(string ID)
    {
        var data = ItemMan.Ins.DataList.FirstOrDefault((ItemMan.ItemData d) => d.ID == ID);
        if (data == null)
        {
            Debug.LogError("GallerySystem ToData(): ItemMan.Ins.DataList not found id:" + ID);
        }
        return data;
    }
    /// <summary>
    /// Same lookup in GalleryDataList; the item tap handler uses it to choose the dialog type.
    /// </summary>
    private ItemMan.ItemGalleryData ToGalleryData(string ID)
    {
        var data = ItemMan.Ins.GalleryDataList.FirstOrDefault((ItemMan.ItemGalleryData d) => d.ID == ID);
        if (data == null)
        {
            Debug.LogError("GallerySystem ToGalleryData(): ItemMan.Ins.GalleryDataList not found id:" + ID);
        }
        return data;
    }

    private void SetupStateTelephoneMenu()
    {
        // This begin receives the previous state, which decides the scroll position and whether to
        // fade in.
        System.Action<State> begin = (State pre) =>
        {
            CornerButton.Ins.SetAction(
                () => { _StateMachine.SetState(State.Top); },
                null,
                null, 
                 Singleton<SABOT_OS>.Ins.ReturnMainMenu);

            UISabotStatusBar.Open();
            UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_gallery"), localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn4"));

            _telephoneMenu.Open();

            // ギャラリートップからは一番下にスクロールしておく
            if (pre == State.Top)
            {
                // Entering from the top menu sets the vertical scroll to 1; returning from Info or
                // Telephone keeps the position the list already has.
                _telephoneMenu.SetScrollVertical(1);
            }

            // 通話から戻ったときはフェードしてから戻る
            if (pre == State.Telephone)
            {
                // Telephone's update fades to black before switching here, so the screen is faded
                // back in on return.
                FadeManager.setBlackIn();
            }


        };
        System.Action update = () =>
        {
            // 選択中のIDが入っていたら情報ステートに移る
            if (TelephoneEventMan.Ins.SelectID != string.Empty)
            {
                // The menu is left by polling SelectID each frame rather than by a callback;
                // returning here with an ID still selected would move straight on to Info again.
                _StateMachine.SetState(State.TelephoneInfo);
            }
        };
        System.Action end = () =>
        {
            _telephoneMenu.Close();
        };
        _StateMachine.Add(State.TelephoneMenu, begin, update, end);
    }
    private void SetupStateTelephoneInfo()
    {
        // These flags are captured by both begin and update of the Info state; begin resets them
        // on every entry, including reloads after a purchase.
        bool isFade = false;
        bool isPush = false;

        System.Action<State> begin = (State pre) => 
        {
            UISabotStatusBar.OpenOnlyHeader(localization.GetInstance().getKey("ctc_ui_shop_selectContent_panelTop_Btn4"));

            var telData = TelephoneTableMan.Ins.GetTableData(TelephoneEventMan.Ins.SelectID);

            // A call sold as a set with a visit gets the set panel, which also has a button that
            // opens the linked visit directly. Other calls get the plain telephone panel.
            if (telData.IsSetSale==true)
            {
                // 電話を流すボタンを押した時
                Action OnPushTelephone = () =>
                {
                    isPush = true;
                };
                // 購入ボタンを押した時
                Action buyButtonAction = () =>
                {
                    // After a purchase the current state is reloaded, so the panel can be set up
                    // again with the new purchase state.
                    _StateMachine.ReloadState();
                };
                // 戻るボタンを押した時
                Action OnBack = () =>
                {
                    _StateMachine.SetState(State.TelephoneMenu);
                };
                // 表示する
                Action OnDisplayVisit=() =>
                {
                    // Setting the direct-visit flag and its data before switching makes Visit's
                    // begin open that visit.
                    UIMan.IsGalleryVisit = true;
                    UIMan.GlalleryVisitData = VisitTableMan.Ins.GetTableData(telData.SetSaleVisitID);
                    _StateMachine.SetState(State.Visit);
                };

                var uishopinfo = Singleton<UIShopInfo>.Ins;
                uishopinfo.SetupTelephoneVisitSet(telData, OnPushTelephone, buyButtonAction, OnBack, OnDisplayVisit);


            }
            else
            {
                // 電話を流すボタンを押した時
                Action OnPushTelephone = () =>
                {
                    isPush = true;
                };
                // 購入ボタンを押した時
                Action buyButtonAction = () =>
                {
                    _StateMachine.ReloadState();
                };
                // 戻るボタンを押した時
                Action OnBack = () =>
                {
                    _StateMachine.SetState(State.TelephoneMenu);
                };

                Singleton<UIShopInfo>.Ins.SetupTelephone(TelephoneEventMan.Ins.SelectID, OnPushTelephone, buyButtonAction, OnBack);
            }


            // Viewing a call's info clears its New mark.
            TelephoneTableMan.Ins.ClearNew(TelephoneEventMan.Ins.SelectID);   //New消す

            isFade = false;
            isPush = false;
        };
        System.Action update = () =>
        {
            // フェードしたあと通話へ
            if (isFade && !FadeManager.IsFade)
            {
                // This check runs before the fade is started, so the switch to Telephone cannot
                // happen in the same frame as the push. It fires on a later frame, once the
                // fade-out has finished.
                _StateMachine.SetState(State.Telephone);
            }

            // フェードしてから通話へ
            if (isPush && !isFade)
            {
                // isFade makes the fade-out start only once per push.
                isFade = true;
                FadeManager.setBlackOut();
            }
        };
        System.Action end = () =>
        {
            UIShopInfo.Close();
        };
        _StateMachine.Add(State.TelephoneInfo, begin, update, end);
    }

    private void SetupStateTelephone()
    {
        // Shared by Telephone's begin and update; begin resets it so each call starts without a
        // pending return.
        bool isFade = false;

        System.Action begin = () =>
        {
            //ヘッダーとかを消す
            Singleton<CornerButton>.Ins.ClearAction();   //押させない
            // The corner button actions and the status bar are removed so they cannot be used
            // during the call.
            UISabotStatusBar.Close();

            _telephone.Open(TelephoneEventMan.Ins.SelectID);


            isFade = false;
            // The screen arrived black from Info's fade-out, so the call panel is opened first and
            // then faded in.
            FadeManager.setBlackIn();     //開けて、フェードインする

            // Playback swaps to a quick-stop BGM, and end restores the room BGM.
            SoundMan.RequestBGM(GetQuickSTOPBGM(), null);
        };
        System.Action update = () =>
        {
            // フェードしたあと戻る
            if (isFade && !FadeManager.IsFade)
            {
                // ギャラリーへ行く処理
                if (UIMan.IsRequestTelephoneFromVisit == true)
                {
                    // A call started from a visit returns to that visit. The visit is looked up
                    // through the call's SetSaleVisitID, the request flag is cleared so a later
                    // activation does not replay the call, and the fade-in is started here.
                    UIMan.IsGalleryVisit = true;
                    TelephoneTableMan.TelephoneTableData telData = TelephoneTableMan.Ins.GetTableData(UIMan.RequestTelephoneFromVisitID);
                    UIMan.GlalleryVisitData = VisitTableMan.Ins.GetTableData(telData.SetSaleVisitID);
                    _StateMachine.SetState(State.Visit);
                    UIMan.IsRequestTelephoneFromVisit = false;
                    FadeManager.setBlackIn();
                }
                else
                {
                    // Otherwise the call returns to the list, whose begin fades in because the
                    // previous state is Telephone.
                    _StateMachine.SetState(State.TelephoneMenu);
                }
            }

            // 通話の終了フラグが立っていたらフェードして戻る
            if (_telephone.CallEndFlag && !isFade)
            {
                // この演出でフェードしない。のでつける
                // ボタンを押させないように
                isFade = true;
                FadeManager.setBlackOut();
            }

        };
        System.Action end = () =>
        {
            _telephone.Close();

            // Leaving the call state by any path restores the room BGM for the current context.
            SoundMan.RequestBGM((int)MainSystem.Ins.GetMyRoomBGM(), null);
        };
        _StateMachine.Add(State.Telephone, begin, update, end);
    }

    /// <summary>
    /// 通話をギャラリーから見に来た時のクイックかをチェックし、クイックのBGMのステータスを返す
    /// </summary>
    /// <returns></returns>
    private SoundDefine.BGMList GetQuickSTOPBGM()
    {
        // The marker event depends on the current character: number 1 uses the second ID, every
        // other value the first.
        string markEventID = "ev1_0561";
        if (MainSystem.Ins.CharacterNoNow == 1)
        {
            markEventID = "ev2_0641";
        }

        // クイックBGMを返す
        if (ScenarioMan.Ins.IsMoreProgressID(markEventID) == true)
        {
            // Once the scenario has moved past the marker event the home-menu quick BGM is used,
            // otherwise the my-room quick BGM.
            return SoundDefine.BGMList.BGM_HOMEMENU_STOP_QUICK;
        }
        // 違えば通常バージョン（0庁）を返す
        else
        {
            return SoundDefine.BGMList.BGM_MYROOM_STOP_QUICK;
        }
    }

    private void SetupAction()
    {
        // Each top-menu button switches state first and then plays the menu beep.
        System.Action visit = () =>
        {
            _StateMachine.SetState(State.Visit);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };
        System.Action still = () =>
        {
            _StateMachine.SetState(State.Still);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };
        System.Action item = () =>
        {
            _StateMachine.SetState(State.Item);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };
        System.Action telephone = () =>
        {
            _StateMachine.SetState(State.TelephoneMenu);
            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
        };
        _Top.SetupButtonAction(visit, still, item, telephone);
    }


    #region デバッグ

    /// <summary>スチル全て解放</summary>
    public void StillAllUnclok()
    {
        // Calls StillMan.GetStill for every still in the table.
        foreach (StillMan.StillTableData stillTableData in StillMan.Ins.TableDataList)
        {
            Singleton<StillMan>.Ins.GetStill(stillTableData.ID);
        }
    }

    /// <summary>ギャラリー全て解放</summary>
    public void GalleryAllUnlock()
    {
        foreach (VisitTableMan.VisitTableData data in VisitTableMan.Ins.TableDataList)
        {
            // Sets every visit in the table to Completed, adding or overwriting its flag.
            VisitTableMan.Ins.VisitFlags[data.ID] = VisitTableMan.VisitState.Completed;
        }
    }

    #endregion

    #region セーブ
    /// <summary>
    /// Save record for gallery flags. The dictionaries are not saved directly: before serialization
    /// they are written as JSON strings into the private fields, and after deserialization they are
    /// parsed back from them.
    /// </summary>
    [Serializable]
    public class GalleryInfo : ISerializationCallbackReceiver
    {
        // スチル
        public SaveUtil.SaveBitFlag StillFlag = new SaveUtil.SaveBitFlag();
        public SaveUtil.SaveBitFlag StillNewFlag = new SaveUtil.SaveBitFlag();

        // 電話
        [SerializeField]
        private string _TelephoneJson = String.Empty;  //セーブ
        public JsonDictionary<string, bool> TelephoneFlag = new JsonDictionary<string, bool>();  //中身

        // ボイス
        [SerializeField]
        private string _VisitJson = String.Empty;  //セーブ
        public JsonDictionary<string, bool> VisitFlag = new JsonDictionary<string, bool>();  //中身


        /// <summary>
        /// Refreshes both JSON strings from the dictionaries, so the strings are current whenever
        /// the object is serialized.
        /// </summary>
        public void OnBeforeSerialize()
        {
            _TelephoneJson = JsonUtility.ToJson(TelephoneFlag, false);
            _VisitJson = JsonUtility.ToJson(VisitFlag, false);
        }

        public void OnAfterDeserialize()
        {     
            // When parsing yields null, the dictionary keeps the instance it already had instead
            // of being set to null.
            var tmp = JsonUtility.FromJson<JsonDictionary<string, bool>>(_TelephoneJson);
            if (tmp != null)
            {
                TelephoneFlag = tmp;
            }

            // ボイス
            var tmp2 = JsonUtility.FromJson<JsonDictionary<string, bool>>(_VisitJson);
            if (tmp2 != null)
            {
                VisitFlag = tmp2;
            }
        }
    }

    #endregion
}
