/*
 * The phone's status bar, shared by every scene (Prefabs/UI/Common/OS_Footer_and_Header under
 * Common): a header (UISabotOsHeader) and a footer (UISabotOsFooter). The static Open, Close and
 * OpenOnlyHeader show or hide the two; Header and Footer give the parts themselves. The bar starts
 * closed.
 */
using UnityEngine;

/// <summary>
/// Sabot OS のステータスバー（ヘッダーとフッター）
/// </summary>
public class UISabotStatusBar : Singleton<UISabotStatusBar>
{
	private UISabotOsHeader _Header;
	private UISabotOsFooter _Footer;

	public static UISabotOsHeader Header { get { return Ins.MyHeader; } }
	public static UISabotOsFooter Footer { get { return Ins.MyFooter; } }

	private UISabotOsHeader MyHeader
	{
		get
		{
			_Header = _Header ?? GetDeepChildComponent<UISabotOsHeader>("Header");
			return _Header;
		}
	}

	private UISabotOsFooter MyFooter
	{
		get
		{
			_Footer = _Footer ?? GetDeepChildComponent<UISabotOsFooter>("Footer");
			return _Footer;
		}
	}

	private void Awake()
	{
		MyHeader.Close();
		MyFooter.Close();
	}

	/// <summary>
	/// ヘッダーとフッターを開く
	/// </summary>
	public static void Open()
	{
		Header.Open();
		Footer.Open();
	}

	/// <summary>
	/// ヘッダーとフッターを閉じる
	/// </summary>
	public static void Close()
	{
		Header.Close();
		Footer.Close();
	}

	/// <summary>
	/// ヘッダーだけ開いてカテゴリ名を出す
	/// </summary>
	public static void OpenOnlyHeader(string categoryName)
	{
		Header.OpenCategoryName(categoryName, false);
		Footer.Close();
	}
}
