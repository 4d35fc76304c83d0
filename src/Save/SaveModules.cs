/*
 * Defines the serializable save-data classes in namespace Save, each deriving from
 * SaveUtil.SaveDataBase. Most hold only public fields: bit flags, counters, lists and strings.
 * AdventureData and InPurchaseData implement ISerializationCallbackReceiver and mirror their
 * JsonDictionary fields into private serialized JSON strings around Unity serialization.
 * MonitorQuestData grows its nested lists on demand. SystemData loads per-character scenario data
 * from a separate FastPrefs store. InPurchaseData keeps ShopItemMan.SaveData records keyed by ID
 * and creates one on first write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static MainSystem;

using Gallery = GallerySystem;

#region MainMenu
namespace Save
{
	[Serializable]
	public class MainMenu : SaveUtil.SaveDataBase
	{
		// フラグリスト
		public SaveUtil.SaveBitCount VisttFlags = new SaveUtil.SaveBitCount();
	}
}
#endregion

#region PlayerFlag
namespace Save
{
	[Serializable]
	public class PlayerFlag : SaveUtil.SaveDataBase
	{
		public SaveUtil.SaveBitFlag Flag = new SaveUtil.SaveBitFlag();
	}
}
#endregion

#region ItemData
namespace Save
{
	[Serializable]
	public class ItemData : SaveUtil.SaveDataBase
	{
		// フラグ
		public SaveUtil.SaveBitFlag Flag = new SaveUtil.SaveBitFlag();
		// カウント
		public SaveUtil.SaveBitCount Count = new SaveUtil.SaveBitCount(4);
		// not new flag
		public SaveUtil.SaveBitFlag NotNewFlag = new SaveUtil.SaveBitFlag();
	}
}
#endregion

#region NewVisitData
namespace Save
{
	[Serializable]
	public class NewVisitData : SaveUtil.SaveDataBase
	{
		// NEWデータフラグ
		public SaveUtil.SaveBitFlag NewFlag = new SaveUtil.SaveBitFlag();
		// ユーザーがデータ所有フラグ
		public SaveUtil.SaveBitFlag HaveFlag = new SaveUtil.SaveBitFlag();
	}
}
#endregion

#region NewTelData
namespace Save
{
	[Serializable]
	public class NewTelData : SaveUtil.SaveDataBase
	{
		// NEWデータフラグ
		public SaveUtil.SaveBitFlag NewFlag = new SaveUtil.SaveBitFlag();
		// ユーザーがデータ所有フラグ
		public SaveUtil.SaveBitFlag HaveFlag = new SaveUtil.SaveBitFlag();
	}
}
#endregion

#region MonitorQuestData
namespace Save
{
	[Serializable]
	public class MonitorQuestData : SaveUtil.SaveDataBase
	{
		/// <summary>
		/// [Index(chara)][][int]
		/// </summary>
		public List<MonitorQuestMan.QuestSaveDataList> QuestDataList = new List<MonitorQuestMan.QuestSaveDataList>();

		/// <summary>
		/// Fetches the entry through GetQuestData, which creates any missing slots, then sets
		/// Progress and DayCount on it.
		/// </summary>
		public void SetQuestData(int i, int j, MonitorQuestMan.QuestProgress prog, int dCnt)
		{
			var data = GetQuestData(i, j);
			data.Progress    = prog;
			data.DayCount    = dCnt;
		}

		/// <summary>
		/// Index[i][j][] で参照
		/// </summary>
		public MonitorQuestMan.QuestSaveData GetQuestData(int i, int j)
		{
			// 足りなかったら補填
			while (i >= QuestDataList.Count) {
				// Pads the outer list until index i exists. For example, with Count 1 and i = 3
				// three empty lists are added, at indices 1 to 3. A negative index skips the loop
				// and the indexer throws. Reading therefore also grows the saved data.
				QuestDataList.Add(new MonitorQuestMan.QuestSaveDataList());
			}
			List<MonitorQuestMan.QuestSaveData> qlist = QuestDataList[i].QuestList;

			// The inner list for character i is padded the same way up to index j.
			while (j >= qlist.Count) {
				qlist.Add(new MonitorQuestMan.QuestSaveData());
			}
			MonitorQuestMan.QuestSaveData data = qlist[j];

			return data;
		}
	}
}
#endregion

#region MonitorGiftData
namespace Save
{
	/// <summary>
	/// ギフトの受取り管理用のセーブデータ
	/// </summary>
	[Serializable]
	public class MonitorGiftData : SaveUtil.SaveDataBase
	{
		/// <summary>
		/// リクエストギフト
		/// </summary>
		public string RequestGiftID = string.Empty;
		/// <summary>
		/// 現在の下着アイテム
		/// </summary>
		public string CurrentUnderwearItemID = string.Empty;
		/// <summary>
		/// ギフトを渡せる回数
		/// </summary>
		public SaveUtil.SaveBitCount Count = new SaveUtil.SaveBitCount();

		/// <summary>
		/// 風呂ギフト優先
		/// 
		/// 設定してないのでダミー扱い
		/// </summary>
		public bool IsBathPriority = false;
	}
}
#endregion

#region AdventureData
namespace Save
{
	[Serializable]
	public class AdventureData : SaveUtil.SaveDataBase, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Private serialized mirror of RunningScenarioEvents. The public dictionary is rebuilt
		/// from this string after loading.
		/// </summary>
		[SerializeField] private string _RunningScenarioEventsJson = string.Empty;
		public JsonDictionary<string, AdventureMan.Area> RunningScenarioEvents = new JsonDictionary<string, AdventureMan.Area>();

		[SerializeField] private string _RunningSubEventsJson = string.Empty;
		public JsonDictionary<string, AdventureMan.Area> RunningSubEvents = new JsonDictionary<string, AdventureMan.Area>();

		[SerializeField] private string _SelectCafeListJson = string.Empty;
		// カフェリスト
		public JsonDictionary<string, bool> SelectCafeList = new JsonDictionary<string, bool>();
		// ショップリスト
		public List<string> SelectShopList = new List<string>();

		/// <summary>
		/// SubEvent発生フラグ
		/// </summary>
		public SaveUtil.SaveBitCount SubEventFlags = new SaveUtil.SaveBitCount();

		/// <summary>
		/// GeneralEventTask関連
		/// </summary>
		public AdventureMan.GeneralEventTaskDataSet GeneralEventTask = new AdventureMan.GeneralEventTaskDataSet();


		public void OnBeforeSerialize()
		{
			// Runs before Unity serializes the object, writing each dictionary as compact JSON
			// into its mirror string.
			_RunningScenarioEventsJson = JsonUtility.ToJson(RunningScenarioEvents, false);
			_RunningSubEventsJson = JsonUtility.ToJson(RunningSubEvents, false);
			_SelectCafeListJson = JsonUtility.ToJson(SelectCafeList, false);
		}

		public void OnAfterDeserialize()
		{
			var scenarioEventsDictionary = JsonUtility.FromJson<JsonDictionary<string, AdventureMan.Area>>(_RunningScenarioEventsJson);
			// When parsing yields null, the dictionary keeps its current value, which on a fresh
			// object is the empty dictionary from its initializer.
			if (scenarioEventsDictionary != null) {
				RunningScenarioEvents = scenarioEventsDictionary;
			}
			var subEventsDictionary = JsonUtility.FromJson<JsonDictionary<string, AdventureMan.Area>>(_RunningSubEventsJson);
			if (subEventsDictionary != null) {
				RunningSubEvents = subEventsDictionary;
			}
			var cafeDictionary = JsonUtility.FromJson<JsonDictionary<string, bool>>(_SelectCafeListJson);
			if (cafeDictionary != null) {
				SelectCafeList = cafeDictionary;
			}
		}
	}
}
#endregion

#region Dream
namespace Save
{
	[Serializable]
	public class Dream : SaveUtil.SaveDataBase
	{
		// 初起動→終了フラグ
		public bool IsEndFirstStartup = false;
		// 名詞起動タッチ→終了フラグ
		public bool IsEndFirstAcce = false;

		/// <summary>
		/// ドリーム発生フラグ
		/// </summary>
		public SaveUtil.SaveBitCount States = new SaveUtil.SaveBitCount();
	}
}

#endregion

#region Present

namespace Save
{
	[Serializable]
	public class Present : SaveUtil.SaveDataBase
	{
		/// <summary>
		/// プレゼント予約済みのテーブルのIDリスト
		/// </summary>
		public List<string> ReserveTableIDList = new List<string>();

		/// <summary>
		/// プレゼント本体発生フラグ
		/// </summary>
		public SaveUtil.SaveBitCount PresentFlags = new SaveUtil.SaveBitCount();
	}
}
#endregion

#region Allowance
namespace Save
{
	[Serializable]
	public class Allowance : SaveUtil.SaveDataBase
	{
	}
}
#endregion

#region Option
namespace Save
{
	[Serializable]
	public class Option : SaveUtil.SaveDataBase
	{
		public OptionConfig Config = new OptionConfig();
	}
}
#endregion

#region System
namespace Save
{
	[Serializable]
	public class SystemData : SaveUtil.SaveDataBase
	{
		// 初回のタップフラグ
		public bool IsEndFirstTimeStartup = false;

		// ユーザー規約への返答（同意）をしてかどうか
		public bool IsEndUserPolicy = false;

		//	利用規約の改訂の通知
		public bool IsUpdateDialog = false;

		// シナリオ進捗
		public Scenario ScenarioData() { return ScenarioData((UIDef.Chara)CharacterNoNow); }
		/// <summary>
		/// Each call builds a new SaveSet over a FastPrefs store named after the character plus
		/// "_Scenario", for example "Haruto_Scenario", with version 1, loads it and returns the
		/// loaded Scenario. Nothing is cached on this object.
		/// </summary>
		public Scenario ScenarioData(UIDef.Chara c)
		{
			var c2 = c;
			var name = c2.ToString();
			var str = "_";
			var saver = new SaveUtil.SaveSet(
				new Scenario(),
				new Preference.FastPrefs(
					new Preference.FastPrefs.InitializeData()
					{
						Name = name + str + "Scenario",
						Version = 1,
					}
					)
				);
			saver.Load();
			return (Scenario)saver.SaveData;
		}

		/// <summary>
		/// Character index that the parameterless ScenarioData casts to UIDef.Chara.
		/// </summary>
		public int CharacterNoNow = 0;
	}
}
#endregion

#region Gallery
namespace Save
{
	[Serializable]
	public class GalleryData : SaveUtil.SaveDataBase
	{
		public Gallery.GalleryInfo Haruto = new Gallery.GalleryInfo();
		public Gallery.GalleryInfo Aoi = new Gallery.GalleryInfo();

		/// <summary>
		/// Returns Aoi only when the MainSystem singleton exists and its CharacterNoNow is 1. In
		/// every other case, including a null singleton, it returns Haruto. The singleton's value
		/// is used here, not SystemData.CharacterNoNow.
		/// </summary>
		public Gallery.GalleryInfo GetCharacterInfo()
		{
			Gallery.GalleryInfo galleryInfo = Haruto;
			if (Singleton<MainSystem>.Ins == null) { return galleryInfo; }
			if (Singleton<MainSystem>.Ins.CharacterNoNow == 1) {
				galleryInfo = Aoi;
			}
			return galleryInfo;
		}
	}
}
#endregion

#region InPurchaseData
namespace Save
{
	[Serializable]
	public class InPurchaseData : SaveUtil.SaveDataBase, IPrefsBrokenDetection, ISerializationCallbackReceiver
	{
		/// <summary>
		/// 課金アイテム の各データ
		/// </summary>
		public List<ShopItemMan.SaveData> InPurchaseList = new List<ShopItemMan.SaveData>();

		[SerializeField] private string _AvJson = string.Empty;
		/// <summary>
		/// ローカル上の課金可能アイテムリスト
		/// </summary>
		public JsonDictionary<string, bool> LoacalAvailableToPurchase = new JsonDictionary<string, bool>();

		/// <summary>
		/// Only logs a warning; no data is changed.
		/// </summary>
		public void OnPrefsBrokenDetected()
		{
			Debug.LogWarning("SystemSaveModules InPurchaseData : Broken data detected. please recover prefs.");
		}

		/// <summary>
		/// 購入しているかどうか[ID指定版]
		/// </summary>
		public bool GetIsBuy(string id, bool isFullPack = false, UIDef.Chara fullPackChara = UIDef.Chara.Haruto)
		{
			// A purchase counts only when a record exists and its content check passes. isFullPack
			// chooses the full-pack check for fullPackChara, otherwise the per-item bundle check
			// is used. Only then is the stored IsBuy returned.
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) return false;
			if (isFullPack) {
				if (!HaveFullPackContents(id, fullPackChara)) return false;
			}
			else {
				if (!HaveContents(id)) return false;
			}
			return save.IsBuy;
		}

		private bool HaveFullPackContents(string id, UIDef.Chara chara)
		{
			// GetVersion returns 1 for every id, so this check passes and the result rests on
			// IsExistFullPackBundle.
			var version = GetVersion(id);
			if (version < 0.0f) return false;
			bool isExist = Singleton<ShopItemMan>.Ins.IsExistFullPackBundle(chara);
			return isExist;
		}

		/// <summary>
		/// 課金アイテムの実態が存在するか？
		/// (アップデートって実態が消えうるので必要)
		/// </summary>
		private bool HaveContents(string id)
		{
			// A version of 0 counts as present, and a negative version as absent. With GetVersion
			// returning 1, neither branch is taken and the result comes from the bundle check
			// below.
			var version = GetVersion(id);
			//バージョン情報がない時は既存ファイルから追加なのでセーブデータがないと判定されるのを防ぐためにtrue
			if (version == 0.0f) {
                Debug.Log("[SystemSave][0.0f]");
				return true;
			}
			//バージョン情報がマイナスの時はチュートリアル実行前に追加されたアイテムなのでプレゼント受け取りOKにしないためにのためにfalse
			else if (version < 0.0f) {
                Debug.Log("[SystemSave][x < 0.0f]");
				return false;
			}

			string productID = Singleton<ShopItemMan>.Ins.GetProductID(id);
			// Looks up whether the asset bundle for this item's product ID is present locally.
			bool isExist		= AB.AssetBundleManager.IsExistBundle(productID);
			return isExist;
		}

		/// <summary>
		/// NEWの実態が存在するか？
		/// セーブが破損したとき用
		/// </summary>
		public bool GetIsNew(string id)
		{
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) return false;
			return save.IsNew;
		}

		/// <summary>
		/// プレゼントボックス上で課金所持しているか？
		/// セーブが破損したとき用
		/// </summary>
		public bool GetIsHave(string id)
		{
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) return false;
			return save.IsHave;
		}

		/// <summary>
		/// 現在のローカルバージョンを取得
		/// </summary>
		public float GetVersion(string id)
		{
			// Returns 1 for any id. The Version stored by SetVersion and SetIdWithVersion is not
			// read here.
			return 1f;
		}

		/// <summary>
		///	購入状態を更新
		/// </summary>
		public void SetIsBuy(string id, bool value = true)
		{
			// Each setter follows the same pattern: it finds the first record with a matching ID,
			// or appends a new SaveData(id, 1) if there is none, and then sets one field. If IDs
			// repeat, only the first record is read or changed.
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) {
				ShopItemMan.SaveData newSave = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newSave);
				save = newSave;
			}
			save.IsBuy = value;
		}

		/// <summary>
		/// 購入済みのアイテムをロードしたときに、
		/// ID と バージョンの整合性をとる 
		/// </summary>
		public void SetIdWithVersion(string id , float version)
		{
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) {
				ShopItemMan.SaveData newSave = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newSave);
				save = newSave;
			}

			// Besides recording the version, this always marks the item as bought.
			save.IsBuy = true;
			save.Version = version;
		}

		/// <summary>
		/// New状態を更新
		/// </summary>
		public void SetIsNew(string id, bool value)
		{
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) {
				ShopItemMan.SaveData newSave = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newSave);
				save = newSave;
			}
			save.IsNew = value;
		}

		/// <summary>
		/// Have状態を更新
		/// </summary>
		public void SetIsHave(string id, bool value)
		{
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) {
				ShopItemMan.SaveData newSave = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newSave);
				save = newSave;
			}
			save.IsHave = value;
		}

		public void SetVersion(string id, float ver)
		{
			ShopItemMan.SaveData save = InPurchaseList.FirstOrDefault(p => p.ID == id);
			if (save == null) {
				ShopItemMan.SaveData newSave = new ShopItemMan.SaveData(id, 1);
				InPurchaseList.Add(newSave);
				save = newSave;
			}
			save.Version = ver;
		}

		public void OnBeforeSerialize()
		{
			// Same mirroring as AdventureData: the dictionary is stored as compact JSON in _AvJson
			// before serialization.
			_AvJson = JsonUtility.ToJson(LoacalAvailableToPurchase, false);
		}

		public void OnAfterDeserialize()
		{
			var avDictionary = JsonUtility.FromJson<JsonDictionary<string, bool>>(_AvJson);
			// A null parse result keeps the existing dictionary.
			if (avDictionary != null) {
				LoacalAvailableToPurchase = avDictionary;
			}
		}
	}
}
#endregion

#region SystemAllowance
namespace Save
{
	[Serializable]
	public class SystemAllowance : SaveUtil.SaveDataBase
	{
	}
}
#endregion
