/*
 * Drives the header clock's Animator around a morning, noon and night cycle, with a transition
 * state between each steady state. Each state registers its actions with the shared StateMachine,
 * which Update ticks. Transition states play their clip and switch to the next steady state once
 * the Animator reports the clip finished. SetTimeZone jumps straight to a steady state, and
 * OnEnable does this from MainSystem's current zone. ChangeAnim starts the transition out of the
 * current zone or out of a given zone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIHeaderTime : UIMonoBehaviour {
	// Type
	//
	private enum State {
		Init,
		Morning,
		MorningToNoon,
		Noon,
		NoonToNight,
		Night,
		NightToMorning,
	}

	/// <summary>朝、昼、夜の状態を記憶させておく</summary>
	private MainSystem.TimeZone _TimeZonePreFrame;

	
	/// <summary>テキスト</summary>
	private Text _TimeText = null;

	/// <summary>アニメーター</summary>
	private Animator _Animator = null;

	// Function
	//
	private class StateMachine : StateMachine<State> {}
	private StateMachine _StateMachine = new StateMachine();

	//
	// MonoBehaviour Function
	//
	private void Awake() {
		// コンポーネント、参照取得
		{
			// Animator取得
			_Animator = GetComponent<Animator>();
		}
		// This must run in Awake: on first activation OnEnable follows Awake and calls
		// SetTimeZone, which needs every state already added.
		SetupState();
	}

	private void Update() {
		_StateMachine.UpdateState();
	}

	private void OnEnable()
	{
		// Without a MainSystem instance the clock stays in whatever state it already had.
		if(Singleton< MainSystem >.Ins == null)
			return;
		SetTimeZone(Singleton< MainSystem >.Ins.TimeZoneNow);
	}
	//
	// UIMonoBehaviour Function
	//
	public void Open() { gameObject.SetActive( true ); }
	public void Close() { gameObject.SetActive( false ); }






	/// <summary>アニメーションを変更する※次のアニメーションへ切り替える※</summary>
	public void ChangeAnim() {
		// Only steady states advance, so a call during a transition or while still in Init does
		// nothing, and repeated calls cannot skip a transition.
		switch( _StateMachine.CurrentState ) {
            case State.Morning:		_StateMachine.SetState( State.MorningToNoon, true, true );	break;
            case State.Noon:		_StateMachine.SetState( State.NoonToNight, true, true );	break;
            case State.Night:		_StateMachine.SetState( State.NightToMorning, true, true );	break;
            default:		break;
		}
	}


    /// <summary>
    /// The argument names the zone being left, not entered: Afternoon starts NoonToNight, which
    /// ends in Night.
    /// </summary>
    public void ChangeAnim(MainSystem.TimeZone nextTimeZone)
    {
        switch (nextTimeZone)
        {
            case MainSystem.TimeZone.Morning:      _StateMachine.SetState(State.MorningToNoon, true, true); break;
            case MainSystem.TimeZone.Afternoon:    _StateMachine.SetState(State.NoonToNight, true, true); break;
            case MainSystem.TimeZone.Night:        _StateMachine.SetState(State.NightToMorning, true, true); break;
            default: break;
        }
    }

    /// <summary>次に切り替えるタイムゾーンをセットする</summary>
    public void SetTimeZone(MainSystem.TimeZone timeZone) {
		// No transition clip is played here; an unlisted zone leaves the current state unchanged.
		switch( timeZone ) {
            case MainSystem.TimeZone.Morning:      _StateMachine.SetState( State.Morning, true, true );    break;
            case MainSystem.TimeZone.Afternoon:    _StateMachine.SetState( State.Noon, true, true );       break;
            case MainSystem.TimeZone.Night:        _StateMachine.SetState( State.Night, true, true );      break;
            default:		break;
		}
	}

	// State Function
	//
	private void SetupState() {
		_StateMachine.SetStateMachineName< UIHeaderTime >( this );
		SetupStateInit();
		SetupStateMorning();
		SetupStateMorningToNoon();
		SetupStateNoon();
		SetupStateNoonToNight();
		SetupStateNight();
		SetupStateNightToMorning();
	}

	//_State_Init
	//
	private void SetupStateInit() {
		const State state = State.Init;
		Action stateUpdate	= () => {
			// 処理無し
		};
		Action stateBegin	= () => {
			// 処理無し
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		// Init is registered with empty actions, so it is a valid state that ChangeAnim and the
		// Animator both ignore.
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	//_State_Morning
	//
	private void SetupStateMorning() {
		const State state = State.Morning;
		Action stateUpdate	= () => {
			// NOTE:ステート開始の瞬間だけであって欲しいが、とりあえず
			String anim = ToAnimName( state );
			_Animator.Play( anim );
		};
		Action stateBegin	= () => {
			// 処理無し
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	//_State_MorningToNoon
	//
	private void SetupStateMorningToNoon() {
		const State state = State.MorningToNoon;
		// The clip name is worked out once at setup and captured by both actions; NoonToNight and
		// NightToMorning follow the same pattern.
		String anim = ToAnimName( state );
		Action stateUpdate	= () => {
			_Animator.Play( anim );
		};
		Action stateBegin	= () => {
			// When IsEndAnimation reports this clip done, control passes to Noon; the other
			// transitions hand over to Night and Morning the same way.
			if( _Animator.IsEndAnimation( anim ) ) {
				_StateMachine.SetState( State.Noon );
			}
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	//_State_Noon
	//
	private void SetupStateNoon() {
		const State state = State.Noon;
		Action stateUpdate	= () => {
			// NOTE:ステート開始の瞬間だけであって欲しいが、とりあえず
			String anim = ToAnimName( state );
			_Animator.Play( anim );
		};
		Action stateBegin	= () => {
			// 処理無し
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	//_State_NoonToNight
	//
	private void SetupStateNoonToNight() {
		const State state = State.NoonToNight;
		String anim = ToAnimName( state );
		Action stateUpdate	= () => {
			_Animator.Play( anim );
		};
		Action stateBegin	= () => {
			if( _Animator.IsEndAnimation( anim ) ) {
				_StateMachine.SetState( State.Night );
			}
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	//_State_Night
	//
	private void SetupStateNight() {
		const State state = State.Night;
		Action stateUpdate	= () => {
			// NOTE:ステート開始の瞬間だけであって欲しいが、とりあえず
			String anim = ToAnimName( state );
			_Animator.Play( anim );
		};
		Action stateBegin	= () => {
			// 処理無し
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	//_State_NightToMorning
	//
	private void SetupStateNightToMorning() {
		const State state = State.NightToMorning;
		String anim = ToAnimName( state );
		Action stateUpdate	= () => {
			_Animator.Play( anim );
		};
		Action stateBegin	= () => {
			if( _Animator.IsEndAnimation( anim ) ) {
				_StateMachine.SetState( State.Morning );
			}
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}

	// Other
	//
	private String ToAnimName( State state ) {
		// These strings must match the Animator's state names exactly; Init has no clip, so asking
		// for it logs an error and returns an empty name.
		switch( state ) {
            case State.Morning:			return "Morning";
            case State.MorningToNoon:	return "Morning_Noon";
            case State.Noon:			return "Noon";
            case State.NoonToNight:		return "Noon_Night";
            case State.Night:			return "Night";
            case State.NightToMorning:	return "Night_Morning";
            default:		ErrorUI( "{0}のステートに対してアニメーションがありません", state ); return String.Empty;
		}

	}
}
