/*
 * Shows the end-of-chat line by wrapping the replaced message text in a fixed display format. The
 * row always reports a fixed height of 77 and sits 50 units left of its anchor.
 */
using UnityEngine;

public class MessageNodeEndLine : MessageNodeBase
{
	private const string DisplayFormat = "「{0}」/End";
	/// <summary>End の大きさ. </summary>
	private const float SizeEndLine = 77.0f;
	/// <summary>End の x 座標. </summary>
	private const float EndLinePositionX = -50.0F;


	private RectTransform _RectTranform;
	private UnityEngine.UI.Text _Text;


	public override float GetMessageSize()
	{
		return SizeEndLine;
	}

	protected override void GetComponentCache()
	{
		_RectTranform = GetComponent<RectTransform>();
		// SetDisp calls this before Disp, so the child named Text is cached before Disp writes to
		// it.
		_Text = transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>();
	}

	protected override void Disp()
	{
		Debug.Log("EndLine _MessageData.Text {0}".Formats(_MessageData.Text));
		_Text.text = DisplayFormat.Formats(TextReplace.ReplaceStr(_MessageData.Text));
	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(EndLinePositionX, height);
	}
}
