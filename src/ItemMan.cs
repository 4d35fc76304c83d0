/*
 * Keeps the item table and the per-character gallery table. Both are built from dat text data when
 * initialization is triggered. Held state (had flag, count, not-new flag) is overlaid from save
 * data by list position, so each save slot index is an item's row in the dat. Every change through
 * GetItem or VaryItem is written back to save data at that same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemMan : InitSingleton<ItemMan>
{
    /// <summary>
    /// Upper cap for any item count, and the maximum that MaxNum reports for stackable items.
    /// </summary>
    public const int ITEM_TYPEMAX = 5;
    public List<ItemData> DataList = new List<ItemData>();

    public List<ItemGalleryData> GalleryDataList = new List<ItemGalleryData>();


    /// <summary>
    /// クラス-アイテムデーター
    /// </summary>
    public class ItemData
    {
        public PossesNum ItemType;
        /// <summary>
        /// 所持していた時にtrue
        /// </summary>
        public bool HadFlag;
        /// <summary>
        /// ID
        /// </summary>
        public string ID; public string Name;
        public string IconID;
        /// <summary>
        /// 説明
        /// </summary>
        public string Description;
        public int HaveCount;
        public string UseEventID;
        public bool IsKey;
        public string UseEventIDAoi;
        public bool IsNotNew;
    }

    public class ItemGalleryData
    {
        public ItemGalleryType GalleryType;
        public string ID;
        public string ImageID;
    }

    public enum PossesNum : int
    {
        One = 0,
        Some = 1,
        Wine = 2
    }

    public enum ItemGalleryType : int
    {
        None = 0,
        CutIn = 1,
        Still = 2
    }

    public bool IsNew()
    {
        // True when at least one item ever obtained still lacks its not-new mark.
        return DataList.Where((d) => d.HadFlag).Any((d) => !d.IsNotNew);
    }

    /// <summary>
    /// GetItemData returns null for an unknown ID, so these accessors throw instead of returning a
    /// default.
    /// </summary>
    public string GetName(string itemId)
    {
        return GetItemData(itemId).Name;
    }

    public bool IsHad(string itemId)
    {
        return GetItemData(itemId).HadFlag;
    }

    public int GetHaveCount(string itemId)
    {
        return GetItemData(itemId).HaveCount;
    }

    public bool IsHaveCountZero(string itemId)
    {
        return GetItemData(itemId).HaveCount == 0;
    }
    public int MaxNum(string itemId)
    {
        // Only Some items stack up to ITEM_TYPEMAX (5); One and Wine report 1.
        return GetItemData(itemId).ItemType == ItemMan.PossesNum.Some ? ITEM_TYPEMAX : 1;
    }

    /// <summary>
    /// 指定のイベントの条件を満たしたアイテムを使用する。
    /// </summary>
    /// <param name="eventID"></param>
    public void UseItem(string eventID)
    {
        // Stops an empty event ID from matching every item whose event column is empty.
        if (eventID == string.Empty) { return; }
        var itemList = new List<ItemData>();
        // Haruto matches against UseEventID, and every other character against UseEventIDAoi. Each
        // matching item is used up by one.
        if (UIMan.CurrentChara == UIDef.Chara.Haruto)
        {
            itemList = DataList.Where((d) => d.UseEventID == eventID).ToList();
        }
        else
        {
            itemList = DataList.Where((d) => d.UseEventIDAoi == eventID).ToList();
        }

        foreach (ItemData d in itemList)
        {
            // Using any Wine item marks every Wine item as not new.
            if (d.ItemType == ItemMan.PossesNum.Wine)
            {
                ClearNewAllWine();
            }
            VaryItem(d.ID, -1);//アイテムを消費する。
        }
    }

    void ClearNewAllWine()
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (DataList[i].ItemType == ItemMan.PossesNum.Wine)
            {
                DataList[i].IsNotNew = true;
            }
        }
    }

    public void Awake()
    {
        // Only the registered singleton survives; any extra instance destroys its GameObject.
        if (this != Singleton<ItemMan>.Ins)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
    }

    public override void OnTriggerInitialize()
    {
        SetDatData();
        SetDatGalleryData();
    }

    public ItemData GetItemData(string id)
    {
        return DataList.Find((ItemData data) => { return data.ID == id; });
    }


    //入手
    public void GetItem(string id, int num = 1)
    {
        int idx = DataList.FindIndex((ItemData data) => { return data.ID == id; });
        // An unknown ID gives FindIndex -1, and indexing with it throws. The had flag is saved
        // separately from the count that VaryItem saves.
        DataList[idx].HadFlag = true;

        VaryItem(id, num);

        Save.ItemData saveData = SaveDataManager.I.GetSaveData<Save.ItemData>();
        saveData.Flag.SetFlag(idx, true);
        SaveDataManager.I.SetSaveData<Save.ItemData>(saveData);
    }

    //入手した後の増減
    public void VaryItem(string id, int num = 1)
    {
        int idx = DataList.FindIndex((ItemData data) => { return data.ID == id; });
        int now = DataList[idx].HaveCount + num;
        // The count is kept between 0 and the upper bound: a count of 4 plus 3 becomes 5.
        now = UnityEngine.Mathf.Clamp(now, 0, ITEM_TYPEMAX);
        DataList[idx].HaveCount = now;

        // Any decrease marks the item as not new.
        if (num < 0)
        {
            DataList[idx].IsNotNew = true;
        }

        Save.ItemData saveData = SaveDataManager.I.GetSaveData<Save.ItemData>();
        saveData.Count.SetCount(idx, now);
        saveData.NotNewFlag.SetFlag(idx, DataList[idx].IsNotNew);

        SaveDataManager.I.SetSaveData<Save.ItemData>(saveData);
    }

    public bool IsHaveKeyItem()
    {
        return DataList.Where((data) => data.IsKey).Any((data) => data.HaveCount > 0);
    }


    public void SetDatData()
    {
        string datPath = "Data/00Main/Item_Item1";        //取得元のdat名

        Func<List<string>, ItemData> toInitialize = (List<string> values) =>
        {
            var ret = new ItemData();
            int i = 0;
            ret.ID = values[i++];
            ret.Name = values[i++];
            ret.ItemType = ToItemType(values[i++]);
            // The type column comes before this one; the key column is compared to a literal
            // rather than parsed.
            ret.IsKey = values[i++] == "キー";
            ret.Description = values[i++];
            ret.IconID = values[i++];
            ret.UseEventID = values[i++];
            ret.UseEventIDAoi = values[i++];

            return ret;
        };

        DataList = this.CreateDataListFromDat<ItemMan.ItemData>(datPath, toInitialize);

        //ロード
        Save.ItemData saveData = SaveDataManager.I.GetSaveData<Save.ItemData>();

        // Save slots are read by list position, so reordering dat rows changes which saved state
        // each item gets.
        for (int i = 0; i < DataList.Count; i++)
        {
            DataList[i].HadFlag = saveData.Flag.GetFlag(i);
            DataList[i].HaveCount = saveData.Count.GetCount(i);
            DataList[i].IsNotNew = saveData.NotNewFlag.GetFlag(i);
        }


    }

    public void SetDatGalleryData()
    {
        int charNo = Singleton<MainSystem>.Ins.CharacterNoNow + 1;
        // Character 0 reads Item_ItemList1, and character 1 reads Item_ItemList2.
        string datPath = @"Data/00Main/Item_ItemList" + charNo.ToString(); //取得元のdat

        Func<List<string>, ItemGalleryData> toInitialize = (List<string> values) =>
        {
            var ret = new ItemGalleryData();
            int i = 0;
            ret.ID = values[i++];
            ret.ImageID = values[i++];
            ret.GalleryType = ToType(ret.ImageID);

            return ret;
        };

        GalleryDataList = this.CreateDataListFromDat<ItemGalleryData>(datPath, toInitialize);
    }

    ItemGalleryType ToType(string imageID)
    {
        if (imageID.IsNullOrEmpty())
        {
            return ItemGalleryType.None;
        }
        else if (imageID.Substring(0, 1) == "s")
        {
            return ItemGalleryType.Still;
        }
        else
        {
            return ItemGalleryType.CutIn;
        }
    }

    PossesNum ToItemType(string typeStr)
    {
        switch (typeStr)
        {
            case "個別":
                return PossesNum.One;
            case "ワイン":
                return PossesNum.Wine;
            // Any text other than the two literals, including an empty cell, makes the item
            // stackable.
            default:
                return PossesNum.Some;
        }
    }
}
