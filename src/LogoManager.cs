/*
 * Runs the startup sequence as a small state machine. BlackWait waits for a GameTimer reset to
 * 0.5, then goes to UserPolicy if the terms flag is unset, or to Restore if it is set. UserPolicy
 * shows the terms canvas until its OK button sets the flag and saves it. Restore either starts
 * RestoreModule.Restore or goes straight to the title scene, then parks the machine in the idle
 * Init state. Start must register every state before the first SetState, and it loads the saved
 * flag before any Update can read it.
 */
#define DEFINE_RELEASE

using NativePlugin;
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// ロゴの管理.
/// </summary>
public class LogoManager : InitSingleton<LogoManager>
{

	/// <summary>
	/// ステート.
	/// </summary>
	private enum State
	{
		Init,
		BlackWait,
		UserPolicy,
		Restore,
	}

	/// <summary>
	/// ステートマシン.
	/// </summary>
	[System.Serializable]
	private class StateMachine : StateMachine<State> { }

	/// <summary>
	/// ステートマシンの実体.
	/// </summary>
	private StateMachine _StateMachine = new StateMachine();

	/// <summary>
	/// タイマー.
	/// </summary>
	GameTimer _Timer = new GameTimer( 0.5f, false );

	/// <summary>
	/// Read from SystemData in LoadPolicy and set true only by the OK button. BlackWait and
	/// UserPolicy poll it each frame to pick the next state.
	/// </summary>
	private bool _IsEndUserPolicy;

	/// <summary>
	/// Taken from this same GameObject and used only when a restore file is found.
	/// </summary>
	private RestoreModule _RestoreModule;

	/// <summary>
	/// 開始処理.
	/// </summary>
	protected override void Start()
	{
		// Every state has to be added before SetState can switch to it.
		SetupState();
		_StateMachine.SetState( State.BlackWait );
		LoadPolicy();
		// GetComponent returns null if this GameObject has no RestoreModule.
		_RestoreModule = this.GetComponent<RestoreModule>();
	}

	/// <summary>
	/// 更新処理.
	/// </summary>
	void Update()
	{
		_StateMachine.UpdateState();
	}

	private void LoadPolicy()
	{
		// Without a SaveDataManager, the flag stays false, so the terms screen will be shown.
		if( Singleton<SaveDataManager>.Ins == null )
		{
			Debug.LogError( "LogoManager.cs:SaveDataManager not found!!" );
			return;
		}

		var sys = Singleton<SaveDataManager>.Ins.GetSaveData<Save.SystemData>();
		UIMan.IsEndStartup = sys.IsEndUserPolicy;
		_IsEndUserPolicy = sys.IsEndUserPolicy;
	}

	private void SavePolicy()
	{
		if( Singleton<SaveDataManager>.Ins == null )
		{
			Debug.LogError( "LogoManager.cs:SaveDataManager not found!!" );
			return;
		}

		// The whole SystemData is read, changed and written back, so its other saved fields keep
		// their values.
		var sys = Singleton<SaveDataManager>.Ins.GetSaveData<Save.SystemData>();
		sys.IsEndUserPolicy = _IsEndUserPolicy;
		Singleton<SaveDataManager>.Ins.SetSaveData<Save.SystemData>( sys );

		Singleton<SaveDataManager>.Ins.Save<Save.SystemData>( string.Empty );
	}


	/// <summary>
	/// ステート設定
	/// </summary>
	private void SetupState()
	{
		// 自身の情報も出しておく
		_StateMachine.SetStateMachineName<LogoManager>( this );

		SetupStateInit();
		SetupStateBlackWait();
		SetupStateUserPolicy();
		SetupStateRestore();
	}

	/// <summary>
	/// 初期化ステート処理.
	/// </summary>
	void SetupStateInit()
	{
		var state = State.Init;

		// Init does nothing. After the change to the title scene the machine is parked here and
		// stays idle.
		_StateMachine.Add
		(
			state,
			() =>
			{
			},
			() =>
			{
			},
			() =>
			{
			}
		);
	}


	void SetupStateBlackWait()
	{
		var state = State.BlackWait;

		_StateMachine.Add
		(
			state,
			() =>
			{
				// The entry resets the timer, so each time BlackWait is entered it waits the full
				// time again.
				_Timer.ResetTime( 0.5f );
			},
			() =>
			{
				_Timer.Update( 1.0f );
				if( _Timer.IsTimeUp() )
				{
					// Before the terms are accepted, the flow always passes through UserPolicy.
					// Once they are, it goes straight to Restore.
					if( _IsEndUserPolicy == false )
					{
						_StateMachine.SetState( State.UserPolicy );
					}
					else
					{
						_StateMachine.SetState( State.Restore );
					}
				}
			},
			() =>
			{
			}
		);
	}

