/*
 * Defines the master list of content IDs and answers whether an ID belongs to Aoi. IsAoi tests the
 * ID against each inclusive range in AoiList, and Between compares enum values by their underlying
 * integers, so the answer depends entirely on member order in Contents. Haruto has no list of its
 * own; an ID is simply not Aoi when it falls outside every range, which also covers none,
 * Versatile, NoUse, Unknown and _Invaild.
 */
using System.Linq;
using UnityEngine;

public class ContentsIDList
{
    /// <summary>
    /// Inclusive range of Contents values from first to last; a pair with both ends equal covers a
    /// single ID.
    /// </summary>
    private struct ContentPair
    {
        public Contents ContentA;
        public Contents ContentB;
    }

    /// <summary>
    /// Eight ranges, one per Aoi group. With the current order they cover values 5, 11–15, 34–51,
    /// 58–63, 79–93, 111–127, 161–188 and 189–193. A new Aoi group needs its own pair here, and a
    /// member added at either end of a group must become the new bound or it is left out.
    /// </summary>
    private static readonly ContentPair[] AoiList = new[]
    {
        new ContentPair() {ContentA = Contents.NonAssetBundle_Aoi, ContentB = Contents.NonAssetBundle_Aoi},
        new ContentPair() {ContentA = Contents.Aoi_EP_2, ContentB = Contents.Aoi_EP_6},
        new ContentPair() {ContentA = Contents.Aoi_Visit_Ext_1_1, ContentB = Contents.Aoi_Visit_Ext_6_3},
        new ContentPair() {ContentA = Contents.Aoi_Visit_Memorial_1, ContentB = Contents.Aoi_Visit_Memorial_6},
        new ContentPair() {ContentA = Contents.Aoi_Visit_Special_1, ContentB = Contents.Aoi_Visit_Special_15},
        new ContentPair() {ContentA = Contents.Aoi_Accessory_1, ContentB = Contents.Aoi_Accessory_17},
        new ContentPair() {ContentA = Contents.Aoi_Telephone_0, ContentB = Contents.Aoi_Telephone_27},
        new ContentPair() {ContentA = Contents.Aoi_TelephoneEx_1, ContentB = Contents.Aoi_TelephoneEx_5},
    };

    /// <summary>
    /// <paramref name="self"/>が、<paramref name="min"/>と<paramref name="max"/>の間にあるか調べる
    /// </summary>
    /// <param name="self">自分自身</param>
    /// <param name="min">最小値</param>
    /// <param name="max">最大値</param>
    /// <returns></returns>
    static bool Between(Contents self, Contents min, Contents max)
    {
        // Both ends count: Between(Aoi_EP_2, Aoi_EP_2, Aoi_EP_6) is true. If min comes after max,
        // no value passes.
        return min <= self && self <= max;
    }

    /// <summary>
    /// コンテンツがアオイのものかどうかを調べる
    /// </summary>
    /// <param name="contents">コンテンツID一覧</param>
    /// <returns>アオイのコンテンツならtrue</returns>
    public static bool IsAoi(Contents contents)
    {
        // Any stops at the first range that holds the ID. Example: Aoi_EP_4 (13) lies in 11–15, so
        // true; Haruto_Telephone_5 (133) sits between Aoi_Accessory_17 (127) and Aoi_Telephone_0
        // (161), matches no pair and gives false. A cast integer with no member name is tested the
        // same way, by number alone.
        return AoiList.Any(x => Between(contents, x.ContentA, x.ContentB));
    }

    /// <summary>
    /// コンテンツIDの大元
    /// </summary>
    /// <remarks>
    /// exelに書いてあるものから、使用していないものをいくつか選んできて、実装の都合上、メソッドなどを付け加えた項目を、この大元から持ってくる。
    /// </remarks>
    public enum Contents
    {
        /// <summary>
        /// Values are positional: only the first three are set explicitly, Unknown is 3 and each
        /// later member is one more than the one before. Haruto and Aoi groups alternate, so
        /// inserting, removing or reordering a member shifts every value after it and can move IDs
        /// into or out of the AoiList ranges.
        /// </summary>
        none = 0,
        Versatile = 1,
        NoUse = 2,
        Unknown,

