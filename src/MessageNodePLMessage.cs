/*
 * Shows the player's own bubble with an unread label. Disp writes the text and sets a flag, and
 * one frame later Update uses the bubble's size at that point to move the label to the bubble's
 * bottom-left. SetAlreadyRead clears the label.
 */
using UnityEngine;

public class MessageNodePLMessage : MessageNodeBase
{
	private UnityEngine.UI.Text MessageText; //!< 表示用テキスト
	private RectTransform _RectTranform;
	private UnityEngine.UI.Text ReadText; //!< 未読表示用テキスト
	/// <summary>吹き出し部分. </summary>
	private RectTransform HukidashiTrans;
	/// <summary>Update を有効化する. (外部から指定の位置変更をする際に更新されるのが遅いので1F遅らせる)</summary>
	private bool IsUpdate = false;
	public override float GetMessageSize()
	{
		if (MessageText == null)
		{
			Debug.LogError("MessageText is Null.");
			return GetSizeFromTextLine(string.Empty);
		}

		return GetSizeFromTextLine(MessageText.text);
	}

	protected override void GetComponentCache()
	{
		MessageText = transform.FindChild("Image/Text00").GetComponent<UnityEngine.UI.Text>();
		_RectTranform = GetComponent<RectTransform>();
		ReadText = transform.FindChild("Text00").GetComponent<UnityEngine.UI.Text>();
		HukidashiTrans = transform.FindChild("Image").GetComponent<RectTransform>();
		// The label is reset to the localized unread text every time the components are cached,
		// which SetDisp does on each call.
		ReadText.text = localization.GetInstance().getKey("ctc_mainmenu_message_mypanel_unread");
	}

	protected override void Disp()
	{
		MessageText.text = TextReplace.ReplaceStr(_MessageData.Text);
		IsUpdate = true;
	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(0 , height);
	}

	public void SetAlreadyRead()
	{
		ReadText.text = string.Empty;
	}

	void Update()
	{
		if (IsUpdate == true)
		{
			IsUpdate = false;

			// 拡大用のアンカーは左下なので「件数」はもともと位置が変わらない. -50 (右端からの距離)と -y (上端からの距離)で位置を調整する
			float x = -HukidashiTrans.sizeDelta.x - 50.0f;
			float y = -HukidashiTrans.sizeDelta.y;
			ReadText.transform.localPosition = new Vector3(x, y, 0);
		}
	}
}
