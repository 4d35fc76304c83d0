/*
 * Shows and hides the settings screen for SABOT_OS. Activation points the corner button back to
 * the main menu and then either re-shows the settings UI made earlier or creates it once from
 * Prefab_SettingUI. Deactivation only hides the UI, so it keeps its state for the next visit.
 */
using UnityEngine;

/// <summary>
/// 設定システム
/// 
/// 外部から見られるのは状態変更のみ
/// </summary>
public class SettingSystem : BaseSystem
{
	[Header("生成する設定ＵＩリソース")]
	[SerializeField] public GameObject Prefab_SettingUI = null;
	private GameObject Instance_SettingUI = null;

	/// <summary>
	/// Sabot-OSから起動・停止
	/// </summary>
	/// <param name="active"></param>
	public override void Activate(bool active)
	{
		if (active)
		{
			Active();
		}
		else
		{
			NonActive();
		}
	}

	private void Active()
	{
		// Set before the prefab check, so the corner button returns to the menu even when no
		// settings UI can be created.
		CornerButton.Ins.SetAction(SABOT_OS.Ins.ReturnMainMenu, null, null, SABOT_OS.Ins.ReturnMainMenu);
		// アクティブにする
		if (Instance_SettingUI != null)
		{
			Instance_SettingUI.SetActive(true);
			return;
		}
		// 一回見たものをアクティブ非アクティブにすればいい話なので、
		// 一度も見たことがないときだけ作る。
		if (Prefab_SettingUI == null)
		{
			return;
		}
		Instance_SettingUI = Instantiate(Prefab_SettingUI);
		Instance_SettingUI.transform.SetParent(transform, false);
	}

	private void NonActive()
	{
		if (Instance_SettingUI == null)
		{
			return;
		}
		Instance_SettingUI.SetActive(false);
	}
}
