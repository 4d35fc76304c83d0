/*
 * Drives the four corner buttons (Back, Log, Msg, Home) found among this object's children.
 * Callers register actions with SetAction; a button given null is hidden, and each press runs its
 * action and then plays its sound. Each frame Update routes the Escape key to the first usable
 * button in the order Back, Home, Log. It also locks every button during fades or scene changes,
 * follows the tutorial flag for visibility, and chooses the Msg badge icon. CheckInteractive
 * defines "usable": the button is active, interactive and has its Image enabled, and its Animator
 * is not in Disabled.
 */
using UnityEngine;

/// <summary>
/// 画面四隅のボタン.
/// </summary>
public class CornerButton : Singleton<CornerButton>
{

	/// <summary>
	/// ボタン定義
	/// </summary>
	public	enum	ButtonType
	{
		Back	= 0,
		Log		= 1,
		Msg		= 2,
		Home	= 3,
	}

    //ボタンのSEに関して初期値用
	SoundDefine.SEList _BackBtnSE = SoundDefine.SEList.UI_MENUBEEP;
	SoundDefine.SEList _LogBtnSE = SoundDefine.SEList.UI_MENUBEEP;
	SoundDefine.SEList _MsgBtnSE = SoundDefine.SEList.UI_MENUBEEP;
	SoundDefine.SEList _HomeBtnSE = SoundDefine.SEList.UI_MENUBEEP;

	/// <summary>
	/// ボタン取得
	/// </summary>
	private UIButton _BackButton;
	private UIButton _LogButton;
	private UIButton _MsgButton;
	private UIButton _HomeButton;
	/// <summary>
	/// True when a non-null action was registered. SetActive(true) relies on these so that buttons
	/// without an action stay hidden.
	/// </summary>
	private bool _IsBack;
	private bool _IsLog;
	private bool _IsMsg;
	private bool _IsHome;

	//--------------------------------ボタン変更用

	/// <summary>
	/// アニメーター取得
	/// </summary>
	private Animator _BackBtnAnim;
	private Animator _LogBtnAnim;
	private Animator _MsgBtnAnim;
	private Animator _HomeBtnAnim;

	/// <summary>
	/// セットアップ済みか
	/// </summary>
	private bool _IsEndInit = false;


	/// <summary>アイコン画像.</summary>
	private UnityEngine.UI.Image _MsgIcon;

	/// <summary>アイコン画像.</summary>
	private Sprite _ScenarioIconSprite;

	/// <summary>アイコン画像.</summary>
	private Sprite _EtcIconSprite;

    // 新着こちらスマ対応
    private bool isLocalFlagIsTutorial;

	/// <summary>
	/// ボタンのロック.
	/// </summary>
	private bool _isLockButton;


	#region //--------------------  UnityMessage

