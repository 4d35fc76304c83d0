/*
 * Wraps a Unity Toggle the way UIButton wraps a Button. SetupAction replaces the listener: the
 * plain form runs its action on each tap and keeps the toggle on, as a tab or a choice does; the
 * bool form reports each change the player makes. SetOnOff, On and Off move the toggle from code
 * without calling the action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// トグル + コードからの変更ではアクションを呼ばない
/// </summary>
public class UIToggle : UIMonoBehaviour
{
	//コンポーネント
	private Toggle _Toggle = null;
	//実体
	private Text _Text = null;

	private bool _IsNoCallAction = false;

	private void Awake()
	{
		_Toggle = GetComponent<Toggle>();
	}

	private Toggle MyToggle
	{
		get
		{
			// Fetched here too when a caller sets the toggle up before Awake has bound it.
			if (_Toggle == null)
			{
				_Toggle = GetComponent<Toggle>();
			}
			return _Toggle;
		}
	}

	/// <summary>
	/// タップされるたびにアクションを実行し、オンのままにする
	/// </summary>
	public void SetupAction(Action action)
	{
		SetupAction((bool isOn) =>
		{
			// A tap on a toggle that is already on turns it off; it is put back on, so the tab
			// stays selected and the action runs again.
			if (!isOn)
			{
				SetOnOff(true);
			}
			action();
		});
	}

	/// <summary>
	/// オンオフが変更されたらアクションを実行する
	/// </summary>
	public void SetupAction(Action<bool> action)
	{
		MyToggle.onValueChanged.RemoveAllListeners();
		MyToggle.onValueChanged.AddListener((bool isOn) =>
		{
			if (_IsNoCallAction)
			{
				return;
			}
			action(isOn);
		});
	}

	/// <summary>
	/// オンオフを切り替える（アクションは実行しない）
	/// </summary>
	public void SetOnOff(bool isOn)
	{
		_IsNoCallAction = true;
		MyToggle.isOn = isOn;
		_IsNoCallAction = false;
	}

	public void On()
	{
		SetOnOff(true);
	}

	public void Off()
	{
		SetOnOff(false);
	}

	/// <summary>
	/// 押下出来るか否かを切り替え
	/// </summary>
	public void SetInteractive(bool active)
	{
		MyToggle.interactable = active;
	}

	/// <summary>
	/// テキスト設定
	/// </summary>
	public void SetText(string text, string path = "Text")
	{
		if (_Text == null)
		{
			_Text = this.GetDeepChildComponent<Text>(path);
		}
		_Text.text = text;
	}
}
