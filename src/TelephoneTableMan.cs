/*
 * Keeps the phone-call table of the current character and, for each call, whether the player owns
 * it and whether it is still marked NEW; both flags are written into Save.NewTelData by the call's
 * row position. CheckAndSetHave decides ownership: a call sold on its own is owned once bought, a
 * call sold with a visit once that visit is bought, and a bonus call once the episode's end has
 * set its flag in the gallery save. A call newly owned stays NEW until ClearNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class TelephoneTableMan : InitSingleton<TelephoneTableMan>
{
	/// <summary>
	/// 電話テーブルのデータ
	/// </summary>
	public class TelephoneTableData
	{
		public string ID;
		/// <summary>
		/// 来訪とのセット販売
		/// </summary>
		public bool IsSetSale;
		public string SetSaleVisitID;
		/// <summary>
		/// 通話相手の名前(空ならキャラクターの名前)
		/// </summary>
		public string CallName;
		/// <summary>
		/// 通話相手の顔(空ならキャラクターの顔)
		/// </summary>
		public string CallSpriteID;
	}

	public List<TelephoneTableData> TableDataList = new List<TelephoneTableData>();

	/// <summary>
	/// 所持フラグ
	/// </summary>
	public Dictionary<string, bool> HaveList = new Dictionary<string, bool>();

	/// <summary>
	/// NEWフラグ
	/// </summary>
	private Dictionary<string, bool> _NewList = new Dictionary<string, bool>();

	private void Awake()
	{
		//インスタンスでなければ破棄
		if (this != Singleton<TelephoneTableMan>.Ins)
		{
			Destroy(this);
			return;
		}
	}

	/// <summary>
	/// 起動
	/// </summary>
	public override void OnTriggerInitialize()
	{
		// Character 0 reads TelephoneTable1_tel1, character 1 TelephoneTable2_tel2.
		var datPath = string.Format("Data/10Gallery/TelephoneTable{0}_tel{0}", MainSystem.Ins.CharacterNoNow + 1);
		Func<List<string>, TelephoneTableData> toData = (List<string> values) =>
		{
			var ret = new TelephoneTableData();
			int i = 0;
			ret.ID = values[i++];
			ret.IsSetSale = values[i++] == "1";
			ret.SetSaleVisitID = values[i++];
			ret.CallName = values[i++];
			ret.CallSpriteID = values[i++];
			return ret;
		};
		TableDataList = CreateDataListFromDat<TelephoneTableData>(datPath, toData);

		var save = SaveDataManager.I.GetSaveData<Save.NewTelData>();
		HaveList = new Dictionary<string, bool>();
		_NewList = new Dictionary<string, bool>();
		for (int idx = 0; idx < TableDataList.Count; idx++)
		{
			HaveList.Add(TableDataList[idx].ID, save.HaveFlag.GetFlag(idx));
			_NewList.Add(TableDataList[idx].ID, save.NewFlag.GetFlag(idx));
		}
	}

	/// <summary>
	/// IDのデータ。無ければ null
	/// </summary>
	public TelephoneTableData GetTableData(string id)
	{
		return TableDataList.Find(d => d.ID == id);
	}

	/// <summary>
	/// 来訪とセットの電話があるか
	/// </summary>
	public bool CheckSetVisit(string visitID, out string telID)
	{
		var data = TableDataList.Find(d => d.IsSetSale && d.SetSaleVisitID == visitID);
		telID = data == null ? string.Empty : data.ID;
		return data != null;
	}

	/// <summary>
	/// 所持できるものを持っているかチェックし、持っていたら獲得処理を呼ぶ
	/// </summary>
	public void CheckAndSetHave()
	{
		foreach (var data in TableDataList)
		{
			if (HaveList[data.ID]) continue;
			if (IsOwned(data))
			{
				HaveList[data.ID] = true;
				_NewList[data.ID] = true;
				SaveToSaveData(data.ID);
			}
		}
	}

	private bool IsOwned(TelephoneTableData data)
	{
		var shopData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.ID);
		if (shopData == null) return false;
		if (shopData.ProductID != "none")
		{
			return Singleton<ShopItemMan>.Ins.IsBuy(shopData);
		}
		if (data.IsSetSale)
		{
			var setSaleData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.SetSaleVisitID);
			return setSaleData != null && Singleton<ShopItemMan>.Ins.IsBuy(setSaleData);
		}
		// 特典の電話はエピソードの終わりにギャラリーのセーブに立つ
		var info = SaveDataManager.I.GetSaveData<Save.GalleryData>().GetCharacterInfo();
		return info.TelephoneFlag.ContainsKey(data.ID) && info.TelephoneFlag[data.ID];
	}

	/// <summary>
	/// New判定
	/// </summary>
	public bool IsNew()
	{
		return _NewList.Any(d => d.Value && HaveList[d.Key]);
	}

	/// <summary>
	/// Id指定New判定
	/// </summary>
	public bool IsNew(string id)
	{
		return _NewList.ContainsKey(id) && _NewList[id] && HaveList[id];
	}

	/// <summary>
	/// NEW表記をクリア
	/// </summary>
	public void ClearNew(string id)
	{
		if (!_NewList.ContainsKey(id) || !_NewList[id]) return;
		_NewList[id] = false;
		SaveToSaveData(id);
	}

	/// <summary>
	/// フラグはテーブルの行の位置で保存する
	/// </summary>
	private void SaveToSaveData(string id)
	{
		var idx = HaveList.KeyToIndex(id);
		var data = SaveDataManager.I.GetSaveData<Save.NewTelData>();
		data.NewFlag.SetFlag(idx, _NewList[id]);
		data.HaveFlag.SetFlag(idx, HaveList[id]);
		SaveDataManager.I.SetSaveData<Save.NewTelData>(data);
	}
}
