/*
 * Holds a quest-clear stamp row with a fixed height of 570 and hands its message to the stamp
 * component.
 */
using UnityEngine;

public class MessageNodeQuestClear : MessageNodeBase
{
	/// <summary>スタンプの大きさです.  </summary>
	private const float StampSize = 570.0f;

	private MessageQuestClearStamp QuestClearStamp;

	private RectTransform _RectTranform;

	public override float GetMessageSize()
	{
		return StampSize;
	}

	protected override void GetComponentCache()
	{
		QuestClearStamp = GetComponent<MessageQuestClearStamp>();
		_RectTranform = GetComponent<RectTransform>();
	}

	protected override void Disp()
	{
		// An empty ID skips stamp setup, because the ID is the still key the stamp looks up; the
		// row still keeps its full height.
		if (_MessageData.ID == string.Empty)
		{
			return;
		}
		QuestClearStamp.SetUp(_MessageData);
	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(0, height);
	}
}
