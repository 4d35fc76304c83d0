/*
 * Wraps a Unity Button so that a click passes two gates before its action runs. A frame counter is
 * reset in OnEnable and advanced in Update, and clicks are dropped while it is 0 or 1. _IsCanPush
 * drops clicks without changing how the button looks. SetupAction replaces the click listener,
 * Action invokes it through the same gates, and SetText caches the first Text it finds.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// ボタン + フレームカウント(ボタン使用中の誤動作修正用)
/// </summary>
public class UIButton : UIMonoBehaviour
{
    //コンポーネント
	private Button _Button = null;
    //実体
    private Text _Text = null;

    //ボタンデレゲート
    private UnityAction _pushAction = null;

    private int _FrameCount = 0; // 操作されたフレームを 1 としたフレームカウント
    private bool _IsCanPush = true;

    //１フレーム目かどうか
    private bool IsFirstFrame 
	{ 
		// Count 0 (enabled, no Update yet) and count 1 (first Update done) both block. Clicks go
		// through from the second Update on.
		get { return _FrameCount <= 1; }
	}
	
    /// <summary>
    /// Awake
    /// </summary>
    protected virtual void Awake()
    {
        _Button = GetComponent<Button>();
	}

    /// <summary>
    /// OnEnable
    /// </summary>
    void OnEnable ()
	{
        _FrameCount = 0;
    }
	
    /// <summary>
    /// Update
    /// </summary>
	void Update ()
	{
        _FrameCount++;
    }

	/// <summary>
	/// アクションを作成する
	/// </summary>
	public void SetupAction(System.Action action)
	{
		if (_Button == null)
        {
            // Fetches the Button here when SetupAction runs before Awake has bound it.
            _Button = GetComponent<Button>();
        }

        //ボタンデレゲートを作成
        _Button.onClick.RemoveAllListeners();
		// All listeners are removed first, so each call replaces the earlier action instead of
		// adding to it.
		_pushAction = () =>
		{
	        //１フレーム目なら何もしない
	        if (IsFirstFrame) return;
			//押すことが出来ない状態なら何もしない
			if (_IsCanPush == false) return;
            //ボタンアクション
			action();
		};
		_Button.onClick.AddListener(_pushAction);

		
	}

	/// <summary>
	/// ボタンアクションを実行させる
	/// </summary>
	public void Action()
	{
		// Invoking onClick runs the wrapped action, so the frame gate and the push gate still
		// apply.
		_Button.onClick.Invoke();
	}

    /// <summary>
    /// 押下出来るか否かを切り替え
    /// ボタンの押下可否だが、表示上、SetEnable(bool)だと明るさが変わってしまう為、_IsCanPushを利用して押下不許可の場合、実処理を挟まないようにする
    /// </summary>
    /// <param name="active">押下判定</param>
    public void SetInteractive(bool active)
    {
        if (_Button.interactable != active)
        {
            _Button.interactable = active;
        }

        if (_IsCanPush != active)
        {
            _IsCanPush = active;
        }
    }

	/// <summary>
	/// ボタンのインタラクティブを返す
	/// </summary>
	public bool IsInteractive()
	{
		return _Button.interactable;
	}
	
	/// <summary>
	/// Action押下可否
	/// 見た目を変えずにボタンの押下動作だけを止めることが出来る
	/// </summary>
	public void SetCanPush(bool isCanPush)
	{
		_IsCanPush = isCanPush;
	}

    /// <summary>
    /// テキスト設定
    /// </summary>
    /// <param name="text">文字列</param>
    public void SetText(string text, string path = "Text")
    {
        if (_Text == null)
        {
            // The Text is looked up only once. Later calls write to the same Text even if they
            // pass a different path.
            _Text = this.GetDeepChildComponent<Text>(path);
        }
        _Text.text = text;
    }

    /// <summary>
    /// テキストを返す
    /// </summary>
    public string GetText()
    {
        if (_Text != null)
        {
            return _Text.text;
        }
        // Returns empty until SetText has run at least once.
        return string.Empty;
    }

    /// <summary>
    /// ボタンコンポーネントのEnabledをオンオフさせるだけ
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        _Button.enabled = enabled;
    }
}
