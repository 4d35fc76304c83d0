/*
 * Watches keyboard input for a fixed key sequence and flips an on/off flag each time the whole
 * sequence is entered. A four-state machine drives it: Wait resets progress and hands over to
 * Inputting, Inputting matches each key press against the expected key, and Activation or
 * Inactivation sets the flag once and returns to Wait. Listeners registered here run only when the
 * flag actually changes. The owner has to call Update regularly, because matching reads Unity's
 * per-frame key state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KeyCommandObserver
{

	#region Constants

	private enum InputState
	{
		Wait,
		Inputting,
		Activation,
		Inactivation,
	}

	#endregion


	#region Variables

	//ステートマシン
	private StateMachine<InputState>	_Activator		= new StateMachine<InputState>();

	//キーコマンド
	private KeyCode[]					_ActivateCommand= new KeyCode[]
	{
		KeyCode.UpArrow, KeyCode.UpArrow,
		KeyCode.DownArrow, KeyCode.DownArrow,
		KeyCode.LeftArrow, KeyCode.RightArrow,
		KeyCode.LeftArrow, KeyCode.RightArrow,
		KeyCode.B, KeyCode.A,
	};

	//入力コマンドチェック進捗度
	private int							_CommandProgress;
	//アクティブ状態
	private bool						_IsActive		= true;

	//イベント一覧
	private List<Action>				_OnToggled		= new List<Action>();
	private List<Action>				_OnActivate		= new List<Action>();
	private List<Action>				_OnInactivate		= new List<Action>();

	#endregion


	#region Properties

	//アクティブ状態（invokeお決まり通りです）
	public bool IsActive
	{
		get{ return _IsActive; }
		private set
		{
			// Assigning the current value does nothing, so no listener fires without a real
			// change.
			if( _IsActive == value )return;

			_IsActive = value;
			CallToggledEvents( value );
		}
	}

	#endregion


	#region Constructors

	//デフォルトコンストラクタ(KeyCommandはデフォルトのままにするよ)
	public KeyCommandObserver()
	{
		ResetProgress();
		InitializeActivator();
	}

	//カスタムコンストラクタ(KeyCommandを指定しまーす)
	public KeyCommandObserver( KeyCode[] observationCommands )
	{
		ResetProgress();
		// This runs before the state machine is built, so a null array throws here and no observer
		// is created. The array is kept by reference, so later changes made by the caller alter
		// the watched sequence.
		SetObservationCommands( observationCommands );
		InitializeActivator();
	}

	#endregion


	#region Initialize Activator
	private void InitializeActivator()
	{
		//ステート別に特定のAction注入してね（Enter Update Exit）
		InitializeActivatorWait		();
		InitializeActivatorInputting	();
		InitializeActivatorActivation	();
		InitializeActivatorInactivation();

		_Activator.SetState( InputState.Wait, true, true );
	}

	private void InitializeActivatorWait()
	{
		Action actionEnter = new Action( () =>
		{
			ResetProgress();
		} );
		Action actionUpdate = new Action( () =>
		{
			// Wait hands over on its first update, so the Enter reset above runs before every new
			// attempt.
			_Activator.SetState( InputState.Inputting, true, true );
		} );
		Action actionExit = new Action( () =>
		{
		} );

		_Activator.Add( InputState.Wait, actionEnter, actionUpdate, actionExit );
	}

	//キーコマンド判定情報の入力中
	private void InitializeActivatorInputting()
	{
		Action actionEnter = new Action( () => 
		{
		} );
		Action actionUpdate = new Action( () =>
		{
			// Only a key press moves matching forward, and IsValidCommand runs only when some key
			// went down. A wrong key returns to Wait, which resets progress. For example, Up, Up,
			// Up fails on the third press, so the player must start again from the first key.
			if( Input.anyKeyDown && !IsValidCommand() )
			{
				_Activator.SetState( InputState.Wait, true, true );
			}
			else if( CheckCommandSucceed() )
			{
				// After the last correct key, progress equals the array length. With the ten-key
				// default, the tenth press reaches this branch in the same update and picks the
				// state opposite to the current flag.
				_Activator.SetState( IsActive?InputState.Inactivation:InputState.Activation, true, true );
			}
		} );
		Action actionExit = new Action( () =>
		{

		} );

		_Activator.Add( InputState.Inputting, actionEnter, actionUpdate, actionExit );
	}

	private void InitializeActivatorActivation()
	{
		Action actionEnter = new Action( () => 
		{
			// Goes through the property so that the toggle and activate listeners run.
			IsActive = true;
		} ); 
		Action actionUpdate = new Action( () => 
		{
			_Activator.SetState( InputState.Wait, true, true );
		} ); 
		Action actionExit = new Action( () => 
		{

		} ); 
		
		_Activator.Add( InputState.Activation, actionEnter, actionUpdate, actionExit );
	}
	private void InitializeActivatorInactivation()
	{
		Action actionEnter = new Action( () => 
		{
			IsActive = false;
		} ); 
		Action actionUpdate = new Action( () => 
		{
			_Activator.SetState( InputState.Wait, true, true );
		} ); 
		Action actionExit = new Action( () => 
		{

		} ); 
		
		_Activator.Add( InputState.Inactivation, actionEnter, actionUpdate, actionExit );
	}
	#endregion

	#region Getting Functions

	private void SetObservationCommands( KeyCode[] observationCommands )
	{
		if( observationCommands==null )throw new NullReferenceException( "KeyCommandObserver SetObservationCommands : ObservationCommands is null!!" );

		_ActivateCommand = observationCommands;
	}

	#endregion


	#region Command Judge Functions

	private void ResetProgress()
	{
		_CommandProgress = 0;
	}

	private bool CheckCommandSucceed()
	{
		return _CommandProgress>=_ActivateCommand.Length;
	}

	private bool IsValidCommand()
	{
		// Progress moves forward even on a wrong key; the caller then sends that case to Wait,
		// whose Enter sets it back to zero.
		bool keyDown = Input.GetKeyDown( _ActivateCommand[_CommandProgress] );
		_CommandProgress++;

		return keyDown;
	}


	#endregion


	#region Event Functions

	/// <summary>
	/// General toggle listeners always run before the activate or inactivate list chosen by the new
	/// value, and null entries are skipped.
	/// </summary>
	private void CallToggledEvents( bool toggle )
	{
		//共通Listener
		foreach( var callback in _OnToggled )
		{
			if( callback!=null )
				callback();
		}

		//指定アクションListener
		foreach( var callback in (toggle?_OnActivate:_OnInactivate) )
		{
			if( callback!=null )
				callback();
		}
	}

	#endregion


	public void Update()
	{
		_Activator.UpdateState();
	}

	public void ForceToggle()
	{
		// Skips the key sequence and sets the opposite of the current flag; progress stays as it
		// is until the machine next enters Wait.
		_Activator.SetState( IsActive?InputState.Inactivation:InputState.Activation, true, true );
	}


	#region AddListener

	public void AddListenerOnHoldDetected( Action callback )
	{
		// Adds to the list that runs on every change of the flag; null or already registered
		// callbacks are ignored, so each delegate runs at most once per change.
		if( callback==null || _OnToggled.Contains(callback) )return;
		_OnToggled.Add( callback );
	}
	public void AddListenerOnActivate( Action callback )
	{
		if( callback==null || _OnActivate.Contains(callback) )return;
		_OnActivate.Add( callback );
	}
	public void AddListenerOnInactivate( Action callback )
	{
		if( callback==null || _OnInactivate.Contains(callback) )return;
		_OnInactivate.Add( callback );
	}

	#endregion


	#region RemoveListener
	
	public void RemoveListenerOnHoldDetected( Action callback )
	{
		if( callback==null || !_OnToggled.Contains(callback) )return;
		_OnToggled.Remove( callback );
	}
	public void RemoveListenerOnActivate( Action callback )
	{
		if( callback==null || !_OnActivate.Contains(callback) )return;
		_OnActivate.Remove( callback );
	}
	public void RemoveListenerOnInactivate( Action callback )
	{
		if( callback==null || !_OnInactivate.Contains(callback) )return;
		_OnInactivate.Remove( callback );
	}
	public void RemoveAllListeners()
	{
		_OnToggled.Clear();
		_OnActivate.Clear();
		_OnInactivate.Clear();
	}

	#endregion
}
