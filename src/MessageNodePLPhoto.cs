/*
 * Shows a photo the player sent: the message text is handed to the attached image component, and
 * the row height is the button's height plus a 10-unit margin.
 */
using UnityEngine;

public class MessageNodePLPhoto : MessageNodeBase
{
	/// <summary>余白. </summary>
	private const float SizeMargin = 10;

	/// <summary>添付写真. </summary>
	private MessageAttachedImage AttachedImage;
	/// <summary>ボタン部分. </summary>
	private RectTransform ButtonRectTransform;
	private RectTransform _RectTranform;

	public override float GetMessageSize()
	{
		// Example: a button 300 high gives 310. This reads the cached button, so SetDisp must run
		// first.
		return ButtonRectTransform.sizeDelta.y + SizeMargin;
	}

	protected override void GetComponentCache()
	{
		AttachedImage = GetComponent<MessageAttachedImage>();
		ButtonRectTransform = transform.FindChild("Button").GetComponent<RectTransform>();
		_RectTranform = GetComponent<RectTransform>();
	}

	protected override void Disp()
	{
		AttachedImage.SetImage(_MessageData.Text);
	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(0, height);
	}
}