        /// <summary>
        /// NonAssetBundle_Haruto is 4 and lies in no AoiList range; NonAssetBundle_Aoi (5) forms
        /// the single-ID first pair.
        /// </summary>
        NonAssetBundle_Haruto,
        /// <summary>
        /// The groups that follow run Haruto_EP 6–10, Aoi_EP 11–15, Haruto_Visit_Ext 16–33,
        /// Aoi_Visit_Ext 34–51, Haruto_Visit_Memorial 52–57 and Aoi_Visit_Memorial 58–63.
        /// </summary>
        NonAssetBundle_Aoi,
        /// <summary>
        /// ・壁紙_春翔編
        /// </summary>
        Haruto_EP_2,
        /// <summary>
        /// ・壁紙_春翔編
        /// </summary>
        Haruto_EP_3,
        /// <summary>
        /// ・壁紙_春翔編
        /// </summary>
        Haruto_EP_4,
        /// <summary>
        /// ・壁紙_春翔編
        /// </summary>
        Haruto_EP_5,
        /// <summary>
        /// ・壁紙_春翔編
        /// </summary>
        Haruto_EP_6,

        /// <summary>
        /// ・壁紙_葵編
        /// </summary>
        Aoi_EP_2,
        /// <summary>
        /// ・壁紙_葵編
        /// </summary>
        Aoi_EP_3,
        /// <summary>
        /// ・壁紙_葵編
        /// </summary>
        Aoi_EP_4,
        /// <summary>
        /// ・壁紙_葵編
        /// </summary>
        Aoi_EP_5,
        /// <summary>
        /// ・壁紙_葵編
        /// </summary>
        Aoi_EP_6,

        /// <summary>
        /// 夜通し「葵が倒れるシーン」
        /// </summary>
        Haruto_Visit_Ext_1_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Haruto_Visit_Ext_1_2,
        /// <summary>
        /// 夜通し「パズル①」
        /// </summary>
        Haruto_Visit_Ext_1_3,

        /// <summary>
        /// 夜通し「夢の内容自由」
        /// </summary>
        Haruto_Visit_Ext_2_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Haruto_Visit_Ext_2_2,
        /// <summary>
        /// 夜通し「パズル①②」
        /// </summary>
        Haruto_Visit_Ext_2_3,

        /// <summary>
        /// 夜通し「夢の内容=全裸」
        /// </summary>
        Haruto_Visit_Ext_3_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Haruto_Visit_Ext_3_2,
        /// <summary>
        /// 夜通し「パズル①②③」
        /// </summary>
        Haruto_Visit_Ext_3_3,

        /// <summary>
        /// 夜通し「夢の内容=パンツ」
        /// </summary>
        Haruto_Visit_Ext_4_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Haruto_Visit_Ext_4_2,
        /// <summary>
        /// 夜通し「パズル①②～④」
        /// </summary>
        Haruto_Visit_Ext_4_3,

        /// <summary>
        /// 夜通し「葵が猫になるシーン」
        /// </summary>
        Haruto_Visit_Ext_5_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Haruto_Visit_Ext_5_2,
        /// <summary>
        /// 夜通し「パズル①②～⑤」
        /// </summary>
        Haruto_Visit_Ext_5_3,

        /// <summary>
        /// 夜通し「パズル①②～⑥」
        /// </summary>
        Haruto_Visit_Ext_6_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Haruto_Visit_Ext_6_2,
        /// <summary>
        /// 夜通し「ゴール」
        /// </summary>
        Haruto_Visit_Ext_6_3,

        /// <summary>
        /// 夜通し「葵が倒れるシーン」
        /// </summary>
        Aoi_Visit_Ext_1_1,
        /// <summary>
        /// 夜通し「葵シーン」
        /// </summary>
        Aoi_Visit_Ext_1_2,
        /// <summary>
        /// 夜通し「パズル①」
        /// </summary>
        Aoi_Visit_Ext_1_3,

        /// <summary>
        /// 夜通し「夢の内容自由」
        /// </summary>
        Aoi_Visit_Ext_2_1,
        /// <summary>
        /// 夜通し「春翔シーン」
        /// </summary>
        Aoi_Visit_Ext_2_2,
        /// <summary>
        /// 夜通し「パズル①②」
        /// </summary>
        Aoi_Visit_Ext_2_3,

