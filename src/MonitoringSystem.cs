/*
 * The monitoring room's system, on the Monitoring root of the main scene beside its
 * SceneController. The room model scene is loaded before the main scene, which then loads in
 * single mode, so the room keeps itself across that load (RoomObject) and is taken in here, under
 * the Monitoring root: from then on its parts find this scene controller above them, get its
 * focus and time-change events, and go with the main scene. It gives the room's parts the scene
 * controller (whose IsFocus they follow), the monitor player, the type of the reply now being
 * received and a log with the caller's name. While it has focus, the corner Home button returns to
 * the main menu (SceneMan's Monitoring-to-MainMenu swap).
 */
using UnityEngine;

/// <summary>
/// 監視ルームのシステム
/// </summary>
public class MonitoringSystem : Singleton<MonitoringSystem>, ISceneEventHandler
{
	private static readonly string LogHeader = "[Monitoring]".Cyan();

	/// <summary>
	/// 監視シーンのコントローラー
	/// </summary>
	public SceneController MonitoringSceneController { get; private set; }

	private MonitorPlayerController _MonitorPlayer;

	/// <summary>
	/// 監視ルームのプレイヤー（取り込んだルームの中から探す）
	/// </summary>
	public MonitorPlayerController MonitorPlayer
	{
		get
		{
			if (_MonitorPlayer == null)
			{
				_MonitorPlayer = GetComponentInChildren<MonitorPlayerController>(true);
			}
			return _MonitorPlayer;
		}
	}

	private void Awake()
	{
		MonitoringSceneController = GetComponent<SceneController>();

		// 先に読み込まれたルームモデルをこのシーンに取り込む
		var room = Singleton<RoomObject>.Ins;
		if (room != null && room.transform.parent == null)
		{
			room.transform.SetParent(transform, false);
			room.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// ピントが当たったら、ホームボタンでメインメニューに戻る
	/// </summary>
	public void SceneStart()
	{
		Singleton<CornerButton>.Ins.SetAction(null, null, null, () => SceneMan.Change(SceneMan.Scene.MainMenu));
	}

	public void SceneEnd()
	{
	}

	/// <summary>
	/// 返信を受け取る人間の種類：監視中のキャラクター
	/// </summary>
	public string GetCurrentReplyType()
	{
		return MainSystem.CurrentChara.ToString();
	}

	/// <summary>
	/// 呼び出し元の名前付きでログを出す
	/// </summary>
	public void Log(MonoBehaviour sender, string log)
	{
		Debug.Log(LogHeader + "[" + sender.GetType().Name + "] " + log, sender);
	}
}
