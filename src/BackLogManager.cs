/*
 * Keeps two logs of dialogue lines. The main log is read from saved data, written back on every
 * addition and capped at 200 entries. The visit log lives only in memory until VisitLogReset
 * clears it. AddLog colours the speaker name and appends to one of the two logs. SetDisp shows or
 * hides the whole panel, and when it shows the panel it writes the chosen log into the text area
 * and scrolls to the bottom. The main log stays empty until OnTriggerInitialize loads it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Save;

/// <summary>
/// バックログのデータを管理する
/// </summary>
public class BackLogManager : InitSingleton<BackLogManager> {

    /// <summary>
    /// バックログの最大値
    /// </summary>
    private const int MAX_LENGTH = 200;

    /// <summary>
    /// Entries are serializable so they can sit in the saved BackLog list. Name holds the already
    /// coloured speaker name.
    /// </summary>
    [System.Serializable]
    public class BackLoginfo {
        public string Name = string.Empty;
        public string Body = string.Empty;
    }

    private Text _text;                                             //セリフ情報
    private Image _bgImage;                                         //背景
    private ScrollRect _scrRect;                                    //スクロールバーの情報
    private List<BackLoginfo> _infoList;                             //バックログのデータリスト
    private List<BackLoginfo> _visitInfoList;                        //訪問前のバックログデータリスト

    public BackLogManager() {
    }

    private void Awake() {
        //重複したものが出来た場合は削除
        if (this != BackLogManager.Ins) {
            // Duplicates are destroyed before any child lookups, so only the kept instance holds
            // the text, image and scroll rect references.
            Destroy(this.gameObject);
            return;
        }

        //セット
        _text = this.GetDeepChildComponent<Text>("TextArea/Text");
        _bgImage = this.GetComponent<Image>();
        _scrRect = this.GetSafeDeepChildComponent<ScrollRect>("TextArea");

        _infoList = new List<BackLoginfo>();
        _visitInfoList = new List<BackLoginfo>();

        //ページを開いていない状態に初期化
        SetDisp(false);
    }

    /// <summary>
    /// InGameInitializer calls this only after saved data has finished initialising, which is why
    /// the saved log is read here and not in Awake.
    /// </summary>
    public override void OnTriggerInitialize() {
        //ロード処理
        LoadForSaveData();
    }

    /// <summary>
    /// 訪問ログをリセット
    /// </summary>
    public void VisitLogReset() {
        // Only the in-memory visit log is cleared, and saved data is not touched.
        _visitInfoList.Clear();
    }

    /// <summary>
    /// Replaces the main log with the saved list and leaves the visit log as it is.
    /// </summary>
    private void LoadForSaveData() {

        //バックログのデータのリセット
        _infoList.Clear();

        //読み込みデータの取得
        Save.BackLog data = SaveDataManager.I.GetSaveData<Save.BackLog>();

        //インスペクタでの表示ようにコピー
        foreach (BackLoginfo info in data.List) {
            // The saved entry objects themselves are added, not copies. This keeps _infoList and
            // data.List in the same order, which the trimming in AddLog relies on when it removes
            // index 0 from both.
            _infoList.Add(info);
        }
    }

    /// <summary>
    /// 表示用にセットする
    /// </summary>
    /// <param name="flag">Flag.</param>
    public void SetDisp(bool flag , bool isVisit = false) {

        //子供のBaseLogを非表示に設定
        SetDispChild(flag);

        if (flag) {

            Singleton<CornerButton>.Ins.setButtonLock(CornerButton.ButtonType.Back, false);

            //訪問ログを出すかどうか
            if (isVisit) {
                //文章のセットを行う
                SetText(_text, _visitInfoList);
            } else {
                //文章のセットを行う
                SetText(_text, _infoList);
            }

            //スクロールを一番下にする
            _scrRect.Rebuild(CanvasUpdate.PreRender);
            // The scroll rect is rebuilt first so the position applies to the new text. A
            // normalized position of 0 is the bottom, where the newest entries are.
            _scrRect.verticalNormalizedPosition = 0f;
        } else {
            //表示しないときはリセットをかける
            _text.text = string.Empty;
        }
    }

    /// <summary>
    /// ログを追加する
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="text">Text.</param>
    public void AddLog(string name, string text ,string rawname = "", bool isVisit = false) {

        //仮データ
        BackLoginfo info = new BackLoginfo();

        //名前の追加
        this.AddNameStr(name,rawname, ref info);

        //仮データのセット
        info.Body = text;

        //通常ログと訪問ログで保存を変更
        if (isVisit) {
            //過去ログに格納
            _visitInfoList.Add(info);
        } else {

            //過去ログに格納
            _infoList.Add(info);

            //セーブデータに登録
            var data = SaveDataManager.I.GetSaveData<Save.BackLog>();

            // Visit entries go only to the in-memory list. Main entries go to both _infoList and
            // the saved list, which is stored at once. When the display list passes 200, one
            // oldest entry is dropped from both lists and the save is stored again.
            data.List.Add(info);

            //セーブ
            SaveDataManager.I.SetSaveData<Save.BackLog>(data);

            //ログが最大文字数を超えていた場合は
            if (_infoList.Count > MAX_LENGTH) {

                //表示用のデータをまず削除
                _infoList.RemoveAt(0);

                //セーブデータ内にあるリストを削除
                data.List.RemoveAt(0);

                //セーブデータを再格納
                SaveDataManager.I.SetSaveData<Save.BackLog>(data);
            }
        }
    }

    /// <summary>
    /// Textにログをセットする
    /// </summary>
    /// <param name="text">Text.</param>
    private void SetText(Text text , List<BackLoginfo> list) {

        // Entries are appended to the text already in the field; SetDisp(false) empties the field
        // when the panel closes.
        string oldName = string.Empty;

        foreach (BackLoginfo info in list) {
            //前発言者と別のときのみ
            if (info.Name != oldName) {
                text.text += "\n";
                text.text += info.Name + "\n";
                oldName = info.Name;
            }
            //本文の追加
            text.text += info.Body + "\n";
        }
    }

    /// <summary>
    /// 再帰的に再表示を使可能にしていく
    /// </summary>
    /// <param name="child">Child.</param>
    private void setChiled(Transform child , bool flag) {

        //アクティブ化
        child.gameObject.SetActive(flag);

        //キーテキスト処理
        CtcKeyText keyText = child.gameObject.GetComponent<CtcKeyText>();

        if (keyText != null) {
            keyText.enabled = flag;
        }

        //次の子供を呼び出す
        foreach (Transform T in child) {
            // Recursion reaches every descendant, so nested objects and their CtcKeyText
            // components all follow the same flag.
            setChiled(T, flag);
        }
    }

    /// <summary>
    /// 表示用にセットする
    /// </summary>
    /// <param name="flag">Flag.</param>
    private void SetDispChild(bool flag) {

        foreach (Transform child in this.transform) {
            setChiled(child, flag);
        }
            
        this._bgImage.enabled = flag;
    }

    /// <summary>
    /// ハルトなどの適切な置き換えを行い、文字列を追加する
    /// </summary>
    private void AddNameStr(string name,string rawname, ref BackLoginfo info) {

        //仮の名前格納
        string tmp = string.Empty;

        //何もないときは処理を返す
        if (name.IsAny("none", string.Empty)) {
            // Returning here leaves info.Name at its empty default.
            return;
        }

        //主人公のとき
        if (TextReplace.IsPlayerTag(rawname)) {
            // The player is detected from the raw tag before any name comparison and gets the
            // UI_Window_01 colour. The two fixed names and their localized forms get UI_Window_00,
            // and every other speaker gets npc_00.
            tmp = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
        } else if (name == "ハルト" || name == "アオイ") {

            tmp = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));

        } else if ((name == localization.GetInstance().getKey("ctc_cs_textReplace_haruto3")) || (name == localization.GetInstance().getKey("ctc_cs_textReplace_aoi3"))) {

            tmp = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));

        } else { 
            tmp = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.npc_00));
        }

        //格納
        info.Name = tmp;
    }
}
