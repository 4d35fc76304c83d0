/*
 * The root of the monitoring room model: the room's placed items (InstallationItem) below it take
 * their idle pose from ItemMotionInfo's table at Start, and the hand-held item commands that name
 * no joint come here from EquipmentMan and go to the placed item of that name. Loaded as the room
 * model scene's root, it keeps itself across the main scene's single-mode load and stays hidden
 * until MonitoringSystem takes it in under the Monitoring root.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 監視ルームの設置オブジェクト管理
/// </summary>
public class RoomObject : Singleton<RoomObject>
{
	/// <summary>
	/// ルームの設置アイテム
	/// </summary>
	private List<InstallationItem> _ItemList = new List<InstallationItem>();

	/// <summary>
	/// StartEquipment で使用中にしたアイテム
	/// </summary>
	private List<InstallationItem> _ActiveItemList = new List<InstallationItem>();

	private void Awake()
	{
		// ルームモデルのシーンから読み込まれた時は、メインシーンに取り込まれるまで残して隠しておく
		if (transform.parent == null)
		{
			_Instance = this;
			DontDestroyOnLoad(gameObject);
			gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		_ItemList.AddRange(GetComponentsInChildren<InstallationItem>(true));
		foreach (var item in _ItemList)
		{
			if (Singleton<ItemMotionInfo>.Ins.IsExistData(item.EquipName))
			{
				item.SetDefalutTransform(Singleton<ItemMotionInfo>.Ins.GetItemInfo(item.EquipName));
			}
		}
	}

	/// <summary>
	/// 設置アイテムを使用状態にする
	/// </summary>
	public void StartEquipment(string name)
	{
		var item = GetItem(name);
		if (item == null)
		{
			return;
		}
		item.Activate();
		_ActiveItemList.Add(item);
	}

	/// <summary>
	/// 設置アイテムのアニメーション再生
	/// </summary>
	public void PlayEquipMotion(string name, string mot)
	{
		var item = GetItem(name);
		if (item == null)
		{
			return;
		}
		item.PlayAnimatoin(mot);
	}

	public void StartEquipOnEvent(string name, string mot)
	{
		var item = GetItem(name);
		if (item == null)
		{
			return;
		}
		item.StartAnimation(mot);
	}

	public void EndEquipOnEvent(string name)
	{
		var item = GetItem(name);
		if (item == null)
		{
			return;
		}
		item.EndAnimation();
	}

	/// <summary>
	/// モーションセットの終了：使用中のアイテムを非使用状態に戻す
	/// </summary>
	public void MotionSetEnd()
	{
		foreach (var item in _ActiveItemList)
		{
			item.Deactivate();
		}
		_ActiveItemList.Clear();
	}

	/// <summary>
	/// 同じ名前の設置アイテムの表示を切り替える（手物を出している間は設置側を隠す）
	/// </summary>
	public void SetDispLocateObject(string name, bool isDisp)
	{
		var item = GetItem(name);
		if (item == null)
		{
			return;
		}
		item.SetVisible(isDisp);
	}

	private InstallationItem GetItem(string name)
	{
		return _ItemList.Find(e => e != null && e.EquipName == name);
	}
}
