/*
 * Keeps, for each visit or gallery ID, whether the player owns it and whether it is still marked
 * NEW, and writes both flags into the save data by position. CheckAndSetHave walks every entry and
 * decides ownership from one of three sources: a completed visit, the per-character visit flags in
 * the gallery save, or a shop purchase or restored store purchase. Newly gained items stay marked
 * NEW until ClearNew is called. The IsNew overloads report the badge for one ID, for everything
 * owned, or for one content type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GalleryVisitMan : InitSingleton<GalleryVisitMan>
{
	/// <summary>
	/// データ
	/// </summary>
	public class Data
	{
		public bool IsNew;
		public bool IsHave;

		public Data(bool isNew, bool isHave)
		{
			this.IsNew = isNew;
			this.IsHave = isHave;
		}
	}

	public Dictionary<string, Data> DataList = new Dictionary<string, Data>();

	/// <summary>
	/// A second copy destroys only this component, not its GameObject.
	/// </summary>
	public void Awake()
	{
		//インスタンスでなければ破棄
		if (this != Singleton<GalleryVisitMan>.Ins)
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
		// One entry per visit-table row, in table order, with the flags saved at that position.
		DataList.Clear();
		var data = SaveDataManager.I.GetSaveData<Save.NewVisitData>();
		var table = Singleton<VisitTableMan>.Ins.TableDataList;
		for (int idx = 0; idx < table.Count; idx++)
		{
			DataList.Add(table[idx].ID, new Data(data.NewFlag.GetFlag(idx), data.HaveFlag.GetFlag(idx)));
		}
	}

	/// <summary>
	/// 所持できるものを持っているかチェックし、持っていたら獲得処理を呼ぶ
	/// </summary>
	public void CheckAndSetHave()
	{
		foreach (var data in DataList)
		{
			ChekcAndSetHave(data.Key);
		}
	}

	/// <summary>
	/// NEW表記をクリア
	/// </summary>
	/// <param name="id"></param>
	public void ClearNew(string id)
	{
		//次から表示しない
		DataList[id].IsNew = false;

		//Saveも更新
		SaveToSaveData(id);
	}

	/// <summary>
	/// NEWフラグを返す
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public bool IsNew(string id) { return DataList[id].IsNew; }

	/// <summary>
	/// New判定
	/// </summary>
	/// <returns></returns>
	public bool IsNew() {
		// Items not yet owned never count as NEW, even if their NEW flag is set.
		return DataList.Where(d => d.Value.IsHave == true)
			.Any(d => d.Value.IsNew == true);
	}

	/// <summary>
	/// New判定（コンテンツ）
	/// </summary>
	/// <returns></returns>
	public bool IsNew(UIDef.ContentType content)
	{
		return DataList.Where(d =>
			{
				// Each ID must exist in VisitTableMan's index table, or the lookup throws.
				var tableIdx = VisitTableMan.Ins.TableDataListIdx[d.Key];
                return UIDef.ToContentType(VisitTableMan.Ins.TableDataList[tableIdx].Type) == content;
			})
			.Where(d => d.Value.IsHave == true)
			.Any(d => d.Value.IsNew == true);
	}

	/// <summary>
	/// IDを使って所持確認
	/// </summary>
	/// <param name="id"></param>
	private void ChekcAndSetHave(string id)
	{
		//DataListのは後で変更するからデータの所持確認処理が最初に呼ばれるときじゃないと呼ばれない
		if (DataList[id].IsHave && DataList[id].IsNew == false)
			return;

		var data = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(id);

		//ShopItemManに登録がないのはエピソードと追加ビジュアルシーン
		if (data == null || data.Content == UIDef.ContentType.Episode)
		{
			//エピソードはVisitTableManで取得判定
			if (Singleton<VisitTableMan>.Ins.VisitFlags[id] == VisitTableMan.VisitState.Completed)
				SetHave(id);
			else
			{
				//セーブデータの訪問フラグで取得判定
				var saveData = SaveDataManager.I.GetSaveData<Save.GalleryData>();
				// Which character's visit flags are read depends on UIMan.CurrentChara; any value
				// other than Haruto reads Aoi's.
				var galleryInfo = UIMan.CurrentChara == UIDef.Chara.Haruto ? saveData.Haruto : saveData.Aoi;
				if (galleryInfo.VisitFlag.ContainsKey(id) && galleryInfo.VisitFlag[id])
					SetHave(id);
			}
		}
		else
		{
			//マネーでの購入
			if (data.Content == UIDef.ContentType.ExtraVisitation)
			{
				if (Singleton<VisitTableMan>.Ins.VisitFlags[id] == VisitTableMan.VisitState.Completed)
					SetHave(id);
				else
				{
					//セーブデータの訪問フラグで取得判定
					var saveData = SaveDataManager.I.GetSaveData<Save.GalleryData>();
					var galleryInfo = UIMan.CurrentChara == UIDef.Chara.Haruto ? saveData.Haruto : saveData.Aoi;
					if (galleryInfo.VisitFlag.ContainsKey(id) && galleryInfo.VisitFlag[id])
						SetHave(id);
				}
			}
			else
			{
				// A direct shop purchase marks the item owned with NEW cleared, so bought items
				// show no badge. A purchase found only in local store records goes through SetHave
				// instead and is shown as NEW.
				var isBuy = Singleton<ShopItemMan>.Ins.IsBuy(data);
				var isRestore = Singleton<Purchase.Purchaser>.Ins.IsExistProductIDFromLocal(data.ProductID);
				if (isBuy || isRestore)
				{
					//既に獲得しているときは終了
					if (isBuy)
					{
						//必要ならNewもクリア
						DataList[id].IsHave = true;
						DataList[id].IsNew = false;
					}
					else
						SetHave(id);
				}
			}
		}
	}

	/// <summary>
	/// 所持する
	/// </summary>
	/// <param name="id"></param>
	private void SetHave(string id)
	{
		//一応、既に獲得しているときは終了
		if (DataList[id].IsHave)
			return;

		DataList[id].IsHave = true;
		DataList[id].IsNew = true;

		//Save
		SaveToSaveData(id);
	}

	/// <summary>
	/// フラグ値がインデックスに対応している前提で保存フラグを更新する
	/// </summary>
	/// <param name="id"></param>
	private void SaveToSaveData(string id)
	{
		//フラグ値はインデックスで保存しているので、DataListのインデックスをそのまま使って問題ない
		var idx = DataList.KeyToIndex(id);
		// NewFlag and HaveFlag share the same position for an ID, taken from KeyToIndex on
		// DataList.
		var data = SaveDataManager.I.GetSaveData<Save.NewVisitData>();
		data.NewFlag.SetFlag(idx, DataList[id].IsNew);
		data.HaveFlag.SetFlag(idx, DataList[id].IsHave);
		SaveDataManager.I.SetSaveData<Save.NewVisitData>(data);
	}
}
