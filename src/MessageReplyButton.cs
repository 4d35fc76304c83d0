/*
 * Reply choice button. SetData shows a topic text and enables the toggle, or disables it if the
 * reply was already sent. SetupAction makes a tap pass the current data to the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 返信ボタン.
/// </summary>
public class MessageReplyButton : UIMonoBehaviour
{
	private UIToggle _Toggle;

	private Text _ReplyMsgText;

	private TopicTextMan.TopicTextData _Data = new TopicTextMan.TopicTextData();

	private void Awake()
	{
		_Toggle = GetComponent<UIToggle>();

		_ReplyMsgText = this.GetDeepChildComponent<Text>("Text00");
	}

	/// <summary>
	/// タップ時のアクションをセットアップします.
	/// </summary>
	/// <param name="action">アクション.</param>
	public void SetupAction(Action<TopicTextMan.TopicTextData> action)
	{
		Action buttonAction = () =>
				{
					// _Data is read at tap time, so a later SetData changes what is passed; before
					// any SetData, the default TopicTextData is passed.
					action.Invoke(_Data);
				};

		_Toggle.SetupAction(buttonAction);
	}

	/// <summary>
	/// Sets the data and display.
	/// </summary>
	/// <param name="data">Data.</param>
    /// <param name="isPressed">返信済みか.</param>
	public void SetData(TopicTextMan.TopicTextData data, bool isPressed)
    {
        _Data = data;
        _ReplyMsgText.text = TextReplace.ReplaceStr(data.Text);

        if (isPressed)
        {
            _Toggle.SetInteractive(false);
        }
        else
        {
            _Toggle.SetInteractive(true);
        }
	}
}
