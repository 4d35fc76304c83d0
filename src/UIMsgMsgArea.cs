/*
 * Drives the reply input box, which has two forms: a fixed area for short text and a scrolling
 * area for long text. SetupAction must run first, since it finds both forms, wires the same tap
 * action to each and fills them with a blank. SetText then shows one form at a time, and SetCanTap
 * and SetWriting switch tapping on both forms together.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class UIMsgMsgArea : UIMonoBehaviour {

	// -------------------------------------------------------------------
	// Field
	// -------------------------------------------------------------------
	GameObject _InputAreaObj;
	GameObject _InputAreaScrollObj;
	ScrollRect _InputAreaScroll;
	UIButton _InputAreaButton;
	UIButton _InputAreaScrollButton;
	Animator _inputAreaAnim;
	Animator _inputAreaScrollAnim;
	
	public void SetText(string msg) {
		int line = msg.CountLine();
		// Three lines or fewer use the fixed area. A four-line message switches to the scroll
		// area, which is reset to the top (normalized position 1).
		if (line <= 3) {
			_InputAreaObj.SetActive(true);
			_InputAreaScrollObj.SetActive(false);
			_InputAreaButton.SetText(msg, "Text");
		} else {
			_InputAreaObj.SetActive(false);
			_InputAreaScrollObj.SetActive(true);
			_InputAreaScroll.verticalNormalizedPosition = 1;
			_InputAreaScrollButton.SetText(msg, "Text");	
		}
	}

	public void SetEmptyText() {
        // A single space rather than an empty string; IsEmpty counts it as empty.
        SetText(" ");
    }

	//返信用有効化フラグ
	public void SetCanTap(bool canTap) {
		_InputAreaButton.SetEnabled(canTap);
		_InputAreaScrollButton.SetEnabled(canTap);
		_InputAreaButton.SetInteractive(canTap);
		_InputAreaScrollButton.SetInteractive(canTap);
        // While the tutorial is not finished, enabling tapping also plays the "Disabled" state
        // from its start on both animators.
        if(!Singleton<TutorialMan>.Ins.IsTutorialEnd && canTap)
        {
            _inputAreaAnim.Play("Disabled", 0, 0);
            _inputAreaScrollAnim.Play("Disabled", 0, 0);
        } 
	}

    //////////////////ひとまずオブジェクト全部取得しているが、必要なのはタップだけであるようだ
	public void SetupAction(Action pushAction) {
		_InputAreaObj = this.GetDeepChildObject("MSGArea");
		_InputAreaScrollObj = this.GetDeepChildObject("MSGArea_Scroll");
		_InputAreaButton = this.GetDeepChildComponent<UIButton>("MSGArea/MSGInputArea");
		_InputAreaScrollButton = this.GetDeepChildComponent<UIButton>("MSGArea_Scroll/MSGInputArea");
		_InputAreaScroll = _InputAreaScrollButton.GetComponent<ScrollRect>();
		_inputAreaAnim = this.GetDeepChildComponent<Animator>("MSGArea/MSGInputArea");
		_inputAreaScrollAnim = this.GetDeepChildComponent<Animator>("MSGArea_Scroll/MSGInputArea");
		_InputAreaButton.SetupAction(pushAction);
		_InputAreaScrollButton.SetupAction(pushAction);
		SetEmptyText();
	}

	//書き込み中であれば、アクションを書き込み画面に移させない
	public void SetWriting(bool active) {
		_InputAreaButton.SetInteractive(!active);
		_InputAreaScrollButton.SetInteractive(!active);
	}

	/// <summary>
	/// True only when both forms hold an empty or single-space text.
	/// </summary>
	public bool IsEmpty() {
		bool empty = _InputAreaButton.GetText() == string.Empty || _InputAreaButton.GetText() == " ";
		bool emptyScroll = _InputAreaScrollButton.GetText() == string.Empty || _InputAreaScrollButton.GetText() == " ";
		return empty && emptyScroll;
	}

}
