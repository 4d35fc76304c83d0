/*
 * The gift screen of Sabot OS (the GiftChoose state, opened from the timer dialog's gift button).
 * Activate lists the gift items of MonitoringGiftList that the player holds, one button each made
 * from the template GiftList/Null_Btn. Choosing one makes it the requested gift (the
 * MonitorGiftData save record, which MonitoringGiftList reads) and returns to the main menu; the
 * corner buttons go back without a choice.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレゼント選択
/// </summary>
public class GiftSystem : BaseSystem
{
	// ボタンの原型
	private GameObject _ItemOrigin;
	// 作ったボタン
	private List<GameObject> _ItemList = new List<GameObject>();

	/// <summary>
	/// Sabot-OSから起動・停止
	/// </summary>
	public override void Activate(bool active)
	{
		gameObject.SetActive(active);
		if (!active)
		{
			Clear();
			return;
		}

		UISabotStatusBar.Open();
		UISabotStatusBar.Header.OpenTimeZone();
		Singleton<CornerButton>.Ins.SetAction(SABOT_OS.Ins.ReturnMainMenu, null, null, SABOT_OS.Ins.ReturnMainMenu);
		CreateList();
	}

	/// <summary>
	/// 所持しているプレゼントのボタンを作る
	/// </summary>
	private void CreateList()
	{
		Clear();
		if (_ItemOrigin == null)
		{
			_ItemOrigin = GetDeepChildObject("GiftList/Null_Btn", false);
		}
		foreach (var gift in Singleton<MonitoringGiftList>.Ins.GiftItemList)
		{
			var itemID = gift.itemID;
			if (Singleton<ItemMan>.Ins.IsHaveCountZero(itemID))
			{
				continue;
			}
			var obj = _ItemOrigin.CreateChild(_ItemOrigin.transform.parent, itemID);
			obj.SetActive(true);
			var button = obj.AddComponent<UIButton>();
			button.SetText(Singleton<ItemMan>.Ins.GetName(itemID) + " x" + Singleton<ItemMan>.Ins.GetHaveCount(itemID));
			button.SetupAction(() => Choose(itemID));
			_ItemList.Add(obj);
		}
	}

	private void Clear()
	{
		_ItemList.ForEach(obj => Destroy(obj));
		_ItemList.Clear();
	}

	/// <summary>
	/// プレゼントを決める
	/// </summary>
	private void Choose(string itemID)
	{
		SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
		// MonitoringGiftList reads the request from this save record.
		var save = SaveDataManager.I.GetSaveData<Save.MonitorGiftData>();
		save.RequestGiftID = itemID;
		SaveDataManager.I.SetSaveData(save);
		Singleton<SABOT_OS>.Ins.ReturnMainMenu();
	}
}
