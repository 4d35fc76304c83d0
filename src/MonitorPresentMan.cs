/*
 * The presents of the monitoring room from the current character's present table. Each morning
 * CheckRunningTerm reserves every present whose episode has come and that has not run yet: its ID
 * joins the Present save's reserve list and its flag is set, so it runs once.
 */
using System.Collections.Generic;

/// <summary>
/// 監視プレゼント管理
/// </summary>
public class MonitorPresentMan : InitSingleton<MonitorPresentMan>
{
	/// <summary>
	/// テーブルの1行
	/// </summary>
	public struct PresentTableData
	{
		public string ID;
		// 発生するエピソード（MainSystem.EPNowNo）
		public int EP;
	}

	/// <summary>
	/// {0} はキャラクター番号 + 1
	/// </summary>
	private const string TablePath = "Data/04Monitoring/MonitorPresent{0}_Present";

	public List<PresentTableData> TableDataList { get; private set; }

	public void Awake()
	{
		if (this != Singleton<MonitorPresentMan>.Ins)
		{
			Destroy(this);
			return;
		}
	}

	public override void OnTriggerInitialize()
	{
		TableDataList = CreateDataListFromDat(TablePath.Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1), values =>
		{
			var data = new PresentTableData();
			data.ID = values[0];
			data.EP = values[1].ToInt();
			return data;
		});
	}

	/// <summary>
	/// プレゼントの実行条件チェック（朝）
	/// </summary>
	public void CheckRunningTerm()
	{
		var save = SaveDataManager.I.GetSaveData<Save.Present>();
		for (int i = 0; i < TableDataList.Count; i++)
		{
			if (save.PresentFlags.GetCount(i) > 0 || TableDataList[i].EP > Singleton<MainSystem>.Ins.EPNowNo)
			{
				continue;
			}
			save.ReserveTableIDList.Add(TableDataList[i].ID);
			save.PresentFlags.SetCount(i, 1);
		}
		SaveDataManager.I.SetSaveData(save);
	}
}
