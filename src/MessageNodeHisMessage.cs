/*
 * Shows a friend's text bubble. Disp writes the replaced message text and picks the sender icon by
 * matching the sender name against two localized character names. GetMessageSize then measures the
 * height from the text now shown, so it only gives the real size after SetDisp.
 */
using UnityEngine;

public class MessageNodeHisMessage : MessageNodeBase
{
	private const string HarutoIconName = "T_MesFriend00";
	private const string AoiIconName = "T_MesFriend01";

	private RectTransform _RectTranform;

	private UnityEngine.UI.Text MessageText; //!< 表示用テキスト
	private UnityEngine.UI.Image SenderIcon; //!< 送信者アイコン


	public override float GetMessageSize()
	{
		// Before SetDisp the text component is not cached, so an error is logged and the row is
		// sized as if its text were empty.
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
		SenderIcon = transform.FindChild("ImageFace").GetComponent<UnityEngine.UI.Image>();
		_RectTranform = GetComponent<RectTransform>();
	}

	protected override void Disp()
	{
		MessageText.text = TextReplace.ReplaceStr(_MessageData.Text);
		SenderIcon.sprite = GetSpriteCharacterIcon(_MessageData.SenderName);
	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(0 , height);
	}

	/// <summary>
	/// キャラクターアイコンの画像を取得します.
	/// </summary>
	/// <returns>The sprite character icon.</returns>
	/// <param name="characterName">ローカライズ後のキャラクター名.</param>
	private Sprite GetSpriteCharacterIcon(string characterName)
	{
		return ResourceManager.GetSprite(GetCharaIconSpriteName(characterName));
	}

	/// <summary>
	/// ローカライズ後のキャラクター名からキャラクターアイコンのスプライト名を取得します.
	/// </summary>
	/// <returns>The character icon sprite name.</returns>
	/// <param name="characterName">ローカライズ後のキャラクター名.</param>
	private string GetCharaIconSpriteName(string characterName)
	{
		// Names are compared after localization, so the sender name must be stored in the same
		// localized form for a match.
		string HarutoName = localization.GetInstance().getKey("ctc_cs_textReplace_haruto3");
		string AoiName = localization.GetInstance().getKey("ctc_cs_textReplace_aoi3");
		if (characterName == HarutoName)
		{
			return HarutoIconName;
		}
		else if(characterName == AoiName)
		{
			return AoiIconName;
		}
		else
		{
			// A sender that matches neither name gets an empty sprite name.
			return string.Empty;
		}
	}
}
