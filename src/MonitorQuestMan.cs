/*
 * Holds the monitoring room's quests of the current character from its quest table, and their
 * progress in the MonitorQuestData save (one list per character, one entry per table row). Each
 * day change counts one more day for every quest in progress. GetQuestName gives the name that the
 * message log's quest tab shows for a quest category.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 監視クエスト管理
/// </summary>
public class MonitorQuestMan : InitSingleton<MonitorQuestMan>
{
	/// <summary>
	/// クエストの進行状態
	/// </summary>
	public enum QuestProgress
	{
		None = 0,		// 未発生
		InProgress,		// 進行中
		Clear,			// クリア
	}

	/// <summary>
	/// クエスト1件のセーブデータ
	/// </summary>
	[Serializable]
	public class QuestSaveData
	{
		public QuestProgress Progress = QuestProgress.None;
		// 経過日数
		public int DayCount = 0;
	}

	/// <summary>
	/// キャラクター1人分のクエストのセーブデータ
	/// </summary>
	[Serializable]
	public class QuestSaveDataList
	{
		public List<QuestSaveData> QuestList = new List<QuestSaveData>();
	}

	/// <summary>
	/// テーブルの1行
	/// </summary>
	public struct QuestTableData
	{
		public string ID;
		public string Name;
	}

	/// <summary>
	/// {0} はキャラクター番号 + 1
	/// </summary>
	private const string TablePath = "Data/04Monitoring/MonitorQuest{0}_Quest";

	public List<QuestTableData> TableDataList { get; private set; }

	public void Awake()
	{
		if (this != Singleton<MonitorQuestMan>.Ins)
		{
			Destroy(this);
			return;
		}
	}

	public override void OnTriggerInitialize()
	{
		TableDataList = CreateDataListFromDat(TablePath.Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1), values =>
		{
			var data = new QuestTableData();
			data.ID = values[0];
			data.Name = values[1];
			return data;
		});
	}

	/// <summary>
	/// クエストカテゴリの名前（テーブルの順）
	/// </summary>
	public string GetQuestName(int categoryNum)
	{
		return TableDataList[categoryNum].Name;
	}

	/// <summary>
	/// 日が進んだ時の処理：進行中のクエストの経過日数を進める
	/// </summary>
	public void AdvanceTime()
	{
		int chara = Singleton<MainSystem>.Ins.CharacterNoNow;
		var save = SaveDataManager.I.GetSaveData<Save.MonitorQuestData>();
		for (int i = 0; i < TableDataList.Count; i++)
		{
			var data = save.GetQuestData(chara, i);
			if (data.Progress == QuestProgress.InProgress)
			{
				save.SetQuestData(chara, i, data.Progress, data.DayCount + 1);
			}
		}
		SaveDataManager.I.SetSaveData(save);
	}
}
