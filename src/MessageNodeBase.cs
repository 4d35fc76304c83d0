/*
 * Base for every chat row: SetDisp caches the child components, stores the message and fills the
 * view, in that order. After that, GetMessageSize reports the row height and SetLayout places the
 * row at a vertical position.
 */
using UnityEngine;

public abstract class MessageNodeBase : MonoBehaviour
{
	/// <summary>Text 1行の大きさ. </summary>
	protected const float SizeTextLine = 62.0f;
	/// <summary>Text 基礎部分の大きさ. </summary>
	protected const float SizeTextMessage = 50.0f;


	public MessageData _MessageData
	{
		get; private set;
	}

	public abstract float GetMessageSize();
	public abstract void SetLayout(float height);


	public void SetDisp(MessageData data)
	{
		GetComponentCache();
		_MessageData = data;
		Disp();
	}


	protected float GetSizeFromTextLine(string text)
	{
		int line = StringExtensions.CountLine(text);
		line = line + 1; // ±0 行そのものの大きさ
		// Example: if CountLine gives 2, line becomes 3, so the size is 62 × 3 + 50 = 236.
		return (SizeTextLine * line) + SizeTextMessage;
	}


	protected abstract void GetComponentCache();
	protected abstract void Disp();
}
