/*
 * The map screen of Sabot OS (the AdvMap state). Activate shows it with the status bar and points
 * the corner buttons home; its way to the messenger goes through SABOT_OS.changeAdvMapToMessage,
 * so the messenger returns to the map.
 */
using UnityEngine;

/// <summary>
/// 通常ＡＤＶ画面（マップ）
/// </summary>
public class UIMapSystem : BaseSystem
{
	/// <summary>
	/// Sabot-OSから起動・停止
	/// </summary>
	public override void Activate(bool active)
	{
		gameObject.SetActive(active);
		if (!active)
		{
			return;
		}

		UISabotStatusBar.Open();
		UISabotStatusBar.Header.OpenTimeZone();
		Singleton<CornerButton>.Ins.SetAction(SABOT_OS.Ins.ReturnMainMenu, null, SABOT_OS.Ins.changeAdvMapToMessage, SABOT_OS.Ins.ReturnMainMenu);
	}
}
