/*
 * Drives a quest-clear stamp whose button unlocks and opens a still. SetUp fills in the clear text
 * and the button label according to whether the still is owned, and hooks the button to OnTap.
 * OnEnable re-reads the owned flag and restarts a small state machine at Wait, which Update then
 * steps every frame. Wait moves to Stay if the still is owned; otherwise it moves to Enter, which
 * plays the entry animation and goes on to Stay when it ends. OnTap unlocks the still, switches
 * the label, opens the still viewer and marks the still as owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageQuestClearStamp : MonoBehaviour
{


	//ステートのenum
	private enum State
	{
		Init,	//初期化
		Wait,	//何もしないで評価待ち
		Stay,	//アニメーションが待機している
		Enter,	//アニメーションを実行している
	}

	//ステートマシン用のクラス定義
	private class StateMachine : StateMachine<State> { }

	//ステートマシンクラスの実体化
	private StateMachine _StateMachine = new StateMachine();

	private string _QuestName;
	private string _StillID;
	/// <summary>
	/// Whether the still is already owned; it decides the button label, the animation path and the
	/// flag passed to OpenStill.
	/// </summary>
	private bool _IsHave;
	/// <summary>
	/// Stays false until the first OnEnable, so Update does nothing before the machine has been
	/// given a state.
	/// </summary>
	private bool _IsUpdateState = false;


	#region cache
	private Text _mainText;
	public Text mainText
	{
		get
		{
			// Each getter searches for its child only while the cached field is null, then reuses
			// the result.
			_mainText = _mainText ?? transform.FindChild("Text").GetComponent<Text>();
			return _mainText;
		}
	}
	private Button _button;
	public Button button
	{
		get
		{
			_button = _button ?? transform.FindChild("Button").GetComponent<Button>();
			return _button;
		}
	}
	private Text _buttonText;
	public Text buttonText
	{
		get
		{
			_buttonText = _buttonText ?? transform.FindChild("Button/Image00/Text").GetComponent<Text>();
			return _buttonText;
		}
	}
	private Animator _animator;
	private Animator animator
	{
		get
		{
			_animator = _animator ?? transform.FindChild("Button/Image01").GetComponent<Animator>();
			return _animator;
		}
	}
	#endregion


	void Awake()
	{
		SetupState();
	}

	// Update is called once per frame
	void Update()
	{
		if (_IsUpdateState)
		{
			_StateMachine.UpdateState();
		}
	}

	void OnEnable()
	{
		// _StillID is set only by SetUp, so the owned flag is refreshed only after a SetUp; the
		// machine restarts on every enable either way.
		if (_StillID.HasValue())
		{
			_IsHave = Singleton<StillMan>.Ins.StillFlags[_StillID];
		}
		_IsUpdateState = true;
		_StateMachine.SetState(State.Wait, isExecuteEndState: true, isExecuteStartState: true);
	}







	#region StateMachineSetup
	private void SetupState()
	{
		//ステートマシンクラスの登録
		_StateMachine.SetStateMachineName(this);

		//以下各ステートの登録
		SetupStateInit();
		SetupStateWait();
		SetupStateStay();
		SetupStateEnter();

	}
	#region 初期化
	//各ステートの登録
	private void SetupStateInit()
	{
		State state = State.Init;
		System.Action startState = () =>
		{
		};
		System.Action updateState = () =>
		{
		};
		System.Action endState = () =>
		{
		};
		_StateMachine.Add(state, startState, updateState, endState);
	}
	#endregion 初期化

	#region 評価待ち
	//各ステートの登録
	private void SetupStateWait()
	{
		State state = State.Wait;
		// isFirst makes Wait last one full update before it switches, so the chosen next state
		// applies a frame after entry.
		bool isFirst = false;
		State next = State.Init;//初期化しておく
		System.Action startState = () =>
		{
			isFirst = true;
			next = _IsHave ? State.Stay : State.Enter;
		};
		System.Action updateState = () =>
		{
			if (isFirst)
			{
				isFirst = false;
				return;
			}

			_StateMachine.SetState(next, isExecuteEndState: true, isExecuteStartState: true);
		};
		System.Action endState = () =>
		{
		};
		_StateMachine.Add(state, startState, updateState, endState);
	}
	#endregion 評価待ち

	#region 待機
	private void SetupStateStay()
	{
		State state = State.Stay;
		System.Action startState = () =>
		{
			animator.Play("messageSabotStay");
		};
		System.Action updateState = () =>
		{
		};
		System.Action endState = () =>
		{
		};
		_StateMachine.Add(state, startState, updateState, endState);
	}


	#endregion

	#region アニメーション
	private void SetupStateEnter()
	{
		State state = State.Enter;
		System.Action startState = () =>
		{
			animator.Play("messageSabotEnter");
		};
		System.Action updateState = () =>
		{
			// Stay is entered only after the Enter clip on layer 0 has finished.
			if (animator.IsEndAnimation("messageSabotEnter", 0))
			{
				_StateMachine.SetState(State.Stay, isExecuteEndState: true, isExecuteStartState: true);
			}
		};
		System.Action endState = () =>
		{
		};
		_StateMachine.Add(state, startState, updateState, endState);
	}
	#endregion アニメーション
	#endregion StateMachineSetup



	//結果表示を初期化する
	public void SetUp(MessageData input)
	{
		// If the object was inactive, activating it here runs Awake and OnEnable before the fields
		// below are assigned.
		gameObject.SetActive(true);

		this._QuestName = input.Text;
		this._StillID = input.ID;
		this._IsHave = Singleton<StillMan>.Ins.StillFlags[_StillID];		//取得済みか取得していないかを判断

		string rawText = localization.GetInstance().getKey("ctc_cs_MessageQuestClearStamp_clear");
		mainText.text = rawText.Formats(_QuestName);
		// The localized text marks line breaks with <br>, which a UI Text does not render, so each
		// one becomes a newline.
		mainText.text = mainText.text.Replace("<br>", "\n");        //タグ改行がない

		buttonText.text = _IsHave ?
							localization.GetInstance().getKey("ctc_cs_MessageQuestClearStamp_stillshow") :
							localization.GetInstance().getKey("ctc_cs_MessageQuestClearStamp_stillget");

		//ボタンの登録
		button.onClick.RemoveAllListeners();
		// The listeners are cleared just above, so repeated SetUp calls leave exactly one OnTap
		// listener.
		button.onClick.AddListener(OnTap);
	}


	//ボタンを押したとき
	private void OnTap()
	{
		// Taps are ignored while a still is already on screen.
		if (Singleton<StillController>.Ins.IsDispStill)
		{
			return;
		}

		// SE再生
		SoundMan.RequestSE(SoundDefine.SEList.UI_CLEARJINGLE);

		//クエストをクリアしたスチルを開放する
		Singleton<StillMan>.Ins.GetStill(_StillID);
		buttonText.text = localization.GetInstance().getKey("ctc_cs_MessageQuestClearStamp_stillshow");


		// TableDataListIdx maps the still ID to its index in TableDataList.
		StillMan.StillTableData stillData = Singleton<StillMan>.Ins.TableDataList[Singleton<StillMan>.Ins.TableDataListIdx[_StillID]];
		Debug.Log("" + StringExtensions.Orange("[MessageQuestClearStamp]") + "[OnTap]");
		// !_IsHave is true only on the first unlock; setting _IsHave afterwards makes later taps
		// open the still as already owned.
		Singleton<StillController>.Ins.OpenStill(stillData, !_IsHave);
		_IsHave = true;
	}


}
