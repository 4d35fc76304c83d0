/*
 * Loads a per-character comma-separated table of item rows into a list when the singleton awakes,
 * and answers lookups by prefab name and optionally by joint. Each row holds a prefab name, a
 * joint, motion-type text and six optional idle pose numbers, which ItemInfo.CreateFromExcel turns
 * into one struct. The class also holds a fixed HierarchicalJointTable of item names to linked
 * motion names, which InstallationItem reads when an item goes idle. Lookups scan the list in file
 * order and return the first match, or a default ItemInfo with no PrefabName when nothing matches.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ItemMotionInfo : Singleton<ItemMotionInfo>
{
    /// <summary>
    /// A value type, so callers get independent copies; a not-found result is default(ItemInfo),
    /// whose PrefabName is null and whose _MotionType is _InVaild.
    /// </summary>
    [System.Serializable]
    public struct ItemInfo
    {
        /// <summary>
        /// プレハブID
        /// </summary>
        public string PrefabName { get; private set; }

        /// <summary>
        /// 接続箇所
        /// </summary>
        public string Joint { get; private set; }

        /// <summary>
        /// モーション種別
        /// </summary>
        public MotionType _MotionType { get; private set; }

        /// <summary>
        /// アニメーション停止時の位置情報（室内コンテンツ用）
        /// </summary>
        public Vector3 IdlePosition { get; private set; }

        /// <summary>
        /// アニメーション停止時の回転情報（室内コンテンツ用）
        /// </summary>
        public Vector3 IdleRotationEuler { get; private set; }

        /// <summary>
        /// アニメーション停止時の位置情報ならいかどうか
        /// </summary>
        public bool IsNotIdleData { get; private set; }

        /// <summary>
        /// Columns: 0 prefab name, 1 joint, 3 motion-type text, 4 to 6 idle position x, y, z, and 7
        /// to 9 idle rotation Euler x, y, z. A row with fewer than ten fields throws
        /// IndexOutOfRangeException, since the reads reach index 9.
        /// </summary>
        public void CreateFromExcel(string[] values)
        {
            PrefabName = values[0];
            Joint = values[1];
            _MotionType = PerseMotionType(values[3]);

            // With all six pose fields empty, the row is marked IsNotIdleData and IdlePosition and
            // IdleRotationEuler stay zero vectors.
            if (IsContainsIdleData(values) == false)
            {
                IsNotIdleData = true;
                return;
            }

            IsNotIdleData = false;
            IdlePosition = new Vector3(values[4].ToFloat(), values[5].ToFloat(), values[6].ToFloat());
            IdleRotationEuler = new Vector3(values[7].ToFloat(), values[8].ToFloat(), values[9].ToFloat());
        }

        /// <summary>
        /// Returns true as soon as any one of the six pose fields has a value, so a partly filled
        /// row still converts all six.
        /// </summary>
        private bool IsContainsIdleData(string[] values)
        {
            if (values[4].HasValue() == true)
            {
                return true;
            }

            if (values[5].HasValue() == true)
            {
                return true;
            }

            if (values[6].HasValue() == true)
            {
                return true;
            }

            if (values[7].HasValue() == true)
            {
                return true;
            }

            if (values[8].HasValue() == true)
            {
                return true;
            }

            if (values[9].HasValue() == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches the sheet's exact Japanese labels; any other text, including text with
        /// surrounding spaces, gives _InVaild.
        /// </summary>
        private MotionType PerseMotionType(string value)
        {
            switch (value)
            {
                case "ワールド座標":
                    return MotionType.World;

                case "ワールドイベント":
                    return MotionType.WorldEvent;

                case "再生直後":
                    return MotionType.DispChange;
                case "イベント制御":
                    return MotionType.AnimEvent;
                default:
                    return MotionType._InVaild;
            }
        }
    }

    /// <summary>
    /// モーション種別
    /// </summary>
    public enum MotionType
    {
        /// <summary>
        /// 不正値
        /// </summary>
        _InVaild = 0,

        /// <summary>
        /// ワールド座標
        /// </summary>
        World,

        /// <summary>
        /// ワールドイベント
        /// </summary>
        WorldEvent,

        /// <summary>
        /// 再生直後
        /// </summary>
        DispChange,

        /// <summary>
        /// アニメーションイベント
        /// </summary>
        AnimEvent
    }

    /// <summary>
    /// ExcelLoad fills {0} with the current character number plus one.
    /// </summary>
    private const string ExcelDataPath = "Data/04Monitoring/MonitoringItemInfo{0}_ObjInfo";

    /// <summary>
    /// キーが単体モーションリスト、値が親子関係別モーションリスト
    /// </summary>
    public readonly Dictionary<string, string> HierarchicalJointTable;

    /// <summary>
    /// Filled only by ExcelLoad in file order, and that order decides which row Find returns when
    /// prefab names repeat.
    /// </summary>
    private List<ItemInfo> _DataBase;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ItemMotionInfo()
    {
        // Several keys share one value, so different items reuse the same linked motion.
        var table = new Dictionary<string, string>
        {
            { "gds_0215_1", "hm001_km1113_gds_0405_1" },
            { "gds_0215_3", "hm001_km1113_gds_0405_1" },
            { "gds_0405_1", "hm001_km1113_gds_0405_1" },
            { "gds_0406_1", "hm001_km1113_gds_0405_1" },
            { "gds_0407_1", "hm001_km1113_gds_0405_1" },
            { "gds_0408_1", "hm001_km1113_gds_0405_1" },
            { "gds_0107_0", "hm001_km1113_gds_0405_1" },
            { "gds_5803_5", "hm001_km1113_gds_0405_1" },

            { "gds_0306_1", "hm001_km1123_gds_0306_1" },
            { "gds_0306_3", "hm001_km1123_gds_0306_1" },
            { "gds_0307_1", "hm001_km1123_gds_0306_1" },
            { "gds_0308_1", "hm001_km1123_gds_0306_1" },
            { "gds_0308_4", "hm001_km1123_gds_0306_1" },
            { "gds_0309_1", "hm001_km1123_gds_0306_1" },
            { "gds_0310_1", "hm001_km1123_gds_0306_1" },
            { "gds_0312_1", "hm001_km1123_gds_0306_1" },
            { "gds_5310_5", "hm001_km1123_gds_0306_1" },
            { "gds_5310_7", "hm001_km1123_gds_0306_1" },
            { "gds_5311_5", "hm001_km1123_gds_0306_1" },
            { "gds_5312_5", "hm001_km1123_gds_0306_1" },
            { "gds_5312_7", "hm001_km1123_gds_0306_1" },
            { "gds_5313_5", "hm001_km1123_gds_0306_1" },
            { "gds_5313_7", "hm001_km1123_gds_0306_1" },
        };
        HierarchicalJointTable = table;      
        _DataBase = new List<ItemInfo>();
    }

    private void Awake()
    {
        // Only Awake calls ExcelLoad, so the list reflects CharacterNoNow at that moment.
        CheckInstance();
        ExcelLoad();
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// On a miss this returns _InVaild, read from the default struct.
    /// </summary>
    public MotionType GetMotionType(string prefabID, string joint)
    {
        return GetItemInfo(prefabID, joint)._MotionType;
    }

    public MotionType GetMotionType(string prefabID)
    {
        return GetItemInfo(prefabID)._MotionType;
    }

    /// <summary>
    /// An empty joint falls back to the name-only lookup, which returns the first row for that
    /// prefab whatever its joint.
    /// </summary>
    public ItemInfo GetItemInfo(string prefabID, string joint)
    {
        if (joint.HasValue() == false)
        {
            return GetItemInfo(prefabID);
        }

        // List.Find returns default(ItemInfo) when nothing matches, so the empty PrefabName check
        // is the not-found test.
        ItemInfo info = _DataBase.Find(i => i.PrefabName == prefabID && i.Joint == joint);
        if (info.PrefabName.HasValue() == false)
        {
            Debug.LogError("ItemInfo GetItemInfo 検索エラー " + prefabID + " / " + joint);
        }

        return info;
    }

    public ItemInfo GetItemInfo(string prefabID)
    {
        ItemInfo info = _DataBase.Find(i => i.PrefabName == prefabID);
        if (info.PrefabName.HasValue() == false)
        {
            Debug.Log("ItemInfo GetItemInfo 検索エラー " + prefabID);
        }

        return info;
    }

    /// <summary>
    /// Lets callers test for a row before GetItemInfo and so avoid its miss log.
    /// </summary>
    public bool IsExistData(string prefabID)
    {
        return _DataBase.Exists(i => i.PrefabName == prefabID);
    }

    public bool IsExistData(string prefabID, string joint)
    {
        return _DataBase.Exists(i => i.PrefabName == prefabID && i.Joint == joint);
    }

    private void ExcelLoad()
    {
        // Clearing first makes a repeated load replace the rows rather than append to them.
        _DataBase.Clear();

        // Example: CharacterNoNow 0 selects "Data/04Monitoring/MonitoringItemInfo1_ObjInfo".
        string path = ExcelDataPath.Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1);

        using (StreamReader sr = new StreamReader(TextAssetUtility.OpenStream(path)))
        {
            while (!sr.EndOfStream)
            {
                // 1行ずつ読み込む
                string line = sr.ReadLine();
                // A plain split on commas, so a quoted field that contains a comma becomes extra
                // columns.
                string[] values = line.Split(',');

                // Rows whose first field is empty, such as blank lines, are skipped.
                if (values[0].HasValue() == false)
                {
                    continue;
                }

                // ItemInfo is a struct, so it is filled in this local and Add stores a copy.
                ItemInfo info = new ItemInfo();
                info.CreateFromExcel(values);

                _DataBase.Add(info);
            }
        }
    }
}