	private void UpdateDownloading()
	{
		// Latch: once set true it is never recomputed here. Otherwise it takes the downloader's
		// current state.
		if( true == UIMan.IsDownloadInLaunching )
		{
			//一度trueなら、ダウンログを行う可能性があるので、チェックしない
			return;
		}

		//この画面では、まだダウンロードフラグが立っていない為に問答無用で立てる
		UIMan.IsDownloadInLaunching = HostingDownloader.IsDownloadingContents;
		if( true == UIMan.IsDownloadInLaunching )
		{
			Debug.Log( "[UIMan.IsDownloadInLaunching]" + UIMan.IsDownloadInLaunching );
		}
	}

	void SetupStateUserPolicy()
	{
		// The canvas, button and text are prepared during setup even when the terms were accepted
		// earlier. The canvas is hidden until UserPolicy is entered.
		var canvas = transform.FindChild( "Canvas/UserPolicy" );

		//-----------------------------------
		var okBtn = canvas.gameObject.GetDeepChildComponent<UnityEngine.UI.Button>( "Footer/Button" );
		// Clears earlier listeners first, so running setup again never stacks duplicate handlers
		// on the button.
		okBtn.onClick.RemoveAllListeners();
		okBtn.onClick.AddListener
		(
			() =>
			{
				// The field is set before SavePolicy, because SavePolicy writes this field.
				// UserPolicy's update sees it on the next frame and moves on to Restore.
				_IsEndUserPolicy = true;
				SavePolicy();
			}
		);
		
		//--------------------------


		var converter = new System.Func<List<string>, string>
		(
			( values ) =>
			{
				// Only the first column of each row is kept, and only the first row (list[0]) is
				// displayed.
				return values[0];
			}
		);
		var list = this.CreateDataListFromDat<string>( "Data/40Policy/Policy_UserPolicy", converter );

		var textField = canvas.gameObject.GetDeepChildComponent<UnityEngine.UI.Text>( "TextContent/Text" );
		var scroll = canvas.gameObject.GetDeepChildComponent<UnityEngine.UI.Scrollbar>( "TextContent/Scrollbar" );
		textField.text = TextReplace.ReplaceStr( "/n" + list[0] + "/n" );
		scroll.value = 1.0f;
		scroll.value = 0.99999f;

		//--------------

		var state = State.UserPolicy;

		canvas.gameObject.SetActive( false );
		_StateMachine.Add
		(
			state,
			() =>
			{
				canvas.gameObject.SetActive( true );
			},
			() =>
			{
				// The state waits here until the OK button has set the flag.
				if( _IsEndUserPolicy )
				{
					_StateMachine.SetState( State.Restore );
				}
			},
			() =>
			{
				canvas.gameObject.SetActive( false );
			}
		);
	}

	void SetupStateRestore()
	{
		var state = State.Restore;

		_StateMachine.Add
		(
			state,
			() =>
			{
				//リストアファイル存在チェックの処理の関数.
				var fail = new System.Action
				(
					() =>
					{
						// The same callback serves two cases: RestoreModule calls it, and the code
						// calls it directly when no restore file exists. Either way it ends in the
						// title scene.
						UpdateDownloading();

						//成功しても、失敗でも、最後はこれです
						SceneMan.Change
						(
							SceneMan.Scene.Title,
							false,
							SysDef.InGameStartState.NONE
						);
						// Parking in Init keeps the Restore entry from running again.
						_StateMachine.SetState( State.Init );
					}
				);

				//リストア確認&リトライの処理.
				var ok = new System.Action
				(
					() =>
					{
						var events = new DialogSystem.ButtonEvents();

						string message = "dia_0005";
						events.button0event = ( UnityEngine.Events.UnityAction )
						(
							() =>
							{
								// The restore flag is created before ReloadState, so a reloaded
								// Restore state runs its file check again with the flag present.
								RestoreModule.CreateRestoreFlag();
								_StateMachine.ReloadState();
							}
						);
						Singleton<DialogSystem>.Ins.CreateDialog(message, events);
					}
				);

				//保存ファイルが存在している場合のみ、リストアを行う.
				var path = Preference.FastPrefs._Path;
				// Restore is attempted only when a file exists at HaveToRestoreFilePath.
				if( System.IO.File.Exists( RestoreModule.HaveToRestoreFilePath ) )
				{
					_RestoreModule.Restore( RestoreModule.RequestType.OK, fail, ok );
				}
				else
				{
					fail();
				}
			},
			() =>
			{
			},
			() =>
			{
			}
		);
	}
}
