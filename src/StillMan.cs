/*
 * Loads the gallery still table for the current character and tracks which stills are unlocked and
 * which are still NEW, mirroring both flags into that character's gallery save. Awake creates the
 * table list, and OnTriggerInitialize then reads the table and rebuilds the flag dictionaries from
 * the save. GetStill, SetNew and the IsNew checks therefore work only after initialization. Flags
 * are stored by row position in the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class StillMan : InitSingleton<StillMan>
{

	//Tableの元
	public struct StillTableData
	{
		public string ID;
		public string Path;
	}

	//取得フラグ
	public Dictionary<string, bool> StillFlags { get; private set; }
	/// <summary>
	/// New
	/// </summary>
	public Dictionary<string, bool> StillNewFlags { get; private set; }

	public List<StillTableData> TableDataList;
	public Dictionary<string, int> TableDataListIdx;

	/// <summary>
	/// 獲得設定
	/// </summary>
	/// <param name="id"></param>
	public void GetStill(string id)
	{
		//既にあるか
		if (StillFlags.ContainsKey(id) == false)
			return;

		//既に獲得済み
		if (StillFlags[id])
			return;

		//獲得する
		StillFlags[id] = true;

		//New
		StillNewFlags[id] = true;

		//Save
		var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		// The save position comes from KeyToIndex, while loading reads position dataIdx for row
		// dataIdx, so the two must agree for flags to survive a reload.
		var idx = StillFlags.KeyToIndex(id);
		var galleryInfo = data.Haruto;
		// Character number 1 selects Aoi's save; every other number selects Haruto's.
		if (MainSystem.Ins.CharacterNoNow == 1)
			galleryInfo = data.Aoi;
		galleryInfo.StillFlag.SetFlag(idx, true);
		galleryInfo.StillNewFlag.SetFlag(idx, true);
		SaveDataManager.I.SetSaveData<Save.GalleryData>(data);
	}
	/// <summary>
	/// New
	/// </summary>
	/// <returns></returns>
	public bool IsNew()
	{
		return StillNewFlags.Any(pair => pair.Value == true);
	}
	/// <summary>
	/// Id指定New判定
	/// </summary>
	/// <returns></returns>
	public bool IsNew(string id)
	{
		bool flag = false;
		// An unknown ID leaves flag false, so it reports not NEW instead of throwing.
		StillNewFlags.TryGetValue(id, out flag);
		return flag;
	}

	/// <summary>
	/// New設定
	/// </summary>
	/// <param name="id"></param>
	public void SetNew(string id)
	{
		//既にあるか
		if (StillNewFlags.ContainsKey(id) == false)
			return;

		//フラグOFF
		StillNewFlags[id] = false;

		//Save
		var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		var idx = StillNewFlags.KeyToIndex(id);
		var galleryInfo = data.Haruto;
		if (MainSystem.Ins.CharacterNoNow == 1)
			galleryInfo = data.Aoi;
		galleryInfo.StillNewFlag.SetFlag(idx, false);
		SaveDataManager.I.SetSaveData<Save.GalleryData>(data);
	}

	private void SetDatData()
	{
		// The character number plus one fills both placeholders, so number 0 opens
		// Data/10Gallery/StillTable1_still1.
		var filename = string.Format("Data/10Gallery/StillTable{0}_still{0}", MainSystem.Ins.CharacterNoNow + 1);
		var stream = TextAssetUtility.OpenStream(filename);
		TableDataList.Clear();
		using (var sr = new StreamReader(stream))
		{
			while (sr.EndOfStream == false)
			{
				var line = sr.ReadLine();
				// Each line is split on commas, and the first two fields are ID and path; a line
				// with fewer than two fields throws.
				var wk = line.Split(',');
				var i = 0;
				var data = new StillTableData();
				data.ID = wk[i++];
				data.Path = wk[i++];
				TableDataList.Add(data);
			}

			TableDataListIdx = new Dictionary<string, int>();
			StillFlags = new Dictionary<string, bool>();
			StillNewFlags = new Dictionary<string, bool>();
			var data1 = SaveDataManager.I.GetSaveData<Save.GalleryData>();
			var galleryInfo = data1.Haruto;
			if (MainSystem.Ins.CharacterNoNow == 1)
				galleryInfo = data1.Aoi;
			for (var dataIdx = 0; dataIdx < TableDataList.Count; dataIdx++)
			{
				// A duplicate ID in the table makes Add throw.
				TableDataListIdx.Add(TableDataList[dataIdx].ID, dataIdx);
				StillFlags.Add(TableDataList[dataIdx].ID, galleryInfo.StillFlag.GetFlag(dataIdx));
				StillNewFlags.Add(TableDataList[dataIdx].ID, galleryInfo.StillNewFlag.GetFlag(dataIdx));
			}
		}
	}

	private void Awake()
	{
		//インスタンスでなければ破棄
		if (this != Singleton<StillMan>.Ins)
		{
			Destroy(this.gameObject);
			return;
		}
		// Must run before SetDatData, which clears this list rather than creating it.
		TableDataList = new List<StillTableData>();
	}

	/// <summary>
	/// 起動
	/// </summary>
	public override void OnTriggerInitialize()
	{
		SetDatData();
	}
}
