/*
 * Keeps which topics have logs for the messenger's log menu. Each finished topic adds the term of
 * its past log (TopicTextMan.TopicLog.Term) under its ID, saved in Save.TopicLog. LogTopicIDList
 * groups every topic and income topic ID by log tab and category, as the log menu lists them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TopicLogMan : Singleton<TopicLogMan>
{
    /// <summary>
    /// タブごとのカテゴリ数 (ストーリー: プロローグ・エピソード1～6・その他, 日常: 場所8つ・その他,
    /// クエスト: 表の最大カテゴリまで, つぶやき: カテゴリなし)
    /// </summary>
    private static readonly int[] CategoryNum = { 8, 9, 1, 1 };

    /// <summary>
    /// 1回分のログ
    /// </summary>
    [Serializable]
    public class LogTerm
    {
        public int Term;
    }

    /// <summary>
    /// トピック1つのログ一覧
    /// </summary>
    [Serializable]
    public class TopicID
    {
        public string ID = string.Empty;
        public List<LogTerm> Count = new List<LogTerm>();
    }

    /// <summary>
    /// Save.TopicLog
    /// </summary>
    [Serializable]
    public class LogSaveData
    {
        public List<TopicID> TopicList = new List<TopicID>();
    }

    private List<List<string>>[] _LogTopicIDList;

    /// <summary>
    /// [タブ][カテゴリ] → トピックID
    /// </summary>
    public List<List<string>>[] LogTopicIDList
    {
        get
        {
            if (_LogTopicIDList == null)
            {
                CreateLogTopicIDList();
            }
            return _LogTopicIDList;
        }
    }

    public TopicID GetTopicLog(string id)
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.TopicLog>();
        return saveData.LogList.TopicList.Find(data => data.ID == id) ?? new TopicID() { ID = id };
    }

    /// <summary>
    /// 終わったトピックのログを登録する
    /// </summary>
    public void AddLog(string id, int term)
    {
        var saveData = SaveDataManager.I.GetSaveData<Save.TopicLog>();
        var topic = saveData.LogList.TopicList.Find(data => data.ID == id);
        if (topic == null)
        {
            topic = new TopicID() { ID = id };
            saveData.LogList.TopicList.Add(topic);
        }
        topic.Count.Add(new LogTerm() { Term = term });
        SaveDataManager.I.SetSaveData<Save.TopicLog>(saveData);
    }

    private void CreateLogTopicIDList()
    {
        var topicMan = Singleton<TopicMan>.Ins;
        var rows = topicMan.TableDataList.SelectMany(sheet => sheet)
            .Select(data => new { data.ID, data.Tab, data.Category })
            .Concat(topicMan.IncomeDataList.Select(data => new { data.ID, data.Tab, data.Category }))
            .ToList();

        _LogTopicIDList = new List<List<string>>[TopicMan.TabNum];
        for (int tab = 0; tab < TopicMan.TabNum; tab++)
        {
            var tabRows = rows.Where(data => data.Tab == tab).ToList();
            int num = tabRows.Select(data => data.Category + 1).DefaultIfEmpty(0).Max();
            num = Mathf.Max(num, CategoryNum[tab]);

            _LogTopicIDList[tab] = new List<List<string>>();
            for (int category = 0; category < num; category++)
            {
                _LogTopicIDList[tab].Add(tabRows.Where(data => data.Category == category).Select(data => data.ID).ToList());
            }
        }
    }
}