	/// <summary>
	/// 開始処理.
	/// </summary>
	void Awake()
	{
		// Set up in Awake so the buttons exist before other scripts call SetAction. SetAction also
		// calls SetupInit in case it runs first.
		SetupInit();
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	void Start()
	{
		// Hidden while the tutorial description is up. The cached flag lets Update react only when
		// the tutorial state changes.
		bool visible = !TutorialController.isDescription;
		setVisible( visible );
		isLocalFlagIsTutorial = TutorialController.isDescription;
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	public void Update()
	{
		const	bool bBreak = true;

		//戻るボタン対応
		CheckBackButton();

	    // 新着こちらスマ対応
		if( isLocalFlagIsTutorial != TutorialController.isDescription )
        {
            bool visible = !TutorialController.isDescription;
            isLocalFlagIsTutorial = TutorialController.isDescription;
            setVisible( visible );
        }

		// The lock is applied only when its state flips. So a single button locked through
		// setButtonLock stays locked until the next flip. For example, once a fade ends,
		// setButtonsLock(false) unlocks all four, including that button.
		bool isLock = Singleton<FadeManager>.Ins.IsFadeActive
				|| Singleton<SceneMan>.Ins.IsSceneChange == bBreak;
		if( _isLockButton != isLock )
		{
			setButtonsLock( isLock );
			_isLockButton = isLock;
		}

		//統合前の物を参考にした挙動にしている
		if( true == _MsgButton.gameObject.activeSelf )
		{
			_MsgIcon.gameObject.SetActive( true );

			// Both sprites are loaded on first use and then reused.
			_EtcIconSprite = _EtcIconSprite ?? ResourceManager.GetSprite( "T_Mapparts_status01" );
			_ScenarioIconSprite = _ScenarioIconSprite ?? ResourceManager.GetSprite( "T_Mapparts_status00" );
			// A scenario message takes priority over other messages. Either way the Msg button
			// must be usable; otherwise the badge Image is disabled while its object stays active.
			if( true == UIMan.IsScenarioMessage() && true == CheckInteractive( ButtonType.Msg ) )
			{
				_MsgIcon.enabled = true;
				_MsgIcon.sprite = _ScenarioIconSprite;
			}
			else if( true == UIMan.IsMessage() && true == CheckInteractive( ButtonType.Msg ) )
			{
				_MsgIcon.enabled = true;
				_MsgIcon.sprite = _EtcIconSprite;
			}
			else
			{
				_MsgIcon.enabled = false;
			}

		}
	}

	#endregion


	#region //--------------------  Setup

	/// <summary>
	/// アクションを削除する.
	/// </summary>
	public void ClearAction()
	{
		// All null actions leave every button inactive and hidden.
		SetAction( null, null, null, null );
	}
	/// <summary>
	/// アクションを登録する.
	/// </summary>
	/// <param name="onClickOption">Back</param>
	/// <param name="onClickPause">Log</param>
	/// <param name="onClickAuto">Msg</param>
	/// <param name="onClickHistory">Home</param>
	public void SetAction( System.Action onClickOption = null, System.Action onClickPause = null, System.Action onClickAuto = null, System.Action onClickHistory = null )
	{
		SetupInit();
		// Each call replaces all four actions. A parameter left out defaults to null and hides
		// that button.
		SetAction( ref _BackButton, ref _IsBack, onClickOption, _BackBtnSE );
		SetAction( ref _LogButton, ref _IsLog, onClickPause, _LogBtnSE );
		SetAction( ref _MsgButton, ref _IsMsg, onClickAuto, _MsgBtnSE );
		SetAction( ref _HomeButton, ref _IsHome, onClickHistory, _HomeBtnSE );
	}

	/// <summary>
	/// アクティブ設定
	/// </summary>
	/// <param name="active"></param>
	public void SetActive( bool active )
	{
		// SetActive(true) shows only the buttons that have an action, so it cannot reveal an empty
		// button.
		if( false == active )
		{
			_BackButton.gameObject.SetActive( false );
			_LogButton.gameObject.SetActive( false );
			_MsgButton.gameObject.SetActive( false );
			_HomeButton.gameObject.SetActive( false );
		}
		else
		{
			//実行者の意思でON/OFFするが、アクションが無い場合はOffにしておく
			_BackButton.gameObject.SetActive( _IsBack );
			_LogButton.gameObject.SetActive( _IsLog );
			_MsgButton.gameObject.SetActive( _IsMsg );
			_HomeButton.gameObject.SetActive( _IsHome );
		}
	}

	/// <summary>
	/// ボタンのロック切り替え.
	/// </summary>
	/// <param name="isLock"></param>
	public void setButtonsLock( bool isLock )
	{
		//ボタン有効切り替え.
		_BackButton.SetInteractive( !isLock );
		// Only interactivity changes here; visibility and registered actions stay as they are.
		_LogButton.SetInteractive( !isLock );
		_MsgButton.SetInteractive( !isLock );
		_HomeButton.SetInteractive( !isLock );
	}
	/// <summary>
	/// ボタンのロック切り替え.
	/// </summary>
	/// <param name="isLock"></param>
	public void setButtonLock( ButtonType button, bool isLock )
	{
		// This lock on a single button lasts only until Update's fade or scene-change lock next
		// flips.
		switch( button )
		{
			case ButtonType.Back:
			{
				//ボタン有効切り替え.
				_BackButton.SetInteractive( !isLock );
			}
			break;

			case ButtonType.Home:
			{
				//ボタン有効切り替え.
				_HomeButton.SetInteractive( !isLock );
			}
			break;

			case ButtonType.Log:
			{
				//ボタン有効切り替え.
				_LogButton.SetInteractive( !isLock );
			}
			break;

			case ButtonType.Msg:
			{
				//ボタン有効切り替え.
				_MsgButton.SetInteractive( !isLock );
			}
			break;

			default:
			{
				Debug.LogWarning( "CornerButton::setButtonLock : Unknown button type detected -> " + button.ToString() );
			}
			break;
		}
	}

	/// <summary>
	/// ボタンの見た目のオンオフの切り替え
	/// </summary>
	/// <param name="value"></param>
	public void setVisible( bool	value )
	{
		// Disables the Images but leaves the GameObjects active. Since CheckInteractive reads
		// Image.enabled, hidden buttons also stop answering Escape and the Msg badge.
		_BackButton.GetComponent<UnityEngine.UI.Image>().enabled	= value;
		_LogButton.GetComponent<UnityEngine.UI.Image>().enabled		= value;
		_MsgButton.GetComponent<UnityEngine.UI.Image>().enabled		= value;
		_HomeButton.GetComponent<UnityEngine.UI.Image>().enabled	= value;

		UnityEngine.UI.Image rayIm;
		rayIm = _BackButton.gameObject.GetDeepChildComponent<UnityEngine.UI.Image>( "RaycastTarget" );
		// The RaycastTarget child is optional; buttons without one are skipped.
		if( rayIm ) rayIm.enabled = value;
		rayIm = _LogButton.gameObject.GetDeepChildComponent<UnityEngine.UI.Image>( "RaycastTarget" );
		if( rayIm ) rayIm.enabled = value;
		rayIm = _MsgButton.gameObject.GetDeepChildComponent<UnityEngine.UI.Image>( "RaycastTarget" );
		if( rayIm ) rayIm.enabled = value;
		rayIm = _HomeButton.gameObject.GetDeepChildComponent<UnityEngine.UI.Image>( "RaycastTarget" );
		if( rayIm ) rayIm.enabled = value;
	}

	/// <summary>
	/// ボタンのSE設定
	/// </summary>
	/// <param name="back"></param>
	/// <param name="log"></param>
	/// <param name="msg"></param>
	/// <param name="home"></param>
	public void SetButtonSE(
		SoundDefine.SEList back = SoundDefine.SEList.UI_MENUBEEP,
		SoundDefine.SEList log = SoundDefine.SEList.UI_MENUBEEP,
		SoundDefine.SEList msg = SoundDefine.SEList.UI_MENUBEEP,
		SoundDefine.SEList home = SoundDefine.SEList.UI_MENUBEEP )
	{
		// Sounds are captured in each click closure when SetAction runs. New values take effect
		// only at the next SetAction or ClearAction.
		_BackBtnSE = back;
		_LogBtnSE = log;
		_MsgBtnSE = msg;
		_HomeBtnSE = home;
	}

	/// <summary>
	/// 初期のボタン取得
	/// </summary>
	private void SetupInit()
	{
		if( _IsEndInit )
		{
			return;
		}

		_BackButton = this.AddDeepChildComponent<UIButton>( "Btn_Back" );
		_LogButton = this.AddDeepChildComponent<UIButton>( "Btn_Log" );
		_MsgButton = this.AddDeepChildComponent<UIButton>( "Btn_Mes" );
		_HomeButton = this.AddDeepChildComponent<UIButton>( "Btn_Home" );

		//--------------------------------ボタン変更用
		_BackBtnAnim = this.GetDeepChildComponent<Animator>( "Btn_Back" );
		_LogBtnAnim = this.GetDeepChildComponent<Animator>( "Btn_Log" );
		_MsgBtnAnim = this.GetDeepChildComponent<Animator>( "Btn_Mes" );
		_HomeBtnAnim = this.GetDeepChildComponent<Animator>( "Btn_Home" );
		
		// The flag has to be set before SetAction(), because SetAction calls SetupInit again.
		// Setting it afterwards would recurse without end.
		_IsEndInit = true;

		// With no arguments, all four buttons start hidden until a caller registers actions.
		SetAction();

		_MsgIcon = this.GetDeepChildComponent<UnityEngine.UI.Image>( "Btn_Mes/ExIcon" );
	}

	/// <summary>
	/// アクションを登録する.
	/// </summary>
	/// <param name="btn">アクションを配置するボタン</param>
	/// <param name="isActive">アクティブ状態</param>
	/// <param name="act">アクション</param>
	/// <param name="se">再生するSE</param>
	private void SetAction( ref UIButton btn, ref bool isActive, System.Action act, SoundDefine.SEList se )
	{
		// A null action hides the button and is replaced by an empty delegate, so the closure can
		// always call act.
		isActive = ( act != null );
		act = act ?? delegate { };

		//アクション登録
		System.Action	actBt	= () =>
		{
			act();
			// The sound plays after the action runs, using the SE value passed in at registration
			// time.
			SoundMan.RequestNonPausableSE( se, null );
		};
		btn.SetupAction( actBt );

		//オブジェクトそのものをOn/Offする
		btn.gameObject.SetActive( isActive );
		//ボタンが押せなくなる見た目にする
		btn.GetComponent<UnityEngine.UI.Image>().enabled = isActive && !TutorialController.isDescription;
	}
	#endregion

	#region //--------------------  button系取得
	/// <summary>
	/// ボタン取得
	/// </summary>
	private UIButton GetButton( ButtonType type )
	{
		// Every ButtonType value has a case here, so the null from default is reached only for
		// values outside the enum.
		switch( type )
		{
			case ButtonType.Back:
				return _BackButton;
			case ButtonType.Log:
				return _LogButton;
			case ButtonType.Msg:
				return _MsgButton;
			case ButtonType.Home:
				return _HomeButton;
			default:
				UIMonoBehaviour.ErrorUI( "ボタンがありません" );
				return null;
		}
	}

	/// <summary>
	/// アニメーター取得
	/// </summary>
	private Animator GetAnimator( ButtonType type )
	{
		switch( type )
		{
			case ButtonType.Back:
				return _BackBtnAnim;
			case ButtonType.Log:
				return _LogBtnAnim;
			case ButtonType.Msg:
				return _MsgBtnAnim;
			case ButtonType.Home:
				return _HomeBtnAnim;
			default:
				UIMonoBehaviour.ErrorUI( "アニメーターがありません" );
				return null;
		}
	}

	/// <summary>
	/// バックボタンの入力判定を行う
	/// </summary>
	private void CheckBackButton()
	{
		//シーン遷移中.
		if( Singleton<SceneMan>.Ins.IsSceneChange )
		{
			return;
		}
		//フェードを行っている.
		if( Singleton<FadeManager>.Ins.IsFadeActive )
		{
			return;
		}

		//ダイアログが出ている場合は受け付けない.
		var dialog = Singleton<DialogSystem>.Ins.GetLatestDialogController();
		if( dialog != null && dialog.isActive ){ return; }

		//バックが有効なら、バックを実行。
		//そうでないならホームを、ホームでもないならログを実行.
		if( UnityEngine.Input.GetKeyDown( KeyCode.Escape ) )
		{
			// Priority is Back, then Home, then Log. For example, with only Home and Log
			// registered, Escape triggers Home.
			if( CheckInteractive( ButtonType.Back ) )
			{
				GetButton( ButtonType.Back ).Action();
			}
			else if( CheckInteractive( ButtonType.Home ) )
			{
				GetButton( ButtonType.Home ).Action();
			}
			else if( CheckInteractive( ButtonType.Log ) )
			{
				GetButton( ButtonType.Log ).Action();
			}
			
		}
	}
	
	/// <summary>
	/// ボタンのチェック
	/// </summary>
	/// <param name="type"></param>
	private bool CheckInteractive( ButtonType type )
	{
		// All four checks must pass. The button is active, interactive and has its Image enabled,
		// and its Animator is not reported as Disabled.
		var btn = GetButton( type );
		//game
		bool gRay 	= btn.IsInteractive();
		//ui
		bool uIAct	= btn.gameObject.activeSelf;
		bool uIRay	= btn.GetComponent<UnityEngine.UI.Image>().enabled;
		//anim
		var anim	= GetAnimator( type );
		bool animNot = !anim.IsName( "Disabled" );
		//チェック
		if( uIAct && gRay && uIRay && animNot )
		{
			return true;
		}
		return false ;
	}

	#endregion

}
