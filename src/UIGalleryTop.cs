/*
 * Builds the gallery top menu of four buttons. Awake binds each button to its child under panel
 * and picks the still icon by character. SetupButtonAction gives each button its click callback,
 * so it must run after Awake. Open shows the menu, makes every button usable again and refreshes
 * each new mark from its manager. Close only hides the object, so callbacks and marks stay until
 * the next setup or open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 来訪記録と思い出見返しのトップメニューを作る
/// </summary>
public class UIGalleryTop : UIMonoBehaviour
{
	// コンポーネント
	private UIGalleryTopButton _VisitReplayButton = null;
	private UIGalleryTopButton _StillButton = null;
	private UIGalleryTopButton _ItemButton = null;
	private UIGalleryTopButton _VoiceStillButton = null;

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// コンポーネントを結びつける
		_VisitReplayButton = AddDeepChildComponent<UIGalleryTopButton>("panel/Button00");
		_StillButton = AddDeepChildComponent<UIGalleryTopButton>("panel/Button01");
		// The item button is bound to Button03 and the voice still button to Button02, so the
		// child names do not follow the field order.
		_ItemButton = AddDeepChildComponent<UIGalleryTopButton>("panel/Button03");
		_VoiceStillButton = AddDeepChildComponent<UIGalleryTopButton>("panel/Button02");

		// アイコンの切り替え設定を行う
		string spriteName = (UIMan.CurrentChara == UIDef.Chara.Haruto) ? "T_ContentsIcon_Still" : "T_ContentsIcon_Still_Aoi";
		_StillButton.SetIcon(spriteName);
	}

	/// <summary>
	/// オープン
	/// </summary>
	public void Open()
	{
		gameObject.SetActive(true);
		// Interactivity is reset on every open, so a button disabled elsewhere can be pressed
		// again after the menu reopens.
		SetInteractive();
		SetNew();
	}

	/// <summary>
	/// クローズ
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// アクションを設定する
	/// </summary>
	/// <param name="visitReplay">来訪リプレイ</param>
	/// <param name="still">スチル</param>
	/// <param name="item">アイテム図鑑</param>
	/// <param name="voiceStill">ボイススチル</param>
	public void SetupButtonAction(System.Action visitReplay, System.Action still, System.Action item, System.Action voiceStill)
	{
		_VisitReplayButton.SetupAction(visitReplay);
		_StillButton.SetupAction(still);
		_ItemButton.SetupAction(item);
		_VoiceStillButton.SetupAction(voiceStill);
	}

	/// <summary>
	/// インタラクティブを設定する
	/// </summary>
	private void SetInteractive()
	{
		_VisitReplayButton.SetInteractive(true);
		_StillButton.SetInteractive(true);
		_ItemButton.SetInteractive(true);
		_VoiceStillButton.SetInteractive(true);
	}

	/// <summary>
	/// 情報が新着かどうか
	/// </summary>
	private void SetNew()
	{
		// 来訪リプレイ
		Singleton<GalleryVisitMan>.Ins.CheckAndSetHave();
		// For visit replay and voice still, CheckAndSetHave runs before IsNew. The still and item
		// managers are only asked IsNew.
		bool isNew = Singleton<GalleryVisitMan>.Ins.IsNew();
		_VisitReplayButton.SetNew(isNew);

		// 回想
		isNew = Singleton<StillMan>.Ins.IsNew();
		_StillButton.SetNew(isNew);

		// アイテム図鑑
		isNew = Singleton<ItemMan>.Ins.IsNew();
		_ItemButton.SetNew(isNew);

		// ボイススチル
		Singleton<TelephoneTableMan>.Ins.CheckAndSetHave();
		isNew = Singleton<TelephoneTableMan>.Ins.IsNew();
		_VoiceStillButton.SetNew(isNew);
	}
}
