/*
 * Holds the dream stages and accessories from their tables, the stage and accessory chosen now,
 * whether the tutorial is the current run, and each stage's state in the Dream save (by row
 * position). A stage is locked until the episode in progress reaches its ReleaseEP; its HitNum and
 * MissNum are its rule: the game is cleared at HitNum hits and failed at MissNum misses.
 */
using System.Collections.Generic;

/// <summary>
/// 夢管理
/// </summary>
public class DreamMan : InitSingleton<DreamMan>
{
	/// <summary>
	/// ステージの状態
	/// </summary>
	public enum StageState
	{
		Lock = 0,	// 未開放
		Release,	// 開放
		Cleared,	// クリア済み
	}

	/// <summary>
	/// ステージテーブルの1行
	/// </summary>
	public class StageData
	{
		public string ID;
		public string Name;
		public DreamPLCtrl.SleepingPosture Posture;	// 寝姿勢
		public int ReleaseEP;						// 開放されるエピソード（MainSystem.EPNowNo）
		public int HitNum;							// クリアに必要なヒット数
		public int MissNum;							// 失敗になるミス数
	}

	/// <summary>
	/// アクセテーブルの1行
	/// </summary>
	public class AcceData
	{
		public string ID;
	}

	private const string StageTablePath = "Data/07Dream/DreamTable_stage";
	private const string AcceTablePath = "Data/07Dream/DreamTable_acce";

	public List<StageData> TableDataList { get; private set; }
	public List<AcceData> AcceDataList { get; private set; }

	/// <summary>
	/// 選択中のステージ
	/// </summary>
	public StageData NowStageData { get; set; }

	/// <summary>
	/// 装着中のアクセ（最後の行はアクセなし）
	/// </summary>
	public AcceData NowAcceData { get; set; }

	/// <summary>
	/// チュートリアル中か
	/// </summary>
	public bool IsTutorial { get; set; }

	public void Awake()
	{
		if (this != Singleton<DreamMan>.Ins)
		{
			Destroy(this);
			return;
		}
	}

	public override void OnTriggerInitialize()
	{
		TableDataList = CreateDataListFromDat(StageTablePath, values =>
		{
			int i = 0;
			var data = new StageData();
			data.ID = values[i++];
			data.Name = values[i++];
			data.Posture = values[i++].ToEnum<DreamPLCtrl.SleepingPosture>();
			data.ReleaseEP = values[i++].ToInt();
			data.HitNum = values[i++].ToInt();
			data.MissNum = values[i++].ToInt();
			return data;
		});

		AcceDataList = CreateDataListFromDat(AcceTablePath, values =>
		{
			var data = new AcceData();
			data.ID = values[0];
			return data;
		});
	}

	public StageState GetStageState(string id)
	{
		var save = SaveDataManager.I.GetSaveData<Save.Dream>();
		return (StageState)save.States.GetCount(TableDataList.FindIndex(d => d.ID == id));
	}

	public void ChangeStageState(string id, StageState state)
	{
		var save = SaveDataManager.I.GetSaveData<Save.Dream>();
		save.States.SetCount(TableDataList.FindIndex(d => d.ID == id), (int)state);
		SaveDataManager.I.SetSaveData(save);
	}

	/// <summary>
	/// 進行中のエピソードまでのステージを開放する
	/// </summary>
	public void ReleaseEPStage()
	{
		foreach (var data in TableDataList)
		{
			if (GetStageState(data.ID) == StageState.Lock && data.ReleaseEP <= Singleton<MainSystem>.Ins.EPNowNo)
			{
				ChangeStageState(data.ID, StageState.Release);
			}
		}
	}
}
