/*
 * Shows the tutorial step in progress over the screen. TutorialStart opens it; each tap on the panel
 * ends the step, and the next step follows while it belongs to the same place. While it is open,
 * isActive holds the scenario's interruptions back and a description step hides the corner buttons
 * through isDescription.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : Singleton<TutorialController>
{
	/// <summary>
	/// チュートリアル実行中
	/// </summary>
	public static bool isActive { get; private set; }

	/// <summary>
	/// 説明を表示中
	/// </summary>
	public static bool isDescription { get; private set; }

	GameObject _PanelObj;
	Text _Text;
	UIButton _NextButton;

	void Awake()
	{
		isActive = false;
		isDescription = false;

		_PanelObj = GetDeepChildObject("TutorialCanvas/Panel");
		_Text = GetDeepChildComponent<Text>("TutorialCanvas/Panel/Text");
		_NextButton = AddDeepChildComponent<UIButton>("TutorialCanvas/Panel/NextButton");
		_NextButton.SetupAction(Next);

		_PanelObj.SetActive(false);
	}

	/// <summary>
	/// 進行中のチュートリアルを開始
	/// </summary>
	public void TutorialStart()
	{
		var data = Singleton<TutorialMan>.Ins.InprogressData;
		isActive = true;
		isDescription = data.Type == TutorialMan.Type.Description;
		UIMan.ExecTutorialID = data.ID;

		_Text.text = data.Text;
		_PanelObj.SetActive(true);
	}

	/// <summary>
	/// 次へ
	/// </summary>
	void Next()
	{
		var place = Singleton<TutorialMan>.Ins.InprogressData.Place;
		Singleton<TutorialMan>.Ins.EndInprogress();

		// 同じ場所のステップが続くなら表示を続ける
		if (Singleton<TutorialMan>.Ins.InprogressID.HasValue() && Singleton<TutorialMan>.Ins.InprogressData.Place == place)
		{
			TutorialStart();
			return;
		}

		isActive = false;
		isDescription = false;
		UIMan.ExecTutorialID = string.Empty;
		_PanelObj.SetActive(false);
	}
}
