/*
 * Central UI definitions: fixed web and store addresses, the character, location, episode and
 * content enums, and static conversions between them and the area, visit-table and costume types
 * used elsewhere. Each conversion is a switch whose default case is the fallback, usually a
 * None-like value, and ToArea and ToLocation also log an error there. Display names come from
 * localization.GetInstance().getKey with fixed keys. Everything is static and holds no state,
 * apart from the public static strings, which any code can reassign.
 */
using System;

public class UIDef
{
    /// <summary>
    /// Callers use these addresses as they are; because they are public static and not readonly,
    /// any code can overwrite them at runtime.
    /// </summary>
    public static string ContactUsURL = "https://www.game-portal.example/member/login/app?mobile_flag=1";
    public static string HomePageURL = "http://app.game-portal.example/";
    public static string HelpURL = "http://app.game-portal.example/help/";
    public static string ApplieURL = "https://play.google.com/store/apps/details?id=com.example.app";
    public static string StylishMotokuru = "http://app.game-portal.example/verchk/check.json";

    /// <summary>
    /// Members start at 0, so Num equals the number of characters, 3.
    /// </summary>
    public enum Chara : int
    {
        Haruto,      // ハルト
        Aoi,         // アオイ
        Motokuru,    // モトクル
        Num,
    }
    
    /// <summary>
    // ロケーションリスト
    /// </summary>
    public enum Location : int
    {
        /// <summary>
        /// None______ is -1, outside the 0..11 range of real places, and MaxNum____ takes 12, one
        /// past the last place, so it works as the count.
        /// </summary>
        None______ = -1,        // なし
        MyRoom____ = 0,         // マイルーム
        Shop______ = 1,         // 商店街
        Park______ = 2,         // 公園・踏切
        Cafe______ = 3,         // 喫茶店
        Cafeteria_ = 4,         // 学生食堂
        Farm______ = 5,         // 牧場
        Library___ = 6,         // 図書館
        LoadMaster = 7,         // 道の駅
        Beach_____ = 8,         // 海岸の街
        WoodArea__ = 9,         // 雑木林の境地
        Landfills_ = 10,        // 埋め立て地の工業地帯
        WindCape__ = 11,        // 風岬の祠
        MaxNum____,
    };

    /// <summary>
    /// マーカーの位置タイプ
    /// </summary>
    public enum LocationPos : int
    {
        /// <summary>
        /// None is what ToPos returns for a location that has no map side.
        /// </summary>
        Left,
        Middle,
        Right,
        None
    }

    /// <summary>
    // ロケーションをMapに変換して返す
    /// </summary>
    public static AdventureMan.Area ToArea ( Location location )
    {
        // MyRoom____ has no Area counterpart, so it falls to the default along with None______ and
        // MaxNum____: an error is logged and AdventureMan.Area.Num comes back as the fallback.
        switch (location)
        {
            case Location.Shop______: return AdventureMan.Area.GeneralShop;
            case Location.Park______: return AdventureMan.Area.Park;
            case Location.Cafe______: return AdventureMan.Area.Cafe;
            case Location.Cafeteria_: return AdventureMan.Area.Cafeteria;
            case Location.Farm______: return AdventureMan.Area.Farm;
            case Location.Library___: return AdventureMan.Area.Library;
            case Location.LoadMaster: return AdventureMan.Area.LoadMaster;
            case Location.Beach_____: return AdventureMan.Area.Beach;
            case Location.WoodArea__: return AdventureMan.Area.WoodedArea;
            case Location.Landfills_: return AdventureMan.Area.Landfills;
            case Location.WindCape__: return AdventureMan.Area.WindCape;
            default:
                UnityEngine.Debug.LogError("不正な値です");
                return AdventureMan.Area.Num;
        }
    }

