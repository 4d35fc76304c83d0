/*
 * The status bar's header: the clock (UIHeaderTime) or a category name on the left, and the tab row
 * (UISaboHeaderTab) under it. Each Open form shows one of the two and sets the tab row.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sabot OS のヘッダー
/// </summary>
public class UISabotOsHeader : UIMonoBehaviour
{
	private UIHeaderTime _Clock;
	private Text _CategoryName;
	private UISaboHeaderTab _Tab;

	/// <summary>時計</summary>
	public UIHeaderTime Clock { get { Init(); return _Clock; } }

	/// <summary>タブ</summary>
	public UISaboHeaderTab Tab { get { Init(); return _Tab; } }

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (_Tab != null)
		{
			return;
		}
		_Clock = GetDeepChildComponent<UIHeaderTime>("Clock");
		_CategoryName = GetDeepChildComponent<Text>("CategoryName");
		_Tab = GetDeepChildComponent<UISaboHeaderTab>("Tab");
	}

	public void Open() { gameObject.SetActive(true); }
	public void Close() { gameObject.SetActive(false); }

	/// <summary>
	/// 時計だけ
	/// </summary>
	public void OpenTimeZone()
	{
		OpenTime();
		Tab.Close();
	}

	/// <summary>
	/// 時計とタブ１つ
	/// </summary>
	public void OpenTimeZoneAndOneTab(string tabName)
	{
		OpenTime();
		OpenOneTab(tabName);
	}

	/// <summary>
	/// カテゴリ名　isOpenTabでタブ行を残す
	/// </summary>
	public void OpenCategoryName(string categoryName, bool isOpenTab)
	{
		OpenCategory(categoryName);
		if (isOpenTab)
		{
			Tab.Open();
		}
		else
		{
			Tab.Close();
		}
	}

	/// <summary>
	/// カテゴリ名とタブ１つ
	/// </summary>
	public void OpenCategoryNameAndOneTab(string categoryName, string tabName)
	{
		OpenCategory(categoryName);
		OpenOneTab(tabName);
	}

	private void OpenTime()
	{
		Open();
		_CategoryName.gameObject.SetActive(false);
		Clock.Open();
	}

	private void OpenCategory(string categoryName)
	{
		Open();
		Clock.Close();
		_CategoryName.gameObject.SetActive(true);
		_CategoryName.text = categoryName;
	}

	private void OpenOneTab(string tabName)
	{
		Tab.Open();
		Tab.ClearAndCreatePanel(tabName);
	}
}
