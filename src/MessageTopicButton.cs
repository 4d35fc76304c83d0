/*
 * Shows one message topic in a list. SetData fills the label, the new mark, the deadline marker
 * and the type icon from a TopicMan.SelectListData. SetupAction wires the row's UIToggle so that a
 * press reports the list index, the tab number and the row's data to the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageTopicButton : UIMonoBehaviour
{
	private Image _InfoIcon;
	private Image _NewIcon;
	private Text _MainText;
	private TopicMan.SelectListData _Data = new TopicMan.SelectListData();
	private GameObject _LeftTillNextObj;
	private UIToggle _Toggle;

	#region Main
	/// <summary>
	/// Looks up the child widgets by name once. SetData and SetInfoIcon use these references, so
	/// they must not run before Awake.
	/// </summary>
	private void Awake()
	{
		_InfoIcon = this.GetDeepChildComponent<Image>("Image00");
		_NewIcon = this.GetDeepChildComponent<Image>("Image01");
		_MainText = this.GetDeepChildComponent<Text>("Text00");
		_LeftTillNextObj = this.GetDeepChildObject("Image_Caution");
	}

	/// <summary>
	/// アクションを登録
	/// </summary>
	/// <param name="index">登録ボタンのリスト内インデックス</param>
	/// <param name="action">登録するアクション</param>
	public void SetupAction(int index, int tabNum, System.Action<int, int, TopicMan.SelectListData> action)
	{
		_Toggle = base.GetComponent<UIToggle>();
		// The lambda reads the _Data field when the toggle fires, not when it is built, so it
		// passes whatever SetData stored last. Before any SetData call it passes the empty
		// instance created with the field.
		_Toggle.SetupAction(() => { action(index, tabNum, _Data); } );
	}

	/// <summary>
	/// SetData
	/// </summary>
	/// <param name="data">設定するSelectListData</param>
	public void SetData(TopicMan.SelectListData data)
	{
		_Data = data;
		_MainText.text = TextReplace.ReplaceStr(data.Name);
		_NewIcon.enabled = data.IsNew;
		_LeftTillNextObj.SetActive(data.IsDeadline);

		SetInfoIcon(data.Icon);
	}
	#endregion Main

	/// <summary>
	/// アイコンのSpriteを設定
	/// <para>該当するアイコンがない場合は非表示に</para>
	/// </summary>
	/// <param name="icon">種類</param>
	private void SetInfoIcon(TopicMan.Type icon)
	{
		string tex_name = GetIconName(icon);
		// GetIconName returns an empty string for any type outside its five cases, and that hides
		// the icon instead of loading a sprite.
		if (tex_name == string.Empty)
		{
			_InfoIcon.enabled = false;
			return;
		}
		_InfoIcon.enabled = true;
		_InfoIcon.sprite = ResourceManager.GetSprite(tex_name);
	}

	private string GetIconName(TopicMan.Type icon)
	{
		switch (icon)
		{
			case TopicMan.Type.Key: return "T_Wadai00";
			case TopicMan.Type.Unique: return "T_Wadai02";
			case TopicMan.Type.Generic: return "T_Wadai03";
			case TopicMan.Type.Monitor: return "T_Wadai01";
			case TopicMan.Type.Always: return "T_Wadai04";
			default: return string.Empty;
		}
	}
}
