/*
 * Tracks a horizontal pointer drag over this UI element with a three-state machine: pointer-down
 * enters Touching, which samples the mouse x every frame, and pointer-up returns to Normal, which
 * does nothing. Callers poll IsTouch, DragDistance and Velocity, and the values stay as they were
 * after release until the next touch.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwipeEvent : UIMonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private enum State
	{
		Init,	// 初期化.
		Normal,	// 未指示.
		Touching, // 指示中.
	}
	// スワイプ制御用ステートマシンクラス.
	private class StateMachine : StateMachine<State> { }
	private StateMachine _StateMachine = new StateMachine();

	/// <summary>
	/// Start and current positions are stored as fractions of screen width, so 0 is the left edge
	/// and 1 the right.
	/// </summary>
	private float _TouchStartPosX;
	private float _TouchingPosX;
	private float _Velocity;
	private bool _IsDrag;
	private float _DragTime;

	// タッチしているかどうか.
	public bool IsTouch
	{
		get{ return _StateMachine.CurrentState == State.Touching; }
	}
	// スワイプ距離.
	public float DragDistance
	{
		// Positive means a rightward drag; for example, on a 1000-pixel-wide screen, touching at
		// 200 and moving to 500 gives 0.5 - 0.2 = 0.3.
		get{ return _TouchingPosX - _TouchStartPosX; }
	}
	// スワイプ速度.
	public float Velocity
	{
		get{ return _Velocity; }
	}

	private void Awake()
	{
		SetupState();
	}
	private void Update()
	{
		_StateMachine.UpdateState();

		if( _IsDrag )
		{
			_DragTime += Time.deltaTime;
		}
	}
	// タッチ開始.
	public void OnPointerDown(PointerEventData eventData)
	{
		_StateMachine.SetState(State.Touching, true, true);
	}

	// タッチ終了.
	public void OnPointerUp(PointerEventData eventData)
	{
		_StateMachine.SetState(State.Normal, true, true);
	}

	/// <summary>
	/// ステート設定
	/// </summary>
	private void SetupState()
	{
		_StateMachine.SetStateMachineName<SwipeEvent>(this);
		SetupStateInit();
		SetupStateNormal();
		SetupStateTouching();
		_StateMachine.SetState( State.Normal, true, true );
	}

	private void SetupStateInit()
	{
		State state = State.Init;
		System.Action start = delegate()
		{
		};
		System.Action update = delegate()
		{
		};
		System.Action end = delegate()
		{

		};
		_StateMachine.Add( state, start, update, end );
	}
	private void SetupStateNormal()
	{
		State state = State.Normal;
		System.Action start = delegate()
		{
		};
		System.Action update = delegate()
		{
		};
		System.Action end = delegate()
		{

		};
		_StateMachine.Add( state, start, update, end );
	}
	private void SetupStateTouching()
	{
		// Lives in the closure across frames and touches and holds the raw pixel x from the
		// previous update.
		float tmpTouchingPosX = 0f;
		State state = State.Touching;
		System.Action start = delegate()
		{
			_TouchStartPosX = Input.mousePosition.x / Screen.width;
			_TouchingPosX = Input.mousePosition.x / Screen.width;
		};
		System.Action update = delegate()
		{
			_TouchingPosX = Input.mousePosition.x / Screen.width;
			// Unlike the positions, this is in pixels per frame and not normalized, so it changes
			// with frame rate and resolution.
			_Velocity = Input.mousePosition.x - tmpTouchingPosX;
			tmpTouchingPosX = Input.mousePosition.x;
		};
		System.Action end = delegate()
		{

		};
		_StateMachine.Add( state, start, update, end );
	}
}
