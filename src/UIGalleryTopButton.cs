/*
 * Extends UIButton with a new-mark image, found once in Awake after the base binds its Button,
 * whose visibility SetNew switches. SetIcon looks up the icon image on each call and swaps its
 * sprite by name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 来訪記録と思い出見返しのトップメニューで使うボタンを作る
/// </summary>
public class UIGalleryTopButton : UIButton
{
	// コンポーネント
	private Image _NewImage = null;

	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		_NewImage = this.GetDeepChildComponent<Image>("Image00");
	}

	/// <summary>
	/// 新着情報に設定する
	/// </summary>
	public void SetNew(bool isNew)
	{
		_NewImage.gameObject.SetActive(isNew);
	}

	/// <summary>
	/// アイコンを設定する
	/// </summary>
	public void SetIcon(string spriteName)
	{
		var icon = this.GetDeepChildComponent<Image>("Icon");
		icon.sprite = ResourceManager.GetSprite(spriteName);
	}
}
