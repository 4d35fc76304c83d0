/*
 * Holds the messenger's topic tables and the topics the player can start. OnTriggerInitialize reads
 * the topic table (five sheets) and the income table, restores each topic's state from
 * Save.TopicData, and puts every topic not yet taken into the tab its row names, marked New (a
 * memorial topic only where its visit is one of the current character's shop items). The
 * messenger lists a tab's topics, clears the New marks of the tabs viewed, and removes a topic
 * once it is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Topic rows live in TableDataList by sheet, their states in TopicFlags, and the rows listed in
/// each tab in Save.TopicData.SelectList. SetDatData must run before any lookup, because
/// TableDataList and TopicFlags stay null until then.
/// </summary>
public class TopicMan : InitSingleton<TopicMan>
{
    /// <summary>トピックの種類 (アイコン)</summary>
    public enum Type
    {
        /// <summary>
        /// Each row's Type is copied into SelectListData.Icon when the topic is stocked.
        /// </summary>
        Key,        // シナリオ
        Unique,     // 固有
        Generic,    // 汎用
        Monitor,    // モニター
        Always,     // 常時
    }

    /// <summary>相手から届くトピックの種類</summary>
    public enum IncomeType
    {
        Scenario,
        ScenarioSP,
        Monitor,
        Present,
        Always,
    }

    /// <summary>トピックの状態 (Save.TopicData.TopicFlags のカウント値)</summary>
    public enum TopicState
    {
        /// <summary>
        /// SetState stores these values as ints in the save (None 0, Stock 1, Complete 2), so
        /// reordering them changes what loaded saves mean.
        /// </summary>
        None,       // 未取得
        Stock,      // タブに置かれている
        Complete,   // 使用済み
    }

    /// <summary>タブの数 (おすすめ・日常・クエスト・つぶやき)</summary>
    public const int TabNum = 4;
    /// <summary>トピック表のシート数 (4 は記念館)</summary>
    public const int SheetNum = 5;

    /// <summary>
    /// Both paths go to CreateDataListFromDat, which turns each row of the file into one data
    /// object.
    /// </summary>
    private const string TopicDataPath = "Data/03Message/TopicList";
    private const string IncomeDataPath = "Data/03Message/IncomeList";

    //Tableの元
    [Serializable]
    public class TopicTableData
    {
        public string ID;
        public string Name;
        public Type Type;
        /// <summary>
        /// Sheet picks the list in TableDataList and the dictionary in TopicFlags, so it must lie
        /// in 0..SheetNum-1.
        /// </summary>
        public int Sheet;
        /// <summary>
        /// Tab indexes Save.TopicData.SelectList, where AddStockTopic lists the topic.
        /// </summary>
        public int Tab;
        public int Category;        // ログ画面のカテゴリ
        public bool IsDeadline;
        public string SetMonitorEventID;
        public string SetStillID;
        public string SetSPVisitID;
    }

    public class IncomeTableData
    {
        public string ID;
        public string Name;
        public IncomeType IncomeType;
        public int Tab;
        public int Category;
        public string OnMonitorID;
        public string OnStillID;
    }

    /// <summary>
    /// タブに並ぶトピック1件 (セーブされる)
    /// </summary>
    [Serializable]
    public class SelectListData
    {
        /// <summary>
        /// The fields are copied from the table row at stock time, so a later change to the table
        /// leaves entries already listed as they were.
        /// </summary>
        public string ID = string.Empty;
        public string Name = string.Empty;
        public Type Icon;
        public bool IsNew;
        public bool IsDeadline;
    }

    /// <summary>
    /// 1タブ分のトピック (Save.TopicData.SelectList)
    /// </summary>
    [Serializable]
    public class TabTopicListData
    {
        public List<SelectListData> TopicList = new List<SelectListData>();
    }

    /// <summary>シートごとのトピック表</summary>
    public List<TopicTableData>[] TableDataList { get; private set; }
    public List<IncomeTableData> IncomeDataList { get; private set; }
    /// <summary>シートごとの ID → 状態</summary>
    public Dictionary<string, TopicState>[] TopicFlags { get; private set; }

    /// <summary>
    /// THANKSトピック開始フラグ (メッセージの自動再開で下ろされる)
    /// </summary>
    public bool StartThanksTopic { get; set; }

    /// <summary>
    /// First throws when no sheet holds the ID, so callers must pass an ID from the table.
    /// </summary>
    public TopicTableData GetTopicData(string id)
    {
        return TableDataList.SelectMany(sheet => sheet).First(data => data.ID == id);
    }

    /// <summary>
    /// Like GetTopicData, this throws for an ID missing from the income table.
    /// </summary>
    public IncomeTableData GetIncomeTableData(string id)
    {
        return IncomeDataList.First(data => data.ID == id);
    }

    /// <summary>
    /// タブに並んでいるトピック
    /// </summary>
    public List<SelectListData> GetSelectList(int tabNum)
    {
        return SaveDataManager.I.GetSaveData<Save.TopicData>().SelectList[tabNum].TopicList;
    }

    public bool IsNewTopic(int tabNum)
    {
        // An empty tab gives false.
        return GetSelectList(tabNum).Any(data => data.IsNew);
    }

    /// <summary>
    /// 指定タブのNewを消す
    /// </summary>
    public void DeleateIsNew(List<int> tabList)
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        foreach (int tab in tabList)
        {
            saveData.SelectList[tab].TopicList.ForEach(data => data.IsNew = false);
        }
        // The save is written once, after every listed tab is cleared; an empty tabList writes it
        // back unchanged.
        SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
    }

    /// <summary>
    /// トピックを取得してタブに置く
    /// </summary>
    public void AddStockTopic(string id)
    {
        var table = GetTopicData(id);
        var saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();

        saveData.TopicList.AddUnique(id);
        // No check for an existing entry is made here, so stocking one ID twice lists it twice;
        // OnTriggerInitialize only calls this for topics still in state None.
        saveData.SelectList[table.Tab].TopicList.Add(new SelectListData()
        {
            ID = table.ID,
            Name = table.Name,
            Icon = table.Type,
            IsNew = true,
            IsDeadline = table.IsDeadline,
        });
        // The state goes into the same saveData object, so the single SetSaveData below writes the
        // listing and the flag together.
        SetState(saveData, table, TopicState.Stock);

        SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
    }

    /// <summary>
    /// 送信したトピックをタブから消す
    /// </summary>
    public void DeleteUsedTopic(int tabNum, int index)
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        var topicList = saveData.SelectList[tabNum].TopicList;
        // The row is looked up before RemoveAt, while index still points at the sent topic; an
        // index outside the list throws.
        var table = GetTopicData(topicList[index].ID);

        topicList.RemoveAt(index);
        saveData.TopicList.Remove(table.ID);
        SetState(saveData, table, TopicState.Complete);

        SaveDataManager.I.SetSaveData<Save.TopicData>(saveData);
    }

    private void SetState(Save.TopicData saveData, TopicTableData table, TopicState state)
    {
        TopicFlags[table.Sheet][table.ID] = state;
        // The flag is saved by the row's position in its sheet: the third row of sheet 2 writes
        // count index 2. IndexOf finds the row because table is the object held in that list.
        saveData.TopicFlags[table.Sheet].SetCount(TableDataList[table.Sheet].IndexOf(table), (int)state);
    }

    private void SetDatData()
    {
        Func<List<string>, TopicTableData> toTopic = (List<string> values) =>
        {
            var ret = new TopicTableData();
            int i = 0;
            ret.ID = values[i++];
            ret.Name = values[i++];
            ret.Type = values[i++].ToEnum<Type>();
            ret.Sheet = values[i++].ToInt();
            ret.Tab = values[i++].ToInt();
            ret.Category = values[i++].ToInt();
            ret.IsDeadline = values[i++] == "1";
            ret.SetMonitorEventID = values[i++];
            ret.SetStillID = values[i++];
            ret.SetSPVisitID = values[i++];
            return ret;
        };
        // All rows come in as one list and are split by their Sheet column below; a row whose
        // Sheet is outside 0..4 lands in no sheet.
        var topics = this.CreateDataListFromDat<TopicTableData>(TopicDataPath, toTopic);

        Func<List<string>, IncomeTableData> toIncome = (List<string> values) =>
        {
            var ret = new IncomeTableData();
            int i = 0;
            ret.ID = values[i++];
            ret.Name = values[i++];
            ret.IncomeType = values[i++].ToEnum<IncomeType>();
            ret.Tab = values[i++].ToInt();
            ret.Category = values[i++].ToInt();
            ret.OnMonitorID = values[i++];
            ret.OnStillID = values[i++];
            return ret;
        };
        IncomeDataList = this.CreateDataListFromDat<IncomeTableData>(IncomeDataPath, toIncome);

        //ロード : フラグはシート内の行位置で保存
        var saveData = SaveDataManager.I.GetSaveData<Save.TopicData>();
        TableDataList = new List<TopicTableData>[SheetNum];
        TopicFlags = new Dictionary<string, TopicState>[SheetNum];
        for (int sheet = 0; sheet < SheetNum; sheet++)
        {
            // Where keeps file order, so saved positions match rows only while the file's row
            // order stays the same.
            TableDataList[sheet] = topics.Where(data => data.Sheet == sheet).ToList();
            TopicFlags[sheet] = new Dictionary<string, TopicState>();
            for (int i = 0; i < TableDataList[sheet].Count; i++)
            {
                // A stored count of 1 comes back as Stock and 2 as Complete; a count of 0 gives
                // None.
                TopicFlags[sheet].Add(TableDataList[sheet][i].ID, (TopicState)saveData.TopicFlags[sheet].GetCount(i));
            }
        }
    }

    /// <summary>
    /// 起動
    /// </summary>
    public override void OnTriggerInitialize()
    {
        // Tables and flags must exist before the loop below reads TopicFlags.
        SetDatData();

        //まだ取得していないトピックをタブに置く
        foreach (var table in TableDataList.SelectMany(sheet => sheet))
        {
            // A memorial topic whose visit has no shop item is skipped and stays None, so it is
            // checked again on the next start.
            if (table.SetSPVisitID.HasValue() && Singleton<ShopItemMan>.Ins.GetDataFromEtcID(table.SetSPVisitID) == null)
            {
                continue;
            }
            // Only topics never taken are stocked; topics in Stock or Complete are left alone.
            if (TopicFlags[table.Sheet][table.ID] == TopicState.None)
            {
                // Each call reads and writes Save.TopicData on its own, so the save is written
                // once for every topic stocked.
                AddStockTopic(table.ID);
            }
        }
    }
}
