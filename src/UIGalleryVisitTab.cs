/*
 * Binds the three toggles under Button00 to Button02 as the story, quest and dream tabs.
 * SetupAction gives each toggle its callback and must follow Awake. SetStrory resets to the first
 * tab by turning story on and the other two off.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// ギャラリーの来訪記録とリストのタブを作る
/// </summary>
public class UIGalleryVisitTab : UIMonoBehaviour
{
	//コンポーネント
	private UIToggle _StoryToggle = null;
    private UIToggle _QuestToggle = null;
    private UIToggle _DreamToggle = null;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		_StoryToggle = AddDeepChildComponent<UIToggle>("Button00");
        _QuestToggle = AddDeepChildComponent<UIToggle>("Button01");
        _DreamToggle = AddDeepChildComponent<UIToggle>("Button02");
	}

	/// <summary>
	/// ボタンアクションを作る
	/// </summary>
	public void SetupAction(System.Action stroy, System.Action quest, System.Action dream)
	{
		_StoryToggle.SetupAction(stroy);
        _QuestToggle.SetupAction(quest);
        _DreamToggle.SetupAction(dream);
	}

	/// <summary>
	/// ストーリートグルを選ぶ
	/// </summary>
	public void SetStrory()
	{
		_StoryToggle.On();
		_QuestToggle.Off();
		_DreamToggle.Off();
	}
}