    /// <summary>
    // SaveDataのMap情報からロケーションを返す
    /// </summary>
    public static Location ToLocation ( AdventureMan.Area area )
    {
        // Inverse of ToArea for the eleven mapped places, so ToLocation(ToArea(x)) gives x back
        // for Shop______ through WindCape__; any other Area, Num included, logs an error and
        // yields None______.
        switch (area)
        {
            case AdventureMan.Area.GeneralShop : return Location.Shop______;
            case AdventureMan.Area.Park        : return Location.Park______;
            case AdventureMan.Area.Cafe        : return Location.Cafe______;
            case AdventureMan.Area.Cafeteria   : return Location.Cafeteria_;
            case AdventureMan.Area.Farm        : return Location.Farm______;
            case AdventureMan.Area.Library     : return Location.Library___;
            case AdventureMan.Area.LoadMaster  : return Location.LoadMaster;
            case AdventureMan.Area.Beach       : return Location.Beach_____;
            case AdventureMan.Area.WoodedArea  : return Location.WoodArea__;
            case AdventureMan.Area.Landfills   : return Location.Landfills_;
            case AdventureMan.Area.WindCape    : return Location.WindCape__;
            default:
                UnityEngine.Debug.LogError("不正な値です");
                return Location.None______;
        }
    }

    /// <summary>
    /// ロケーションの名前を取得
    /// </summary>
    public static string ToName(Location location)
    {
        // Unlike ToArea, MyRoom____ has a name here; None______ and MaxNum____ only write an
        // info-level log and return an empty string, so the caller has nothing to display but gets
        // no error.
        switch(location)
        {
            case Location.MyRoom____: return localization.GetInstance().getKey("ctc_cs_location_myroom");
            case Location.Shop______: return localization.GetInstance().getKey("ctc_cs_location_shop");
            case Location.Park______: return localization.GetInstance().getKey("ctc_cs_location_park");
            case Location.Cafe______: return localization.GetInstance().getKey("ctc_cs_location_cafe");
            case Location.Cafeteria_: return localization.GetInstance().getKey("ctc_cs_location_cafeteria");
            case Location.Farm______: return localization.GetInstance().getKey("ctc_cs_location_farm");
            case Location.Library___: return localization.GetInstance().getKey("ctc_cs_location_library");
            case Location.LoadMaster: return localization.GetInstance().getKey("ctc_cs_location_loadmaster");
            case Location.Beach_____: return localization.GetInstance().getKey("ctc_cs_location_beach");
            case Location.WoodArea__: return localization.GetInstance().getKey("ctc_cs_location_woodarea");
            case Location.Landfills_: return localization.GetInstance().getKey("ctc_cs_location_landfills");
            case Location.WindCape__: return localization.GetInstance().getKey("ctc_cs_location_windCape");//風岬の祠
            default:
                UnityEngine.Debug.Log("文字がないロケーションです。");
                return string.Empty;
        }
    }

    /// <summary>
    /// ロケーションの地図左右位置
    /// </summary>
    public static LocationPos ToPos (Location location)
    {
        // Gives the map side of each place marker, e.g. WindCape__ gives Right and Shop______
        // gives Left; values outside MyRoom____..WindCape__ give LocationPos.None.
        switch(location)
        {
            case Location.MyRoom____: return LocationPos.Middle;
            case Location.Shop______: return LocationPos.Left;
            case Location.Park______: return LocationPos.Middle;
            case Location.Cafe______: return LocationPos.Middle;
            case Location.Cafeteria_: return LocationPos.Middle;
            case Location.Farm______: return LocationPos.Left;
            case Location.Library___: return LocationPos.Left;
            case Location.LoadMaster: return LocationPos.Middle;
            case Location.Beach_____: return LocationPos.Left;
            case Location.WoodArea__: return LocationPos.Right;
            case Location.Landfills_: return LocationPos.Right;
            case Location.WindCape__: return LocationPos.Right;
            
            default:
                UnityEngine.Debug.Log("場所がないロケーションです。");
                return LocationPos.None;
        }
    }

    /// <summary>
    /// EP0..EP6 take the values 0..6, which match the two-digit number ToEpisode parses, and None
    /// takes 7.
    /// </summary>
    public enum Episode       : int
    {
        EP0,      // エピソード・ゼロ
        EP1,      // エピソード1
        EP2,      // エピソード2
        EP3,      // エピソード3
        EP4,      // エピソード4
        EP5,      // エピソード5
        EP6,      // エピソード6
        None      // なし, the end
    };

    /// <summary>
    /// None is 0 and therefore the default value of a ContentType field.
    /// </summary>
    public enum ContentType     : int
    {
        None,
        Episode,            // シナリオ
        ExtraVisitation,    // 面会
        MemorialVisitation, // メモリアル面会
        SpecialVisitation,  // スペシャル面会
        Accessory,          // アクセサリー
        TelephoneEvent,     // テレフォンイベント
        Ending              // エンディング
    };

    public enum VisitationType
    {
        None,
        Funny, // 面白い
        Pure   // 清楚
    };