        /// <summary>
        /// 夜通し「夢の内容=背中に乗って指を絡める」
        /// </summary>
        Aoi_Visit_Ext_3_1,
        /// <summary>
        /// 夜通し「春翔シーン」
        /// </summary>
        Aoi_Visit_Ext_3_2,
        /// <summary>
        /// 夜通し「パズル①②③」
        /// </summary>
        Aoi_Visit_Ext_3_3,

        /// <summary>
        /// 夜通し「夢の内容=黒タイツ」
        /// </summary>
        Aoi_Visit_Ext_4_1,
        /// <summary>
        /// 夜通し「春翔シーン」
        /// </summary>
        Aoi_Visit_Ext_4_2,
        /// <summary>
        /// 夜通し「パズル①②～④」
        /// </summary>
        Aoi_Visit_Ext_4_3,

        /// <summary>
        /// 夜通し「夢の内容=GIJCOの姿ですごろくして負かす」
        /// </summary>
        Aoi_Visit_Ext_5_1,
        /// <summary>
        /// 夜通し「春翔シーン」
        /// </summary>
        Aoi_Visit_Ext_5_2,
        /// <summary>
        /// 夜通し「パズル①②～⑤」
        /// </summary>
        Aoi_Visit_Ext_5_3,

        /// <summary>
        /// 夜通し「パズル①②～⑥」
        /// </summary>
        Aoi_Visit_Ext_6_1,
        /// <summary>
        /// 夜通し「春翔シーン」
        /// </summary>
        Aoi_Visit_Ext_6_2,
        /// <summary>
        /// 夜通し「ゴール」
        /// </summary>
        Aoi_Visit_Ext_6_3,

        /// <summary>
        /// 訪問「EP２」
        /// </summary>
        Haruto_Visit_Memorial_1,
        /// <summary>
        /// 訪問「EP3」
        /// </summary>
        Haruto_Visit_Memorial_2,
        /// <summary>
        ///訪問「EP4」
        /// </summary>
        Haruto_Visit_Memorial_3,
        /// <summary>
        /// 訪問「EP5」
        /// </summary>
        Haruto_Visit_Memorial_4,
        /// <summary>
        /// 訪問「EP6」
        /// </summary>
        Haruto_Visit_Memorial_5,
        /// <summary>
        /// 訪問「EP7」
        /// </summary>
        Haruto_Visit_Memorial_6,

        /// <summary>
        /// 訪問「EP２」
        /// </summary>
        Aoi_Visit_Memorial_1,
        /// <summary>
        /// 訪問「EP3」
        /// </summary>
        Aoi_Visit_Memorial_2,
        /// <summary>
        ///訪問「EP4」
        /// </summary>
        Aoi_Visit_Memorial_3,
        /// <summary>
        /// 訪問「EP5」
        /// </summary>
        Aoi_Visit_Memorial_4,
        /// <summary>
        /// 訪問「EP6」
        /// </summary>
        Aoi_Visit_Memorial_5,
        /// <summary>
        /// 訪問「EP7」
        /// </summary>
        Aoi_Visit_Memorial_6,

        /// <summary>
        /// Haruto_Visit_Special spans 64–78; these fifteen IDs lie between Aoi_Visit_Memorial_6
        /// (63) and Aoi_Visit_Special_1 (79), outside every Aoi range.
        /// </summary>
        Haruto_Visit_Special_1,// 訪問「0：00-」
        Haruto_Visit_Special_2,// 訪問「1：00-」
        Haruto_Visit_Special_3,// 訪問「2：00-」
        Haruto_Visit_Special_4,// 訪問「3：00-」
        Haruto_Visit_Special_5,// 訪問「4：00-」
        Haruto_Visit_Special_6,// 訪問「5：00-」
        Haruto_Visit_Special_7,// 訪問「6：00-」
        Haruto_Visit_Special_8,//訪問「7：00-」
        Haruto_Visit_Special_9,//訪問「8：00-」
        Haruto_Visit_Special_10,//訪問「9：00-」
        Haruto_Visit_Special_11,//訪問「10：00-」
        Haruto_Visit_Special_12,//訪問「11：00-」
        Haruto_Visit_Special_13,//訪問「12：00-」
        Haruto_Visit_Special_14,//訪問「13：00-」
        Haruto_Visit_Special_15,//訪問「14：00-」


