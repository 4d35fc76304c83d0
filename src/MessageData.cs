/*
 * One message of the messenger's timeline: its kind, its text, its sender and, for a quest-clear
 * stamp, the still it unlocks. The conversation's messages are kept in the save as they are shown.
 */
using System;

[Serializable]
public class MessageData
{
    public enum MessageType
    {
        MyMessage,              // 自分の文章
        MyPhoto,                // 自分の写真 (Text がファイル名)
        PartnerMessage,         // 相手の文章
        PartnerWritingMessage,  // 相手が入力中
        QuestClear,             // クエストクリアのスタンプ (ID がスチルID)
        EndLine,                // トピック終了 (Text がトピック名)
        Patting,                // トピックの区切り
    }

    public MessageType MsgType;
    public string ID = string.Empty;
    public string SenderName = string.Empty;
    public string Text = string.Empty;

    /// <summary>
    /// メッセージ相手の名前 (ローカライズ後)
    /// </summary>
    public static string PartnerName
    {
        get
        {
            var key = (MainSystem.Ins.CharacterNoNow == 1) ? "ctc_cs_textReplace_aoi3" : "ctc_cs_textReplace_haruto3";
            return localization.GetInstance().getKey(key);
        }
    }

    /// <summary>
    /// 相手の入力中表示
    /// </summary>
    public static MessageData CreatePartnerMessageData()
    {
        return new MessageData() { MsgType = MessageType.PartnerWritingMessage, SenderName = PartnerName };
    }
}