    /// <summary>
    /// 面会系のContentTypeかどうか
    /// </summary>
    public static bool IsVisitation(ContentType content)
    {
        // Only the three visitation kinds count; Ending, which ToContentType can also produce from
        // visit-table data, returns false.
        if ( content == ContentType.ExtraVisitation ) return true;
        if ( content == ContentType.MemorialVisitation ) return true;
        if ( content == ContentType.SpecialVisitation ) return true;
        return false;
    }

    /// <summary>
    /// VisitTableMan.Type→ContentType
    /// </summary>
    public static ContentType ToContentType ( VisitTableMan.Type value )
    {
        // Scenario maps to ExtraVisitation, not to Episode; Monitor and DL map to the memorial and
        // special kinds, Ending to Ending, and any other Type gives None.
        switch (value)
        {
            case VisitTableMan.Type.Scenario : return ContentType.ExtraVisitation;
            case VisitTableMan.Type.Monitor  : return ContentType.MemorialVisitation;
            case VisitTableMan.Type.DL       : return ContentType.SpecialVisitation;
            case VisitTableMan.Type.Ending   : return ContentType.Ending;
            default    : return ContentType.None;
        }
    }

    public static ContentType ToContentType(string value)
    {
        // The match is exact on these fixed labels; no label produces Ending, and any unmatched or
        // differently spelt label gives None.
        switch (value)
        {
        case "シナリオ"             : return ContentType.Episode;
        case "面会"               : return ContentType.ExtraVisitation;
        case "メモリアル面会"       : return ContentType.MemorialVisitation;
        case "スペシャル面会"       : return ContentType.SpecialVisitation;
        case "アクセサリー"         : return ContentType.Accessory;
        case "テレフォンイベント"   : return ContentType.TelephoneEvent;
        default    : return ContentType.None;
        }
    }

    /// <summary>
    /// ContentType→string
    /// </summary>
    public static string ToString(ContentType content)
    {
        // Only the six listed kinds have a localization key; Ending and None return the literal
        // text "Nothing", which is not localized.
        switch(content)
        {
            case ContentType.Episode              : return localization.GetInstance().getKey("ctc_cs_TitleSystem_catecory_01");
            case ContentType.ExtraVisitation      : return localization.GetInstance().getKey("ctc_ui_UIDef_ContentType_ExtraVisitation");
            case ContentType.MemorialVisitation   : return localization.GetInstance().getKey("ctc_ui_UIDef_ContentType_MemorialVisitation");
            case ContentType.SpecialVisitation    : return localization.GetInstance().getKey("ctc_ui_UIDef_ContentType_SpecialVisitation");
            case ContentType.Accessory            : return localization.GetInstance().getKey("ctc_ui_UIDef_ContentType_Accessory");
            case ContentType.TelephoneEvent       : return localization.GetInstance().getKey("ctc_ui_UIDef_ContentType_TelephoneEvent");
            default       : return "Nothing";
        }
    }

    /// <summary>
    /// string→VisitationType
    /// </summary>
    public static VisitationType ToVisitType(string value)
    {
        // The comparison is case-sensitive, so "pure" or "PURE" yields None.
        switch(value)
        {
            case "Pure"   : return VisitationType.Pure;
            case "Funny"  : return VisitationType.Funny;
            default       : return VisitationType.None;
        }
    }

    /// <summary>
    /// enum→VisitationType
    /// </summary>
    public static VisitationType ToVisitType(VisitTableMan.Trend value)
    {
        // Only the Pure and Funny trends map; any other Trend value yields None.
        switch(value)
        {
            case VisitTableMan.Trend.Pure   : return VisitationType.Pure;
            case VisitTableMan.Trend.Funny  : return VisitationType.Funny;
            default       : return VisitationType.None;
        }
    }

    public static UIShopInfoCategoryIcon.Type ToIconType(VisitationType type)
    {
        // None, or any unlisted value, gives the NONE icon type.
        switch ( type )
        {
            case VisitationType.Funny:  return UIShopInfoCategoryIcon.Type.FUNNY;
            case VisitationType.Pure:   return UIShopInfoCategoryIcon.Type.PURE;
            default:                    return UIShopInfoCategoryIcon.Type.NONE;
        }
    }

