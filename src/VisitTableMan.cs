/*
 * Loads the visit table of the current character and keeps each visit's state (none, requested,
 * completed), saved by row position in the MainMenu record. The scenario requests a visit, the
 * visit scene plays NowRequestID, and CheckVisitEndProc records its end: the visit is completed,
 * marked in the character's gallery and reported to the scenario. A gallery replay and a debug visit
 * play a visit without recording anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisitTableMan : InitSingleton<VisitTableMan>
{
	/// <summary>
	/// 訪問の種類
	/// </summary>
	public enum Type
	{
		Scenario,	// シナリオ
		Monitor,	// 特殊来訪者（記念館）
		DL,			// ドリーム
		Ending,		// エンディング
	}

	/// <summary>
	/// 訪問の傾向
	/// </summary>
	public enum Trend
	{
		None,
		Funny,	// 面白い
		Pure,	// 清楚
	}

	/// <summary>
	/// 訪問の状態
	/// </summary>
	public enum VisitState
	{
		None,		// 未発生
		Request,	// 依頼中
		Completed,	// 訪問済み
	}

	/// <summary>
	/// 訪問テーブルの１行
	/// </summary>
	public class VisitTableData
	{
		public string ID;
		public string Name;
		public Type Type;
		public Trend Trend;
		public string ModelID;	// 背景モデル
		public string BeforeID;	// 訪問前のイベント
		public string AfterID;	// 訪問後のイベント
	}

	public List<VisitTableData> TableDataList { get; private set; }

	public Dictionary<string, int> TableDataListIdx { get; private set; }

	public Dictionary<string, VisitState> VisitFlags { get; private set; }

	/// <summary>
	/// 再生する訪問のID
	/// </summary>
	public string NowRequestID { get; private set; }

	/// <summary>
	/// ギャラリーからの再生中
	/// </summary>
	public bool IsPlayGallery { get; private set; }

	/// <summary>
	/// デバッグメニューからの再生中
	/// </summary>
	bool _IsDebugVisit;

	/// <summary>
	/// 読み込んだテーブルのキャラ番号
	/// </summary>
	int _TableChara = -1;

	public void Awake()
	{
		if (this != Singleton<VisitTableMan>.Ins)
		{
			Destroy(this);
			return;
		}

		TableDataList = new List<VisitTableData>();
		TableDataListIdx = new Dictionary<string, int>();
		VisitFlags = new Dictionary<string, VisitState>();
		NowRequestID = string.Empty;
	}

	public override void OnTriggerInitialize()
	{
		LoadTable(MainSystem.Ins.CharacterNoNow);

		// 訪問状態をセーブから復元
		var saveData = SaveDataManager.I.GetSaveData<Save.MainMenu>();
		VisitFlags.Clear();
		NowRequestID = string.Empty;
		for (int i = 0; i < TableDataList.Count; i++)
		{
			var state = (VisitState)saveData.VisttFlags.GetCount(i);
			VisitFlags.Add(TableDataList[i].ID, state);
			if (state == VisitState.Request)
			{
				NowRequestID = TableDataList[i].ID;
			}
		}
		IsPlayGallery = false;
		_IsDebugVisit = false;
	}

	/// <summary>
	/// キャラクターの訪問テーブルを読み込む
	/// </summary>
	void LoadTable(int chara)
	{
		// キャラ番号 0 は Data/05Visit/VisitTable1_visit
		var path = string.Format("Data/05Visit/VisitTable{0}_visit", chara + 1);
		TableDataList = CreateDataListFromDat(path, values =>
		{
			int i = 0;
			var data = new VisitTableData();
			data.ID = values[i++];
			data.Name = values[i++];
			data.Type = values[i++].ToEnum<Type>();
			data.Trend = values[i++].ToEnum<Trend>();
			data.ModelID = values[i++];
			data.BeforeID = values[i++];
			data.AfterID = values[i++];
			return data;
		});

		TableDataListIdx.Clear();
		for (int i = 0; i < TableDataList.Count; i++)
		{
			TableDataListIdx.Add(TableDataList[i].ID, i);
		}
		_TableChara = chara;
	}

	/// <summary>
	/// IDから訪問データを取得
	/// </summary>
	public VisitTableData GetTableData(string id)
	{
		int idx;
		if (id == null || !TableDataListIdx.TryGetValue(id, out idx))
		{
			return null;
		}
		return TableDataList[idx];
	}

	/// <summary>
	/// 応答待ちの訪問依頼があるか
	/// </summary>
	public bool IsNowRequestVisit()
	{
		return VisitFlags.ContainsValue(VisitState.Request);
	}

	/// <summary>
	/// シナリオからの訪問依頼
	/// The visit becomes the one to play. One already completed keeps its state, as when a
	/// continue replays the trailer after the episode's last visit.
	/// </summary>
	public void RequestVisit(string id)
	{
		NowRequestID = id;
		IsPlayGallery = false;
		_IsDebugVisit = false;
		if (VisitFlags[id] != VisitState.Completed)
		{
			SetVisitState(id, VisitState.Request);
		}
	}

	/// <summary>
	/// ギャラリーから訪問を再生する
	/// </summary>
	public void StartGalleryVisit(string id)
	{
		NowRequestID = id;
		IsPlayGallery = true;
		_IsDebugVisit = false;
		SceneMan.Change(SceneMan.Scene.Visitation);
	}

	/// <summary>
	/// デバッグメニューから訪問を設定する
	/// The character comes from the ID (menkai1_ is the first character, menkai2_ the second); its
	/// table is loaded when it is not the one in memory.
	/// </summary>
	public void SetVisitDebug(string id)
	{
		int chara = id.Substring("menkai".Length, 1).ToInt() - 1;
		MainSystem.Ins.CharacterNoNow = chara;
		if (_TableChara != chara)
		{
			LoadTable(chara);
		}
		NowRequestID = id;
		IsPlayGallery = false;
		_IsDebugVisit = true;
	}

	/// <summary>
	/// 訪問終了時の処理
	/// The first end of a requested visit completes it, flags it in the character's gallery and
	/// reports it to the scenario; a later call for the same visit, a gallery replay and a debug
	/// visit change nothing.
	/// </summary>
	public void CheckVisitEndProc()
	{
		if (IsPlayGallery || _IsDebugVisit)
		{
			return;
		}
		if (!VisitFlags.ContainsKey(NowRequestID) || VisitFlags[NowRequestID] == VisitState.Completed)
		{
			return;
		}

		SetVisitState(NowRequestID, VisitState.Completed);

		// ギャラリーに記録
		var galleryData = SaveDataManager.I.GetSaveData<Save.GalleryData>();
		galleryData.GetCharacterInfo().VisitFlag[NowRequestID] = true;
		SaveDataManager.I.SetSaveData<Save.GalleryData>(galleryData);

		Singleton<ScenarioMan>.Ins.EndVisit(NowRequestID);
	}

	/// <summary>
	/// 訪問後のイベントを開始するか
	/// A visit of the scenario with an after-event goes on to the adventure scene, and true tells
	/// the visit scene not to return to the menu itself.
	/// </summary>
	public bool CheckStartVisitAfter()
	{
		if (IsPlayGallery || _IsDebugVisit)
		{
			return false;
		}
		var data = GetTableData(NowRequestID);
		if (data == null || !data.AfterID.HasValue())
		{
			return false;
		}

		SceneMan.Change(SceneMan.Scene.Adventure);
		return true;
	}

	/// <summary>
	/// 訪問状態を変更して保存
	/// </summary>
	void SetVisitState(string id, VisitState state)
	{
		VisitFlags[id] = state;

		var saveData = SaveDataManager.I.GetSaveData<Save.MainMenu>();
		saveData.VisttFlags.SetCount(TableDataListIdx[id], (int)state);
		SaveDataManager.I.SetSaveData<Save.MainMenu>(saveData);
	}
}
