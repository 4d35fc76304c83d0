/*
 * The character of the monitoring room. Its motions switch the hand-held items that the model
 * carries at all times (ConstItem<number> below it) on and off through animation events, which
 * EquipEventReceiver passes on here; an item shows while its switch is on and the player is
 * visible. IsVisible tells the room's items whether the player is shown.
 */
using UnityEngine;

/// <summary>
/// 監視ルームのプレイヤー
/// </summary>
public class MonitorPlayerController : MonoBehaviour
{
	/// <summary>
	/// プレイヤーの表示状態
	/// </summary>
	public bool IsVisible { get; private set; }

	private void Awake()
	{
		IsVisible = true;
	}

	/// <summary>
	/// アニメーションイベントで常時アイテムを表示する
	/// </summary>
	public void SetOnConstItemByAnimation(int constNo)
	{
		SetConstItem(constNo, true);
	}

	/// <summary>
	/// アニメーションイベントで常時アイテムを非表示にする
	/// </summary>
	public void SetOffConstItemByAnimation(int constNo)
	{
		SetConstItem(constNo, false);
	}

	/// <summary>
	/// 手物はアクティブ・非アクティブで表示を切り替える
	/// </summary>
	private void SetConstItem(int constNo, bool isOn)
	{
		var item = transform.FindChild("ConstItem" + constNo);
		if (item == null)
		{
			return;
		}
		item.gameObject.SetActive(isOn && IsVisible);
	}
}
