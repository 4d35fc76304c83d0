/*
 * Holds the adventure part's tables for the current character: the events of each sheet (one sheet
 * per area, then one of general events per episode), the sub events, and the cafe's items. Each
 * morning SelectCafeItem picks the day's cafe items, and a change of episode stage rebuilds the
 * general event tasks from that episode's sheet. Both are kept in the AdventureData record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AdventureMan : InitSingleton<AdventureMan>
{
	/// <summary>
	/// 探索エリア
	/// </summary>
	public enum Area
	{
		GeneralShop,	// 商店街
		Park,			// 公園・踏切
		Cafe,			// 喫茶店
		Cafeteria,		// 学生食堂
		Farm,			// 牧場
		Library,		// 図書館
		LoadMaster,		// 道の駅
		Beach,			// 海岸の街
		WoodedArea,		// 雑木林の境地
		Landfills,		// 埋め立て地の工業地帯
		WindCape,		// 風岬の祠
		Num,
	}

	/// <summary>
	/// イベントテーブルのシート
	/// The first eleven follow Area; the general events follow UIDef.Episode, with ED for the
	/// ending.
	/// </summary>
	public enum SheetNameArea
	{
		GeneralShop,
		Park,
		Cafe,
		Cafeteria,
		Farm,
		Library,
		LoadMaster,
		Beach,
		WoodedArea,
		Landfills,
		WindCape,
		GeneralEP0,
		GeneralEP1,
		GeneralEP2,
		GeneralEP3,
		GeneralEP4,
		GeneralEP5,
		GeneralEP6,
		GeneralED,
		Num,
	}

	/// <summary>
	/// サブイベントのシート名
	/// </summary>
	private const string SubEventSheet = "subEvent";

	/// <summary>
	/// １日に選ぶカフェアイテムの数
	/// </summary>
	private const int CafeItemNum = 3;

	public struct AdventureTableData
	{
		public string EventID;
	}

	/// <summary>
	/// 汎用イベントのタスク
	/// </summary>
	[Serializable]
	public class GeneralEventTaskDataSet
	{
		// 作成した時のEP区分
		public int EPNo = -1;
		// 未消化のイベント
		public List<string> TaskList = new List<string>();
	}

	/// <summary>
	/// シートごとのイベント（SheetNameArea の順）
	/// </summary>
	public List<List<AdventureTableData>> TableDataList { get; private set; }

	public List<AdventureTableData> TableSubDataList { get; private set; }

	/// <summary>
	/// カフェアイテムのID
	/// </summary>
	List<string> _CafeItemList = new List<string>();

	public void Awake()
	{
		if (this != Singleton<AdventureMan>.Ins)
		{
			Destroy(this);
			return;
		}

		TableDataList = new List<List<AdventureTableData>>();
		TableSubDataList = new List<AdventureTableData>();
	}

	public override void OnTriggerInitialize()
	{
		int no = MainSystem.Ins.CharacterNoNow + 1;

		TableDataList.Clear();
		for (var sheet = (SheetNameArea)0; sheet < SheetNameArea.Num; sheet++)
		{
			TableDataList.Add(new List<AdventureTableData>());
		}
		TableSubDataList.Clear();

		// キャラ番号 0 は Data/02Adventure/Adventure1_event
		var rows = CreateDataListFromDat(string.Format("Data/02Adventure/Adventure{0}_event", no), values =>
		{
			var data = new AdventureTableData();
			data.EventID = values[1];
			return new KeyValuePair<string, AdventureTableData>(values[0], data);
		});
		foreach (var row in rows)
		{
			SheetNameArea sheet;
			if (row.Key == SubEventSheet)
			{
				TableSubDataList.Add(row.Value);
			}
			else if (Utility.EnumTryParse(row.Key, out sheet))
			{
				TableDataList[(int)sheet].Add(row.Value);
			}
		}

		_CafeItemList = CreateDataListFromDat(string.Format("Data/02Adventure/Adventure{0}_cafe", no), values => values[0]);
	}

	/// <summary>
	/// カフェアイテムの選定（日付の変更時）
	/// The day's items are drawn at random from the cafe table, none bought yet.
	/// </summary>
	public void SelectCafeItem()
	{
		var data = SaveDataManager.I.GetSaveData<Save.AdventureData>();
		data.SelectCafeList.Clear();
		var candidates = new List<string>(_CafeItemList);
		while (data.SelectCafeList.Count < CafeItemNum && candidates.Count > 0)
		{
			int idx = UnityEngine.Random.Range(0, candidates.Count);
			data.SelectCafeList.Add(candidates[idx], false);
			candidates.RemoveAt(idx);
		}
		SaveDataManager.I.SetSaveData<Save.AdventureData>(data);
	}

	/// <summary>
	/// EP区分の変更で汎用イベントのタスクを作り直す
	/// The tasks are the general events of the episode in progress.
	/// </summary>
	public void RegenerateGeneralEventTaskOnEPChange()
	{
		var episode = MainSystem.Ins.GetCurrentEpisode();
		var sheet = (episode >= UIDef.Episode.None) ? SheetNameArea.GeneralED : SheetNameArea.GeneralEP0 + (int)episode;

		var data = SaveDataManager.I.GetSaveData<Save.AdventureData>();
		data.GeneralEventTask = new GeneralEventTaskDataSet();
		data.GeneralEventTask.EPNo = MainSystem.Ins.EPNowNo;
		data.GeneralEventTask.TaskList = TableDataList[(int)sheet].Select(d => d.EventID).ToList();
		SaveDataManager.I.SetSaveData<Save.AdventureData>(data);
	}
}
