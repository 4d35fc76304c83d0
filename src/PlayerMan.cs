/*
 * Loads the player flag table from one of two text data files, chosen by the current character. It
 * keeps each row's ID, name and group, an ID-to-row index, and a flag per ID restored from save
 * data by row position. OnPlayerFlag updates a single flag and writes it back to save data.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class PlayerMan : InitSingleton<PlayerMan>
{
    public struct PlayerTableData
    {
        public string ID;
        public string Name;
        public string Group;
    }

    public List<PlayerTableData> TableDataList
    {
        get;
        private set;
    }

    public Dictionary<string, int> TableDataListIdx
    {
        get;
        private set;
    }

    public Dictionary<string, bool> PlayerFlags
    {
        get;
        private set;
    }

    public void Awake()
    {
        // Duplicate instances are destroyed before the collections are created, so only the
        // singleton ever holds them.
        if (this != Singleton<PlayerMan>.Ins)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }

        TableDataList = new List<PlayerTableData>();
        TableDataListIdx = new Dictionary<string, int>();
        PlayerFlags = new Dictionary<string, bool>();
    }

    public override void OnTriggerInitialize()
    {
        SetPlayerTableData();
    }

    public void OnPlayerFlag(string id, bool flag = true)
    {
        PlayerFlags[id] = flag;

        Save.PlayerFlag saveData = SaveDataManager.I.GetSaveData<Save.PlayerFlag>();
        // The save slot comes from KeyToIndex on the flag dictionary rather than from
        // TableDataListIdx.
        int idx = PlayerFlags.KeyToIndex(id);
        saveData.Flag.SetFlag(idx, flag);
        SaveDataManager.I.SetSaveData<Save.PlayerFlag>(saveData);
    }

    //プレイヤーのテーブルを読み込む
    private void SetPlayerTableData()
    {
        var path = GetPath();


        var stream = TextAssetUtility.OpenStream(path);
        using (StreamReader sr = new StreamReader(stream))
        {
            TableDataList.Clear();
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                string[] values = line.Split(',');
                int i = 0;

                PlayerTableData data = new PlayerTableData();
                data.ID = values[i++];
                // Rows whose first column fails HasValue are skipped, before any other column is
                // read.
                if (!data.ID.HasValue()) continue;
                data.Name = values[i++];

                // Skips three columns, so Group comes from the sixth field. A row needs at least
                // six fields, or indexing throws.
                i += 3;
                data.Group = values[i];

                TableDataList.Add(data);
            }

            PlayerFlags.Clear();
            TableDataListIdx.Clear();

            Save.PlayerFlag saveData = SaveDataManager.I.GetSaveData<Save.PlayerFlag>();

            for (int i = 0; i < TableDataList.Count; i++)
            {
                // A repeated ID in the table makes Dictionary.Add throw here.
                TableDataListIdx.Add(TableDataList[i].ID, i);
                bool isGet = saveData.Flag.GetFlag(i);
                PlayerFlags.Add(TableDataList[i].ID, isGet);
            }

            // The just-read save object is written straight back, unchanged by this loop.
            SaveDataManager.I.SetSaveData<Save.PlayerFlag>(saveData);
        }
    }

    private string GetPath()
    {
        if (Singleton<MainSystem>.Ins == null)
        {
            // Without a MainSystem instance, the first character's table is used.
            return "Data/00Main/PlayerFlag1_flag";
        }
        else if (Singleton<MainSystem>.Ins.CharacterNoNow == 0)
        {
            return "Data/00Main/PlayerFlag1_flag";
        }
        else
        {
            return "Data/00Main/PlayerFlag2_flag";
        }
    }
}