        /// <summary>
        /// Aoi_Visit_Special spans 79–93, matching the pair from Aoi_Visit_Special_1 to
        /// Aoi_Visit_Special_15.
        /// </summary>
        Aoi_Visit_Special_1,//訪問「0：00-」
        Aoi_Visit_Special_2,//訪問「1：00-」
        Aoi_Visit_Special_3,//訪問「2：00-」
        Aoi_Visit_Special_4,//訪問「3：00-」
        Aoi_Visit_Special_5,//訪問「4：00-」
        Aoi_Visit_Special_6,//訪問「5：00-」
        Aoi_Visit_Special_7,//訪問「6：00-」
        Aoi_Visit_Special_8,//訪問「7：00-」
        Aoi_Visit_Special_9,//訪問「8：00-」
        Aoi_Visit_Special_10,//訪問「9：00-」
        Aoi_Visit_Special_11,//訪問「10：00-」
        Aoi_Visit_Special_12,//訪問「11：00-」
        Aoi_Visit_Special_13,//訪問「12：00-」
        Aoi_Visit_Special_14,//訪問「13：00-」
        Aoi_Visit_Special_15,//訪問「14：00-」

        /// <summary>
        /// Haruto_Accessory spans 94–110, seventeen IDs in the same item order as the Aoi
        /// accessories that follow.
        /// </summary>
        Haruto_Accessory_1,//アクセサリー「眼鏡」
        Haruto_Accessory_2,//アクセサリー「首かざりA」
        Haruto_Accessory_3,//アクセサリー「首かざりB」
        Haruto_Accessory_4,//アクセサリー「首かざりC」
        Haruto_Accessory_5,//アクセサリー「ネクタイA」
        Haruto_Accessory_6,//アクセサリー「ネクタイB」
        Haruto_Accessory_7,//アクセサリー「ネクタイC」
        Haruto_Accessory_8,//アクセサリー「ブランケットA」
        Haruto_Accessory_9,//アクセサリー「ブランケットB」
        Haruto_Accessory_10,//アクセサリー「ブランケットC」
        Haruto_Accessory_11,//アクセサリー「猫耳あり」
        Haruto_Accessory_12,//アクセサリー「猫しっぽ」
        Haruto_Accessory_13,//アクセサリー「尻尾」
        Haruto_Accessory_14,//アクセサリー「猫手袋」
        Haruto_Accessory_15,//アクセサリー「猫くつした」
        Haruto_Accessory_16,//アクセサリー「ネコバンドA」
        Haruto_Accessory_17,//アクセサリー「ネコバンドB」

        /// <summary>
        /// Aoi_Accessory spans 111–127; Aoi_Accessory_17 is the upper bound of its AoiList pair.
        /// </summary>
        Aoi_Accessory_1,//アクセサリー「眼鏡」
        Aoi_Accessory_2,//アクセサリー「首かざりA」
        Aoi_Accessory_3,//アクセサリー「首かざりB」
        Aoi_Accessory_4,//アクセサリー「首かざりC」
        Aoi_Accessory_5,//アクセサリー「ネクタイA」
        Aoi_Accessory_6,//アクセサリー「ネクタイB」
        Aoi_Accessory_7,//アクセサリー「ネクタイC」
        Aoi_Accessory_8,//アクセサリー「ブランケットA」
        Aoi_Accessory_9,//アクセサリー「ブランケットB」
        Aoi_Accessory_10,//アクセサリー「ブランケットC」
        Aoi_Accessory_11,//アクセサリー「猫耳あり」
        Aoi_Accessory_12,//アクセサリー「猫しっぽ」
        Aoi_Accessory_13,//アクセサリー「尻尾」
        Aoi_Accessory_14,//アクセサリー「猫手袋」
        Aoi_Accessory_15,//アクセサリー「猫くつした」
        Aoi_Accessory_16,//アクセサリー「ネコバンドA」
        Aoi_Accessory_17,//アクセサリー「ネコバンドB」