    public static int GetBannerIndex ( Chara chara, ContentType contentTyoe )
    {
        // 主人公ごとに0 or 4から始まる
        int charaIndex = (chara == Chara.Haruto) ? 0: 4;

        // Haruto gets base 0 and every other character base 4, and each kind adds a fixed offset:
        // Aoi's SpecialVisitation is 4 + 3 = 7, Haruto's MemorialVisitation 0 + 2 = 2. Accessory,
        // Ending and None fall to the default and return the base itself, the same index as
        // Episode.
        switch ( contentTyoe )
        {
            case ContentType.Episode              : return charaIndex + 0;
            case ContentType.ExtraVisitation      : return charaIndex + 1;
            case ContentType.MemorialVisitation   : return charaIndex + 2;
            case ContentType.SpecialVisitation    : return charaIndex + 3;
            case ContentType.TelephoneEvent       : return charaIndex + 4;
            default     : return charaIndex;
        }
    }

    /// <summary>
    /// シナリオ名を送る→章に変換する
    /// </summary>
    public static Episode ToEpisode ( string scenarioID )
    {
        // An ID for which the IsNullOrEmpty extension holds gives Episode.None before any parsing.
        if ( scenarioID.IsNullOrEmpty() ) return Episode.None;

        // Reads the two characters at index 4 and 5, so the ID needs at least six characters and
        // those two must be digits, or Substring or int.Parse throws; e.g. "03" there parses to 3
        // and gives EP3.
        string episodeID = scenarioID.Substring(4, 2);
        int episodeIdNum = int.Parse(episodeID);
        // The cast keeps any parsed number as it is; only 0..7 match a named Episode.
        Episode episode = (Episode)episodeIdNum;

        return episode;
    }

    /// <summary>
    /// メッセージログの種類
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Explicit numbers fix each kind's value, so reordering the members does not change them.
        /// </summary>
        MyMessage       = 0, // 自分のメッセージ
        PartnerMessage  = 1, // パートナーのメッセージ
        EndLine         = 2, // 終了メッセージ
        MyPhoto         = 3, // 自撮り
        QuestClear      = 4, // クエストクリア
        Patting         = 5, // 撫でる
    };


    /// <summary>
    /// Bstの服正規化
    /// </summary>
    public enum UnderWear
    {
        /// <summary>
        /// None is 0; Under00..Under06 pair one-to-one with costumes h_07..h_13 through ToUnderWear
        /// and ToCostumeNo.
        /// </summary>
        None,
        Under00,
        Under01,
        Under02,
        Under03,
        Under04,
        Under05,
        Under06
    }

    public static UnderWear ToUnderWear(CostumeChange.CostumeNo cn)
    {
        // Any costume outside h_07..h_13 gives None.
        switch (cn)
        {
            case CostumeChange.CostumeNo.h_07: return UnderWear.Under00;
            case CostumeChange.CostumeNo.h_08: return UnderWear.Under01;
            case CostumeChange.CostumeNo.h_09: return UnderWear.Under02;
            case CostumeChange.CostumeNo.h_10: return UnderWear.Under03;
            case CostumeChange.CostumeNo.h_11: return UnderWear.Under04;
            case CostumeChange.CostumeNo.h_12: return UnderWear.Under05;
            case CostumeChange.CostumeNo.h_13: return UnderWear.Under06;
            default: return UnderWear.None;
        }
    }

    public static CostumeChange.CostumeNo ToCostumeNo(UnderWear uw)
    {
        // The seven underwear values map back to h_07..h_13, the reverse of ToUnderWear.
        switch(uw)
        {
            case UnderWear.Under00: return CostumeChange.CostumeNo.h_07;
            case UnderWear.Under01: return CostumeChange.CostumeNo.h_08;
            case UnderWear.Under02: return CostumeChange.CostumeNo.h_09;
            case UnderWear.Under03: return CostumeChange.CostumeNo.h_10;
            case UnderWear.Under04: return CostumeChange.CostumeNo.h_11;
            case UnderWear.Under05: return CostumeChange.CostumeNo.h_12;
            case UnderWear.Under06: return CostumeChange.CostumeNo.h_13;
            default:
                // For None, or any unmapped value, the result depends on MainSystem's current
                // character number rather than on uw: CharacterNoNow of -1 makes index 0 and gives
                // h_05, and any other value gives h_06.
                var index = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
                if ( index == 0 ) {
                    return CostumeChange.CostumeNo.h_05;
                }
                return CostumeChange.CostumeNo.h_06;
        }
    }
}
