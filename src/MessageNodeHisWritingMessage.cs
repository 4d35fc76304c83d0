/*
 * Shows a friend's typing indicator. Only the sender icon is filled in, chosen by matching the
 * localized sender name against two localized character names. The row is always sized as a
 * one-line text bubble, whatever the message says.
 */
using UnityEngine;

public class MessageNodeHisWritingMessage : MessageNodeBase
{
	private const string HarutoIconName = "T_MesFriend00";
	private const string AoiIconName = "T_MesFriend01";

	private RectTransform _RectTranform;
	private UnityEngine.UI.Image SenderIcon; //!< 送信者アイコン


	public override float GetMessageSize()
	{
		// Measuring a single space gives the height of a one-line bubble; no component is read, so
		// this also works before SetDisp.
		return GetSizeFromTextLine(" ");
	}

	protected override void GetComponentCache()
	{
		SenderIcon = transform.FindChild("ImageFace").GetComponent<UnityEngine.UI.Image>();
		_RectTranform = GetComponent<RectTransform>();
	}

	protected override void Disp()
	{
		SenderIcon.sprite = GetSpriteCharacterIcon(_MessageData.SenderName);
	}

	public override void SetLayout(float height)
	{
		_RectTranform.anchoredPosition = new Vector2(0, height);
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
		string HarutoName = localization.GetInstance().getKey("ctc_cs_textReplace_haruto3");
		string AoiName = localization.GetInstance().getKey("ctc_cs_textReplace_aoi3");
		if (characterName == HarutoName)
		{
			return HarutoIconName;
		}
		else if (characterName == AoiName)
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
