/*
 * Base class for list entries: Start connects the child "Button" to the derived Decide, and the
 * protected setup helpers let subclasses fill the children priorityImage, ButtonIcon, Text00 and
 * Text01, keeping the name and info text for later use.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// リザルト/戦利品の，ボタン配下に追加するやつの基底クラス．
/// </summary>
public abstract class ListInfoItem : MonoBehaviour
{
	// ボタンのインスタンス.
	protected Button _button;
	// 派生クラスから参照する情報.
	protected string _name;
	protected string info;

	/// <summary>
	/// 派生クラスが独自に実装する
	/// ボタン押下時に呼ばれる関数
	/// </summary>
	public abstract void Decide();

	/// <summary>
	/// Subclasses that override Start must call base.Start, or the button is never found and Decide
	/// never runs.
	/// </summary>
	protected virtual void Start()
	{
		//初期化処理.
		_button = transform.FindChild("Button").GetComponent<Button>();
		_button.onClick.AddListener(Decide);
	}

	/// <summary>
	/// 優先度の色
	/// </summary>
	/// <param name="color"></param>
	protected void setupPriColor(Color color)
	{
		// Each helper looks up its child by name on every call, so a missing or renamed child
		// makes the call fail.
		transform.FindChild("priorityImage").GetComponent<Image>().color = color;
	}

	/// <summary>
	/// アイコン
	/// </summary>
	/// <param name="sprite"></param>
	protected void setupIcon(Sprite sprite)
	{
		transform.FindChild("ButtonIcon").GetComponent<Image>().sprite = sprite;		
	}

	/// <summary>
	/// 名前
	/// </summary>
	/// <param name="name"></param>
	protected void setupName(string name)
	{
		transform.FindChild("Text00").GetComponent<Text>().text = name;
		_name = name;
	}

	/// <summary>
	/// 説明文
	/// </summary>
	/// <param name="text"></param>
	protected void setupInfo(string text)
	{
		transform.FindChild("Text01").GetComponent<Text>().text = text;
		info = text;
	}
}
