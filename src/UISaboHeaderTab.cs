/*
 * Builds a row of header tabs by cloning a template button under "LayoutGroup_Text", and slides a
 * cursor under the chosen tab. A StateMachine ticked in Update runs the cursor. SetupWaitTime
 * sizes the cursor to the selected tab's width, places it there and goes to Wait. Pressing a tab
 * runs its action, records that tab's x and enters Move, which eases the cursor there over
 * _AnimTime along _AnimCurve before returning to Wait. Init registers the states only once,
 * whether Awake or Open runs first. Open and ClearAndCreatePanel re-enter SetupWaitTime so the
 * cursor lines up again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISaboHeaderTab : UIMonoBehaviour {
	// Type
	private enum State {
		Init,
		SetupWaitTime,
		Wait,
		Move,
	}

	private class StateMachine : StateMachine< State > { }

    #region TabButtons

    // ボタン情報を持つ配列
    private List<GameObject> _ButtonList = new List<GameObject>();

    // ボタンの原型
    private GameObject _ButtonOrigin;

    #endregion

    #region Cursor

    // カーソルオブジェクト
    private GameObject _Cursor;

    // カーソルのアニメ時間
    [SerializeField]
    private float _AnimTime = 0.2f;
    private float prePos;
    private float nextPos;

    [SerializeField]
    AnimationCurve _AnimCurve;

    #endregion

    private Transform _Transform;

    // Variable
    private StateMachine _StateMachine = new StateMachine();

    /// <summary>
    /// Guards Init, so the states are added to the machine only once per component.
    /// </summary>
    private bool IsEndInit = false;

    #region MonoBehaviour Function
    private void Awake() {
		Init();
	}

	private void Update() {
		_StateMachine.UpdateState();
	}
	#endregion MonoBehaviour Function

	#region UIMonoBehaviour Function
	public void Open() {
		gameObject.SetActive( true );
		// The object is activated before Init and the state change, so Open also works on an
		// object whose Awake has not yet run.
		Init();
		_StateMachine.SetState( State.SetupWaitTime );
	}
	public void Close() { gameObject.SetActive( false ); }
	#endregion UIMonoBehaviour Function

	#region Other Function
	/// <summary>
	/// 中のボタンごと全て削除してリストも空にする
	/// </summary>
	public void Clear() {
        // Clones are destroyed and forgotten, and _FirstIndex returns to 0, so the next
        // SetupWaitTime measures the first new tab.
        _ButtonList.ForEach( ( GameObject obj ) => {
            Destroy( obj );
        } );
		_ButtonList.Clear();
        _FirstIndex = 0;
    }

	/// <summary>
	/// The template and its parent are looked up once and cached. Each call adds one tab at the
	/// end, and that tab's "IconNew" is shown only when isNew is true.
	/// </summary>
	public void CreateButton( String text, System.Action pushAction = null, Boolean isNew = false ) {
		if( _ButtonOrigin == null ) {
            _ButtonOrigin = GetDeepChildObject( "LayoutGroup_Text/Null_Btn", false );
		}
        if( _Transform == null ) {
            _Transform = GetDeepChildComponent<Transform>( "LayoutGroup_Text" );
        }
        var obj = _ButtonOrigin.CreateChild( _Transform );
        obj.SetActive( true );
        SetLine( obj );
        if ( isNew == true ) {
            obj.GetDeepChildObject( "IconNew" ).SetActive( true );
        }
        _ButtonList.Add( obj );
        var btn = obj.AddComponent<UIToggle>();
        btn.SetText( text, "Text" );
        // A tab made without pushAction gets no action, so pressing it never moves the cursor.
        if( pushAction == null ) { return; }
        var action = new System.Action( () => {
            pushAction();
            // The target x is read when the tab is pressed, so it follows the tab's current layout
            // position.
            nextPos = btn.transform.localPosition.x;
            _StateMachine.SetState( State.Move );
        } );
        btn.SetupAction( action );
	}

    // 最初に選択されているやつ
    private int _FirstIndex = 0;
	/// <summary>
	/// This only records and highlights the tab; the cursor moves to it the next time SetupWaitTime
	/// runs. An index outside the list throws.
	/// </summary>
	public void SelectButton( int index = 0 ) {
        _FirstIndex = index;
        _ButtonList[ index ].GetComponent< Animator >().CrossFade( "Highlighted", 1f );
        _ButtonList[ index ].GetComponent< UIToggle >().SetOnOff( true );
    }

    /// <summary>
    /// Leaves exactly one tab, selected and without an action, and realigns the cursor under it.
    /// </summary>
    public void ClearAndCreatePanel( String text ) {
        Clear();
        CreateButton( text );
        SelectButton();

        _StateMachine.SetState( State.SetupWaitTime );
    }

    // ボタンのインデックス、新着フラグ
    public void UpdateNewIcon( int no, Boolean isNew ) {
        _ButtonList[ no ].GetDeepChildObject( "IconNew" ).SetActive( isNew );
    }
	#endregion Other Function

	#region State
	private void SetupState() {
		_StateMachine.SetStateMachineName< UISaboHeaderTab >( this );
		SetupStateInit();
		SetupStateSetupWaitTime();
		SetupStateWait();
		SetupStateMove();

		// Ending in SetupWaitTime lets Awake alone place the cursor.
		_StateMachine.SetState( State.SetupWaitTime );
	}
	#endregion State

	#region Init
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
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}
    #endregion Init

    #region SetupWaitTime
    /// <summary>
    /// <para>
    /// 上のタブアニメ基本2フレーム待機
    /// </para>
    /// </summary>
    private void SetupStateSetupWaitTime() {
		const State state = State.SetupWaitTime;
		// count is shared by both actions below: one action resets it on entry and the other
		// increments it.
		Int32 count = 0;
		Action stateUpdate	= () => {
			count = 0;
		};
		Action stateBegin	= () => {
			count += 1;
			// The action does its work only when count reaches exactly 2. With no tabs it returns
			// while still in this state, and because count then goes past 2, nothing happens until
			// the state is entered again.
			if (count == 2) {
				if(_Cursor == null) {
				_Cursor = GetDeepChildObject("Cursor", false);
				_Cursor.SetActive(true);
				}


                if ( _ButtonList.Count == 0 ) { return; }

                // The cursor takes the selected tab's width but keeps its own height.
                var width = _ButtonList[ _FirstIndex ].GetComponent< RectTransform >().rect.width;
                var height = _Cursor.GetComponent< RectTransform >().rect.height;
                var size = new Vector2( width, height );
                RectTransform rt = _Cursor.GetComponent< RectTransform >();
                SetSize( ref rt, size );

                SetCursorPosX( _ButtonList[ _FirstIndex ].transform.localPosition.x );

				_StateMachine.SetState( State.Wait );
			}
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}
    #endregion SetupWaitTime

    #region Wait
    private void SetupStateWait() {
		const State state = State.Wait;
		Action stateUpdate	= () => {
			// 処理無し
		};
		Action stateBegin	= () => {
			// 処理無し
		};
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}
    #endregion Wait

    #region Move
    private void SetupStateMove() {
		const State state = State.Move;
        // The timer is built at setup, so _AnimTime is read once, when Init runs; later changes to
        // it have no effect.
        GameTimer moveTimer = new GameTimer( _AnimTime );
		Action stateUpdate	= () => {
            moveTimer.ResetTime();
            // Each Move starts from wherever the cursor is now, so a press during an earlier slide
            // continues smoothly from mid-way.
            prePos = _Cursor.transform.localPosition.x;
        };
		Action stateBegin	= () => {
            moveTimer.Update( 1f );
            if ( moveTimer.IsTimeUp() == false ) {
                var rate = moveTimer.TimeRate;
                var easeRate = _AnimCurve.Evaluate( rate );
                // Example: with prePos 0, nextPos 200 and a curve value of 0.5, the cursor sits at
                // x 100.
                var x = prePos + ( nextPos - prePos ) * easeRate;
                SetCursorPosX( x );
            } else {
                // When time runs out, the cursor snaps exactly onto the target, whatever the
                // curve's last value was.
                SetCursorPosX( nextPos );
                _StateMachine.SetState( State.Wait );
            }
        };
		Action stateEnd		= () => {
			// 処理無し
		};
		_StateMachine.Add( state, stateUpdate, stateBegin, stateEnd );
	}
    #endregion Move
    private void Init() {
		if( IsEndInit == true)
			return;
		IsEndInit = true;
		
		SetupState();
	}
	
    private void SetCursorPosX( float x ) {
        Vector3 v3 = _Cursor.transform.localPosition;
        v3.x = x;
        _Cursor.transform.localPosition = v3;
    }
    /// <summary>
    /// The rect is resized around its pivot by moving both offsets. With width 100 going to 160 and
    /// pivot.x 0.5, offsetMin.x drops by 30 and offsetMax.x rises by 30.
    /// </summary>
    private void SetSize( ref RectTransform t, Vector2 newSize ) {
        var oldSize = t.rect.size;
        Vector2 deltaSize = newSize - oldSize;
        t.offsetMin -= new Vector2( deltaSize.x * t.pivot.x, deltaSize.y * t.pivot.y );
        t.offsetMax += new Vector2( deltaSize.x * ( 1f - t.pivot.x ), deltaSize.y * ( 1f - t.pivot.y ) );
    }

    /// <summary>
    /// The newest tab's "Line" is hidden and the previous last tab's is shown, so separators appear
    /// only between tabs and never after the last one.
    /// </summary>
    private void SetLine( GameObject obj ) {
        if( _ButtonList.Count == 0 ) {
            obj.GetDeepChildObject( "Line" ).SetActive( false );
        } else {
            int index = _ButtonList.Count - 1;
            _ButtonList[ index ].GetDeepChildObject( "Line" ).SetActive( true );
            obj.GetDeepChildObject( "Line" ).SetActive( false );
        }
    }
}
