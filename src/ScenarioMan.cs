/*
 * Runs the story of both characters from their scenario tables. Each row is one step: an ID
 * (evN_EESS, EE the episode), the time of day it waits for, and a visit it asks for, if any. The
 * row in progress is saved in the Scenario record. When its time comes, a row without a visit is
 * passed and a row with one requests that visit, which runs the next time the player is back on
 * the menu; a Monitor visit runs on its own instead, on the next return to the menu from another
 * scene. When a requested visit ends the story moves to the next row, except after the last visit
 * of an episode: then the trailer is reserved and the story waits until the next episode is bought.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioMan : InitSingleton<ScenarioMan>
{
	/// <summary>
	/// シナリオテーブルの１行
	/// </summary>
	public struct ScenarioTableData
	{
		public string EventID;
		public MainSystem.TimeZone TimeZone;	// 実行する時間帯
		public string VisitID;					// 依頼する訪問
	}

	/// <summary>
	/// キャラごとのシナリオテーブル（0 がハルト、1 がアオイ）
	/// </summary>
	public List<List<ScenarioTableData>> DataList { get; private set; }

	public List<Dictionary<string, int>> TableDataListIdx { get; private set; }

	/// <summary>
	/// 次のエピソードの予告を予約中
	/// </summary>
	public bool IsReserveTrailer { get; private set; }

	/// <summary>
	/// 自動イベントを予約中
	/// </summary>
	bool _IsReserveAutoEvent;

	/// <summary>
	/// 進行中のシナリオID
	/// </summary>
	public string InProgressID
	{
		get { return SaveDataManager.I.GetSaveData<Save.Scenario>().ScenarioID; }
	}

	public void Awake()
	{
		if (this != Singleton<ScenarioMan>.Ins)
		{
			Destroy(this);
			return;
		}

		DataList = new List<List<ScenarioTableData>>();
		TableDataListIdx = new List<Dictionary<string, int>>();
	}

	public override void OnTriggerInitialize()
	{
		DataList.Clear();
		TableDataListIdx.Clear();
		for (int chara = 0; chara < 2; chara++)
		{
			// キャラ番号 0 は Data/01Scenario/Scenario1_scenario
			var list = CreateDataListFromDat(string.Format("Data/01Scenario/Scenario{0}_scenario", chara + 1), values =>
			{
				int i = 0;
				var data = new ScenarioTableData();
				data.EventID = values[i++];
				data.TimeZone = values[i++].ToEnum<MainSystem.TimeZone>();
				data.VisitID = values[i++];
				return data;
			});
			var idx = new Dictionary<string, int>();
			for (int i = 0; i < list.Count; i++)
			{
				idx.Add(list[i].EventID, i);
			}
			DataList.Add(list);
			TableDataListIdx.Add(idx);
		}

		IsReserveTrailer = false;
		_IsReserveAutoEvent = false;

		// 新規ゲームはキャラクターの最初のシナリオから
		if (!InProgressID.HasValue())
		{
			ProgressScenario(MainSystem.Ins.GetDefaultScenarioID());
		}
	}

	/// <summary>
	/// シナリオを進める
	/// A new ID is saved at once. Going on with the same ID, as a continue does, reserves the
	/// trailer again when it was cut off: the saved notice flag is still up, and the visit to play
	/// is the episode's last one.
	/// </summary>
	public void ProgressScenario(string scenarioID)
	{
		var data = SaveDataManager.I.GetSaveData<Save.Scenario>();
		if (data.ScenarioID != scenarioID)
		{
			data.ScenarioID = scenarioID;
			SaveDataManager.I.SetSaveData<Save.Scenario>(data);
			MainSystem.Ins.UpdateEPNowNo(scenarioID);
			SaveDataManager.I.SaveScenarioChange();
		}

		if (data.IsNextNoticePlay && InProgressData.VisitID.HasValue())
		{
			VisitTableMan.Ins.RequestVisit(InProgressData.VisitID);
			SetReserveTrailer(true);
		}
	}

	/// <summary>
	/// 指定シナリオより進んでいるか
	/// IDs of one character sort in story order.
	/// </summary>
	public bool IsMoreProgressID(string scenarioID)
	{
		return InProgressID.HasValue() && string.CompareOrdinal(InProgressID, scenarioID) > 0;
	}

	public void SetReserveTrailer(bool isReserve)
	{
		IsReserveTrailer = isReserve;
	}

	/// <summary>
	/// シナリオの実行条件チェック（時間帯の変更時）
	/// Rows without a visit are passed while their time matches; the first row with a story visit
	/// requests it. Nothing happens while a request waits or the episode is over. isAfterAdv tells
	/// that the change follows an ADV; the terms are the same either way. isForce runs the row in
	/// progress whatever the time.
	/// </summary>
	public void CheckRunningTerm(bool isAfterAdv, bool isForce)
	{
		if (VisitTableMan.Ins.IsNowRequestVisit() || IsWaitMode)
		{
			return;
		}

		while (isForce || MainSystem.Ins.CheckTimeZoneIn(InProgressData.TimeZone))
		{
			var data = InProgressData;
			if (data.VisitID.HasValue())
			{
				if (!IsMonitorVisit(data.VisitID))
				{
					VisitTableMan.Ins.RequestVisit(data.VisitID);
				}
				return;
			}
			if (!ProgressNext())
			{
				return;
			}
			isForce = false;
		}
	}

	/// <summary>
	/// モニターイベントのチェック（時間帯の変更時）
	/// A Monitor visit whose time has come is reserved as an auto event.
	/// </summary>
	public void CheckMonitorEvent()
	{
		var data = InProgressData;
		if (IsWaitMode || !data.VisitID.HasValue() || !IsMonitorVisit(data.VisitID))
		{
			return;
		}
		if (MainSystem.Ins.CheckTimeZoneIn(data.TimeZone))
		{
			_IsReserveAutoEvent = true;
		}
	}

	/// <summary>
	/// 予約された自動イベントを実行する
	/// True when the reserved Monitor visit has been started.
	/// </summary>
	public bool CheckReserveAutoEvent()
	{
		if (!_IsReserveAutoEvent)
		{
			return false;
		}
		_IsReserveAutoEvent = false;
		return StartVisit(InProgressData.VisitID);
	}

	/// <summary>
	/// 待機中のシナリオを実行する（メインメニューに戻った時）
	/// An episode that is over waits until the next one is bought and then goes on to it; a visit
	/// that the scenario requested starts. True when the scene changes.
	/// </summary>
	public bool CheckNextScenarioInWaitMode()
	{
		if (IsWaitMode)
		{
			if (!ProgressNext())
			{
				return false;
			}
		}

		var data = InProgressData;
		if (data.VisitID.HasValue() && VisitTableMan.Ins.VisitFlags[data.VisitID] == VisitTableMan.VisitState.Request)
		{
			return StartVisit(data.VisitID);
		}
		return false;
	}

	/// <summary>
	/// シナリオコマンドのチェック（メインメニューへの遷移時）
	/// A story visit whose time has come starts at once. True when the scene changes.
	/// </summary>
	public bool CheckCommandProc()
	{
		var data = InProgressData;
		if (IsWaitMode || !data.VisitID.HasValue() || IsMonitorVisit(data.VisitID))
		{
			return false;
		}
		if (!MainSystem.Ins.CheckTimeZoneIn(data.TimeZone))
		{
			return false;
		}
		return StartVisit(data.VisitID);
	}

	/// <summary>
	/// 訪問の終了
	/// Called by VisitTableMan once the visit of the row in progress is completed. The last visit of
	/// an episode reserves the trailer and the scenario waits; any other goes on to the next row.
	/// </summary>
	public void EndVisit(string visitID)
	{
		if (InProgressData.VisitID != visitID)
		{
			return;
		}

		if (IsEpisodeEnd)
		{
			SetReserveTrailer(true);
			SaveDataManager.I.SaveStartWaitOrEndlessMode();
			return;
		}
		ProgressNext();
	}

	/// <summary>
	/// 進行中のシナリオの行
	/// </summary>
	ScenarioTableData InProgressData
	{
		get
		{
			int chara = MainSystem.Ins.CharacterNoNow;
			int idx;
			if (!TableDataListIdx[chara].TryGetValue(InProgressID, out idx))
			{
				return new ScenarioTableData();
			}
			return DataList[chara][idx];
		}
	}

	/// <summary>
	/// 進行中の行の次の行（なければ null）
	/// </summary>
	ScenarioTableData? NextData
	{
		get
		{
			int chara = MainSystem.Ins.CharacterNoNow;
			int idx;
			if (!TableDataListIdx[chara].TryGetValue(InProgressID, out idx) || idx + 1 >= DataList[chara].Count)
			{
				return null;
			}
			return DataList[chara][idx + 1];
		}
	}

	/// <summary>
	/// 進行中の行がエピソードの最後か
	/// </summary>
	bool IsEpisodeEnd
	{
		get
		{
			var next = NextData;
			return next == null || UIDef.ToEpisode(next.Value.EventID) != UIDef.ToEpisode(InProgressID);
		}
	}

	/// <summary>
	/// エピソードの最後の訪問を終えて次のエピソードを待っている
	/// </summary>
	bool IsWaitMode
	{
		get
		{
			var data = InProgressData;
			return IsEpisodeEnd && data.VisitID.HasValue()
				&& VisitTableMan.Ins.VisitFlags[data.VisitID] == VisitTableMan.VisitState.Completed;
		}
	}

	/// <summary>
	/// 次の行へ進める
	/// Entering another episode needs that episode bought. False when the scenario stays.
	/// </summary>
	bool ProgressNext()
	{
		var next = NextData;
		if (next == null)
		{
			return false;
		}
		if (IsEpisodeEnd && !Singleton<ShopItemMan>.Ins.IsBuyEpisode(UIDef.ToEpisode(next.Value.EventID)))
		{
			return false;
		}
		ProgressScenario(next.Value.EventID);
		return true;
	}

	bool IsMonitorVisit(string visitID)
	{
		return VisitTableMan.Ins.GetTableData(visitID).Type == VisitTableMan.Type.Monitor;
	}

	/// <summary>
	/// 訪問を開始する
	/// </summary>
	bool StartVisit(string visitID)
	{
		VisitTableMan.Ins.RequestVisit(visitID);
		// While the title loads, the change joins the running load at once. Otherwise it is handed
		// to SceneMan a frame later: a change started inside another (the room's swap back to the
		// menu) is dropped when that one ends.
		if (UIMan.IsTitleLoad)
			SceneMan.Change(SceneMan.Scene.Visitation);
		else
			StartCoroutine(ChangeToVisitation());
		return true;
	}

	IEnumerator ChangeToVisitation()
	{
		yield return null;
		SceneMan.Change(SceneMan.Scene.Visitation);
	}
}
