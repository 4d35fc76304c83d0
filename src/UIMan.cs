/*
 * Holds the UI's shared flags between screens and scenes: start-up and download state, the
 * character in use, gallery-visit replay, phone requests from a visit, scroll positions to return
 * to, and the episode-purchase flow of a visit.
 */
using UnityEngine;

public class UIMan : Singleton<UIMan>
{
    /// <summary>
    /// 利用規約の同意が済んでいる
    /// </summary>
    public static bool IsEndStartup;

    /// <summary>
    /// 起動時にコンテンツのダウンロード中だった
    /// </summary>
    public static bool IsDownloadInLaunching;

    /// <summary>
    /// エピソードのダウンロードが終わった（リソース一覧を読み直す）
    /// </summary>
    public static bool IsEndDownloadEpisode;

    /// <summary>
    /// タイトルからのロード中
    /// </summary>
    public static bool IsTitleLoad;

    /// <summary>
    /// 現在のキャラ
    /// </summary>
    public static UIDef.Chara CurrentChara
    {
        get { return MainSystem.CurrentChara; }
    }

    /// <summary>
    /// ギャラリーからの訪問再生中
    /// </summary>
    public static bool IsGalleryVisit;

    /// <summary>
    /// ギャラリーの訪問再生を途中で終えた
    /// </summary>
    public static bool IsForceEndGalleryVisit;

    /// <summary>
    /// 訪問から電話を要求された
    /// </summary>
    public static bool IsRequestTelephoneFromVisit;

    public static string RequestTelephoneFromVisitID = string.Empty;

    /// <summary>
    /// ショップ一覧のスクロール位置
    /// </summary>
    public static float ScrollRectVerticalRate = 1.0f;

    /// <summary>
    /// メッセージログ一覧のスクロール位置
    /// </summary>
    public static float ScrollRectVerticalRateForMsgLog = 1.0f;

    /// <summary>
    /// 訪問の中で次のエピソードの購入を勧めている
    /// </summary>
    public static bool IsNextEpisodeBuyMode;

    /// <summary>
    /// 続きからで次のエピソードの購入に来た
    /// </summary>
    public static bool IsNextEpisodeFromContinue;

    /// <summary>
    /// 訪問の中で延長を購入している
    /// </summary>
    public static bool IsBuyExtentionInVisit;

    /// <summary>
    /// 実行中のチュートリアルID
    /// </summary>
    public static string ExecTutorialID = string.Empty;

    /// <summary>
    /// ギャラリーから再生する訪問
    /// </summary>
    public static VisitTableMan.VisitTableData GlalleryVisitData;

    /// <summary>
    /// キャラごとのセーブデータがあるか
    /// </summary>
    public static bool IsHaveSaveData_Haruto { get { return IsHaveSaveData(UIDef.Chara.Haruto); } }
    public static bool IsHaveSaveData_Aoi { get { return IsHaveSaveData(UIDef.Chara.Aoi); } }

    static bool IsHaveSaveData(UIDef.Chara chara)
    {
        return SaveDataManager.I.GetSaveData<Save.SystemData>().ScenarioData(chara).IsSave;
    }

    /// <summary>
    /// 次のエピソード待ち（予告を見たところで止まっている）
    /// </summary>
    public static bool IsWaitngMode(UIDef.Chara chara)
    {
        return SaveDataManager.I.GetSaveData<Save.SystemData>().ScenarioData(chara).IsNextNoticePlay;
    }

    /// <summary>
    /// ストーリーのトピックが届いている
    /// </summary>
    public static bool IsScenarioMessage()
    {
        return Singleton<TopicMan>.Ins.IsNewTopic(0);
    }

    /// <summary>
    /// ストーリー以外のトピックが届いている
    /// </summary>
    public static bool IsMessage()
    {
        for (int tab = 1; tab < TopicMan.TabNum; tab++)
        {
            if (Singleton<TopicMan>.Ins.IsNewTopic(tab)) return true;
        }
        return false;
    }

    /// <summary>
    /// ヘッダーのタブ
    /// </summary>
    public static UISaboHeaderTab SaboHeaderTab { get { return UISabotStatusBar.Header.Tab; } }

    /// <summary>
    /// チュートリアル中
    /// </summary>
    public static bool IsTutorial { get { return TutorialController.isActive; } }

    void Awake()
    {
        // 重複したものが出来た場合は削除
        if (this != Singleton<UIMan>.Ins)
        {
            Destroy(this.gameObject);
        }
    }
}
