/*
 * Empty spacer row that shows nothing and always takes 50 units of height; it is placed like the
 * other rows.
 */
using UnityEngine;

public class MessageNodePadding : MessageNodeBase
{
	private RectTransform _RectTranform;
	/// <summary>パディングの大きさ. </summary>
	private const float PaddingSize = 50.0f;

	public override float GetMessageSize()
	{
		return PaddingSize;
	}

	protected override void GetComponentCache()
	{
		_RectTranform = GetComponent<RectTransform>();
	}

	protected override void Disp()
	{

	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(0, height);
	}
}
