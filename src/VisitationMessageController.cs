/*
 * The visit's text window (VisitTextArea). SetText shows the speaker and the line, with names and
 * tags expanded by TextReplace, and types the line out at CharPerSec visible characters a second;
 * ReqNextArrow shows the rest at once and IsTextEnd tells that all of it is shown. The next arrow
 * appears at the end of the line once the row allows it through IsEnableArrow. ReqViewOff hides
 * the window after the given seconds unless a new line comes first. SetChoiceText shows one
 * button a choice (a choice given false in enables can't be pressed), GetChoice tells which choice
 * a pressed button is, or -1, and EndChoice hides them. A press on the window goes to
 * VisitController, as the scene wires it: OnTapDown and OnTapUp around the press, OnClickTextWindow
 * on the click, and OnClickChoice with a choice button's index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VisitationMessageController : UIMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	private const float CharPerSec = 10f;

	/// <summary>
	/// Set by the row once its text may be tapped on; cleared by each new line.
	/// </summary>
	public bool IsEnableArrow { get; set; }

	/// <summary>
	/// Taps count while the window shows a line and no choice is open.
	/// </summary>
	public bool IsEnableTextTap
	{
		get { return _Window.activeSelf && _ChoiceEnables.Length == 0; }
	}

	private GameObject _Window;
	private Text _Name;
	private Text _Text;
	private GameObject _NextArrow;
	private List<Button> _ChoiceButtons = new List<Button>();
	private List<Text> _ChoiceTexts = new List<Text>();
	private bool[] _ChoiceEnables = new bool[0];

	private string _FullText = string.Empty;
	private int _FullTextCnt = 0;
	private float _TextCnt = 0f;
	private float _ViewOffTime = -1f;

	void Awake()
	{
		_Window = GetDeepChildObject("Window");
		_Name = GetDeepChildComponent<Text>("Window/Name");
		_Text = GetDeepChildComponent<Text>("Window/Text");
		_NextArrow = GetDeepChildObject("Window/NextArrow");
		_Window.SetActive(false);
	}

	void Update()
	{
		if (_ViewOffTime >= 0f)
		{
			_ViewOffTime -= Time.deltaTime;
			if (_ViewOffTime < 0f)
				_Window.SetActive(false);
		}

		if (!IsTextEnd())
		{
			_TextCnt = Mathf.Min(_TextCnt + CharPerSec * Time.deltaTime, _FullTextCnt);
			_Text.text = _FullText.GetTextUpToMiddle((int)_TextCnt);
		}
		_NextArrow.SetActive(IsEnableArrow && IsTextEnd());
	}

	public void SetText(string speaker, string text)
	{
		var name = TextReplace.ReplaceStr(speaker);
		// 主人公とそれ以外で名前の色を変える
		if (TextReplace.IsPlayerTag(speaker))
			_Name.text = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01));
		else
			_Name.text = name.ColorHex(ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00));

		_FullText = TextReplace.ReplaceStr(text);
		_FullTextCnt = _FullText.GetLengthWithoutTag();
		_TextCnt = 0f;
		_Text.text = string.Empty;
		IsEnableArrow = false;
		_ViewOffTime = -1f;
		_Window.SetActive(true);
	}

	public bool IsTextEnd()
	{
		return (int)_TextCnt >= _FullTextCnt;
	}

	public void ReqNextArrow()
	{
		_TextCnt = _FullTextCnt;
		_Text.text = _FullText;
	}

	public void ReqViewOff(float sec)
	{
		_ViewOffTime = sec;
	}

	public void SetChoiceText(string[] texts, bool[] enables = null)
	{
		_ChoiceEnables = new bool[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			_ChoiceEnables[i] = (enables == null) || enables[i];
			Button button = GetChoiceButton(i);
			_ChoiceTexts[i].text = texts[i];
			button.interactable = _ChoiceEnables[i];
			button.gameObject.SetActive(true);
		}
		for (int i = texts.Length; i < _ChoiceButtons.Count; i++)
		{
			_ChoiceButtons[i].gameObject.SetActive(false);
		}
	}

	public int GetChoice(int index)
	{
		if (index < 0 || index >= _ChoiceEnables.Length || !_ChoiceEnables[index])
			return -1;
		return index;
	}

	public void EndChoice()
	{
		_ChoiceEnables = new bool[0];
		foreach (var button in _ChoiceButtons)
		{
			button.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Buttons are made on first use, each telling VisitController its own index.
	/// </summary>
	private Button GetChoiceButton(int index)
	{
		while (_ChoiceButtons.Count <= index)
		{
			int number = _ChoiceButtons.Count;
			Button button = GetDeepChildComponent<Button>("Choice/Button" + number);
			button.onClick.AddListener(() => VisitController.Ins.OnClickChoice(number));
			_ChoiceButtons.Add(button);
			_ChoiceTexts.Add(GetDeepChildComponent<Text>("Choice/Button" + number + "/Text"));
		}
		return _ChoiceButtons[index];
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		VisitController.Ins.OnTapDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		VisitController.Ins.OnTapUp();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		VisitController.Ins.OnClickTextWindow();
	}
}
