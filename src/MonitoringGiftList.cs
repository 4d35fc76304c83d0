/*
 * The gifts of the monitoring room: the items of the current character's gift table that can be
 * given, and the gift requested (given) this night, kept in the MonitorGiftData save. While a
 * request stands no other gift can be given; the next change of the time of day ends it.
 */
using System.Collections.Generic;

/// <summary>
/// 監視ルームのギフトリスト
/// </summary>
public class MonitoringGiftList : InitSingleton<MonitoringGiftList>
{
	/// <summary>
	/// ギフトになるアイテム
	/// </summary>
	public class GiftData
	{
		public string itemID;
	}

	/// <summary>
	/// {0} はキャラクター番号 + 1
	/// </summary>
	private const string TablePath = "Data/04Monitoring/MonitoringGiftList{0}_Gift";

	public List<GiftData> GiftItemList { get; private set; }

	/// <summary>
	/// リクエスト中のギフト
	/// </summary>
	public string RequestGiftID
	{
		get { return SaveDataManager.I.GetSaveData<Save.MonitorGiftData>().RequestGiftID; }
	}

	public void Awake()
	{
		if (this != Singleton<MonitoringGiftList>.Ins)
		{
			Destroy(this);
			return;
		}
	}

	public override void OnTriggerInitialize()
	{
		GiftItemList = CreateDataListFromDat(TablePath.Formats(Singleton<MainSystem>.Ins.CharacterNoNow + 1), values =>
		{
			var data = new GiftData();
			data.itemID = values[0];
			return data;
		});
	}

	/// <summary>
	/// 時間帯の変更：リクエスト中のギフトを終える
	/// </summary>
	public void ExecuteTimeChange(MainSystem.TimeZone zone)
	{
		var save = SaveDataManager.I.GetSaveData<Save.MonitorGiftData>();
		if (!save.RequestGiftID.HasValue())
		{
			return;
		}
		save.RequestGiftID = string.Empty;
		SaveDataManager.I.SetSaveData(save);
	}
}
