/*
 * Keeps the shop's item table (episodes, visits, accessories and phone calls of both characters)
 * and answers what the player owns and what is new. Ownership comes from the purchase records in
 * Save.InPurchaseData (a free item, whose ProductID is "none", is always owned); the New marks and
 * the have flags of the items that have come into the shop are kept in the same records.
 * CheckAndSetHave marks the items that the scenario progress (or a visit, for extra visits) has
 * brought into the shop. The table is read in Awake, because the title asks about episodes before
 * the in-game initialization, and again in OnTriggerInitialize for the character now chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ShopItemMan : InitSingleton<ShopItemMan>
{
	/// <summary>
	/// 商品データ
	/// </summary>
	public class Data
	{
		public string ID;
		public UIDef.Chara Chara;
		public UIDef.ContentType Content;
		/// <summary>
		/// ストアの商品ID。"none" は単品で販売しない(無料か特典)
		/// </summary>
		public string ProductID;
		/// <summary>
		/// 結び付く来訪、電話、アクセサリーのID
		/// </summary>
		public string EtcID;
		/// <summary>
		/// 中身のシナリオID(エピソードはその話)
		/// </summary>
		public string ScenarioID;
		/// <summary>
		/// ショップに並ぶシナリオ進捗(ToInt の値がこれより大きくなると並ぶ)
		/// </summary>
		public int ScenarioNum;
		public int Order;
		public bool IsFullpack;
		public bool IsPriceDown;
		public UIDef.VisitationType VisitType;
		public string ContentName;
		public string ContentInfo;
		public string WarningMes;
	}

	/// <summary>
	/// 商品ごとのセーブデータ(Save.InPurchaseData)
	/// </summary>
	[Serializable]
	public class SaveData
	{
		public string ID;
		public bool IsBuy;
		public bool IsNew;
		public bool IsHave;
		public float Version;

		public SaveData(string id, float version)
		{
			ID = id;
			Version = version;
		}
	}

	/// <summary>
	/// 販売しない商品の ProductID
	/// </summary>
	private const string NotForSale = "none";

	private const string DataPath = "Data/11Shop/ShopItem_item";

	/// <summary>
	/// 全キャラクターの商品
	/// </summary>
	public List<Data> AllDataList = new List<Data>();

	/// <summary>
	/// 現在のキャラクターの商品
	/// </summary>
	public List<Data> CharaDataList = new List<Data>();

	private void Awake()
	{
		//インスタンスでなければ破棄
		if (this != Singleton<ShopItemMan>.Ins)
		{
			Destroy(this);
			return;
		}
		SetDatData();
	}

	/// <summary>
	/// 起動
	/// </summary>
	public override void OnTriggerInitialize()
	{
		SetDatData();
	}

	private void SetDatData()
	{
		Func<List<string>, Data> toData = (List<string> values) =>
		{
			var ret = new Data();
			int i = 0;
			ret.ID = values[i++];
			ret.Chara = values[i++].ToEnum<UIDef.Chara>();
			ret.Content = UIDef.ToContentType(values[i++]);
			ret.ProductID = values[i++];
			ret.EtcID = values[i++];
			ret.ScenarioID = values[i++];
			ret.ScenarioNum = values[i++].ToInt();
			ret.Order = values[i++].ToInt();
			ret.IsFullpack = values[i++] == "1";
			ret.IsPriceDown = values[i++] == "1";
			ret.VisitType = UIDef.ToVisitType(values[i++]);
			ret.ContentName = values[i++];
			ret.ContentInfo = values[i++];
			ret.WarningMes = values[i++];
			return ret;
		};
		AllDataList = CreateDataListFromDat<Data>(DataPath, toData);
		CharaDataList = AllDataList.FindAll(d => d.Chara == MainSystem.CurrentChara);
	}

	/// <summary>
	/// シナリオIDを進捗の数値にする。"ev1_0561" は 561、空なら -1
	/// </summary>
	public int ToInt(string scenarioID)
	{
		if (scenarioID.IsNullOrEmpty()) return -1;
		return scenarioID.SubStringLast("_").ToInt();
	}

	#region 取得

	public string GetProductID(string id)
	{
		var data = AllDataList.Find(d => d.ID == id);
		return data == null ? string.Empty : data.ProductID;
	}

	/// <summary>
	/// エピソードの商品(フルパックを除く)。無ければ null
	/// </summary>
	public Data GetData(UIDef.Episode episode)
	{
		return GetEpisodeData(CharaDataList, episode);
	}

	private static Data GetEpisodeData(List<Data> list, UIDef.Episode episode)
	{
		return list.Find(d => d.Content == UIDef.ContentType.Episode && !d.IsFullpack && UIDef.ToEpisode(d.ScenarioID) == episode);
	}

	public Data GetFullPackData()
	{
		return CharaDataList.Find(d => d.IsFullpack);
	}

	/// <summary>
	/// EtcID に結び付いた最初の商品。無ければ null
	/// </summary>
	public Data GetDataFromEtcID(string etcID)
	{
		return CharaDataList.Find(d => d.EtcID == etcID);
	}

	/// <summary>
	/// EtcID に結び付いた、ストアで購入できる商品
	/// </summary>
	public List<Data> GetDataListFromEtcID(string etcID)
	{
		return CharaDataList.Where(d => d.EtcID == etcID)
			.Where(d => Singleton<Purchase.Purchaser>.Ins.IsExistProductID(d.ProductID))
			.ToList();
	}

	public string GetWarningMes(string id)
	{
		var data = AllDataList.Find(d => d.ID == id);
		return data == null ? string.Empty : data.WarningMes;
	}

	#endregion

	#region 購入

	/// <summary>
	/// 単品で販売しない商品は購入なしで持っている
	/// </summary>
	public bool IsFree(Data data)
	{
		return data.ProductID == NotForSale;
	}

	public bool IsBuy(Data data)
	{
		if (IsFree(data)) return true;
		return SaveDataManager.I.GetSaveData<Save.InPurchaseData>().GetIsBuy(data.ID);
	}

	public bool IsBuy(string id)
	{
		var data = AllDataList.Find(d => d.ID == id);
		return data != null && IsBuy(data);
	}

	/// <summary>
	/// EP2 以降のエピソードはフルパックの購入でも持っている
	/// </summary>
	public bool IsBuyConsiderFullpack(Data data)
	{
		if (IsBuy(data)) return true;
		if (data.Content != UIDef.ContentType.Episode || data.IsFullpack) return false;
		if (UIDef.ToEpisode(data.ScenarioID) < UIDef.Episode.EP2) return false;

		var fullPack = AllDataList.Find(d => d.Chara == data.Chara && d.IsFullpack);
		if (fullPack == null) return false;
		return SaveDataManager.I.GetSaveData<Save.InPurchaseData>().GetIsBuy(fullPack.ID, true, fullPack.Chara);
	}

	/// <summary>
	/// 商品の無い来訪や電話は購入なしで持っている
	/// </summary>
	public bool IsBuyFromEtcID(string etcID)
	{
		var list = CharaDataList.FindAll(d => d.EtcID == etcID);
		return list.Count == 0 || list.Any(d => IsBuyConsiderFullpack(d));
	}

	public bool IsBuyEpisode(UIDef.Episode episode)
	{
		return IsBuyEpisode(MainSystem.CurrentChara, episode);
	}

	/// <summary>
	/// 商品の無いエピソードは購入なしで遊べる
	/// </summary>
	public bool IsBuyEpisode(UIDef.Chara chara, UIDef.Episode episode)
	{
		var data = GetEpisodeData(AllDataList.FindAll(d => d.Chara == chara), episode);
		return data == null || IsBuyConsiderFullpack(data);
	}

	/// <summary>
	/// フルパックのコンテンツがダウンロード済みか
	/// </summary>
	public bool IsExistFullPackBundle(UIDef.Chara chara)
	{
		var fullPack = AllDataList.Find(d => d.Chara == chara && d.IsFullpack);
		return fullPack != null && AB.AssetBundleManager.IsExistBundle(fullPack.ProductID);
	}

	public bool IsPriceDown(Data data)
	{
		return data.IsPriceDown;
	}

	#endregion

	#region New

	/// <summary>
	/// ショップに並んだ商品を所持にし、買っていないものは New にする
	/// </summary>
	public void CheckAndSetHave()
	{
		var save = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
		// The saved scenario of the current character, which the title (before the in-game records
		// are loaded) can read too.
		var currentScenario = ToInt(SaveDataManager.I.GetSaveData<Save.SystemData>().ScenarioData().ScenarioID);
		var info = SaveDataManager.I.GetSaveData<Save.GalleryData>().GetCharacterInfo();
		bool isChange = false;
		foreach (var data in CharaDataList)
		{
			if (save.GetIsHave(data.ID) || !IsAppear(data, currentScenario, info)) continue;

			save.SetIsHave(data.ID, true);
			save.SetIsNew(data.ID, !IsBuy(data));
			isChange = true;
		}
		if (isChange)
		{
			SaveDataManager.I.SetSaveData<Save.InPurchaseData>(save);
		}
	}

	/// <summary>
	/// ショップに並ぶか(面会は訪問済み、ほかはシナリオの進捗、セット販売の電話は並ばない)
	/// </summary>
	private bool IsAppear(Data data, int currentScenario, GallerySystem.GalleryInfo info)
	{
		if (data.Content == UIDef.ContentType.ExtraVisitation)
		{
			return info.VisitFlag.ContainsKey(data.EtcID) && info.VisitFlag[data.EtcID];
		}
		if (data.Content == UIDef.ContentType.TelephoneEvent)
		{
			// The phone table is read with the in-game initialization; before it, no call counts as a set.
			var telData = Singleton<TelephoneTableMan>.Ins.GetTableData(data.EtcID);
			if (telData != null && telData.IsSetSale) return false;
		}
		return data.ScenarioNum < currentScenario;
	}

	public bool IsNew(string id)
	{
		return SaveDataManager.I.GetSaveData<Save.InPurchaseData>().GetIsNew(id);
	}

	public bool IsNew(UIDef.ContentType content)
	{
		var save = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
		return CharaDataList.Where(d => d.Content == content).Any(d => save.GetIsNew(d.ID));
	}

	public bool IsNewEpisode()
	{
		return IsNew(UIDef.ContentType.Episode);
	}

	public bool IsNewVisitation()
	{
		return IsNew(UIDef.ContentType.ExtraVisitation)
			|| IsNew(UIDef.ContentType.MemorialVisitation)
			|| IsNew(UIDef.ContentType.SpecialVisitation);
	}

	public bool IsNewAccessory()
	{
		return IsNew(UIDef.ContentType.Accessory);
	}

	public bool IsNewTel()
	{
		return IsNew(UIDef.ContentType.TelephoneEvent);
	}

	public void ClearNew(string id)
	{
		var save = SaveDataManager.I.GetSaveData<Save.InPurchaseData>();
		if (!save.GetIsNew(id)) return;
		save.SetIsNew(id, false);
		SaveDataManager.I.SetSaveData<Save.InPurchaseData>(save);
	}

	#endregion
}
