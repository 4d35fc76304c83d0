/*
 * Builds the messages a timeline shows from the saved conversation logs (Save.TimeLineLog): the
 * live timeline from every past topic and the topic under way, the log timeline from one past
 * topic's term.
 */
using System.Collections.Generic;

namespace Message
{
    public class MessageDataList
    {
        public List<MessageData> DataList = new List<MessageData>();

        /// <summary>
        /// セーブされている会話をすべて読む
        /// </summary>
        public void LoadLogsFromSystem()
        {
            var saveData = SaveDataManager.I.GetSaveData<Save.TimeLineLog>();
            saveData.PastLogDataList.ForEach(log => DataList.AddRange(log.MessageList));
            DataList.AddRange(saveData.NowLogData.MessageList);
        }

        /// <summary>
        /// 過去ログを1回分加える
        /// </summary>
        public void AddPastLogs(string topicID, int term)
        {
            var saveData = SaveDataManager.I.GetSaveData<Save.TimeLineLog>();
            var log = saveData.PastLogDataList.Find(data => data.TopicID == topicID && data.Term == term);
            DataList.AddRange(log.MessageList);
        }
    }
}
