/*
 * Shows and hides a character model's costume parts from a flag table loaded in Awake. An entry is
 * picked by CostumeNo and the current character, and bit i of its VisibleFlag decides whether the
 * part named Obj_Parts[i] is active, so the string array, the PartsType bits and the table must
 * keep one order. Parts are found through the required ModelJointData, fetched and initialised
 * once on first use. SetVisible can hide every part and blocks ApplyModel until shown again, while
 * FilpHair toggles the single part at index FilpHairNo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(ModelJointData))]
public class CostumeChange : MonoBehaviour
{
    /// <summary>
    /// Index into Obj_Parts: 21 is "ha0102", the same position as PartsType.ha0102 (1 &lt;&lt; 21).
    /// </summary>
    private const int FilpHairNo = 21;

    [Flags]
    public enum CharaType
    {
        haruto = 0,
        aoi = 1
    }

    public enum CostumeNo
    {
        h_01,
        h_02,
        h_03,
        h_04,
        h_05,
        h_06,
        h_07,
        h_08,
        h_09,
        h_10,
        h_11,
        h_12,
        h_13,
    }

    /// <summary>IDからモデルのオブジェクトの文字列を引く用の配列</summary>
    public static readonly string[] Obj_Parts = new string[]
    {
        "bo0100",
        "bo0101",
        "bo0102",
        "bo0103",
        "bo0104",
        "bo0200",
        "do0000",
        "do0001",
        "do0002",
        "do0003",
        "do0004",
        "do0005",
        "do0006",
        "do0100",
        "do0101",
        "do0200",
        "do0300",
        "do0301",
        "do0302",
        "ha0100",
        "ha0101",
        "ha0102",
        "he0100",
        "he0300",
        "rh0100",
        "lh0100"
    };

    /// <summary>Enumとモデルのオブジェクト対応用のenum</summary>
    [Flags]
    public enum PartsType
    {
        /// <summary>
        /// Each bit number equals the index of the same string in Obj_Parts; 26 parts use bits
        /// 0–25, so a new part must be appended to both at the same position.
        /// </summary>
        bo0100 = 1 << 0,
        bo0101 = 1 << 1,
        bo0102 = 1 << 2,
        bo0103 = 1 << 3,
        bo0104 = 1 << 4,
        bo0200 = 1 << 5,
        do0000 = 1 << 6,
        do0001 = 1 << 7,
        do0002 = 1 << 8,
        do0003 = 1 << 9,
        do0004 = 1 << 10,
        do0005 = 1 << 11,
        do0006 = 1 << 12,
        do0100 = 1 << 13,
        do0101 = 1 << 14,
        do0200 = 1 << 15,
        do0300 = 1 << 16,
        do0301 = 1 << 17,
        do0302 = 1 << 18,
        ha0100 = 1 << 19,
        ha0101 = 1 << 20,
        ha0102 = 1 << 21,
        he0100 = 1 << 22,
        he0300 = 1 << 23,
        rh0100 = 1 << 24,
        lh0100 = 1 << 25,
    }

    public static readonly string[] _Chara = new string[] { "hm101", "hm102" };
    public static readonly string[] _Body = new string[] { "hm001", "hm002" };

    [Serializable]
    public struct CostumeFlagData
    {
        public CostumeNo No;
        /// <summary>最下位bit 0:ハルト 1:アオイ</summary>
        public int TargetChara;
        public int VisibleFlag;

        public bool hasDispFlag(int bit)
        {
            // The bit number is the Obj_Parts index: VisibleFlag 5 (binary 101) shows bo0100 and
            // bo0102 and hides the rest.
            return ((VisibleFlag & (1 << bit)) != 0);
        }

        public bool IsValidCharacter(int chara)
        {
            // TargetChara 3 matches characters 0 and 1; TargetChara 2 matches only character 1.
            return ((TargetChara & (1 << chara)) != 0);
        }

        public static CostumeFlagData NewData(CostumeNo no)
        {
            var ret = new CostumeFlagData();
            // TargetChara and VisibleFlag stay 0, so such an entry matches no character in
            // FindData and would hide every part.
            ret.No = no;

            return ret;
        }
    }

    [Serializable]
    public class CostumeList
    {
        public CostumeFlagData[] List = new CostumeFlagData[]{
            CostumeFlagData.NewData(CostumeNo.h_01),
            CostumeFlagData.NewData(CostumeNo.h_02),
            CostumeFlagData.NewData(CostumeNo.h_03),
            CostumeFlagData.NewData(CostumeNo.h_04),
            CostumeFlagData.NewData(CostumeNo.h_05),
            CostumeFlagData.NewData(CostumeNo.h_06),
            CostumeFlagData.NewData(CostumeNo.h_07),
            CostumeFlagData.NewData(CostumeNo.h_08),
            CostumeFlagData.NewData(CostumeNo.h_09),
            CostumeFlagData.NewData(CostumeNo.h_10),
            CostumeFlagData.NewData(CostumeNo.h_11),
            CostumeFlagData.NewData(CostumeNo.h_12),
            CostumeFlagData.NewData(CostumeNo.h_13)
             };
    }

    private const string datapath = "Data/CostumeFlag";

    private CostumeList _CostumeList;

    private ModelJointData _JointData;

    public CostumeNo CurrentCostume { get; private set; }

    public bool IsFlipHair { get; private set; }
    public bool IsVisible { get; private set; }

    void Awake()
    {
        // IsVisible must be true before any ApplyModel call, and the table is loaded here, so
        // costumes can only be applied after Awake.
        IsVisible = true;
        LoadResource();
        SetCullingOff();
    }

    public void LoadResource()
    {
        _CostumeList = TextAssetUtility.OpenAsset<CostumeList>(datapath);
    }

    public void ApplyModel(CostumeNo no)
    {
        CurrentCostume = no;
        ApplyModel();
    }

    public void ApplyModel()
    {
        // While hidden, the ApplyModel overloads still store CurrentCostume; SetVisible(true)
        // applies it later.
        if (!IsVisible)
            return;

        if (!GetJointData())
        {
            return;
        }

        CostumeFlagData data = new CostumeFlagData();
        // With no matching entry every part stays as it was.
        bool result = FindData(CurrentCostume, Singleton<MainSystem>.Ins.CharacterNoNow, ref data);

        if (!result)
        {
            return;
        }

        //全部にいったん表示フラグを設定
        for (int i = 0; i < Obj_Parts.Length; i++)
        {
            // This loop also sets index 21 from the table, so it overrides any earlier FilpHair
            // state; parts the model lacks are skipped.
            var child = _JointData.getParts(Obj_Parts[i]);

            if (child == null)
                continue;

            //bitで管理してる部分

            child.gameObject.SetActive(data.hasDispFlag(i));
        }
    }

    public void ApplyModel(int no)
    {
        // The int is cast without a range check; a value with no table entry changes nothing.
        CurrentCostume = (CostumeNo)no;
        ApplyModel();
    }

    public void ApplyModel(string no)
    {
        if (!no.HasValue())
            return;

        // Parsing is by enum name, e.g. "h_03"; an input failing HasValue leaves CurrentCostume
        // unchanged.
        CurrentCostume = Utility.ParseEnum<CostumeNo>(no);
        ApplyModel();
    }

    /// <summary>
    /// 表裏反転を実行します
    /// </summary>
    /// <param name="flag"></param>
    public void FilpHair(bool flag)
    {
        IsFlipHair = flag;
        _FilpHair();
    }

    public void FilpHair()
    {
        IsFlipHair = !IsFlipHair;
        _FilpHair();
    }

    public void PartsDispSwitch(string modelname, bool flag)
    {

        // Same lazy fetch as GetJointData: Init runs only when the component is first found.
        if (_JointData == null)
        {
            _JointData = GetComponent<ModelJointData>();
            if (_JointData == null)
            {
                return;
            }

            _JointData.Init();
        }

        var child = _JointData.getParts(modelname);
        if (child == null)
            return;

        child.gameObject.SetActive(flag);
    }

    public void SetVisible(bool isVisible)
    {
        if (!GetJointData())
        {
            return;
        }

        // Joint data is fetched before this check, and a repeated value returns at once; hiding
        // clears all parts without touching CurrentCostume.
        if (IsVisible == isVisible)
            return;

        IsVisible = isVisible;
        if (!IsVisible)
        {
            for (int i = 0; i < Obj_Parts.Length; i++)
            {
                var child = _JointData.getParts(Obj_Parts[i]);

                if (child == null)
                    continue;

                child.gameObject.SetActive(false);
            }

            return;
        }
        
        ApplyModel();
    }

    void _FilpHair()
    {

        if (_JointData == null)
        {
            _JointData = GetComponent<ModelJointData>();
            if (_JointData == null)
            {
                return;
            }

            _JointData.Init();
        }

        var child = _JointData.getParts(Obj_Parts[FilpHairNo]);
        if (child == null)
            return;

        child.gameObject.SetActive(IsFlipHair);

    }

    bool GetJointData()
    {
        if (_JointData != null)
        {
            return true;
        }

        _JointData = GetComponent<ModelJointData>();

        if (_JointData == null)
        {
            return false;
        }

        _JointData.Init();

        return true;
    }

    bool FindData(CostumeNo No, int Charactor, ref CostumeFlagData findresult)
    {
        // List order decides: the first entry with the costume and character wins, and later
        // duplicates are never used.
        foreach (var temp in _CostumeList.List)
        {
            if (temp.No == No && temp.IsValidCharacter(Charactor))
            {
                findresult = temp;

                return true;
            }
        }

        return false;
    }

    private void SetCullingOff()
    {
        // Passing true includes inactive children, so parts hidden at start also get the setting.
        var results =
            GetComponentsInChildren<SkinnedMeshRenderer>(true);

        foreach (var info in results)
        {
            //! 通常は画面外のメッシュは描画されないので、
            //  画面外でも描画するようにします
            info.updateWhenOffscreen = true;
        }
    }
}
