/*
 * The event message of an Event row (EventMessage): a line shown over the scene, typed out at
 * CharPerSec visible characters a second. IsFinished tells that all of it is shown, ForceFinished
 * shows the rest at once and ReqViewOff hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitationEventController : UIMonoBehaviour
{
	private const float CharPerSec = 10f;

	private Text _Text;
	private string _FullText = string.Empty;
	private int _FullTextCnt = 0;
	private float _TextCnt = 0f;

	void Awake()
	{
		_Text = GetDeepChildComponent<Text>("Text");
		_Text.gameObject.SetActive(false);
	}

	void Update()
	{
		if (IsFinished())
			return;
		_TextCnt = Mathf.Min(_TextCnt + CharPerSec * Time.deltaTime, _FullTextCnt);
		_Text.text = _FullText.GetTextUpToMiddle((int)_TextCnt);
	}

	public void SetText(string text)
	{
		_FullText = TextReplace.ReplaceStr(text);
		_FullTextCnt = _FullText.GetLengthWithoutTag();
		_TextCnt = 0f;
		_Text.text = string.Empty;
		_Text.gameObject.SetActive(true);
	}

	public bool IsFinished()
	{
		return (int)_TextCnt >= _FullTextCnt;
	}

	public void ForceFinished()
	{
		_TextCnt = _FullTextCnt;
		_Text.text = _FullText;
	}

	public void ReqViewOff()
	{
		_Text.gameObject.SetActive(false);
	}
}
