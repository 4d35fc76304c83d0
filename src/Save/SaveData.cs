/*
 * Defines the serializable records SaveDataManager stores and hands out: scenario progress,
 * tutorial state, player names, topics, topic and timeline logs, accumulated items and the back
 * log. Each derives from SaveDataBase, and GetSaveData returns a clone of the stored record, so
 * edits reach storage only through SetSaveData. Constructors fill every array slot so no element
 * is null after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Preference;
using UnityEngine;

namespace Save
{
    // シナリオ関連
    #region Scenario
    [Serializable]
    public class Scenario : SaveUtil.SaveDataBase
    {
        // シナリオ
        public string ScenarioID        = string.Empty; // 章の名前　→　シリアライズの分割数制限に留意

        // 時間帯
        public MainSystem.TimeZone TimeZone = MainSystem.TimeZone.Night;

        // タブ
        public int[] AreaVisitNumArray       = new int[11]; // 場所タブの「出入り口」にアクセスした回数

        // NEW マーク関連
        public List<AdventureMan.Area> NewAreaList         = new List<AdventureMan.Area>();

        // 彼女ポイント
        public float IntimacyPoint    = 0;

        // フラグ（情報獲得フラグ）旗を立てる用
        public SaveUtil.SaveBitCount[] ScenarioFlags = new SaveUtil.SaveBitCount[2];

        public bool IsCategoryEventPlay       = false;

        //ターン内の、これから遷移するシナリオ。
        public string InProgressRange      = string.Empty;

        public bool IsNextNoticePlay = false;
        /// <summary>
        /// No initializer, so a new record starts at the enum's zero value.
        /// </summary>
        public SysDef.ScenarioState ScenarioState;

        //エンドレスモードかどうか
        public bool IsEndlessDialog = false;

        public Scenario()
        {
            for (int i = 0; i < AreaVisitNumArray.Length; i++)
            {
                // Each of the 11 visit counts starts at -2 instead of the default 0.
                AreaVisitNumArray[i] = -2;
            }
            // Arrays of a class type start with null slots; filling both here means every flag
            // slot exists on a new record.
            for (int i = 0; i < ScenarioFlags.Length; i++)
            {
                ScenarioFlags[i] = new SaveUtil.SaveBitCount();
            }
        }

        public bool IsSave
        {
            // True only when ScenarioID is non-empty, so a freshly created record, whose
            // ScenarioID is string.Empty, reports false.
            get { return ScenarioID == string.Empty ? false : true; }
        }
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// ゲームクリア時にNEWゲームでセーブするクラス
    /// </summary>
    [Serializable]
    public class Tutorial : SaveUtil.SaveDataBase
    {
        // シナリオ進行度合い
        public int TutorialIndex = 0;

        // 情報獲得フラグ
        public SaveUtil.SaveBitCount[] TutorialFlags = new SaveUtil.SaveBitCount[2];

        /// <summary>
        /// 最初の導入台詞
        /// </summary>
        public bool IsTutorialEnd = false;

        /// <summary>
        /// このフラグが立っていない時にチェックしてセーブを上書き。
        /// 現状、初期導入台詞終了か、特訓内のダイアログ進行中。
        /// </summary>
        public bool IsTutorialSaveEnd = false;

        /// <summary>
        /// While IsTutorialSaveEnd is false, SaveDataManager.IsCheckTutorialSave returns true and
        /// SaveMainMenu, SaveTimeZoneChange and SaveMessageEnd return without saving; SaveDream and
        /// the other save calls do not check it. The constructor fills both flag slots.
        /// </summary>
        public Tutorial()
        {
            for (int i = 0; i < TutorialFlags.Length; i++)
            {
                TutorialFlags[i] = new SaveUtil.SaveBitCount();
            }
        }
    }
    #endregion

    #region PlayerTag
    [Serializable]
    public class PlayerTag : SaveUtil.SaveDataBase
    {
        public string LastName = string.Empty; // 姓の名前
        public string FirstName = string.Empty; // 名前の名前
        public string PlayerCommandString = string.Empty; // プレイヤー入力のString
        public string HisCommandString = string.Empty; // 彼入力のString

        public PlayerTag()
        {

        }
    }
    #endregion

    #region TopicData
    [Serializable]
    public class TopicData : SaveUtil.SaveDataBase
    {
        // トピック配列
        public List<string> TopicList = new List<string>();

        // タブトピックにセットされているトピック配列
        public TopicMan.TabTopicListData[] SelectList = new TopicMan.TabTopicListData[4];

        // 情報獲得フラグ
        public SaveUtil.SaveBitCount[] TopicFlags = new SaveUtil.SaveBitCount[5];

        // 彼をメール相手の相手に変更するリスト
        public List<int> SendCountList = new List<int>();

        // 届いたトピックリスト
        public SaveUtil.SaveBitCount IncomeTopicFlags = new SaveUtil.SaveBitCount();

        public TopicData()
        {
            for (int i = 0; i < TopicFlags.Length; i++)
            {
                TopicFlags[i] = new SaveUtil.SaveBitCount();
            }
            // All four tab slots get an empty TabTopicListData, like the five flag slots above.
            for (int i = 0; i < SelectList.Length; i++)
            {
                SelectList[i] = new TopicMan.TabTopicListData();
            }
        }

        public void AddSendCountList(int idx, int value)
        {
            // Pads with zeros until idx is a valid index, then overwrites it: on an empty list,
            // idx 2 adds three zeros and sets the third to value. A negative idx skips the loop
            // and the indexer throws ArgumentOutOfRangeException.
            while (SendCountList.Count <= idx)
            {
                SendCountList.Add(0);
            }
            SendCountList[idx] = value;
        }
    }
    #endregion

    #region TopicLog
    [Serializable]
    public class TopicLog : SaveUtil.SaveDataBase
    {
        // トピック配列
        public TopicLogMan.LogSaveData LogList = new TopicLogMan.LogSaveData();

        public TopicLog()
        {
        }
    }
    #endregion

    #region TimeLineLog
    [Serializable]
    public class TimeLineLog : SaveUtil.SaveDataBase
    {
        // 保存用トピックログデータリスト
        public List<TopicTextMan.TopicLog> PastLogDataList = new List<TopicTextMan.TopicLog>();
        /// <summary>
        /// Both current-log objects start allocated, so a new record never holds null here.
        /// </summary>
        public TopicTextMan.TopicLog NowLogData = new TopicTextMan.TopicLog();
        public TopicTextMan.TopicNowData TopicNowData = new TopicTextMan.TopicNowData();

        public TimeLineLog()
        {
        }
    }
    #endregion

    #region Accumulation
    [Serializable]
    public class Accumulation : SaveUtil.SaveDataBase
    {
        // システム取得アイテム
        public MainSystem.AccumInfo Accum = new MainSystem.AccumInfo();

        public Accumulation()
        {
        }
    }
    #endregion

    #region BackLog
    [Serializable]
    public class BackLog : SaveUtil.SaveDataBase
    {
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<BackLogManager.BackLoginfo> List = new List<BackLogManager.BackLoginfo>();

        public BackLog()
        {
        }
    }
    #endregion
}
