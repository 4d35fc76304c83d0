/*
 * The dream scene's tutorial screen (Tutorial below DreamCtrl's object). A tap on the screen ends
 * it into the result (IsTutorialEnd); the pause button ends it to the menu (IsPauseEnd).
 */
using UnityEngine;

/// <summary>
/// 夢のチュートリアル
/// </summary>
public class DreamTutorialCtrl : UIMonoBehaviour
{
	public bool IsTutorialEnd { get; private set; }
	public bool IsPauseEnd { get; private set; }

	private GameObject _Panel;

	private void Awake()
	{
		_Panel = GetDeepChildObject("Tutorial");

		AddDeepChildComponentIfNothing<UIButton>("Tutorial/TouchArea").SetupAction(() => IsTutorialEnd = true);
		AddDeepChildComponentIfNothing<UIButton>("Tutorial/PauseButton").SetupAction(() => IsPauseEnd = true);
	}

	public void Open()
	{
		_Panel.SetActive(true);
		IsTutorialEnd = false;
		IsPauseEnd = false;
	}

	public void Close()
	{
		_Panel.SetActive(false);
	}
}
