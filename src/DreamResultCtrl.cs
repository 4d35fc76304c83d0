/*
 * The dream scene's result screen (Result below DreamCtrl's object). Open shows how the game ended
 * (the Clear or the Failed mark; neither after the tutorial) and records a cleared stage's state in
 * DreamMan and the save. A tap on the screen ends it (IsResultEnd).
 */
using UnityEngine;

/// <summary>
/// 夢のリザルト
/// </summary>
public class DreamResultCtrl : UIMonoBehaviour
{
	public bool IsResultEnd { get; private set; }

	private GameObject _Panel;
	private GameObject _ClearMark;
	private GameObject _FailedMark;
	private DreamGameCtrl _GameCtrl;

	private void Awake()
	{
		_Panel = GetDeepChildObject("Result");
		_ClearMark = GetDeepChildObject("Result/Clear");
		_FailedMark = GetDeepChildObject("Result/Failed");
		_GameCtrl = GetComponent<DreamGameCtrl>();

		AddDeepChildComponentIfNothing<UIButton>("Result/TouchArea").SetupAction(() => IsResultEnd = true);
	}

	public void Open()
	{
		_Panel.SetActive(true);
		IsResultEnd = false;

		bool isGame = !Singleton<DreamMan>.Ins.IsTutorial;
		_ClearMark.SetActive(isGame && _GameCtrl.IsClear);
		_FailedMark.SetActive(isGame && !_GameCtrl.IsClear);

		if (isGame && _GameCtrl.IsClear)
		{
			Singleton<DreamMan>.Ins.ChangeStageState(Singleton<DreamMan>.Ins.NowStageData.ID, DreamMan.StageState.Cleared);
			SaveDataManager.I.SaveDream();
		}
	}

	public void Close()
	{
		_Panel.SetActive(false);
	}
}
