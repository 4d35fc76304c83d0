/*
 * Fades a full-screen RawImage overlay to or from black or white by changing its alpha. Callers
 * use the static setBlackIn, setBlackOut, setWhiteIn and setWhiteOut. Without isForced, each call
 * queues a Task, which Update starts only when no fade is running, so fades play one after
 * another; with isForced, the fade starts at once and the queue is dropped. The init methods
 * choose the overlay colour and record the start alpha, target alpha and duration. Update then
 * lerps the alpha over time and writes it to the image every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Fade manager.
/// @note 使い方
/// FadeManager.setxxxxIn( 秒数 ) でフェードイン
/// FadeManager.setxxxxOut( 秒数 ) でフェードアウト
/// </summary>
[ExecuteInEditMode]
public class FadeManager : Singleton<FadeManager> {

	/// <summary>
	/// Changing marks a running fade; IsFade and IsTaskComplete check only for that value.
	/// </summary>
	public enum State {
		ON		= 0,
		OFF,
		Changing,
	}

	public enum Type {
		None	= 0,
		BlackIn,
		BlackOut,
		WhiteIn,
		WhiteOut,
	}

	/// <summary>
	/// Seconds of a black fade whose caller gives none, as long as SceneMan's scene-change fade.
	/// </summary>
	const float					DefaultFadeTime		= 0.5f;

	[SerializeField]
	int							defaultlayer		= 100;
	[SerializeField]
	List<Task>					TaskList			= new List<Task>();
	[System.Serializable]
	struct Task {
		public Type		fadetype;
		public float	fadetime;	//フェード時間
	}

	public State				FadeState			= State.OFF;
	public Type					FadeType			= Type.None;
	[SerializeField]
	RawImage					_RawImage;

	/// <summary>
	/// _FadeAlpha is the current overlay alpha in 0..1, and the init methods use it as the start of
	/// the next fade, so a new fade continues from wherever the last one stopped.
	/// </summary>
	float						_FadeAlpha;		//現在のフェードアルファ値
	float						_StartAlpha;
	float						_EndAlpha;			//目標のフェードアルファ値
	float						_FadeTimer;			//フェード経過時間
	float						_FadeTimerMax;		//フェード時間最大値

	//テスト用
	[ButtonAttribute( "fadetest", "setBlackIn", 0 )]
	public int					_dummy0;
	[ButtonAttribute( "fadetest", "setBlackOut", 1 )]
	public int					_dummy1;
	[ButtonAttribute( "fadetest", "setWhiteIn", 2 )]
	public int					_dummy2;
	[ButtonAttribute( "fadetest", "setWhiteOut", 3 )]
	public int					_dummy3;
	public float				testtime;
	public bool					TestForced			= false;
	//テスト用ここまで

	/// <summary>
	/// フェード中か否か
	/// </summary>
	public static bool IsFade {
		get {
			if( Ins == null ) {
				return false;
			}
			return Ins.FadeState == State.Changing;
		}
	}

	/// <summary>
	/// Set to true when a timed Out fade starts, and cleared only when a timed fade that is not an
	/// Out fade finishes, so it stays true while the screen remains covered.
	/// </summary>
	public bool IsFadeActive { get; private set; }

	public RawImage MyRawImage {
		get {
			// If no RawImage was assigned in the Inspector, it is fetched from this GameObject on
			// first use.
			_RawImage = _RawImage ?? ( _RawImage = GetComponent<RawImage>() );
			return _RawImage;
		}
	}

	/// <summary>
	/// 全てのタスクが完了しているか
	/// </summary>
	/// <value><c>true</c> if is task complete; otherwise, <c>false</c>.</value>
	public bool IsTaskComplete {
		get {
			// True only when the queue is empty and nothing is Changing. A queued task is started
			// on the frame after the previous fade ends.
			return TaskList.Count == 0 && IsFade == false;
		}
	}

	public static void TaskClear() {
		Ins.TaskList.Clear();
	}

	public void Awake() {
		CheckInstance();
	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		if( IsFade ) {
			_FadeTimer += Time.deltaTime;
			// Example: with _StartAlpha 0, _EndAlpha 1 and _FadeTimerMax 2, alpha is 0.25 after
			// 0.5 s. Lerp clamps t, so a final frame that overshoots still lands exactly on
			// _EndAlpha.
			if( _FadeTimerMax > 0f ) {
				_FadeAlpha = Mathf.Lerp( _StartAlpha, _EndAlpha, _FadeTimer / _FadeTimerMax );
				FadeState = State.Changing;
			}
			else {
				_FadeAlpha = _EndAlpha;
				FadeState = ( IsFadeOut() ? State.ON : State.OFF );
			}
			if( _FadeTimer >= _FadeTimerMax ) {
				// IsFadeOut reads FadeType, so this check must run before FadeType is cleared
				// below.
				if( IsFadeOut() == false ) {
					Ins.IsFadeActive = false;
				}
				_FadeAlpha = _EndAlpha;
				FadeState = ( IsFadeOut() ? State.ON : State.OFF );
				FadeType = Type.None;
			}
		}
		else if( TaskList.Count > 0 ) {
			// Starts the next queued task; a task of Type.None is taken off the queue and does
			// nothing.
			var task = Deque.pop_front( TaskList );
			switch( task.fadetype ) {
			case	Type.None:
				break;
			case	Type.BlackIn:
				initBlackIn( task.fadetime );
				break;
			case	Type.BlackOut:
				initBlackOut( task.fadetime );
				break;
			case	Type.WhiteIn:
				initWhiteIn( task.fadetime );
				break;
			case	Type.WhiteOut:
				initWhiteOut( task.fadetime );
				break;
			default:
				break;
			}
		}
		// Alpha is written on every frame, including idle ones, so the overlay keeps the last
		// computed value.
		var col = MyRawImage.color;
		col.a = _FadeAlpha;
		MyRawImage.color = col;
	}

	bool IsFadeOut() {
		if( FadeType == Type.BlackOut ) {
			return true;
		}
		if( FadeType == Type.WhiteOut ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// With isForced, the fade starts immediately and every queued task is discarded. Otherwise it
	/// is appended and runs after any running fade and the tasks already queued.
	/// </summary>
	public static void setBlackIn( float sec = DefaultFadeTime, bool isForced = false ) {
		if( isForced ) {
			Ins.initBlackIn( sec );
			Ins.TaskList.Clear();
		}
		else {
			var p = new Task();
			p.fadetype = Type.BlackIn;
			p.fadetime = sec;
			Deque.push_back( Ins.TaskList, p );
		}
	}

	public static void setBlackOut( float sec = DefaultFadeTime, bool isForced = false ) {
		if( isForced ) {
			Ins.initBlackOut( sec );
			Ins.TaskList.Clear();
		}
		else {
			var p = new Task();
			p.fadetype = Type.BlackOut;
			p.fadetime = sec;
			Deque.push_back( Ins.TaskList, p );
		}
	}

	public static void setWhiteIn( float sec, bool isForced = false ) {
		if( isForced ) {
			Ins.initWhiteIn( sec );
			Ins.TaskList.Clear();
		}
		else {
			var p = new Task();
			p.fadetype = Type.WhiteIn;
			p.fadetime = sec;
			Deque.push_back( Ins.TaskList, p );
		}
	}

	public static void setWhiteOut( float sec, bool isForced = false ) {
		if( isForced ) {
			Ins.initWhiteOut( sec );
			Ins.TaskList.Clear();
		}
		else {
			var p = new Task();
			p.fadetype = Type.WhiteOut;
			p.fadetime = sec;
			Deque.push_back( Ins.TaskList, p );
		}
	}

	/// <summary>
	/// The colour from ColorMan is set first, and its alpha is then replaced by _FadeAlpha so the
	/// overlay keeps its current opacity. A duration of zero or less clears the overlay at once
	/// without entering Changing; otherwise alpha fades from its current value down to 0 over sec
	/// seconds.
	/// </summary>
	void initBlackIn( float sec ) {
		MyRawImage.color = ColorMan.GetColor( ColorDefine.Define.fadeblack );
		if( sec <= 0f ) {
			Ins.FadeType = Type.None;
			Ins.FadeState = State.OFF;
			Ins._FadeAlpha = 0f;
		}
		else {
			Ins.FadeType = Type.BlackIn;
			Ins.FadeState = State.Changing;
			Ins._FadeTimer = 0f;
			Ins._StartAlpha = Ins._FadeAlpha;
			Ins._EndAlpha = 0f;
			Ins._FadeTimerMax = sec;
		}
		Color col = MyRawImage.color;
		col.a = _FadeAlpha;
		MyRawImage.color = col;
	}

	/// <summary>
	/// Works like initBlackIn but targets alpha 1. A non-positive duration covers the screen at
	/// once with State.ON, and only a timed fade sets IsFadeActive.
	/// </summary>
	void initBlackOut( float sec ) {
		MyRawImage.color = ColorMan.GetColor( ColorDefine.Define.fadeblack );
		if( sec <= 0f ) {
			Ins.FadeType = Type.None;
			Ins.FadeState = State.ON;
			Ins._FadeAlpha = 1f;
		}
		else {
			Ins.FadeType = Type.BlackOut;
			Ins.FadeState = State.Changing;
			Ins._FadeTimer = 0f;
			Ins._StartAlpha = Ins._FadeAlpha;
			Ins._EndAlpha = 1f;
			Ins._FadeTimerMax = sec;
			Ins.IsFadeActive = true;
		}
		Color col = MyRawImage.color;
		col.a = _FadeAlpha;
		MyRawImage.color = col;
	}

	/// <summary>
	/// White counterpart of initBlackIn.
	/// </summary>
	void initWhiteIn( float sec ) {
		MyRawImage.color = ColorMan.GetColor( ColorDefine.Define.fadewhite );
		if( sec <= 0f ) {
			Ins.FadeType = Type.None;
			Ins.FadeState = State.OFF;
			Ins._FadeAlpha = 0f;
		}
		else {
			Ins.FadeType = Type.WhiteIn;
			Ins.FadeState = State.Changing;
			Ins._FadeTimer = 0f;
			Ins._StartAlpha = Ins._FadeAlpha;
			Ins._EndAlpha = 0f;
			Ins._FadeTimerMax = sec;
		}
		Color col = MyRawImage.color;
		col.a = _FadeAlpha;
		MyRawImage.color = col;
	}

	/// <summary>
	/// White counterpart of initBlackOut.
	/// </summary>
	void initWhiteOut( float sec ) {
		MyRawImage.color = ColorMan.GetColor( ColorDefine.Define.fadewhite );
		if( sec <= 0f ) {
			Ins.FadeType = Type.None;
			Ins.FadeState = State.ON;
			Ins._FadeAlpha = 1f;
		}
		else {
			Ins.FadeType = Type.WhiteOut;
			Ins.FadeState = State.Changing;
			Ins._FadeTimer = 0f;
			Ins._StartAlpha = Ins._FadeAlpha;
			Ins._EndAlpha = 1f;
			Ins._FadeTimerMax = sec;
			Ins.IsFadeActive = true;
		}
		Color col = MyRawImage.color;
		col.a = _FadeAlpha;
		MyRawImage.color = col;
	}

	/// <summary>
	/// Indices 0 to 3 match the ButtonAttribute fields above and use testtime and TestForced; any
	/// other value does nothing.
	/// </summary>
	public void fadetest( int n ) {
		switch( n ) {
		case	0:
			setBlackIn( testtime, TestForced );
			break;
		case	1:
			setBlackOut( testtime, TestForced );
			break;
		case	2:
			setWhiteIn( testtime, TestForced );
			break;
		case	3:
			setWhiteOut( testtime, TestForced );
			break;
		default:
			break;
		}
	}
}