        /// <summary>
        /// Haruto_Telephone starts at suffix 0, so its 28 IDs span 128–155 and the last suffix is
        /// one less than the count.
        /// </summary>
        Haruto_Telephone_0,//電話「0：30-」
        Haruto_Telephone_1,//電話「0：40-」
        Haruto_Telephone_2,//電話「0：50-」
        Haruto_Telephone_3,//電話「1：00-」
        Haruto_Telephone_4,//電話「1：11-」
        Haruto_Telephone_5,//電話「1：22-」
        Haruto_Telephone_6,//電話「1：33-」
        Haruto_Telephone_7,//電話「1：44-」
        Haruto_Telephone_8,//電話「1：55-」
        Haruto_Telephone_9,//電話「2：10-」
        Haruto_Telephone_10,//電話「2：20-」
        Haruto_Telephone_11,//電話「2：30-」
        Haruto_Telephone_12,//電話「2：40-」
        Haruto_Telephone_13,//電話「2：50-」
        Haruto_Telephone_14,//電話「3：10-」
        Haruto_Telephone_15,//電話「3：12-」
        Haruto_Telephone_16,//電話「3：15-」
        Haruto_Telephone_17,//電話「3：22-」
        Haruto_Telephone_18,//電話「3：23-」
        Haruto_Telephone_19,//電話「3：30-」
        Haruto_Telephone_20,//電話「3：34-」
        Haruto_Telephone_21,//電話「3：41-」
        Haruto_Telephone_22,//電話「3：45-」
        Haruto_Telephone_23,//電話「3：55-」
        Haruto_Telephone_24,//電話「4：10-」
        Haruto_Telephone_25,//電話「4：20-」
        Haruto_Telephone_26,//電話「4：30-」
        Haruto_Telephone_27,//電話「5：30-」

        /// <summary>
        /// Haruto_TelephoneEx spans 156–160, placed right after Haruto's telephone IDs and before
        /// Aoi's.
        /// </summary>
        Haruto_TelephoneEx_1,//初めてかけた時
        Haruto_TelephoneEx_2,//Haruto_TelephoneCall_1でキャンセル
        Haruto_TelephoneEx_3,//自宅で一晩過ごした
        Haruto_TelephoneEx_4,//訪問追加
        Haruto_TelephoneEx_5,//ゲーム終了後5：31

        /// <summary>
        /// Aoi_Telephone spans 161–188; its times differ from Haruto's list, but both groups hold
        /// 28 IDs starting at suffix 0.
        /// </summary>
        Aoi_Telephone_0,//電話「0：30-」
        Aoi_Telephone_1,//電話「0：35-」
        Aoi_Telephone_2,//電話「0：40-」
        Aoi_Telephone_3,//電話「0：45-」
        Aoi_Telephone_4,//電話「0：50-」
        Aoi_Telephone_5,//電話「0：55-」
        Aoi_Telephone_6,//電話「1：00-」
        Aoi_Telephone_7,//電話「1：11-」
        Aoi_Telephone_8,//電話「1：22-」
        Aoi_Telephone_9,//電話「1：33-」
        Aoi_Telephone_10,//電話「1：44-」
        Aoi_Telephone_11,//電話「1：55-」
        Aoi_Telephone_12,//電話「2：00-」
        Aoi_Telephone_13,//電話「2：05-」
        Aoi_Telephone_14,//電話「2：10-」
        Aoi_Telephone_15,//電話「2：20-」
        Aoi_Telephone_16,//電話「2：30-」
        Aoi_Telephone_17,//電話「2：40-」
        Aoi_Telephone_18,//電話「2：50-」
        Aoi_Telephone_19,//電話「3：10-」
        Aoi_Telephone_20,//電話「3：12-」
        Aoi_Telephone_21,//電話「3：15-」
        Aoi_Telephone_22,//電話「3：22-」
        Aoi_Telephone_23,//電話「3：23-」
        Aoi_Telephone_24,//電話「3：30-」
        Aoi_Telephone_25,//電話「3：34-」
        Aoi_Telephone_26,//電話「3：41-」
        Aoi_Telephone_27,//電話「3：45-」

        /// <summary>
        /// Aoi_TelephoneEx spans 189–193 and is covered by its own pair rather than joined to
        /// Aoi_Telephone's.
        /// </summary>
        Aoi_TelephoneEx_1,//初めてかけた時
        Aoi_TelephoneEx_2,//Aoi_TelephoneCall_1でキャンセル
        Aoi_TelephoneEx_3,//自宅で一晩過ごした
        Aoi_TelephoneEx_4,//訪問追加
        Aoi_TelephoneEx_5,//ゲーム終了後5：31


        /// <summary>
        /// _Invaild is 194, one past Aoi_TelephoneEx_5, and lies in no range; any ID added before
        /// it raises its value.
        /// </summary>
        _Invaild,//これ以下のは無し。
    }
}
