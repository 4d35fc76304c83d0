/*
 * Holds the messenger's conversation table and the conversation under way. LoadNewTopic puts the
 * rows of one topic into TextCommandList and starts its log; the MessageEventController then walks
 * those rows, records each message here and ends the topic, which moves its log to the past logs
 * and hands it to TopicLogMan. The topic under way, the row reached and the loop replies already
 * used are kept in Save.TimeLineLog, so a conversation goes on after a restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TopicTextMan : InitSingleton<TopicTextMan>
{
    private const string DataPath = "Data/03Message/TopicText";

    /// <summary>
    /// 会話の行の種類
    /// </summary>
    public enum Command
    {
        Start,          // トピックの最初の文章 (送信欄に出る)
        Talk,           // 文章 (Sender がプレイヤータグなら自分、それ以外は相手)
        Photo,          // 自分の写真 (Text がファイル名)
        Branch,         // 返信分岐 (直後の Reply が選択肢)
        BranchShuffle,  // 選択肢を並べ替える返信分岐
        BranchLoop,     // 全部選ぶまで戻ってくる返信分岐 (抜けたら BranchTargetID へ)
        Reply,          // 選択肢 (BranchTargetID が送信する文章の行)
        Jump,           // BranchTargetID へ
        LoopEnd,        // ループ分岐へ戻る
        QuestClear,     // クエストクリアのスタンプ
        End,            // 会話終了
    }

    [Serializable]
    public class TopicTextData
    {
        public string ID = string.Empty;
        public string TopicID = string.Empty;
        public Command Command;
        public string Sender = string.Empty;
        public string Text = string.Empty;
        public string BranchTargetID = string.Empty;
        public float Wait;              // 相手の文章が届くまでの秒数
    }

    /// <summary>
    /// 1トピック分のメッセージ (Save.TimeLineLog)
    /// </summary>
    [Serializable]
    public class TopicLog
    {
        public string TopicID = string.Empty;
        public int Term;                // 過去ログの通し番号
        public List<MessageData> MessageList = new List<MessageData>();
    }

    /// <summary>
    /// 進行中のトピック (Save.TimeLineLog)
    /// </summary>
    [Serializable]
    public class TopicNowData
    {
        public string TopicID = string.Empty;
        public bool IsProgress;
        public int Index;               // 次に実行する行
        public int LoopIndex = -1;      // 実行中のループ分岐の行
        public List<string> UsedReplyIDList = new List<string>();
    }

    private List<TopicTextData> _TableDataList = new List<TopicTextData>();
    private Save.TimeLineLog _SaveData = new Save.TimeLineLog();

    /// <summary>進行中のトピックの行</summary>
    public List<TopicTextData> TextCommandList { get; private set; }

    public TopicNowData NowData { get { return _SaveData.TopicNowData; } }

    public bool IsTopicProgress { get { return NowData.IsProgress; } }

    /// <summary>
    /// トピックの最初の文章 (候補が複数あることがある)
    /// </summary>
    public List<TopicTextData> GetFirstTopicTextData(string topicID)
    {
        return _TableDataList.Where(data => data.TopicID == topicID && data.Command == Command.Start).ToList();
    }

    /// <summary>
    /// トピックを開始する
    /// </summary>
    public void LoadNewTopic(string topicID)
    {
        TextCommandList = GetTopicRows(topicID);
        _SaveData.TopicNowData = new TopicNowData() { TopicID = topicID, IsProgress = true };
        _SaveData.NowLogData = new TopicLog() { TopicID = topicID };
        Save();
    }

    /// <summary>
    /// 進行を保存する
    /// </summary>
    public void Save()
    {
        SaveDataManager.I.SetSaveData<Save.TimeLineLog>(_SaveData);
    }

    /// <summary>
    /// 表示したメッセージを記録する
    /// </summary>
    public void AddNowLog(MessageData data)
    {
        _SaveData.NowLogData.MessageList.Add(data);
        Save();
    }

    /// <summary>
    /// トピックを終えて、ログを過去ログへ移す
    /// </summary>
    public void EndTopic()
    {
        var log = _SaveData.NowLogData;
        log.Term = _SaveData.PastLogDataList.Count;
        _SaveData.PastLogDataList.Add(log);
        Singleton<TopicLogMan>.Ins.AddLog(log.TopicID, log.Term);

        _SaveData.NowLogData = new TopicLog();
        _SaveData.TopicNowData = new TopicNowData();
        Save();
    }

    private List<TopicTextData> GetTopicRows(string topicID)
    {
        return _TableDataList.Where(data => data.TopicID == topicID).ToList();
    }

    private void SetDatData()
    {
        Func<List<string>, TopicTextData> toInitialize = (List<string> values) =>
        {
            var ret = new TopicTextData();
            int i = 0;
            ret.ID = values[i++];
            ret.TopicID = values[i++];
            ret.Command = values[i++].ToEnum<Command>();
            ret.Sender = values[i++];
            ret.Text = values[i++];
            ret.BranchTargetID = values[i++];
            ret.Wait = values[i++].ToFloat();
            return ret;
        };

        _TableDataList = this.CreateDataListFromDat<TopicTextData>(DataPath, toInitialize);
    }

    /// <summary>
    /// 起動
    /// </summary>
    public override void OnTriggerInitialize()
    {
        SetDatData();

        //ロード : 進行中のトピックがあれば続きから
        _SaveData = SaveDataManager.I.GetSaveData<Save.TimeLineLog>();
        TextCommandList = GetTopicRows(NowData.TopicID);
    }
}
