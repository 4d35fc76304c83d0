/*
 * Runs one visit scene as a table-driven script. Rows of VisitMan.Ins.CommandList are run one by
 * one; each row starts motion, voice, text, fades, effects or branches, then holds the scene until
 * a per-row end check passes. The main state machine goes Init, Setup (build models, cache
 * components), ExecuteExcel (run a row on enter, poll its end check every frame) and Finish.
 * Branches jump by rewriting ProgressIndex and re-entering ExecuteExcel. Per-row behaviour lives
 * in the shared delegates _CheckCommand (polled in Update), _LateUpdateCommand (run in LateUpdate)
 * and _EventTap, all cleared before each row. After an episode's last visit, the second machine
 * FinFlow runs the trailer, bonus and purchase dialogs, then hands control back to Finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Purchase;
using Save;

/// <summary>
/// Awake destroys any second instance, so VisitController.Ins and the static TexBlend accessors
/// always reach the component that drives the scene.
/// </summary>
public class VisitController : Singleton<VisitController> {

	#region Member
	/// <summary>
	/// Concrete subclass of the generic machine so the field can be serialized; each state is
	/// registered with three actions, used here as enter, per-frame update and exit.
	/// </summary>
	[Serializable] private class StateMachine : StateMachine<State>{}
	/// <summary>
	/// None is the idle state reached after leaving for the main menu; Trailer hands every frame to
	/// the FinFlow machine through PhaseTrailer.
	/// </summary>
	private enum State
	{
		Init,
		Setup,
		ExecuteExcel,
		Finish,
		Trailer,
		None
	}

	/// <summary>
	/// Loaded once by CreateEyeFade and parented to the camera canvas; the instance is reused until
	/// an event image destroys it.
	/// </summary>
	private const string EyeFadePath = "Prefabs/Effects/EyeFade";
	/// <summary>
	/// A UIID beginning with this prefix is handled by ExecUICommand as a dialog ID rather than an
	/// effect prefab; joined with numbers it also builds dialog IDs such as dia_1501.
	/// </summary>
	private const string DialogPrefix = "dia_";
	/// <summary>
	/// GetExtEffectIndex looks for the last row whose UIID equals this value.
	/// </summary>
	private const string ExtendEffect = "TextEffVisitation02";
	private const string EventImagePath = "Prefabs/Images/BG/";  //イベントグラフィックパス
	private const string EffectPath = "Prefabs/Effects/";  //エフェクトパス
	/// <summary>
	/// An EffectType with this prefix and loop number -1 creates the effect named by the rest of
	/// the string; the END_ prefix with -1 destroys the current effect instead.
	/// </summary>
	private const string EffectINITprefix = "INIT_";  //INIT_
	private const string EffectENDprefix = "END_";  //END_


	// ダイレクトアプローチ 部位定数
	public const string DAC_Head = "DACollider001";
	/// <summary>
	/// Collider object names looked up in DACindex; each SetDirectApproachType method enables a
	/// subset and compares raycast hits with these strings, so they must equal the GameObject names
	/// exactly.
	/// </summary>
	public const string DAC_ForeHead = "DACollider002";
	public const string DAC_RightEye = "DACollider003";
	public const string DAC_LeftEye = "DACollider004";
	public const string DAC_Palm = "DACollider005";
	public const string DAC_Thumb = "DACollider006";
	public const string DAC_FlipHair = "DACollider007";
	public const string DAC_IndexFinger = "DACollider008";
	public const string DAC_LittleFinger = "DACollider009";
	public const string DAC_Body = "DACollider010";
	public const string DAC_FrontHair0 = "DACollider011";
	public const string DAC_FrontHair1 = "DACollider012";
	public const string DAC_SideHairR = "DACollider013";
	public const string DAC_SideHairL = "DACollider014";
	public const string DAC_CheekR = "DACollider015";
	public const string DAC_CheekL = "DACollider016";
	public const string DAC_Neck = "DACollider017";
	public const string DAC_Mouth = "DACollider018";
	public const string DAC_PalmL = "DACollider019";
	//
	public const string DAC_Sirius = "DACollider_Sirius";
	/// <summary>
	/// Colliders kept under the background model's DAColliders child rather than on the character.
	/// </summary>
	public const string DAC_Procyon = "DACollider_Procyon";
	public const string DAC_Orion = "DACollider_Orion";
  public const string DAC_Finder = "DACollider_Finder";
  public const string DAC_Letter = "DACollider_Letter";

	private StateMachine _StateMachine;
	/// <summary>
	/// GetRealTimeRhythmMotion multiplies the body animator's normalized time by the total frames
	/// and divides by the frame rate: 300 frames at 30 per second is a 10 second cycle.
	/// </summary>
	private const int RhythmMotionTotalFrame = 300;
	private const int RhythmMotionFrameRate = 30;

	private const SoundDefine.SEList TapSE = SoundDefine.SEList.SE_GLASS_CONCON;
	private const SoundDefine.SEList DASuccesSE = SoundDefine.SEList.UI_VISIT_COMP;
	/// <summary>
	/// In the press-and-release challenges (1400, 2100, 9101) a press held this long is committed
	/// with no extra delay; a shorter press waits TapEffectDelay after release before its result is
	/// applied.
	/// </summary>
	private const float HoldLimitTime = 2.0000f;
	[SerializeField, Header("【DA】タップ時のエフェクトが出るまでの時間")] private const float TapEffectDelay = 0.3f;

// 現在の面会ID
	private string CurrentMenkaiID = string.Empty;
	/// <summary>
	/// True when the visit table row is of Ending type; ModelSetUp then loads the alternate
	/// character prefab.
	/// </summary>
	private bool isEnding = false;

	/// <summary>
	/// Group ID of the rows currently running; a row with a different non-empty ID starts a new
	/// group, which resets motion skip and allows that row's voice.
	/// </summary>
	public string GroupID = null;
	/// <summary>
	/// Index into VisitMan.Ins.CommandList of the row being run; advanced by ExecuteEndCheck and
	/// overwritten by every jump.
	/// </summary>
	public int ProgressIndex = 0;
	/// <summary>
	/// End check for the current row, polled every frame by ExecuteEndCheck; true moves to the next
	/// row. Branch and challenge checks always return false and leave by jumping instead. The first
	/// code to set it during a row wins, because ExecEndCommand leaves a non-null value alone.
	/// </summary>
	private Func<bool> _CheckCommand = null;
	/// <summary>
	/// Per-row work run from LateUpdate; the challenge modes use it to raycast a queued tap or poll
	/// the raw mouse after the frame's Update work.
	/// </summary>
	private Action _LateUpdateCommand = null;
// モデル
	private GameObject BackGroundModel = null;
	private GameObject PlayerModel = null;
	private PlayerController _PlayerController = null;
	private LipController _LipController = null;
	private TextureBlendController _FacialTexBlend = null;
	private TextureBlendController _BodyTexBlend = null;
// テキストエリア
	private VisitationMessageController Message = null;
	private VisitationSubMessageController SubMessage = null;
	private VisitationEventController EventMessage = null;
// DA
	private GameObject DirectApproachUI = null;
// タップ処理
	private Action _EventTap = null;
	/// <summary>
	/// Set by a text tap at the end of the text or by a valid choice click; read by the tap and
	/// choice end checks and cleared at the start of every row.
	/// </summary>
	private bool _IsMessageTapped = false;
// モーションスキップ
	private bool _IsSkipMotion = false;
	/// <summary>
	/// True while any non-skippable motion queued by SetMotion has not finished; it blocks taps,
	/// skips and auto advance, and makes later skippable motions wait in the animation queue.
	/// </summary>
	private bool _IsProhibitMotionSkip = false;
// オプションのスキップ
	private bool _IsEnableTextSkip = false;
// FadeTime
	public float FadeSec = 2.0f;
// 待つコマンド
	private float _WaitTimer = 0.0f;
// DAの放置時間用タイマー
	private float _DirectApproachLeaveTimer = 0.0f;
// 直接アプローチ
	public enum DirectApproach
	{
		/// <summary>
		/// Select values index DA_BranchList, the consecutive branch rows after the challenge row;
		/// None (-1) means no result yet, and CheckInput acts only on a value from 0 to the list
		/// length minus one.
		/// </summary>
		None = -1,
		Select0 = 0,
		Select1,
		Select2,
		Select3,
		Select4,
		Max,
	};
	/// <summary>
	/// Result of the current challenge, written by its handlers or its idle timeout and consumed by
	/// CheckInput.
	/// </summary>
	private DirectApproach _DirectApproachType = DirectApproach.None;

// 分岐ID
	private List<string> DA_BranchList = new List<string>();
// 選択肢分岐
	private int _ChoiceIndex = -1;



// スキップ禁止モーション終了待ち用
	private List<PlayerController.MotionData> _NoSkipMotion = new List<PlayerController.MotionData>(); 
  private List<bool> _NoSkipNotionFlag = new List<bool>(); 
	/// <summary>
	/// Set when a locked motion is queued, so UpdateMotion keeps checking each frame until the
	/// queue is empty.
	/// </summary>
	private bool _IsUpdateMotion = false;

// 通過したコマンドの記録
	[Serializable]
	public struct PassData
	{
		/// <summary>
		/// Value-type pair of group ID and row index; equal pairs compare equal, which lets
		/// PassedID.Contains reject a row already counted.
		/// </summary>
		public string GroupID;
		public int ProgIdx;
	}
	/// <summary>
	/// Rows whose flags and accumulation were already applied during this visit, so loops and jumps
	/// that pass a row again do not count it twice.
	/// </summary>
	private List<PassData> PassedID = new List<PassData>();


// エフェクトオブジェクト
	public GameObject _EffectObjectCache = null;

// Fadeのtransform
	private Animator Eyefade = null;
	/// <summary>
	/// Overlay canvas for UI effects and event images; EFFECTCANVAS_CAM below is the camera canvas
	/// for eye fades and INIT_ effects.
	/// </summary>
	private Transform EFFECTCANVAS_OV = null;
	private Transform EFFECTCANVAS_CAM = null;

// タッチエフェクト
	private TouchUI _TouchUI;

// オート機能用
	private float _autoPlayCount = 0f;

// 成功した時だけカウントする用配列
	public List<int> DA_Number = new List<int>();

// ループ分岐用
	[Serializable]
	public class BranchData
	{
		/// <summary>
		/// One choice of a loop branch: the row index of its BranchTarget, whether it was already
		/// picked, and the group ID it jumps to.
		/// </summary>
		public int BranchIdx;
		public bool isPassed;
		public string JumpID;
	}
	/// <summary>
	/// Survives jumps while a loop is open, so passed choices stay disabled each time the loop row
	/// runs again; cleared on exit or when the break choice is picked.
	/// </summary>
	private List<BranchData> BranchLoopList = new List<BranchData>();

[Serializable]
	public enum BranchType
	{
		/// <summary>
		/// How ExecAutoBranch chooses among target rows; None falls back to a random pick with an
		/// error log.
		/// </summary>
		None,
		AccumData,
		PLFlag,
		Payment
	}

	// カメラ
	[Header("カメラのアニメーター")]
	public CameraAnimator _CameraAnimator;
	Camera _VisitCamera;

	// サウンド変数
	private bool _IsSoundEnd = false;

	/// <summary>
	/// True only for the first row of a new group, so a group's voice is requested once and not
	/// again on its later rows.
	/// </summary>
	private bool _IsVoiceSet = false;

	// トレーラー用変数
	private bool _IsEnterTrailer = false;

	// 累積情報のチェック用
	[Serializable]
	public struct AccumCache
	{
		/// <summary>
		/// Top value of each accumulated category at the last GetAccumInfo call; doubt and
		/// provoking are kept apart because an action condition passes when it equals either one.
		/// </summary>
		public MainSystem.Persona3Kan        Pers3KanTop;
		public MainSystem.PersonaAction      PersActionTopDoubt;
		public MainSystem.PersonaAction      PersActionTopProvoking;
		public MainSystem.Persona2Kou        Pers2KouTop;
		public MainSystem.PersonaJung        PersJungTop;
		public MainSystem.EndingPoint        EndingPointTop;

		/// <summary>
		/// Refreshes every cached top value from MainSystem; without a MainSystem instance it logs
		/// and keeps whatever was cached before.
		/// </summary>
		public void GetAccumInfo()
		{
			MainSystem mainSystem = MainSystem.Ins;
			if (mainSystem == null)
			{
				Debug.LogError("MainSystem Instance is NULL");
				return;
			}

			Pers3KanTop                          = mainSystem.IsTop3Kan();
			PersActionTopDoubt                   = mainSystem.IsTopActionDoubt();
			PersActionTopProvoking               = mainSystem.IsTopActionProvoking();
			Pers2KouTop                          = mainSystem.IsTop2Kou();
			PersJungTop                          = mainSystem.IsTopJung();
			EndingPointTop                       = mainSystem.IsTopEndingPoint();
		}
	};

	/// <summary>
	/// Refreshed by ChooseBranchTargetAccumData right before CheckAntoBranch reads it.
	/// </summary>
	private AccumCache _AccumDataForBranch;

	// 独白系フェード用変数
	private bool _IsTelephoneDialogOpen = false;

	/// <summary>
	/// Full-screen RawImage for the monologue fade; UpdateTextFade drives its alpha while
	/// _IsActiveFadeText is true.
	/// </summary>
	private RawImage _FadePanelForMonologue;
	private bool _IsActiveFadeText = false;
	private GameTimer _FadeTextTimer = new GameTimer(0, false);
	/// <summary>
	/// Direction of the monologue fade: true darkens from alpha 0 to 1 (ExecFadeText), false clears
	/// back to 0 (ClearFadeText).
	/// </summary>
	private bool _IsFadeOutText = false;

	// ジャイロ
	private bool isSupportGyro = false;

	// DA
	private bool IsDirectArroachEX = false;
	/// <summary>
	/// Every collider object from the character and from the background's DAColliders child, kept
	/// inactive except those a challenge enables.
	/// </summary>
	private List<GameObject> DA_Colliders;

	// コマンド実行時の通知
	public Action<VisitMan.VisitCommandData> OnExecuteExcelLine = (data) => {};
	#endregion

	/// <summary>
	/// Extra prop placed under the background only for the two visit IDs IsLatterUseVisit accepts.
	/// </summary>
	private GameObject LetterModel = null;
	private string LetterPrefabName = "rv000_16_k";
	private Vector3 LetterPosition = new Vector3(0f,0f,0.2605477f);
#region MonoBehaviour
	/// <summary>
	/// Both state machines are built here, before Start, so Start can switch straight to the
	/// trailer state when one is reserved.
	/// </summary>
	void Awake() {
		//---遷移チェック開始
		if ( this != VisitController.Ins ) {
			UnityEngine.Object.Destroy (this);	//自身を破棄
			return;
		} 
		//---遷移チェック終了

		//初期化開始
		SetupStateMachine();
		//初期化終了
		SetupFinFlow();
	}

	/// <summary>
	/// With a reserved trailer at launch, ContinueRunTrailer skips row execution entirely;
	/// otherwise the first Update moves Init on to Setup.
	/// </summary>
	void Start() {
		//InputManagerのクリア
		InputManager.Clear();
		InputManager.EventSingleTap = null;

		if ( IsRunTrailer() == true ) {
			ContinueRunTrailer();
			return;
		}
	}

	void OnDestroy() {
		InputManager.Clear();
	}

	/// <summary>
	/// The monologue fade is advanced after the state update and independently of whichever row is
	/// running.
	/// </summary>
	void Update ()
	{
		_StateMachine.UpdateState();
		UpdateTextFade();
	}

	/// <summary>
	/// Runs the current row's late work, used mainly by the challenges for raycasts and raw input
	/// polling.
	/// </summary>
	void LateUpdate ()
	{
		_LateUpdateCommand.Call();
	}

#endregion

	/// <summary>
	/// Builds an ID from character and episode only when none is set. Haruto gives 1 and any other
	/// character 2, so the other character with episode value 3 becomes menkai2_ID_0304; GetEpNo
	/// later reads the trailer number back from this string.
	/// </summary>
	public void SetCurrentMenkaiIdForNextNoticePlayIfNull(UIDef.Chara chara, UIDef.Episode episode)
	{
		if(CurrentMenkaiID != string.Empty)
			return;
		
		string charaNo = (chara == UIDef.Chara.Haruto)?"1":"2";
		int e = (int)episode;
		string MenkaiID = "menkai{0}_ID_0{1}04".Formats(charaNo, e);
		CurrentMenkaiID = MenkaiID;
	}

	/// <summary>
	/// Static shortcuts to the blend controllers of the active instance; they stay null until
	/// ComponentCache has run.
	/// </summary>
	public static TextureBlendController TexBlendFacial { get { return Singleton<VisitController>._Instance._FacialTexBlend; } }
	public static TextureBlendController   TexBlendBody { get { return Singleton<VisitController>._Instance._BodyTexBlend;   } }

#region StateMachine
	void SetupStateMachine()
	{
		_StateMachine = new StateMachine();
		_StateMachine.SetStateMachineName(this, string.Empty);
		
		SetupStateInit();
		SetupStateSetup();
		SetupStateExecuteExcel();
		SetupStateFinish();
		SetupStateTrailer();
		SetupStateNone();

		_StateMachine.SetState(State.Init);
	}

	/// <summary>
	/// Init only moves to Setup on its first update, which gives Start one chance to divert to
	/// Trailer before any setup runs.
	/// </summary>
	void SetupStateInit()
	{
		_StateMachine.Add( State.Init
						 , new Action(			 () =>{
						   						  }),
						   new Action(			 () =>{
						   						  	_StateMachine.SetState( State.Setup );
						   					  }),
						   new Action(			 () =>{
						   					  }));
	}

	/// <summary>
	/// VisitSetup runs on enter; the next update starts the first row.
	/// </summary>
	void SetupStateSetup()
	{
		_StateMachine.Add( State.Setup
						 , new Action(			 () =>{
													VisitSetup();
												  }),
						   new Action(			 () =>{
						   						  	_StateMachine.SetState(State.ExecuteExcel);
						   					  }),
						   new Action(			 () =>{
						   					  }));
	}

	/// <summary>
	/// Entering runs one row and each update polls its end check. Advancing and jumping both
	/// re-enter this state, and that re-entry is what runs the next row.
	/// </summary>
	void SetupStateExecuteExcel()
	{
		_StateMachine.Add( State.ExecuteExcel
						 , new Action(			 () =>{
						   						  	ExecuteExcelLine();
						   					  }),
						   new Action(			 () =>{
						   						  	ExecuteEndCheck();
						   					  }),
						   new Action(			 () =>{
						   					  }));
	}

	/// <summary>
	/// On enter this records the visit end, clears the backlog and, unless a gallery visit was
	/// force ended, offers a phone event tied to this visit; PhaseFinished waits every frame until
	/// that dialog closes.
	/// </summary>
	void SetupStateFinish()
	{
		_StateMachine.Add( State.Finish
						 , new Action(			 () =>{
						   						  	VisitTableMan.Ins.CheckVisitEndProc();
						   						  	BackLogManager.Ins.VisitLogReset();

						   						  	if(UIMan.IsForceEndGalleryVisit == false)
						   						  	{
							   						  	string telID = string.Empty;
							   						  	if(TelephoneTableMan.Ins.CheckSetVisit(CurrentMenkaiID,out telID))
							   						  	{
							   						  		OpenTelephoneDialog(telID);
							   						  	}
							   						}
						   					  }),
						   new Action(			 () =>{
						   						  	PhaseFinished();
						   					  }),
						   new Action(			 () =>{
						   					  }));
	}

	/// <summary>
	/// Setting _IsEnterTrailer makes IsRunTrailer false, so when FinFlow later sends the main
	/// machine back to Finish, PhaseFinished takes the leave path instead of entering the trailer
	/// again.
	/// </summary>
	void SetupStateTrailer()
	{
		_StateMachine.Add( State.Trailer
						 , new Action(			 () =>{
						   						  	CornerButton.Ins.ClearAction();
						   						  	_IsEnterTrailer = true;
						   					  }),
						   new Action(			 () =>{
						   						  	PhaseTrailer();
						   					  }),
						   new Action(			 () =>{
						   					  }));
	}

	void SetupStateNone()
	{
		_StateMachine.Add( State.None
						 , new Action(			 () =>{
						   					  }),
						   new Action(			 () =>{
						   					  }),
						   new Action(			 () =>{
						   					  }));
	}
#endregion

	/// <summary>
	/// Loads the scene as for a normal visit but goes straight to the trailer flow with
	/// isFromContinue true, which makes the trailer screen fade in from black rather than clear the
	/// monologue fade.
	/// </summary>
	void ContinueRunTrailer()
	{
		VisitSetup();
		TrailerInit( isFromContinue: true );
		_StateMachine.SetState( State.Trailer );
	}

	/// <summary>
	/// The setup order matters: models must exist before ComponentCache searches them, the fade
	/// panel and colliders use the cached references, and motions load only after the
	/// PlayerController is found.
	/// </summary>
	void VisitSetup() {
		SoundMan.RequestSE(SoundDefine.SEList.SE_ALLSTOP);
		SoundMan.RequestStopBGM();
// シーン履歴登録
		MainSystem.Ins.AddSceneHistory("Visit");

		// オプションボタン アクション再登録
		CornerButton.Ins.SetAction( onClickOption : null
								  , onClickPause  : VisitationPauseControll.Ins.Pause
								  , onClickAuto   : null
								  , onClickHistory: null
								  );

// ここから独自処理
		CurrentMenkaiID = VisitTableMan.Ins.NowRequestID;
		Debug.Log("面会[" + CurrentMenkaiID + "]を開始");

		// モデル（背景・キャラクター）を設置
		ModelSetUp();
		// モデルのコンポーネントを取得しキャッシュ化する
		ComponentCache();
		// フェードパネルの初期化
		SetupFadePanel();
		// ダイレクトアプローチオブジェクトの初期化
		InitDAColliders();
		// プレイヤーモーションの初期化
		SetUpMotion();
		// リップシンク初期化
		InitLipSync();

		// GroupIDの初期化
		if( VisitMan.Ins.CommandList.Count > 0 )
			GroupID = VisitMan.Ins.CommandList[0].ID;

		// コマンドカウンタリセット
		ProgressIndex = 0;

		// ジャイロの設定
		isSupportGyro = UnityEngine.SystemInfo.supportsGyroscope;
		// When no gyroscope is present, the tilt challenges fall back to tap-only results instead
		// of reading the attitude.
		if( isSupportGyro )
		{
			Input.gyro.enabled = true;
			Debug.Log("ジャイロ有効化");
		}

		// バックログをリセット
		_IsEnterTrailer = false;
		BackLogManager.Ins.VisitLogReset();
	}

	void InitLipSync()
	{
		_PlayerController.InitLipMotion();
	}

	void SetUpMotion()
	{
		InitAnimationALL();
	}

	/// <summary>
	/// Every lookup is relative to this object's parent or the player model, so renaming a listed
	/// child makes FindChild return null and the chained GetComponent call throw.
	/// </summary>
	void ComponentCache()
	{
		_PlayerController     = PlayerModel.GetComponent<PlayerController>();
		_LipController        = PlayerModel.GetComponent<LipController>();
		_FacialTexBlend       = PlayerModel.GetComponent<Transform>().FindChild("FacialTexBlend").GetComponent<TextureBlendController>();
		_BodyTexBlend         = PlayerModel.GetComponent<Transform>().FindChild("BodyTexBlend").GetComponent<TextureBlendController>();

		DirectApproachUI      = transform.parent.FindChild("VisitTextArea/DirectApproachIcon").gameObject;
		_VisitCamera          = transform.parent.FindChild("VisitationCamera").GetComponent<Camera>();
		_CameraAnimator       = _VisitCamera.GetComponent<CameraAnimator>();
		Message               = transform.parent.FindChild("VisitTextArea").GetComponent<VisitationMessageController>();
		SubMessage            = transform.parent.FindChild("VisitTextArea").GetComponent<VisitationSubMessageController>();
		EventMessage          = transform.parent.FindChild("EventMessage").GetComponent<VisitationEventController>();
		_TouchUI              = FindObjectOfType<TouchUI>();
		EFFECTCANVAS_OV       = transform.parent.FindChild("EFFECT_Overlay");
		EFFECTCANVAS_CAM      = transform.parent.FindChild("EFFECT_Camera");

		_FadePanelForMonologue = transform.parent.FindChild("VisitTextArea/FadePanelForMonologue").GetComponent<RawImage>();
	}

	/// <summary>
	/// Starts the monologue panel transparent and disabled; ExecFadeText and ClearFadeText check
	/// alpha 1 and 0 to decide whether to run.
	/// </summary>
	void SetupFadePanel()
	{
		Color color = ColorMan.GetColor(ColorDefine.Define.fadeblack);
		color.a = 0f;
		_FadePanelForMonologue.color = color;
		_FadePanelForMonologue.enabled = false;
	}

	/// <summary>
	/// The character prefab name is V_hm0, then 1 for an ending visit or 0 otherwise, then
	/// CharacterNoNow plus one; character 0 in a normal visit loads V_hm001. The background comes
	/// from the table's ModelID, or r000 when that is empty.
	/// </summary>
	void ModelSetUp() {
	// ロードパス
		const string path = "Prefabs/Visit/";
		int no = MainSystem.Ins.CharacterNoNow;
		no += 1;

		VisitTableMan.VisitTableData VisitData = VisitTableMan.Ins.GetTableData( VisitTableMan.Ins.NowRequestID );

		// modelデータ生成
		isEnding = (VisitData.Type == VisitTableMan.Type.Ending );

		string playerprefabname = "V_hm0";
		playerprefabname += (isEnding ? "1" : "0");
		playerprefabname += no;
		Debug.Log("CharaPrefab => ["+ playerprefabname +"]");
		PlayerModel = Instantiate(AB.AssetBundleManager.LoadAsset(path + playerprefabname)) as GameObject;
		PlayerModel.name = playerprefabname;
		PlayerModel.GetComponent<Transform>().SetParent(this.GetComponent<Transform>().parent,false);


		// 背景データのパスを作る
		string bgname = VisitData.ModelID;
		if( bgname.HasValue() == false )
			bgname = "r000";
		Debug.Log("BGPrefab => ["+ path + bgname +"]");
		BackGroundModel = Instantiate(AB.AssetBundleManager.LoadAsset(path + bgname)) as GameObject;
		BackGroundModel.name = bgname;
		BackGroundModel.GetComponent<Transform>().SetParent(this.GetComponent<Transform>().parent,false);

		if( IsLatterUseVisit(VisitTableMan.Ins.NowRequestID) )
			SetupLetterModel(path);	
	}

	bool IsLatterUseVisit(string VisitID)
	{
		if( VisitID == "menkai1_ID_2015" || VisitID == "menkai2_ID_2015" )
			return true;
		else
			return false;
	}

	/// <summary>
	/// Parents the letter to the background with a fixed local offset, so it must run after the
	/// background model exists.
	/// </summary>
	void SetupLetterModel(string basepath)
	{
		LetterModel = Instantiate(AB.AssetBundleManager.LoadAsset(basepath + LetterPrefabName)) as GameObject;
		LetterModel.name = LetterPrefabName;
		LetterModel.GetComponent<Transform>().SetParent(BackGroundModel.transform,false);
		LetterModel.transform.localPosition = LetterPosition;
	}

	/// <summary>
	/// 面会の最初に全コマンド分のモーションをロードします
	/// </summary>
	private void InitAnimationALL() {
		// Preloads motions for every row, since jumps can reach any row of the table.
		InitAnimation(VisitMan.Ins.CommandList.Count - 1);
	}

	/// <summary>
	/// ExecExtEffect前にモーションをTextEffVisitation02まででロードします
	/// </summary>
	private void InitAnimationWithoutExt() {
		// Preloads motions only for rows up to and including the index GetExtEffectIndex returns.
		int endIdx = GetExtEffectIndex();
		InitAnimation(endIdx);
	}

	/// <summary>
	/// Collects unique motion names for rows 0 through endIndex and hands them to the animation
	/// group in one call. Each body motion adds its own name and a variant ending _h for character
	/// 0 or _h1 otherwise; each face motion adds its name. Every lip set, l00 included, expands to
	/// five names: l00 gives hm001_l001 through hm001_l005. An endIndex of -1 loads only the lip
	/// names and the extra motion below.
	/// </summary>
	private void InitAnimation(int endIndex) {
		List<string> aniList = new List<string>();

		List<string> lipset = new List<string>() {
			"l00", //リップシンク休止用モーション
                };

		for (int i = 0; i <= endIndex; i++) {
			VisitMan.VisitCommandData data = VisitMan.Ins.CommandList[i];

			// ボディ
			if (data.BodyMotID.HasValue() == true) {
				aniList.AddUnique(data.BodyMotID);
				aniList.AddUnique(data.BodyMotID + ((MainSystem.Ins.CharacterNoNow == 0) ? "_h" : "_h1"));
			}
			// 顔
			if (data.FaceMotID.HasValue() == true) {
				aniList.AddUnique(data.FaceMotID);
			}
			// リップシンクセット
			if (data.LipMotSetID.HasValue() == true) {
				lipset.AddUnique(data.LipMotSetID);
			}
		}

		// Aoi always gets this extra motion, whatever the rows contain.
		if (UIMan.CurrentChara == UIDef.Chara.Aoi)
		{
			aniList.AddUnique("hm001_km0000_h");
		}

		for (int i = 0; i < lipset.Count; i++) {
			for (int j = 1; j <= 5; j++) {
				string motionstring = "hm001_" + lipset[i] + j;
				aniList.Add(motionstring);
			}
		}

		_PlayerController.AnimGroup.SetAnimation(aniList.ToArray());
	}

	/// <summary>
	/// TextEffVisitation02が指定されていたらそのインデックスを、指定がなければ最後尾のインデックスをリターンする
	/// </summary>
	private int GetExtEffectIndex() {
		// Scans from the end, so with matches at rows 10 and 40 it returns 40; an empty table
		// returns -1.
		for (int i = VisitMan.Ins.CommandList.Count - 1; i >= 0; i--) {
			if (!VisitMan.Ins.CommandList[i].UIID.HasValue())
				continue;
			if (VisitMan.Ins.CommandList[i].UIID != ExtendEffect)
				continue;
			return i;
		}
		return VisitMan.Ins.CommandList.Count - 1;
	}

	public void ReinitAnimationFromSHOP()
	{
	}

	/// <summary>
	/// Runs the row at ProgressIndex. Motion, main command and end check are set first; a junction,
	/// the End command or a dialog UI row stops there. Otherwise parts, eyes, sound, voice, lip
	/// sync, text, camera, texture blends, event image, effect and special term follow in that
	/// order, and the row is recorded for accumulation last.
	/// </summary>
	void ExecuteExcelLine() 
	{
		InitExecuteExcel();

		// コマンド数が0でなければ
		int count = VisitMan.Ins.CommandList.Count;
		if (count <= 0)
			return;

		// コマンドデータ取得
		VisitMan.VisitCommandData data = VisitMan.Ins.CommandList[ ProgressIndex ];
		// Listeners see each row before any of its columns take effect; the default handler is an
		// empty lambda, so the call needs no null check.
		OnExecuteExcelLine(data);


		// Both flags are per row: ProcessChangedGroupID may set _IsVoiceSet, and the SE and BGM
		// callbacks below set _IsSoundEnd for sound-based end checks.
		_IsVoiceSet = false;
		_IsSoundEnd = false;
		bool isfinished = false;
		bool isCommandReturn = false;

		ProcessChangedGroupID(data, ref _IsVoiceSet);

		// ジャンクション分岐に進むとき
		if (data.Command == VisitMan.EventCommand.JumpJunction) {
			ExecJumpJunction(data);
			return;
		}

		SetMotion(data);
		// The main command may already set _CheckCommand; ExecEndCommand runs after it and only
		// supplies an end check when none was set.
		ExecMainCommand(data, _IsSoundEnd, ref isfinished, ref isCommandReturn);
		ExecEndCommand(data);

		// The End command has already switched to Finish and a dialog row has set its own check,
		// so neither runs the presentation columns below.
		if (isfinished || isCommandReturn)
			return;

		// パーツ
		if (data.PartsID.HasValue())
			SetPartsChange(data);

		// 目のアニメーション
		if (data.FaceEyeAnimeNum.HasValue())
			_PlayerController.SetEyeAnimation(data.FaceEyeAnimeNum);

		// サウンド
		if (data.SEID != -1) {
			// Either callback marks the row's sound as done; when a row sets both SE and BGM,
			// whichever finishes first ends a sound-based row.
			SoundMan.RequestSE(data.SEID, () => {
				_IsSoundEnd = true;
			});
		}
		if (data.BGMID != -1) {
			SoundMan.RequestBGM(data.BGMID, () => {
				_IsSoundEnd = true;
			});
		}
		// Voice is requested only on the first row of a new group; VoiceIDs must hold at least one
		// element whenever _IsVoiceSet is true, since its first entry is read.
		if (_IsVoiceSet && data.VoiceIDs[0].HasValue())
			SoundMan.RequestVoice(data.VoiceIDs);

		SetLipSync(data);
		SetText(data);

		// カメラ
		if (data.CameraName.HasValue() && _CameraAnimator != null)
			_CameraAnimator.AddTask(data.CameraName);

		// テクスチャブレンド
		if (data.BodyTexBaseID.Length > 0 && data.BodyTexSecondID.Length > 0)
			_BodyTexBlend.Request(data.BodyTexBaseID, data.BodyTexSecondID, data.BodyTexBlendTiming, data.FaceMotID, data.BodyMotID);
		if (data.FaceTexBaseID.Length > 0 && data.FaceTexSecondID.Length > 0)
			_FacialTexBlend.Request(data.FaceTexBaseID, data.FaceTexSecondID, data.FaceTexBlendTiming, data.FaceMotID, data.BodyMotID);

		// The rim setting is applied on every row, so a row without IsOnRimOutline turns the rim
		// off even when it requests no blend.
		_FacialTexBlend.DisableRim = !data.IsOnRimOutline;
		_BodyTexBlend.DisableRim = !data.IsOnRimOutline;

		// Called on every row: a row with no event image removes the current one, so an image must
		// be named on each row that keeps it.
		SetEventImage(data.EventImageID);

		if (data.EffectType.HasValue())
			SetEffect(data.EffectType, data.EffectLoopNum);

		// Special terms run last, after text and motion were set for this row.
		ExecSpecialBranchSPTerm(data.BranchSPTerm);

		// ProgressIndex is read here, after any jump made earlier in this method.
		AddStoredInfomation(ProgressIndex);
	}

	// コマンド終了チェック
	void ExecuteEndCheck()
	{
		// Refreshes the locked-motion state first, so a row waiting for the lock to clear sees it
		// on the same frame. When the check passes the next row runs, or Finish follows the last
		// one: with 50 rows, passing on row 49 goes to Finish.
		UpdateMotion();

		if (!_CheckCommand.Call())
			return;

		ProgressIndex++;
		if (ProgressIndex < VisitMan.Ins.CommandList.Count)
			_StateMachine.SetState(State.ExecuteExcel);
		else
			_StateMachine.SetState(State.Finish);
	}

	/// <summary>
	/// An empty ID continues the current group; only a non-empty ID different from GroupID starts a
	/// new one.
	/// </summary>
	void ProcessChangedGroupID(VisitMan.VisitCommandData data, ref bool voiceSet)
	{
		if (data.ID.HasValue() && GroupID != data.ID)
		{
			GroupID = data.ID;
			_IsSkipMotion = false;
			voiceSet = true;
		}
	}

	/// <summary>
	/// Jumps to the first row whose group ID equals TargetJunctionID; when no row matches, no jump
	/// is made.
	/// </summary>
	void ExecJumpJunction(VisitMan.VisitCommandData data)
	{
		var junction = VisitMan.Ins.CommandList.Where(
			d => d.ID == data.TargetJunctionID
			);

		int jumpID = VisitMan.Ins.CommandList.IndexOf(junction.FirstOrDefault());
		if (jumpID < 0) return;
		// 再初期化
		ResetCommand(jumpID);
	}

	/// <summary>
	/// Three paths: a non-skippable motion plays at once and joins the locked queue; a skippable
	/// one arriving while the lock is held waits behind it; otherwise it replaces the current
	/// motion. Looping data is logged as an error when locked, because the lock clears only when
	/// OnMotionEnd reports that motion finished.
	/// </summary>
	void SetMotion(VisitMan.VisitCommandData data)
	{
		if (!data.BodyMotID.HasValue() && !data.FaceMotID.HasValue()) return;

		var motionData = new PlayerController.MotionData(data.BodyMotID, data.FaceMotID, data.MotSkipInterp);

		if (!data.IsCanMotSkip) {

		    if (motionData.IsLoopMotionData()) {
		        Debug.LogError("モーションスキップ禁止でエラー Idx " + ProgressIndex + " GID" + data.ID + " " + data.BodyMotID + " " + data.FaceMotID);
		    }
			Debug.Log("スキップ禁止モーション追加　Idx " + ProgressIndex + " GID" + data.ID + " " + data.BodyMotID + " " + data.FaceMotID);

			_PlayerController.RequestAnimation(motionData);
			AddCheckedMotion(motionData);
			_IsProhibitMotionSkip = true;
			return;
		}

		if (_IsProhibitMotionSkip) {
			Debug.Log("スキップ禁止モーション中（タスク追加）　Idx " + ProgressIndex + " GID" + data.ID + " " + data.BodyMotID + " " + data.FaceMotID);
			_PlayerController.QueueAnimation(motionData);
			return;
		}

		_PlayerController.RequestAnimation(motionData);
	}

	void AddCheckedMotion(PlayerController.MotionData motionData)
	{
		_NoSkipMotion.Add(motionData);
		_IsUpdateMotion = true;
	}

	/// <summary>
	/// Releases the lock once OnMotionEnd has removed every queued entry; until then the tap, skip
	/// and auto advance paths stay blocked.
	/// </summary>
	void UpdateMotion()
	{
		if (!_IsUpdateMotion)
			return;

		if (_NoSkipMotion.isEmpty())
		{
			Debug.Log("スキップ禁止モーション:完了");
			_NoSkipMotion.Clear();
			_NoSkipNotionFlag.Clear();
			_IsProhibitMotionSkip = false;
			_IsUpdateMotion = false;
		}
	}

	/// <summary>
	/// Receives each finished motion and removes the front queue entry only when it matches, so
	/// locked motions must finish in the order they were queued.
	/// </summary>
	public void OnMotionEnd(PlayerController.MotionData data)
	{
		Debug.Log("モーション終了 " + data.ToString());
		if (_NoSkipMotion.isEmpty())
			return;

		if (_NoSkipMotion.front().IsEqualData(data))
			_NoSkipMotion.pop_front();
	}

	/// <summary>
	/// Each case only starts its effect; waiting is left to the row's end check, except branches,
	/// dialogs and waits, which install their own _CheckCommand. BranchLoop passes 0 (leave once
	/// every choice was taken) and BranchLoop2 passes 2 (leave after any two).
	/// </summary>
	void ExecMainCommand(VisitMan.VisitCommandData data, bool soundEnd, ref bool isfinished, ref bool isCommandReturn)
	{
		// メインコマンド
		switch( data.Command )
		{
		// 分岐
		case VisitMan.EventCommand.BranchAuto:
			ExecAutoBranch(data);
			return;
		case VisitMan.EventCommand.BranchSelect:
			ExecSelectBranch(false);
			return;
		case VisitMan.EventCommand.BranchLoop:
			ExecLoopBranch(0);
			return;
		case VisitMan.EventCommand.BranchLoop2:
			ExecLoopBranch(2);
			return;
		case VisitMan.EventCommand.BranchFixed:
			ExecSelectBranch(true);
			return;
		// UI表示
		case VisitMan.EventCommand.UI:
			ExecUICommand(data, ref isCommandReturn);
			return;

		// フェード系
		case VisitMan.EventCommand.FadeInB:
			ExecFadeNormal(data.GenericTime, FadeManager.setBlackIn);
			return;
		case VisitMan.EventCommand.FadeOutB:
			ExecFadeNormal(data.GenericTime, FadeManager.setBlackOut);
			return;
		case VisitMan.EventCommand.FadeOutBText:
			ExecFadeText(data.GenericTime);
			return;
		case VisitMan.EventCommand.FadeInW:
			ExecFadeNormal(data.GenericTime, FadeManager.setWhiteIn);
			return;
		case VisitMan.EventCommand.FadeOutW:
			ExecFadeNormal(data.GenericTime, FadeManager.setWhiteOut);
			return;
		case VisitMan.EventCommand.FadeInEye:
			ExecEyeFadeIn();
			return;
		case VisitMan.EventCommand.FadeOutEye:
			ExecEyeFadeOut();
			return;

		// 待つ系
		case VisitMan.EventCommand.Wait:
			ExecWait(data);
			return;

		// イベントボタン
		case VisitMan.EventCommand.Event:
			ExecEventCommand(data);
			return;

		// 終了コマンド
		case VisitMan.EventCommand.End:
			ExecVisitEnd(ref isfinished);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// A BranchDirectID turns the row into a touch challenge; otherwise a target is chosen at once
	/// from the rows that follow, the jump is made, and the chosen row's flags and accumulation are
	/// recorded.
	/// </summary>
	void ExecAutoBranch(VisitMan.VisitCommandData data)
	{
		if( data.BranchDirectID.HasValue() == true ) {
			// ダイレクトアプローチモードへ
			ExecDireactApproach(data);
			return;
		}

		// 選択肢を作るためのリスト
		List<KeyValuePair<int, VisitMan.VisitCommandData>> choices = new List<KeyValuePair<int, VisitMan.VisitCommandData>>();
		CollectBranchTarget(ref choices);

		BranchType         type = GetBranchType(choices);
		KeyValuePair<int, VisitMan.VisitCommandData> result     = ChooseBranchTarget(choices, type);

		// コマンドリストを反映
		ResetCommandFromGroupID(result.Value.TargetBranchID);

		// 累積、プレイヤーフラグにも反映
		AddStoredInfomation( result.Key );
	}

	/// <summary>
	/// Result slots line up with the consecutive BranchTarget rows: Select0 jumps to the first,
	/// Select1 to the second, and so on. DA_Number holds 1 for rows marked Success, which
	/// CheckInput uses to pick the feedback.
	/// </summary>
	void ExecDireactApproach(VisitMan.VisitCommandData data)
	{
		DA_BranchList = new List<string>();
		DA_Number = new List<int>();

		// 直後の分岐先を集める
		for (int i = ProgressIndex + 1; i < VisitMan.Ins.CommandList.Count; i++)
		{
			if (VisitMan.Ins.CommandList[i].Command != VisitMan.EventCommand.BranchTarget)
				break;

			DA_BranchList.Add(VisitMan.Ins.CommandList[i].TargetBranchID);
			if (VisitMan.Ins.CommandList[i].DASuccessUIType == VisitMan.DASuccessUIType.Success)
				DA_Number.Add(1);
			else
				DA_Number.Add(0);
		}

		// This challenge drives the existing effect object, which an earlier INIT_ effect row must
		// have created, by setting its Frosted02 trigger before input opens.
		if (data.BranchDirectID == "8300")
		{
			EffectObject.GetComponentInChildren<Animator>().SetTrigger("Frosted02");
		}

		StartDirectApproach(data.BranchDirectID);
	}

	/// <summary>
	/// Free choices are shuffled, fixed ones are shown in reverse row order. The texts are built
	/// from Next in its final order, so _ChoiceIndex from OnClickChoice indexes Next directly. The
	/// check returns false even after a pick, because the jump has already moved execution to the
	/// target group.
	/// </summary>
	void ExecSelectBranch(bool isFixed)
	{
		Debug.Log("選択肢");
		List<KeyValuePair<int, VisitMan.VisitCommandData>> Next = new List<KeyValuePair<int, VisitMan.VisitCommandData>>();

		// 分岐の行先を集める
		CollectBranchTarget(ref Next);

		// シャッフルか固定か
		if (isFixed)
			Next.Reverse();
		else
			Next.Shuffle();

		string[] str = Next.Select(
			d => TextReplace.ReplaceStr(d.Value.Text)
			).ToArray();

		// 選択肢を入れて
		_ChoiceIndex  = -1;
		Message.SetChoiceText(str);

		// コマンド終了条件を記録
		_CheckCommand = new Func<bool>(() => {
			if(_IsMessageTapped)
			{
				// 累積、プレイヤーフラグにも反映
				AddStoredInfomation( Next[_ChoiceIndex].Key );

				// コマンドリストを反映
				ResetCommandFromGroupID(Next[_ChoiceIndex].Value.TargetBranchID);
			}

			return false;
		});
	}

	/// <summary>
	/// The choice list is built only while it is empty, so later passes through the loop row keep
	/// the passed marks. With three choices and BranchLoop2, the first two passes show choices and
	/// the third leaves through the next BranchLoopEnd row without showing any.
	/// </summary>
	void ExecLoopBranch(int num = 0)
	{
		if (BranchLoopList.isEmpty())
		{
			Debug.Log("周回分岐開始");
			for (int i = ProgressIndex + 1; i < VisitMan.Ins.CommandList.Count; i++)
			{
				VisitMan.VisitCommandData target = VisitMan.Ins.CommandList[i];
				if (target.Command != VisitMan.EventCommand.BranchTarget)
					break;

				BranchData branch = new BranchData();
				branch.BranchIdx = i;
				branch.isPassed = false;
				branch.JumpID = target.TargetBranchID;
				BranchLoopList.Add(branch);
			}
		}

		bool isExit = IsLoopExit(num);
		if (isExit)
		{
			Debug.Log("周回分岐終了");
			LoopBranchExit();
		}
		else
		{
			Debug.Log("周回分岐選択肢作成");
			CreateLoopBranchChoices();
		}
	}

	/// <summary>
	/// dia_ IDs open a dialog and stop the rest of the row. Any other UIID is loaded from the
	/// effects path onto the overlay canvas and kept in _EffectObjectCache, which DispEnd rows wait
	/// on until that object is destroyed.
	/// </summary>
	void ExecUICommand(VisitMan.VisitCommandData data, ref bool isCommandReturn)
	{
		if (!data.UIID.HasValue())
			return;

		if (data.UIID.StartsWith(DialogPrefix))
		{
			ExecGenericDialog(data.UIID);
			isCommandReturn = true;
			return;
		}
		if (EFFECTCANVAS_OV == null)
			return;

		_EffectObjectCache = Instantiate(AB.AssetBundleManager.LoadAsset(EffectPath + data.UIID)) as GameObject;
		if (_EffectObjectCache == null) return;
		_EffectObjectCache.transform.SetParent( EFFECTCANVAS_OV, false);
	}

	/// <summary>
	/// -1 in GenericTime means an empty cell and falls back to FadeSec, so with FadeSec at 2.0 the
	/// fade takes two seconds.
	/// </summary>
	void ExecFadeNormal(float time, Action<float, bool> fadeMethod)
	{
		if (time == -1f)
		{
			fadeMethod(FadeSec, false);
			return;
		}
		fadeMethod(time, false);
	}

	/// <summary>
	/// The eye fade object is created once and reused; after CreateEventImage destroys it, Unity's
	/// null comparison makes CreateEyeFade build a new one.
	/// </summary>
	void ExecEyeFadeIn()
	{
		CreateEyeFade();
		setCanvasDist();
		Eyefade.Play(AnimState_EyeFade.Base_Layer_Open);
	}

	void ExecEyeFadeOut()
	{
		CreateEyeFade();
		setCanvasDist();
		Eyefade.Play(AnimState_EyeFade.Base_Layer_Close);
	}

	/// <summary>
	/// An empty time ends the row on the next check; otherwise the timer drops by frame time, so
	/// 1.5 seconds at 60 frames per second ends after about 90 checks.
	/// </summary>
	void ExecWait(VisitMan.VisitCommandData data)
	{
		if (data.GenericTime == -1f)
		{
			Debug.LogWarning("待機コマンド：待機秒数が入力されていません。");
			_CheckCommand = new Func<bool>(() => {
				return true;
			});
			return;
		}

		_WaitTimer = data.GenericTime;
		_CheckCommand = new Func<bool>(() => {
			_WaitTimer -= Time.deltaTime;
			if (_WaitTimer <= 0f)
				return true;
			return false;
		});
	}

	/// <summary>
	/// Swaps the normal text window for the event message; a Tap end term on this row is handled by
	/// SetEndCommandTapOnEvent.
	/// </summary>
	void ExecEventCommand(VisitMan.VisitCommandData data)
	{
		_IsEnableTextSkip = true;
		Message.ReqViewOff(0.5f);
		SubMessage.ReqViewOff();
		EventMessage.SetText(data.Text);
	}

	/// <summary>
	/// Setting isfinished makes ExecuteExcelLine return before the row's presentation columns run.
	/// </summary>
	void ExecVisitEnd(ref bool isfinished)
	{
		_StateMachine.SetState(State.Finish);
		isfinished = true;
	}

	// 直後の分岐先を集める
	void CollectBranchTarget(ref List<KeyValuePair<int, VisitMan.VisitCommandData>> list)
	{
		// Collects only the unbroken run of BranchTarget rows directly after the current row,
		// keyed by absolute row index; the first other command ends the run, and a row with no
		// targets yields an empty list.
		list.Clear();
		for (int i = ProgressIndex + 1; i < VisitMan.Ins.CommandList.Count; i++)
		{
			if (VisitMan.Ins.CommandList[i].Command != VisitMan.EventCommand.BranchTarget)
				return;

			KeyValuePair<int, VisitMan.VisitCommandData> pair = new KeyValuePair<int, VisitMan.VisitCommandData>(i, VisitMan.Ins.CommandList[i]);
			list.Add(pair);
		}
	}

	/// <summary>
	/// The first row that has any branch term decides the type for the whole set: an
	/// extension-charge input outranks a player flag, which outranks accumulation. Rows without
	/// terms are skipped; if none has one, None is returned.
	/// </summary>
	public BranchType GetBranchType(List<KeyValuePair<int, VisitMan.VisitCommandData>> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			VisitMan.VisitCommandData data = list[i].Value;
			if (!data.IsExistBranchTerm())
				continue;

			if (data.BranchIsExtendChargeInput)
				return BranchType.Payment;

			if (data.BranchPlayerFlagID.HasValue())
				return BranchType.PLFlag;

			return BranchType.AccumData;
		}
		return BranchType.None;
	}

	/// <summary>
	/// Any type other than the three handled ones logs an error and picks one of the targets at
	/// random.
	/// </summary>
	KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTarget(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList, BranchType branchType)
	{
		if (branchType == BranchType.AccumData)
			return ChooseBranchTargetAccumData(branchTargetList);
		if (branchType == BranchType.PLFlag)
			return ChooseBranchTargetPLFlag(branchTargetList);
		if (branchType == BranchType.Payment)
			return ChooseBranchTargetPayment(branchTargetList);

		Debug.LogError("分岐エラー：{0} 分岐の種類の判定に失敗。分岐先をランダムで選びます。".Formats(GroupID));
		return branchTargetList.Random();
	}

	/// <summary>
	/// Returns the first row with a term that CheckAntoBranch accepts. Rows without terms are
	/// defaults and the last such row is used when nothing matches: for rows [term A, empty, term
	/// B] with neither term met, the empty row wins. With no empty row the first row is used.
	/// </summary>
	KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTargetAccumData(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList)
	{
		_AccumDataForBranch.GetAccumInfo();

		int defaultIndex = 0;
		for (int i = 0; i < branchTargetList.Count; i++)
		{
			if (!branchTargetList[i].Value.IsExistBranchTerm())
			{
				defaultIndex = i;
				continue;
			}
			if (!CheckAntoBranch(branchTargetList[i].Value))
				continue;

			return branchTargetList[i];
		}

		Debug.LogError("分岐エラー：{0} 蓄積情報の分岐に失敗。空欄もしくは先頭を選びます。".Formats(GroupID));
		return branchTargetList[defaultIndex];
	}

	/// <summary>
	/// Same default rule as the accumulation branch, with the row's player flag being on as the
	/// only test; without a PlayerMan instance the first row is returned.
	/// </summary>
	KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTargetPLFlag(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList)
	{
		int defaultIndex = 0;
		if (PlayerMan.Ins == null)
		{
			Debug.LogError("PlayerMan Instance is NULL");
			return branchTargetList[defaultIndex];
		}

		for (int i = 0; i < branchTargetList.Count; i++)
		{
			if (!branchTargetList[i].Value.IsExistBranchTerm())
			{
				defaultIndex = i;
				continue;
			}
			if (!PlayerMan.Ins.PlayerFlags[branchTargetList[i].Value.BranchPlayerFlagID])
				continue;

			return branchTargetList[i];
		}

		Debug.Log("分岐エラー：{0} プレイヤーフラグの分岐に失敗。空欄もしくは先頭を選びます。".Formats(GroupID));
		return branchTargetList[defaultIndex];
	}

	/// <summary>
	/// Compares only the first row's BranchIsExtendCharge with whether this visit's extension was
	/// bought; on a mismatch the second row is taken, so a payment branch needs at least two target
	/// rows.
	/// </summary>
	KeyValuePair<int, VisitMan.VisitCommandData> ChooseBranchTargetPayment(List<KeyValuePair<int, VisitMan.VisitCommandData>> branchTargetList)
	{
		bool isBought = ShopItemMan.Ins.IsBuyFromEtcID(CurrentMenkaiID);
		if (branchTargetList[0].Value.BranchIsExtendCharge == isBought)
			return branchTargetList[0];
		return branchTargetList[1];
	}

	/// <summary>
	/// Every condition set on the row must hold, and None means the row ignores that category. The
	/// action condition passes when it equals either the doubt top or the provoking top.
	/// </summary>
	bool CheckAntoBranch(VisitMan.VisitCommandData data)
	{
		if (data.Branch3Kan != MainSystem.Persona3Kan.None && data.Branch3Kan != _AccumDataForBranch.Pers3KanTop)
			return false;
		if (data.BranchAction != MainSystem.PersonaAction.None
			&& data.BranchAction != _AccumDataForBranch.PersActionTopDoubt
			&& data.BranchAction != _AccumDataForBranch.PersActionTopProvoking)
			return false;
		if (data.Branch2Kou != MainSystem.Persona2Kou.None && data.Branch2Kou != _AccumDataForBranch.Pers2KouTop)
			return false;
		if (data.BranchJung != MainSystem.PersonaJung.None && data.BranchJung != _AccumDataForBranch.PersJungTop)
			return false;
		if (data.BranchEndingPoint != MainSystem.EndingPoint.None && data.BranchEndingPoint != _AccumDataForBranch.EndingPointTop)
			return false;
		return true;
	}

	/// <summary>
	/// Shows every loop choice with passed ones disabled. A pick jumps to that choice's group,
	/// marks it passed and records its row. BreakID is the loop row's own target ID; picking the
	/// choice that jumps there clears the list, so the loop starts fresh next time.
	/// </summary>
	void CreateLoopBranchChoices()
	{
		string BreakID = VisitMan.Ins.CommandList[ProgressIndex].TargetBranchID;

		string[] str = BranchLoopList.Select(
			d => TextReplace.ReplaceStr(VisitMan.Ins.CommandList[d.BranchIdx].Text)
			).ToArray();
		bool[] enables = BranchLoopList.Select(
			d => !d.isPassed
			).ToArray();

		_ChoiceIndex = -1;
		Message.SetChoiceText(str, enables);

		_CheckCommand = new Func<bool>(() => {
			if (_IsMessageTapped)
			{
				Debug.Log("_ChoiceIndex " + _ChoiceIndex);
				ResetCommandFromGroupID(BranchLoopList[_ChoiceIndex].JumpID);
				BranchLoopList[_ChoiceIndex].isPassed = true;
				AddStoredInfomation(BranchLoopList[_ChoiceIndex].BranchIdx);

				// 抜ける選択肢ならループ終了
				if (BreakID.HasValue() && BreakID == BranchLoopList[_ChoiceIndex].JumpID)
					BranchLoopList.Clear();
			}
			return false;
		});
	}

	/// <summary>
	/// Searches forward for the first BranchLoopEnd row, records it and jumps to its target; the
	/// list is cleared whether or not such a row is found.
	/// </summary>
	void LoopBranchExit()
	{
		for (int i = ProgressIndex + 1; i < VisitMan.Ins.CommandList.Count; i++)
		{
			VisitMan.VisitCommandData data = VisitMan.Ins.CommandList[i];
			if (data.Command != VisitMan.EventCommand.BranchLoopEnd)
				continue;

			AddStoredInfomation(i);
			ResetCommandFromGroupID(data.TargetBranchID);
			break;
		}
		BranchLoopList.Clear();
	}

	/// <summary>
	/// num 0 leaves when no choice is left unpassed; any other num leaves once at least that many
	/// choices were passed.
	/// </summary>
	bool IsLoopExit(int num)
	{
		if (num == 0)
			return !BranchLoopList.Exists(data => !data.isPassed);

		return BranchLoopList.Count(data => data.isPassed) >= num;
	}

	void CreateEyeFade()
	{
		if (Eyefade != null)
			return;

		GameObject obj = Instantiate(AB.AssetBundleManager.LoadAsset(EyeFadePath)) as GameObject;
		obj.GetComponent<Transform>().SetParent(EFFECTCANVAS_CAM, false);
		Eyefade = obj.GetComponent<Animator>();
	}

	void setCanvasDist()
	{
		Canvas canvas = EFFECTCANVAS_CAM.gameObject.GetComponent<Canvas>();
		if (MainSystem.Ins.CharacterNoNow == 1)
		{
			canvas.planeDistance = 0.3f;
			return;
		}
		canvas.planeDistance = 0.3f;
	}

	/// <summary>
	/// Maps the row's end term to a check; a term not listed here ends the row on the next frame.
	/// </summary>
	void ExecEndCommand(VisitMan.VisitCommandData data)
	{
		// 既に終了条件が設定されていれば何もしない
		if (_CheckCommand != null)
			return;

		if (data.EndTermCommand == VisitMan.CommandEndTerm.MotionEnd ) { 
			// モーション終了時に終わる
			SetEndCommandMotionEnd(data);
			return;
		}
		if (data.EndTermCommand == VisitMan.CommandEndTerm.Tap ) {
			SetEndCommandTap(data);
			return;
		}
		if (data.EndTermCommand == VisitMan.CommandEndTerm.DispEnd ) { 
			// ディスプレイ終了時に終わる
			SetEndCommandDispEnd();
			return;
		}
		if (data.EndTermCommand == VisitMan.CommandEndTerm.FadeEnd) {
			// フェード終了時に終わる
			SetEndCommandFadeEnd(data);
			return;
		}
		if (data.EndTermCommand == VisitMan.CommandEndTerm.SoundStart) {
			// サウンド終了時に終わる
			SetEndCommandSoundEnd();
			return;
		}
		if (data.EndTermCommand == VisitMan.CommandEndTerm.NoSkipMotionEnd) {
			SetEndCommandNoSkipMotionEnd();
			return;
		}

		// どれでもないなら
		_CheckCommand = new Func<bool>(() => {
			return true;
		});
	}

	/// <summary>
	/// Ends when the current motion ends or a tap has skipped it, and never while a locked motion
	/// plays. Taps go to EventMotionSkipTap. In auto mode the wait grows only while IsAutoPlayOK
	/// holds; once it passes the configured wait (a fixed 2 seconds when CharacterNoNow is 1) a
	/// skip is performed as if tapped.
	/// </summary>
	void SetEndCommandMotionEnd(VisitMan.VisitCommandData data)
	{
		_IsSkipMotion = false;
		_EventTap = EventMotionSkipTap;
		VisitMan.VisitCommandData currentData = data;
		_CheckCommand = new Func<bool>(() => {
			if(_IsProhibitMotionSkip == true)
				return false;

			if( Message.IsTextEnd() == true && _IsProhibitMotionSkip == false )
			{
				Message.IsEnableArrow = true;
			}

			if( _PlayerController.IsMotionEnd == true )
				_PlayerController.IsNoSkipMotion = true;

			// オート送り
			if( MainSystem.Ins.Option.IsAutoPlay == true
		         && IsAutoPlayOK(currentData) == true)
			{
				_autoPlayCount += Time.deltaTime;
				float autoT = (float)MainSystem.Ins.ConfigAutoPlayWaitTime;
				if(MainSystem.Ins.CharacterNoNow == 1)
				{
					autoT = 2f;
				}
				if (_autoPlayCount > autoT)
				{
					_autoPlayCount = 0f;
					EventMotionSkipTap();
				}
			}

			return (_PlayerController.IsMotionEnd || _IsSkipMotion);
		});
	}

	/// <summary>
	/// Event and EventStill rows get their own tap handling. Other rows end when a text tap lands
	/// after the text is fully shown; in auto mode that tap is performed after the configured wait
	/// once text and voice are done.
	/// </summary>
	void SetEndCommandTap(VisitMan.VisitCommandData data)
	{
		if(data.Command == VisitMan.EventCommand.Event)
		{
			SetEndCommandTapOnEvent();
			return;
		}
		if(data.Command == VisitMan.EventCommand.EventStill)
		{
			SetEndCommandTapOnEventStill();
			return;
		}

		// 通常時
		_EventTap += EventTextTap;

		VisitMan.VisitCommandData currentData = data;
		_CheckCommand = new Func<bool>(() => {
			if( MainSystem.Ins.Option.IsAutoPlay == true )
			{
				Message.IsEnableArrow = true;

				if(IsAutoPlayOK(currentData) == true)
				{
					_autoPlayCount+= Time.deltaTime;
					float autoT = (float)MainSystem.Ins.ConfigAutoPlayWaitTime;
					if(MainSystem.Ins.CharacterNoNow == 1)
					{
						autoT = 2f;
					}
					if(_autoPlayCount > autoT)
					{
						_autoPlayCount = 0f;
						EventTextTap();
					}
				}
			}
			else
			{
				Message.IsEnableArrow = true;
    			// A skip left over from an earlier motion row ends this row as soon as its text
    			// finishes, hiding the window without waiting for a tap.
    			if (_IsSkipMotion) {
    				if (Message.IsTextEnd()) {
		    			_IsSkipMotion = false;
		    			Message.ReqViewOff(0.5f);
		    			return true;
		    		}
    			}
			}
			return _IsMessageTapped;
		});
	}

	/// <summary>
	/// Uses InputManager's single tap instead of the text window: a tap on unfinished event text
	/// completes it, and the next tap ends the row.
	/// </summary>
	void SetEndCommandTapOnEvent()
	{
		// クリックでひとまず停止させる
		InputManager.EventSingleTap = new InputManager._EventDelegate((Vector2 pos)=>{
			if( EventMessage.IsFinished() == true )
			{
				_IsMessageTapped = true;
				EventMessage.ReqViewOff();
			}
			else
			{
				EventMessage.ForceFinished();
			}
		});
		_CheckCommand = new Func<bool>(() => {
			return _IsMessageTapped;
		});
	}

	/// <summary>
	/// Reads the mouse directly, so a release anywhere on screen ends the row.
	/// </summary>
	void SetEndCommandTapOnEventStill()
	{
		_CheckCommand = new Func<bool>(() => {
			if(Input.GetMouseButtonUp(0) == true){
				return true;
			}
    		return false;
		});
	}

	/// <summary>
	/// Starts with an always-true check and narrows it by command; an eye fade row with no eye fade
	/// object, or any other command, keeps the always-true check.
	/// </summary>
	void SetEndCommandFadeEnd(VisitMan.VisitCommandData data)
	{
		_CheckCommand = new Func<bool>(() => {
			return true;
		});

		// 通常のフェード
		if (IsNormalFade(data.Command)) {
			_CheckCommand = new Func<bool>(() => {
				return !FadeManager.IsFade;
			});
			return;
		}
		if (data.Command == VisitMan.EventCommand.FadeOutBText){
			_CheckCommand = new Func<bool>(() =>{
				return !_IsActiveFadeText;
			});
			return;
		}
		// アイフェードインアウト用処理
		if( Eyefade == null )
			return;

		if (data.Command == VisitMan.EventCommand.FadeInEye){
			_CheckCommand = new Func<bool>(() =>{ return Eyefade.IsEndAnimation("Wait_Open", 0); });
			return;
		}
		if (data.Command == VisitMan.EventCommand.FadeOutEye){
			_CheckCommand = new Func<bool>(() =>{ return Eyefade.IsEndAnimation("Wait_Close", 0); });
			return;
		}
	}

	bool IsNormalFade(VisitMan.EventCommand command)
	{
		if (command == VisitMan.EventCommand.FadeInB) return true;
		if (command == VisitMan.EventCommand.FadeOutB) return true;
		if (command == VisitMan.EventCommand.FadeInW) return true;
		if (command == VisitMan.EventCommand.FadeOutW) return true;
		return false;
	}

	/// <summary>
	/// Relies on Unity's null comparison turning true once the UI effect object is destroyed; when
	/// this row created no object, the value left by an earlier row decides.
	/// </summary>
	void SetEndCommandDispEnd()
	{
		_CheckCommand = new Func<bool>(() => {
			return _EffectObjectCache == null;
		});
	}

	/// <summary>
	/// True once any SE or BGM requested by this row reports completion through its callback.
	/// </summary>
	void SetEndCommandSoundEnd()
	{
		_CheckCommand = new Func<bool>(() => {
			return _IsSoundEnd;
		});
	}

	/// <summary>
	/// Turns off every tap path and ends only when the locked-motion queue has drained.
	/// </summary>
	void SetEndCommandNoSkipMotionEnd()
	{
		InputManager.EventSingleTap = null;
		_EventTap = null;
		_CheckCommand = new Func<bool>(() =>{
			return !_IsProhibitMotionSkip;
		});
	}

	/// <summary>
	/// Auto advance needs the text fully shown and no voice playing; for rows whose motion cannot
	/// be skipped, the motion lock must also be released.
	/// </summary>
	bool IsAutoPlayOK(VisitMan.VisitCommandData data)
	{
		if( data.IsCanMotSkip == false ) { 
			if (_IsProhibitMotionSkip == false && Message.IsTextEnd() && !SoundMan.Ins.IsPlayVoice ) {
				return true;
			}
        	return false;
		}

		if (Message.IsTextEnd() && !SoundMan.Ins.IsPlayVoice ) {
			return true;
		}
		return false;
	}

	// テキスト送り処理
	void EventTextTap() {
		// Taps are ignored while a locked motion plays. At the end of the text a tap plays a
		// sound, marks the row tapped and hides the window over 0.5 seconds; mid-text it completes
		// the text when skipping is enabled.
		if(_IsProhibitMotionSkip == true)
			return;
		
		// タップしたらテキスト終了ならcheckCommand書き換えを行う
		if( Message.IsTextEnd() ) {
	        SoundMan.RequestSE(206, null);
			_IsMessageTapped = true;
			Message.ReqViewOff(0.5f);
		}
		// タップしたら テキスト途中なら ネクストアローを行う
		else if( _IsEnableTextSkip ) {
			Message.ReqNextArrow();
		}
	}

	// モーションスキップ処理
	void EventMotionSkipTap() {
		// タップしたらテキスト終了ならモーションスキップを行う
		if( Message.IsTextEnd() && !_IsProhibitMotionSkip){

			// A skip is honoured only after the text has fully appeared and no locked motion is
			// playing; earlier taps complete the text instead.
			Debug.Log("EventMotionSkipTap _IsSkipMotion " + _IsSkipMotion +" => true");
			_IsSkipMotion = true;
		}	
		// タップしたら テキスト途中なら ネクストアローを行う
		else if( _IsEnableTextSkip ) { 
			Message.ReqNextArrow();
		}	
	}

	//
	void SetLipSync(VisitMan.VisitCommandData data) {
		// Lip sync runs only for the two playable speaker names, in literal or localized form; any
		// other speaker turns it off, and an empty vowel column keeps the previous pattern.
		if (data.SpeakerName == "ハルト" || data.SpeakerName == "アオイ")
		{
			_LipController.LipEnable = true;
			if (data.LipMotVowel.HasValue())
				_LipController.LipSyncPattern = data.LipMotVowel;
			_LipController.LipSyncMotID = data.LipMotSetID;
		}
		else if(data.SpeakerName == localization.GetInstance().getKey("ctc_cs_textReplace_haruto3") || data.SpeakerName == localization.GetInstance().getKey("ctc_cs_textReplace_aoi3"))
		{
			_LipController.LipEnable = true;
			if (data.LipMotVowel.HasValue())
				_LipController.LipSyncPattern = data.LipMotVowel;
			_LipController.LipSyncMotID = data.LipMotSetID;
		}
		else {
			_LipController.LipEnable = false;	// リップシンクを無効にする
		}
	}

	// テキストセット
	void SetText(VisitMan.VisitCommandData data) {
		// Rows with IsTextDisp false leave the previous text on screen; showing new text also
		// hides the sub message.
		if( Message == null ) return;

		if( data.IsTextDisp == false )
			return;

		Message.SetText(data.SpeakerName,data.Text);
		SubMessage.ReqViewOff();
		_IsEnableTextSkip = true;
	}

	// パーツ
	void SetPartsChange(VisitMan.VisitCommandData data) {
		// None applies PartsID as a model setup; On and Off only toggle that part's visibility.
		CostumeChange costume = _PlayerController.Costume;
		if( data.PartsDispCommand == VisitMan.ModelDispCommand.None )
		{
			costume.ApplyModel(data.PartsID);
		}
		else if( data.PartsDispCommand == VisitMan.ModelDispCommand.On )
		{
			costume.PartsDispSwitch( data.PartsID, true);
		}
		else if( data.PartsDispCommand == VisitMan.ModelDispCommand.Off )
		{
			costume.PartsDispSwitch( data.PartsID, false);
		}
	}

	// 蓄積情報、累積情報の記録
	void AddStoredInfomation(int index) {
		// 面会ギャラリー再生中は追記しない
		if(VisitTableMan.Ins.IsPlayGallery == true)
		{
			// Gallery replays never change saved progress or flags.
			return;
		}

		// Each (group, row) pair is applied once per visit; then the row's player flag is set and
		// each named accumulation category gains exactly 1.
		VisitMan.VisitCommandData data = VisitMan.Ins.CommandList[index];

		PassData tmp = new PassData();
		tmp.GroupID = data.ID;
		tmp.ProgIdx = index;
		// 同じコマンドの場合は記録しない
		if( PassedID.Contains(tmp) ) return;

		// 通ったGroupIDを記録
		PassedID.Add(tmp);

		// 蓄積プレイヤーフラグ
		if( data.AccumuPlayerFlagID.HasValue() == true ) { 
			Debug.Log(data.AccumuPlayerFlagID);
			PlayerMan.Ins.OnPlayerFlag(data.AccumuPlayerFlagID ,true);
		}
		// 累積情報
		if( data.Accumu3Kan != MainSystem.Persona3Kan.None ) { 
			Debug.Log( Translate.TranslatePersona(data.Accumu3Kan) + " +1 ");
			MainSystem.Ins.AddAccum3Kan(data.Accumu3Kan, 1);
		}
		if( data.AccumuAction != MainSystem.PersonaAction.None ) { 
			Debug.Log( Translate.TranslatePersona(data.AccumuAction) + " +1 ");
			MainSystem.Ins.AddAccumAction(data.AccumuAction, 1);
		}
		if( data.AccumuEndingPoint != MainSystem.EndingPoint.None ) { 
			Debug.Log( Translate.TranslatePersona(data.AccumuEndingPoint) + " +1 ");
			MainSystem.Ins.AddEndingPoint(data.AccumuEndingPoint, 1);
		}
		if( data.Accumu2Type != MainSystem.Persona2Type.None ) { 
			Debug.Log( Translate.TranslatePersona(data.Accumu2Type) + " +1 ");
			MainSystem.Ins.AddAccum2Type(data.Accumu2Type, 1);
		}
		if( data.Accumu2Kou != MainSystem.Persona2Kou.None ) { 
			Debug.Log( Translate.TranslatePersona(data.Accumu2Kou) + " +1 ");
			MainSystem.Ins.AddAccum2Kou(data.Accumu2Kou, 1);
		}
	}

	// コマンドのリセット
	void ResetCommand(int index) {
		// Jumps by setting the index and re-entering ExecuteExcel, which runs the row setup for
		// the new index.
		ProgressIndex = index;
		_StateMachine.SetState(State.ExecuteExcel);
	}

	// コマンドのリセットGroupID指定
	void ResetCommandFromGroupID(string str) {

		// Targets the first row carrying the given group ID.
		var reset = VisitMan.Ins.CommandList.Where(
			d => d.ID == str
			);
		int no = VisitMan.Ins.CommandList.IndexOf(reset.FirstOrDefault());

		ResetCommand(no);
	}

	// コマンド初期化
	void InitExecuteExcel() {
		// Clears input handlers and every per-row delegate before a row runs, so leftovers from
		// the previous row or challenge cannot fire; also hides the challenge icon.
		InputManager.Clear();
		_CheckCommand = null;
		_LateUpdateCommand = null;
		_EventTap = null;
		_IsMessageTapped = false;
		DirectApproachUI.SetActive(false);
	}

#region Event
	/// <summary>
	/// Skips the remaining rows and goes straight to the end-of-visit processing.
	/// </summary>
	public void ExitFromMenu(){
		Debug.Log("ExitFromMenu");
		_StateMachine.SetState(State.Finish);
	}

	/// <summary>
	/// Clicks are forwarded only while the message reports that taps are enabled.
	/// </summary>
	public void OnClickTextWindow() {
		if (_EventTap != null && Message.IsEnableTextTap)
			_EventTap();
	}
	/// <summary>
	/// Message.GetChoice maps the pressed button to a choice index; -1 leaves the choice open and
	/// the row waiting.
	/// </summary>
	public void OnClickChoice(int index) {
        SoundMan.RequestSE(214, null);
		_ChoiceIndex = Message.GetChoice(index);
		if(_ChoiceIndex != -1){
			_IsMessageTapped = true;
			Message.EndChoice();
		}
	}

	/// <summary>
	/// InputManager stays disabled while the text window is pressed and is enabled again on
	/// release.
	/// </summary>
	public void OnTapDown() { InputManager.ReqState = InputManager.State.Disable; }
	public void OnTapUp()   { InputManager.ReqState = InputManager.State.Enable;  }
#endregion

	// 電話ダイアログ
	private void OpenTelephoneDialog(string TelID){
		// Either button clears _IsTelephoneDialogOpen, which lets PhaseFinished continue; button 0
		// also leaves a request for the phone event with this ID. The dialog sort order is raised
		// while open and restored by either button.
		_IsTelephoneDialogOpen = true;

		DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents
		{
			button0event = ()=>{

				UIMan.IsRequestTelephoneFromVisit = true;
				UIMan.RequestTelephoneFromVisitID = TelID;
				_IsTelephoneDialogOpen = false;

				DialogSystem.Ins.EndOverrideSortOrder();
			},
			button1event = ()=>{
				_IsTelephoneDialogOpen = false;
				DialogSystem.Ins.EndOverrideSortOrder();
			}
		};
	
		DialogSystem.Ins.CreateDialog(string.Concat(DialogPrefix, 7000), events);
		DialogSystem.Ins.BeginOverrideSortOrder(250);
	}

	// 面会終了時の処理
	void PhaseFinished() {

		// Runs every frame in Finish. A reserved trailer that was not yet entered switches to
		// Trailer; otherwise the visit's item is consumed and the scene is left.
		if (_IsTelephoneDialogOpen) return;	//電話ダイアログオープン中は待機

		SoundMan.StopAll();

		// ジャイロの解除
		if( isSupportGyro)
			Input.gyro.enabled = false;

		if( IsRunTrailer() == true ) {
			// トレーラー時の初期化
			TrailerInit();
			// ステートマシーン変更
			_StateMachine.SetState(State.Trailer);
			return;
		}
		else {
			// アイテム消費
			ItemMan.Ins.UseItem(CurrentMenkaiID);

			// メインメニューへ戻る	
			ReturnMainMenuMenu();
		}
	}

	/// <summary>
	/// After the trailer state has been entered this stays false, so the trailer runs at most once
	/// per scene.
	/// </summary>
	bool IsRunTrailer() // トレーラー起動のif文
	{
		if( _IsEnterTrailer ) { return false; }	// 既にトレーラーに入っていたらfalse
		if( ScenarioMan.Ins.IsReserveTrailer == true ) { return true; }
		return false;
	}

	/// <summary>
	/// The scene changes only when CheckStartVisitAfter returns false; either way the machine rests
	/// in None so this runs once.
	/// </summary>
	void ReturnMainMenuMenu()
	{
		if( !VisitTableMan.Ins.CheckStartVisitAfter() ) {
			SceneMan.Change( SceneMan.Scene.MainMenu );
		}
		_StateMachine.SetState(State.None);
	}

	// 独白系フェード
	void UpdateTextFade()
	{
		// The time-up check comes before the timer update, so the last frame still writes the
		// final alpha; a clearing fade also disables the panel. Darkening uses the timer rate as
		// alpha, clearing uses 1 minus the rate.
		if(_IsActiveFadeText == false)
		{
			return;
		}

		if(_FadeTextTimer.IsTimeUp())
		{
			// 開始か終了の一方通行なので終了時の処理
			_IsActiveFadeText = false;

			if(_IsFadeOutText == false)
			{
				_FadePanelForMonologue.enabled = false;
			}
		}

		_FadeTextTimer.Update(1f);
		float alpha = _FadeTextTimer.ClampTimeRate;

		if(_IsFadeOutText == false)
		{
			alpha = 1f - alpha;
		}

		var color = _FadePanelForMonologue.color;
		color.a = alpha;
		_FadePanelForMonologue.color = color;
	}

	/// <summary>
	/// Skipped when the panel is already fully dark; otherwise it enables the panel at alpha 0 and
	/// darkens it over the given time, or FadeSec when the cell is -1.
	/// </summary>
	void ExecFadeText(float time)
	{
		// alphaが1で止まっているものは処理しない
		if(_FadePanelForMonologue.color.a == 1f)
		{
			return;
		}

		float fadeTime = FadeSec;

		if(time != -1f)
		{
			fadeTime = time;
		}

		_IsActiveFadeText = true;
		_IsFadeOutText = true;
		_FadeTextTimer.ResetTime(fadeTime);

		var color = _FadePanelForMonologue.color;
		color.a = 0f;
		_FadePanelForMonologue.color = color;
		_FadePanelForMonologue.enabled = true;
	}

	/// <summary>
	/// Skipped when the panel is already transparent; otherwise it runs the reverse fade over the
	/// given time, or FadeSec for -1.
	/// </summary>
	void ClearFadeText(float time = -1)
	{
		// alphaが0で止まっているものは処理しない
		if(_FadePanelForMonologue.color.a == 0f)
		{
			return;
		}

		float fadeTime = FadeSec;

		if(time != -1f)
		{
			fadeTime = time;
		}

		_IsActiveFadeText = true;
		_IsFadeOutText = false;
		_FadeTextTimer.ResetTime(fadeTime);
	}
	//Light


	private Animator _lightaniamtor;
	/// <summary>
	/// Found lazily on first use from the sibling named Directional light.
	/// </summary>
	private Animator LightAnimator {
		get {
			_lightaniamtor = _lightaniamtor ?? (_lightaniamtor = transform.parent.FindChild("Directional light").GetComponent<Animator>());
			return _lightaniamtor;
		}
	}


	// EventImage
	private GameObject EventImage = null;

	/// <summary>
	/// An empty name removes the current image; the same name keeps it; a different name replaces
	/// it.
	/// </summary>
	void SetEventImage(string name){
		if(!name.HasValue())
		{
			DeleteEventImage();
			return;
		}
		if(EventImage != null){
			if(EventImage.name == name){
				return;
			}else{
				DeleteEventImage();
			}
		}
		CreateEventImage(name);
	}

	void DeleteEventImage(){
		if(EventImage!=null){
			Destroy(EventImage);
			EventImage = null;
		}
	}
	//イベント画像生成
	void CreateEventImage(string name){
		// Does nothing without the overlay canvas. Showing an image also destroys any eye fade, so
		// a later eye fade command builds a fresh one.
		if(EFFECTCANVAS_OV!=null){
			EventImage = Instantiate(AB.AssetBundleManager.LoadAsset(EventImagePath + name)) as GameObject;
			EventImage.transform.SetParent(EFFECTCANVAS_OV,false);
			EventImage.name = name;
			if(Eyefade != null){
				Destroy( Eyefade.gameObject );
			}
		}
	}


	/// <summary>
	/// Matches the row's special term exactly; unknown terms are ignored, and name terms are passed
	/// unchanged to TextReplace.
	/// </summary>
	void ExecSpecialBranchSPTerm(string Term) {
		if( Term.HasValue() == false )
			return;
		
		Debug.Log(Term.Cyan());

		switch (Term)
		{
		case "light_off":
			Debug.Log("light_off");
			LightAnimator.SetTrigger("light_off");
			break;
		case "light_on":
			Debug.Log("light_on");
			LightAnimator.SetTrigger("light_on");
			break;
		case "light_tika":
			Debug.Log("light_tika");
			LightAnimator.SetTrigger("light_tika");
			break;

		case "hm001_off":
			_PlayerController.Costume.SetVisible(false);
			break;
		case "hm001_on":
			_PlayerController.Costume.SetVisible(true);
			break;
		// メニューボタンの表示非表示
		case "canOpenMenu":
			CornerButton.Ins.setVisible( true );
			break;
		case "cantOpenMenu":
			CornerButton.Ins.setVisible( false );
			break;
		// 【主人公名】の名前挿入時に判定
		case "harutoN_1":
		case "harutoN_2":
		case "harutoN_3":
		case "harutoN_4":
		case "harutoN_5":
		case "harutoN_6":
			TextReplace.Ins.SetHarutoName(Term);
			break;
		case "aoiN_1":
		case "aoiN_2":
		case "aoiN_3":
		case "aoiN_4":
		case "aoiN_5":
			TextReplace.Ins.SetAoiName(Term);
			break;
		case "PL_H_1":
		case "PL_H_2":
		case "PL_H_3":
		case "PL_H_4":
		case "PL_A_1":
		case "PL_A_2":
		case "PL_A_3":
		case "PL_A_4":
			TextReplace.Ins.SetAndSavePlayerNameH(Term);
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// The single persistent effect shared by SetEffect and SetStarEffect; creating a new one
	/// destroys the old.
	/// </summary>
	GameObject EffectObject = null;


	//EFFECT
	void SetEffect(string effecttype,int effectnum) {
		// Names containing Stars0 go to SetStarEffect. INIT_X with loop -1 creates effect X on the
		// camera canvas; END_ with -1 destroys the current one. Any other name only drives the
		// existing effect when the names match, building a trigger from the loop number: Frosted10
		// with 4 sets Frosted04, Frosted30 with 1 sets Frosted21, GlassBreak00 with 2 sets
		// GlassBreak02.
		if(effecttype.Contains("Stars0"))
		{
			SetStarEffect(effecttype,effectnum);
			return;
		}

		if(effecttype.StartsWith(EffectINITprefix) && effectnum == -1){
			if(EffectObject != null){
				Destroy(EffectObject);
			}
			EffectObject = Instantiate(AB.AssetBundleManager.LoadAsset(EffectPath+effecttype.Substring(EffectINITprefix.Length))) as GameObject;
			EffectObject.name = effecttype.Substring(EffectINITprefix.Length);
			EffectObject.transform.SetParent(EFFECTCANVAS_CAM,false);			
		}else if(effecttype.StartsWith(EffectENDprefix) && effectnum == -1){
			if(EffectObject != null){
				Destroy(EffectObject);
			}
		}else{
			if(EffectObject!= null && EffectObject.name == effecttype){
				if(effecttype.StartsWith("Frosted")){
					// Frosted00 with loop 3 first resets the Frosted02 trigger, which the 8300
					// challenge sets, before setting Frosted03.
					if(effecttype == "Frosted00" && effectnum == 3){
						EffectObject.GetComponentInChildren<Animator>().ResetTrigger("Frosted02");
					}

					if(effecttype == "Frosted30" || effecttype == "Frosted31")
						EffectObject.GetComponentInChildren<Animator>().SetTrigger("Frosted2"+effectnum);
					else
						EffectObject.GetComponentInChildren<Animator>().SetTrigger("Frosted0"+effectnum);
					return;
				}
				if(effecttype.StartsWith("GlassBreak")){
					EffectObject.GetComponentInChildren<Animator>().SetTrigger("GlassBreak0"+effectnum);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Star effects attach to the background model instead of a canvas, and their INIT_ and END_
	/// forms act at any loop number; loop 2 replays the child particle system.
	/// </summary>
	void SetStarEffect(string effecttype, int effectnum) {
		if(effecttype.StartsWith(EffectINITprefix)){
			if(EffectObject != null){
				Destroy(EffectObject);
			}
			EffectObject = Instantiate(AB.AssetBundleManager.LoadAsset(EffectPath+effecttype.Substring(EffectINITprefix.Length))) as GameObject;
			EffectObject.name = effecttype.Substring(EffectINITprefix.Length);
			EffectObject.transform.SetParent(BackGroundModel.transform,false);			
		}else if(effecttype.StartsWith(EffectENDprefix)){
			if(EffectObject != null){
				Destroy(EffectObject);
				EffectObject = null;
			}
		}else{
			if(EffectObject!= null && effectnum == 2){
					EffectObject.GetComponentInChildren<ParticleSystem>().Play();
					return;
			}
		}
	}
	

#region DirectApproach

	/// <summary>
	/// dia_1501 starts the extension purchase flow; dia_1502 belongs inside that flow, so as a row
	/// it only logs and ends; other known IDs show a dialog and end on button 0; unknown IDs end at
	/// once.
	/// </summary>
	void ExecGenericDialog( string p )
	{
		VisitDialogType type = getDialogType( p );
		if( type == VisitDialogType._invalid )
		{
			_CheckCommand = new Func<bool>(() => { return true; });
			return;
		}
		if( type == VisitDialogType.dia_1502 )
		{
			Debug.LogError("dia_1502は延長購入確認ダイアログから呼び出されます");
			_CheckCommand = new Func<bool>(() => { return true; });
			return;
		}
		if( type == VisitDialogType.dia_1501 ) { ExecPaymentDialog (); return; }

		// 汎用ダイアログ
		bool isDialogClose = false;
		DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents(
			button0event : ()=>{ isDialogClose = true; },
			button1event : null,
			button2event : null,
			button3event : null
			);
		
		//ダイアログ生成
		DialogSystem.Ins.CreateDialog(p, ev); 


		_CheckCommand = new Func<bool>(() => { 
			if (isDialogClose) Debug.Log("isDialogClose = true");

			return isDialogClose;
		});
	}

	/// <summary>
	/// Two-stage wait: button 0 of the confirmation sets isEndDialog, the next check opens the
	/// shop, and the row ends when isEndShop is set by a shop cancel or by button 0 of the
	/// follow-up dialog. The shop's other two results reopen the confirmation.
	/// </summary>
	void ExecPaymentDialog()
	{
		_CheckCommand = new Func<bool>(() =>{
			if(isEndDialog == true)
			{
				OpenShop();
				isEndDialog = false;
			}
			return isEndShop;
		});
		OpenBuyDialog();
	}

	private bool isEndShop = false;
	private bool isEndDialog = false;

	/// <summary>
	/// Dialog arguments come from the shop entry whose EtcID equals CurrentMenkaiID: its content
	/// name and content info.
	/// </summary>
	void OpenBuyDialog()
	{
		string dialogid = string.Concat(DialogPrefix, 1501);
		DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents(
			button0event : ()=>{
				Debug.Log("課金処理");
				isEndDialog = true;
			},
			button1event : ()=>{
				OpenInductionBuyDialog();
			},
			button2event : null,
			button3event : null
		);

		ShopItemMan.Data MenkaiData = ShopItemMan.Ins.GetDataFromEtcID(CurrentMenkaiID);

		string arg0 = MenkaiData.ContentName;
		string arg1 = MenkaiData.ContentInfo;
		//ダイアログ生成
		DialogSystem.Ins.CreateDialog(dialogid, ev, string.Empty, arg0, arg1);
	}

	/// <summary>
	/// UIMan.IsBuyExtentionInVisit stays true while the shop is open; CloseShop clears it and puts
	/// the pause action back on the corner button.
	/// </summary>
	void OpenShop()
	{
		Debug.Log("isPayDialogEnd = true");
		ShopItemMan.Data MenkaiData = ShopItemMan.Ins.GetDataFromEtcID(CurrentMenkaiID);

		Action BuyCancel = ()=>{ isEndShop = true; CloseShop(); };
		Action BuyUNext = ()=>{ OpenBuyDialog(); CloseShop(); };
		Action BuyIploned = ()=>{ OpenBuyDialog(); CloseShop(); };
		UIMan.IsBuyExtentionInVisit = true;
		UIShopInfo.OpenShop(MenkaiData,BuyCancel,BuyUNext,BuyIploned);


		UISabotStatusBar.OpenOnlyHeader(localization.GetInstance().getKey("ctc_cs_TitleSystem_moreSee_Buy_text"));
	}

	void CloseShop()
	{
		UIShopInfo.Close();
		CornerButton.Ins.ClearAction();
		CornerButton.Ins.SetAction( null, VisitationPauseControll.Ins.Pause, null, null);
		UISabotStatusBar.Close();
		UIMan.IsBuyExtentionInVisit = false;
	}

	/// <summary>
	/// Button 0 of this dialog ends the purchase row through isEndShop.
	/// </summary>
	void OpenInductionBuyDialog()
	{
		string dialogid = string.Concat(DialogPrefix, 1502);
		DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents(
			button0event : ()=>{
				isEndShop = true;
			},
			button1event : null,
			button2event : null,
			button3event : null
		);
		ShopItemMan.Data MenkaiData = ShopItemMan.Ins.GetDataFromEtcID(CurrentMenkaiID);

		string arg0 = MenkaiData.ContentName;
		//ダイアログ生成

		DialogSystem.Ins.CreateDialog(dialogid, ev, string.Empty, arg0);
	}

	VisitDialogType getDialogType (string str)
	{
		switch (str)
		{
		case "dia_1501": return VisitDialogType.dia_1501;
		case "dia_1502": return VisitDialogType.dia_1502;
		case "dia_1503": return VisitDialogType.dia_1503;
		case "dia_1504": return VisitDialogType.dia_1504;
		case "dia_1505": return VisitDialogType.dia_1505;
		}
		Debug.LogError("エラー getDialogTypeで処理できない文字列です " + str);
		return VisitDialogType._invalid;
	}

	enum VisitDialogType
	{
		_invalid,
		dia_1501,	// 延長購入確認
		dia_1502,	// 延長購入誘導
		dia_1503,
		dia_1504,
		dia_1505
	}

	/// <summary>
	/// Registers colliders from the character, inactive ones included, and from the background's
	/// DAColliders child, indexes them by object name and then disables them all. Dictionary.Add
	/// throws on a repeated name, so names must be unique across both models.
	/// </summary>
	void InitDAColliders(){

		DA_Colliders = new List<GameObject>();

		// キャラクターのコライダー
		{
			var colList = _PlayerController.transform.GetComponentsInChildren<Collider>(true);
			foreach(var col in colList){
				Debug.Log(col.gameObject.ToString().Orange());
				DA_Colliders.Add(col.gameObject);
			}
		}
		// 面会背景ごとについているコライダーを登録
		{
			var bg = BackGroundModel.transform.FindChild("DAColliders");
			if(bg != null){
				foreach(var col in bg.GetComponentsInChildren<Collider>(true)){
					DA_Colliders.Add(col.gameObject);
				}
			}
		}

		// インデックス表
		DACindex = new Dictionary<string, int>();
		for (int i = 0; i < DA_Colliders.Count; i++){
			DACindex.Add(DA_Colliders[i].name, i);
		}

		Debug.Log("InitDAColliders finish".Orange());

		DACleanUp();
	}

	void StartDirectApproach(string BranchDirectID) {
		// Resets challenge state, registers EventStartDirectApproach with InputManager and
		// installs the handlers for the given ID; handlers ignore input until that callback sets
		// _IsDirectApproachStart. An unknown ID only logs, and the row then ends by its own end
		// term because ExecEndCommand finds no check set.
		InitDirectApproach();
		InputManager.StartDirectApproach( EventStartDirectApproach );
		Debug.Log( BranchDirectID );
		// ダイレクトアプローチテンプレート
		switch( BranchDirectID ) {
			case "1101":
				SetDirectApproachType1101();
				break;
			case "1400":
				SetDirectApproachType1400();
				break;
			case "2100":
				SetDirectApproachType2100();
				break;
			case "2200":
				SetDirectApproachType2200();
				break;

			case "3200":
				SetDirectApproachType3200();
				break;
			case "3300":
				SetDirectApproachType3300();
				break;
			case "3400":
				SetDirectApproachType3400();
				break;

			case "4100":
				SetDirectApproachType4100();
				break;
			case "4200":
				SetDirectApproachType4200();
				break;
			case "4300":
				SetDirectApproachType4300();
				break;

			case "5100":
				SetDirectApproachType5100();
				break;
			case "5200":
				SetDirectApproachType5200();
				break;

			case "6300":
				SetDirectApproachType6300();
				break;

			case "7010":
				SetDirectApproachType7010();
				break;
			case "7020":
				SetDirectApproachType7020();
				break;
			case "8300":
				SetDirectApproachType8300();
				break;
			case "8501":
				SetDirectApproachType8501();
				break;

			case "9101":
				SetDirectApproachType9101();
				break;

			case "0391":
				SetDirectApproachType0391();
				break;
			case "0392":
				SetDirectApproachType0392();
				break;
			case "0491":
				SetDirectApproachType0491();
				break;
			case "0492":
				SetDirectApproachType0492();
				break;
			case "0791":
				SetDirectApproachType0791();
				break;
			case "1091":
				SetDirectApproachType1091();
				break;
			
			default:
				string e = string.Format("ダイレクト・アプローチ：{0}は存在しません。\n分岐先のセルに番号を入力してください。", BranchDirectID);
				Debug.LogError(e);
				break;
		}

		// テキストウィンドウ非表示
		Message.ReqViewOff( 0.1f );
		SubMessage.ReqViewOff();
	}

	/// <summary>
	/// Clears the result, the idle timer and any queued raycast, and disables every collider before
	/// a challenge installs its own.
	/// </summary>
	void InitDirectApproach(){
		_IsDirectApproachStart = false;
		IsDirectArroachEX = false;
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		DACleanUp();
		_RequestRayCast = false;
	}


	bool _IsDirectApproachStart = false;
	/// <summary>
	/// Shows the challenge icon, hides the corner menu until CheckInput restores it, and opens
	/// input to the handlers.
	/// </summary>
	void EventStartDirectApproach()
	{
		SoundMan.RequestSE(213, null);
		DirectApproachUI.SetActive(true);
		CornerButton.Ins.setVisible(false);
		_IsDirectApproachStart = true;
	}

	/// <summary>
	/// Enables a registered collider by name and returns it; an unknown name returns null.
	/// </summary>
	GameObject SetDACollider(string name) {
		GameObject obj = null;
		if( DACindex.ContainsKey(name) ) {
			obj = DA_Colliders[DACindex[name]];
			obj.SetActive(true);
		}
		return obj;
	}

	/// <summary>
	/// Enables every extra name, then the first, and returns the first name's object.
	/// </summary>
	GameObject SetDACollider(string first, params string[] names) {
		for (int i = 0; i < names.Length; i++)
		{
			SetDACollider(names[i]);
		}
		return SetDACollider(first);
	}

	Dictionary<string, int> DACindex;

	void DACleanUp(){
		foreach(var obj in DA_Colliders){
			if(obj.activeSelf){
				obj.SetActive(false);
			}
		}
	}

	Vector3 _TapPosition = default(Vector3);
	bool _RequestRayCast = false;
	/// <summary>
	/// Queues one raycast: the position is stored and further taps are ignored until the LateUpdate
	/// handler consumes the request.
	/// </summary>
	void DA_NormalTap(Vector3 pos)
	{
		if(!_IsDirectApproachStart) return;

		if(_RequestRayCast) return;

		_TapPosition = pos;
		_RequestRayCast = true;
	}

	/// <summary>
	/// Consumes the pending request, so each queued tap is checked exactly once.
	/// </summary>
	bool IsReadyCollisionCheck()
	{
		if(!_IsDirectApproachStart) return false;
		if(!_RequestRayCast) return false;
		_RequestRayCast = false;
		return true;
	}

	/// <summary>
	/// Hitting the flip hair gives Select0, any other tap Select1, and five idle seconds Select2.
	/// Swipes count as a tap where the finger ended.
	/// </summary>
	void SetDirectApproachType1101(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_FlipHair);
		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(_TapPosition, DAC_FlipHair);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}
			if(str == DAC_FlipHair)
			{
				_DirectApproachType = DirectApproach.Select0;
				return;
			}						
		};

		InputManager._EventDelegate CheckHeadTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckHeadTouch;
		InputManager.EventHold = CheckHeadTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckHeadTouch(end);
			});
		_CheckCommand = ()=>{
			if(CheckLeaveAlone(leave , 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Press-and-release challenge read from the raw mouse. The first frame of a press records palm
	/// or thumb (Select0) or elsewhere (Select1). Release, or a hold reaching HoldLimitTime, starts
	/// a delay of TapEffectDelay for a short press or none for a full hold, then applies the
	/// recorded result. A 0.5 second tap on the palm ends as Select0 about 0.3 seconds after
	/// release. No press within five seconds gives Select2.
	/// </summary>
	void SetDirectApproachType1400(bool leave = true) {
		IsDirectArroachEX = true;
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_Palm, DAC_Thumb);

		DirectApproach FirstTap = DirectApproach.None;

		// UIの処理開始までのカウント
		float tapTimeCount = 0f;

		// エフェクトのタイムカウント用
		float countTime = 0f;

		bool isTaped = false;

		bool isDelay = false;

		Action onUp = () => {
			isDelay = true;
			countTime = ((tapTimeCount < HoldLimitTime) ? TapEffectDelay : 0);
		};

		Action<Vector2> onTap = (pos)=>{
			isTaped = true;

			if (FirstTap == DirectApproach.None) {
				_TouchUI.Tap();
				SoundMan.RequestSE(TapSE);
				string str = IsTapCollider(pos, DAC_Palm, DAC_Thumb);
				if (!str.HasValue()) {
					FirstTap = DirectApproach.Select1;
				} else {
					FirstTap = DirectApproach.Select0;
				}
			}else {
				tapTimeCount += Time.deltaTime;
				if (tapTimeCount >= HoldLimitTime) {
					onUp();
				}
			}
		};

		// delay用のタイマー起動
		Action coundDown = ()=>{
			countTime -= Time.deltaTime;
			if (countTime < 0) {
				_DirectApproachType = FirstTap;
				isDelay = false;
			}
		};

		Action directApproachEvent = ()=>{
			if(isDelay){
				coundDown();
			}
			else {
				if (Input.GetMouseButton (0)) {
					onTap (Input.mousePosition);
				} else {
					// 誤爆防止 UpとTapが同フレームに来たらUp優先
					if (Input.GetMouseButtonUp (0) || (isTaped && !Input.GetMouseButton (0))) {
						onUp();
					}
				}
			}
		};

		_LateUpdateCommand = ()=>{
			if (!_IsDirectApproachStart) { return; }
			directApproachEvent();
		};

		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if (!isTaped && CheckLeaveAlone (leave, 5)) {
				_DirectApproachType = DirectApproach.Select2;
			}

			CheckInput ();
			return false;
		};
	}


	/// <summary>
	/// Same press-and-release flow as 1400 with three outcomes: head Select0, palm or thumb
	/// Select1, elsewhere Select2; five idle seconds without a press give Select3.
	/// </summary>
	void SetDirectApproachType2100(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		IsDirectArroachEX = true;
		SetDACollider(DAC_Head, DAC_Palm, DAC_Thumb);

		DirectApproach FirstTap = DirectApproach.None;

		// UIの処理開始までのカウント
		float tapTimeCount = 0f;

		// エフェクトのタイムカウント用
		float countTime = 0f;

		bool isTaped = false;

		bool isDelay = false;

		Action onUp = () => {
			isDelay = true;
			countTime = ((tapTimeCount < HoldLimitTime) ? TapEffectDelay : 0);
		};

		Action<Vector2> onTap = (pos)=>{
			isTaped = true;

			if (FirstTap == DirectApproach.None) {
				_TouchUI.Tap();
				SoundMan.RequestSE(TapSE);
				string str = IsTapCollider(pos, DAC_Head, DAC_Palm, DAC_Thumb);
				if (!str.HasValue()) {
					FirstTap = DirectApproach.Select2;
				} else if(str == DAC_Head){
					FirstTap = DirectApproach.Select0;
				} else {
					FirstTap = DirectApproach.Select1;
				}
			}else {
				tapTimeCount += Time.deltaTime;
				if (tapTimeCount >= HoldLimitTime) {
					onUp();
				}
			}
		};

		// delay用のタイマー起動
		Action coundDown = ()=>{
			countTime -= Time.deltaTime;
			if (countTime < 0) {
				_DirectApproachType = FirstTap;
				isDelay = false;
			}
		};

		Action directApproachEvent = ()=>{
			if(isDelay){
				coundDown();
			}
			else {
				if (Input.GetMouseButton (0)) {
					onTap (Input.mousePosition);
				} else {
					// 誤爆防止 UpとTapが同フレームに来たらUp優先
					if (Input.GetMouseButtonUp (0) || (isTaped && !Input.GetMouseButton (0))) {
						onUp();
					}
				}
			}
		};

		_LateUpdateCommand = ()=>{
			if (!_IsDirectApproachStart) { return; }
			directApproachEvent();
		};

		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(!isTaped && CheckLeaveAlone(leave , 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select3;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Rubbing challenge: time counts only on frames where the pointer stays on the index finger
	/// after being on it the frame before. At 7 seconds the finger collider is disabled; from 8
	/// seconds the total decides, 3.5 seconds or more giving Select0 and less Select1. Four seconds
	/// of rubbing inside the window ends as Select0.
	/// </summary>
	void SetDirectApproachType2200() {
			// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
			GameObject FingerObj = SetDACollider(DAC_IndexFinger);

			// 時間処理
			float OnTapTime = 0;
			float Timer = 0;
			// タップ。コライダー判定処理
			Func<Vector3, bool> isColliderTap  = (pos)=>{
				string str = IsTapCollider(pos, DAC_IndexFinger);
				if(!str.HasValue()) { return false; }
				if(str == DAC_IndexFinger)	{ return true; }
				return false;
			};

			// チェック中処理
			bool oldTap = false;
			bool isFirstTap = true;
			Action<bool, bool> TouchCount = (now, old) =>{
				if(old == false   && now == true) {
					if(isFirstTap == true)
					{
						isFirstTap = false;
						SoundMan.RequestSE(SoundDefine.SEList.SE_GLASS_RUB);
					}
					_TouchUI.Swipe( true );
				}else if(old == true   && now == true) {
					OnTapTime+=Time.deltaTime;
				}else{
					_TouchUI.Swipe( false );
				}
			};
			// タップチェック処理
			Action CheckTouch = ()=>{
				bool now = true;
				if(Input.GetMouseButton(0)) {
					now = isColliderTap(Input.mousePosition);
				}
				else {
					now = false;
				}

				TouchCount(now, oldTap);
				oldTap = now;
			};

			_LateUpdateCommand = ()=>{
	            if (!_IsDirectApproachStart) { return; }
	            CheckTouch();
	    };
			
			// 放置の処理
			_CheckCommand = ()=>{
				if(!_IsDirectApproachStart) { return false; }
				Timer+= Time.deltaTime;
				if(Timer > 7f)
				{
					if(FingerObj != null)
						FingerObj.SetActive( false );
					_TouchUI.Swipe(false);
				}
				if(Timer > 8f)
				{
					Debug.Log("タップ時間 : " + OnTapTime );
					if(OnTapTime >= 3.5f){
						_DirectApproachType = DirectApproach.Select0;
					}else{
						_DirectApproachType = DirectApproach.Select1;
					}
				}
				CheckInput();
				return false;
			};
	}

	/// <summary>
	/// A tap on the forehead gives Select0, anywhere else Select1; five idle seconds give Select2.
	/// </summary>
	void SetDirectApproachType3200(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_ForeHead);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_ForeHead);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}
			if(str == DAC_ForeHead)
			{
				_DirectApproachType = DirectApproach.Select0;
				return;
			}
		};

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};


		InputManager._EventDelegate CheckHeadTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckHeadTouch;
		InputManager.EventHold = CheckHeadTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckHeadTouch(end);
			});

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave, 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Either eye gives Select0, any other tap Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType3300(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_RightEye, DAC_LeftEye);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_RightEye, DAC_LeftEye);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			_DirectApproachType = DirectApproach.Select0;	// 右目でも左目でも正解
			return;
		};

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave, 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Rhythm challenge. Counting starts only when the body motion reaches the next whole second
	/// after the challenge opens, so MotionTime 0 falls on a beat. A press counts once per beat
	/// window. The first press adds 7 seconds to the 5 second limit. When it runs out, five or more
	/// counted taps give Select0, any press with fewer gives Select1, and no press at all gives
	/// Select2.
	/// </summary>
	void SetDirectApproachType3400(bool leave = true) {
		// モーションのリズムに合わせたタップ回数で判定する

		var isTaped = false;
		// モーション時間
		var MotionTime = 0f;
		// 最後にタップしたタイミング
		var LastTap = -1;
		
		float TimeLimit = 5.0f;
		//　継続してカウント
		int TapCount = 0;

		bool isInitMotionCalibration = false;
		bool isOKMotionTiming = false;
		float MatchTime = 0f;

		// Rounds the motion time up to a whole second: at 3.4 seconds MatchTime becomes 4, and
		// counting starts once the motion reaches 4.0.
		Action InitMotionCalibration = ()=>{
			float RealTimeMotion = GetRealTimeRhythmMotion();
			Debug.Log("モーションの実時間 {0}".Formats(RealTimeMotion).Cyan());
			// 時間のズレを補正する
			MatchTime = Mathf.Ceil(RealTimeMotion);
			Debug.Log("DA開始予定モーション時間 {0}".Formats(MatchTime).Lime());
		};

		Action WaitMotionEnd = ()=>{
			float RealTimeMotion = GetRealTimeRhythmMotion();
			// ズレを調整
			if (MatchTime <= RealTimeMotion)
			{
				isOKMotionTiming = true;
				Debug.Log("モーションタイミングズレ調整 {0}".Formats(RealTimeMotion).Lime());
			}
		};

		// タップした時間が分かるようにする
		Func<float, int> GetTapAndTiming = (time) => {

			// Window i spans 0.5+i to about 1.167+i seconds. A time of 2.7 lies in window 2 (2.5
			// to 3.167) and returns 2; 1.3 lies after window 0 and before window 1, so the loop
			// stops and returns -1.
			int num = -1;
			int i = 0;
			while(true){
				float currentTime = 0.50f + 1.00f * i;
				float endTime     = 1.1666666f + 1.00f * i;
				if(currentTime <= time && time <= endTime){
					num = i;
					break;
				}
				if(time < currentTime){
					break;
				}
				i++;
			}
			return num;		
		};

		// Rejects a second press in the same window, so several presses within one beat count
		// once.
		Func<float, bool> TapCheck = (time) => {
			int tappedNum = GetTapAndTiming(time);

			if(tappedNum != -1 && LastTap != tappedNum)
			{
				LastTap = tappedNum;
				return true;
			}
			else
			{
				return false;
			}
		};

		_LateUpdateCommand = ()=>{
			if(!isOKMotionTiming) { return; }

			MotionTime += Time.deltaTime;

			if (Input.GetMouseButtonDown(0))
			{
				if ( !isTaped )
				{
					isTaped = true;
					TimeLimit += 7.0f;
				}

				if( TapCheck(MotionTime) == true )
				{
					TapCount += 1;
					_TouchUI.Tap();
					SoundMan.RequestSE(TapSE);
				}
			}
			
		};

		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			// モーションパラメーターを正常化させる
			if( isInitMotionCalibration == false )
			{
				InitMotionCalibration();
				isInitMotionCalibration = true;
			}

			// モーションのタイミングがOKでなければ待機
			if (!isOKMotionTiming)
			{
				WaitMotionEnd();
				if(!isOKMotionTiming){ return false; }
			}

			Debug.Log("DA3400 Time:" + TimeLimit.ToString("0.00") + " Count:" + TapCount);
            TimeLimit -= Time.deltaTime;
            if (TimeLimit < 0) {
				if (isTaped) {
					if ( TapCount >= 5 ) {
						_DirectApproachType = DirectApproach.Select0;
					}
					else { 
						_DirectApproachType = DirectApproach.Select1;
					}
				}
				else {
					_DirectApproachType = DirectApproach.Select2;
				}
			}

			// 入力があったら終了させる
			CheckInput();
			return false;
		};
	}

	/// <summary>
	/// Tilt challenge: the pitch when the row starts is the reference. A tap after tilting at least
	/// GyroOKDegree gives Select0, and without a gyroscope any tap does; a tap without enough tilt
	/// is consumed and changes nothing. Fifteen idle seconds give Select1.
	/// </summary>
	void SetDirectApproachType4100(bool leave = true) {
		// ジャイロの角度で判定する
		float start = 0.0f;
		if( isSupportGyro == true ) {
			start = Input.gyro.attitude.eulerAngles.x;
		}

		InputManager._EventDelegate OnTap = new InputManager._EventDelegate((Vector2 pos)=>{
			DA_NormalTap(pos);
		});
		InputManager.EventSingleTap = OnTap;
		InputManager.EventHold = OnTap;
		InputManager.EventSwipe = new InputManager._EventDelegate2((Vector2 s, Vector2 e)=>{
			OnTap(e);
		});
		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			if( isSupportGyro == true ) {
				if(GyroCheck(start) == true)
				{
					_DirectApproachType = DirectApproach.Select0;
				}
			}
			else
			{
				_DirectApproachType = DirectApproach.Select0;
			}
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }
			if( CheckLeaveAlone(leave, 15.0f) )
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select1;
			}
			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Combines tilt and a forehead tap: both give Select0, tap without tilt Select1, tilt without
	/// the tap Select2, neither Select3. Without a gyroscope the tilt counts as met. Fifteen idle
	/// seconds give Select4.
	/// </summary>
	void SetDirectApproachType4200(bool leave = true) {
		float xdegree = 0.0f;
		if( isSupportGyro == true ) {
			xdegree = Input.gyro.attitude.eulerAngles.x;
		}
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_ForeHead);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			bool GyroResult = GyroCheck(xdegree);

			var str = IsTapCollider(pos, DAC_ForeHead);


			if(!str.HasValue())
			{
				if( isSupportGyro == true && GyroResult == false ) {
					_DirectApproachType = DirectApproach.Select3;	// ジャイロもタップも対象外だった場合
				}
				else {
					_DirectApproachType = DirectApproach.Select2;
				}
				return;
			}
			if( isSupportGyro == true && GyroResult == false ) {
				_DirectApproachType = DirectApproach.Select1;		// 対象をタップしたが、ジャイロが対象外
				return;
			}
			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckHeadTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckHeadTouch;
		InputManager.EventHold = CheckHeadTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckHeadTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};


		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if( CheckLeaveAlone(leave, 15.0f) )
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select4;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Enough tilt at tap time wins outright with Select3. Otherwise the head gives Select0
	/// (Select3 without a gyroscope), palm or thumb Select1 and any other spot Select2; fifteen
	/// idle seconds give Select4.
	/// </summary>
	void SetDirectApproachType4300(bool leave = true) {
		float xDegree = 0.0f;
		if( isSupportGyro == true ) {
			xDegree = Input.gyro.attitude.eulerAngles.x;
		}
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_Head, DAC_Palm, DAC_Thumb);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;
			if( isSupportGyro == true ) {
				if( GyroCheck(xDegree) == true ) {
					_DirectApproachType = DirectApproach.Select3;
					return;
				}
			}

			var str = IsTapCollider(pos, DAC_Head, DAC_Palm, DAC_Thumb);

			if(!str.HasValue()){
				_DirectApproachType = DirectApproach.Select2;
				return;
			}

			if(str == DAC_Head)
			{
				// ジャイロが無い場合
				if( isSupportGyro == false )
				{
					_DirectApproachType = DirectApproach.Select3;
					return;
				}
				_DirectApproachType = DirectApproach.Select0;
				return;
			}
			if( str == DAC_Palm || str == DAC_Thumb ) {
				_DirectApproachType = DirectApproach.Select1;
				return;
			}
		};

		InputManager._EventDelegate CheckHeadTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckHeadTouch;
		InputManager.EventHold = CheckHeadTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckHeadTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }
			if( CheckLeaveAlone(leave, 15.0f) )
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select4;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// The little finger gives Select0, any other tap Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType5100(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_LittleFinger);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_LittleFinger);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckHeadTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckHeadTouch;
		InputManager.EventHold = CheckHeadTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckHeadTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave,5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Front hair gives Select0, side hair Select1, any other tap Select2, and five idle seconds
	/// Select3.
	/// </summary>
	void SetDirectApproachType5200(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_FrontHair0, DAC_FrontHair1, DAC_SideHairL, DAC_SideHairR);

		Action<Vector3> CastRay = (pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_FrontHair0, DAC_FrontHair1, DAC_SideHairL, DAC_SideHairR);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select2;
				return;
			}
			// 前髪
			if(str == DAC_FrontHair0 || str == DAC_FrontHair1)
			{
				_DirectApproachType = DirectApproach.Select0;
				return;
			}
			// 横髪
			if(str == DAC_SideHairL || str == DAC_SideHairR)
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);

		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave, 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select3;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// No collider is used; the tilt at tap time decides. Enough tilt, or no gyroscope, gives
	/// Select1 and staying level gives Select0; fifteen idle seconds give Select2.
	/// </summary>
	void SetDirectApproachType6300(bool leave = true) {
		// ジャイロの角度で判定する
		float xDegree = 0.0f;
		if( isSupportGyro == true ) {
			xDegree = Input.gyro.attitude.eulerAngles.x;
		}
		
		Action onTap = ()=>{
			if(_DirectApproachType != DirectApproach.None) return;

			if( GyroCheck(xDegree) == true ) {
				_DirectApproachType = DirectApproach.Select1;
				return;
			}
			if( isSupportGyro == false ) {			// ジャイロが無い場合
				_DirectApproachType = DirectApproach.Select1;
				return;
			}
			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});
		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;
			onTap();
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave, 15.0f) == true)
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Head, body or neck all give Select0, any other tap Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType7010(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_Head, DAC_Body, DAC_Neck);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_Head, DAC_Body, DAC_Neck);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckBodyTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckBodyTouch;
		InputManager.EventHold = CheckBodyTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckBodyTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave,5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();
			return false;
		};
	}

	/// <summary>
	/// Either cheek gives Select0, any other tap Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType7020(bool leave = true) {
		SetDACollider(DAC_CheekL, DAC_CheekR);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_CheekL, DAC_CheekR);
			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			if(str == DAC_CheekL || str == DAC_CheekR)
			{
				_DirectApproachType = DirectApproach.Select0;
				return;
			}
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave,5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Hold challenge on the index finger: pressing on it accumulates time, and more than one
	/// second gives Select0. Pressing elsewhere, or releasing after some hold before success, gives
	/// Select1. A success waits until the end check has run for 3.467 seconds before jumping; other
	/// results jump at once.
	/// </summary>
	void SetDirectApproachType8300(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_IndexFinger);

			float OnTapTime = 0;
			float Timer = 0;
			// タップ。コライダー判定処理
			Func<Vector3, bool> isColliderTap  = (pos)=>{
				string str = IsTapCollider(pos, DAC_IndexFinger);
				if(!str.HasValue()) { return false; }
				return true;
			};

			Action<Vector3> CheckTouch = (pos)=>{
				if(isColliderTap(pos) == true)
				{
					Debug.Log("Hold");

					OnTapTime+=Time.deltaTime;
					if(_DirectApproachType == DirectApproach.None)
					{
						if(OnTapTime > 1f)
						{
							_DirectApproachType = DirectApproach.Select0;
						}
					}
				}
				else
				{
					if(_DirectApproachType == DirectApproach.None)
					{
						_DirectApproachType = DirectApproach.Select1;
					}
				}
			};

			_LateUpdateCommand = ()=>{
            	if (!_IsDirectApproachStart) { return; }
            	if(Input.GetMouseButton(0))
            	{
            		Debug.Log("CheckTouch");
					CheckTouch(Input.mousePosition);
            	}
            	else
            	{
            		if(_DirectApproachType == DirectApproach.None)
					{
						if(OnTapTime > 0f)
						{
							_DirectApproachType = DirectApproach.Select1;
						}
					}
            	}
			};

			_CheckCommand = ()=>{
				if(!_IsDirectApproachStart) { return false; }
				if(CheckLeaveAlone(leave,5.0f))
				{
					// 入力がなければ放置になります。
					_DirectApproachType = DirectApproach.Select2;
				}

				Timer+=Time.deltaTime;
				// 成功時は一定時間経過するまで待機
				if( (_DirectApproachType == DirectApproach.Select0) && (Timer < 3.467f) )
				{
					return false;
				}
				if(_DirectApproachType != DirectApproach.None)
				{
					Debug.Log(" タップできた時間 : " + OnTapTime );
				}
				// 入力があったら終了させる
				CheckInput();
				return false;
			};
	}

	/// <summary>
	/// A tap on the body gives Select0, anywhere else Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType8501(bool leave = true) {
		_DirectApproachLeaveTimer = 0.0f;
          _DirectApproachType = DirectApproach.None;
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		SetDACollider(DAC_Body);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_Body);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});
		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;
			CastRay(_TapPosition);

		};
		
		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave, 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}

	/// <summary>
	/// Any press anywhere gives Select0 after release, or a two second hold, plus the short delay;
	/// five seconds without a press give Select1.
	/// </summary>
	void SetDirectApproachType9101(bool leave = true) {
		IsDirectArroachEX = true;

		_DirectApproachLeaveTimer = 0.0f;
        _DirectApproachType = DirectApproach.None;

		// UIの処理開始までのカウント
		float tapTimeCount = 0f;

		// エフェクトのタイムカウント用
		float countTime = 0f;

		bool isTaped = false;

		bool isDelay = false;

		Action onUp = ()=>{
			isDelay = true;
			countTime = ((tapTimeCount < HoldLimitTime) ? TapEffectDelay : 0);
		};

		Action onTap = ()=>{
			if (!isTaped) {
				_TouchUI.Tap();
				SoundMan.RequestSE(TapSE);
				isTaped = true;
			} else {
				tapTimeCount += Time.deltaTime;
				if (tapTimeCount >= HoldLimitTime) {
					onUp();
				}
			}
		};

		// delay用のタイマー起動
		Action coundDown = ()=>{
			countTime -= Time.deltaTime;
			if (countTime < 0) {
				_DirectApproachType = DirectApproach.Select0;
				isDelay = false;
			}
		};

		Action directApproachEvent = ()=>{
			if(isDelay){
				coundDown();
			}
			else {
				if (Input.GetMouseButton (0)) {
					onTap ();
				} else {
					// 誤爆防止 UpとTapが同フレームに来たらUp優先
					if (Input.GetMouseButtonUp (0) || (isTaped && !Input.GetMouseButton (0))) {
						onUp();
					}
				}
			}
		};

		_LateUpdateCommand = ()=>{
			if (!_IsDirectApproachStart) { return; }
			directApproachEvent();
		};

		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if (!isTaped && CheckLeaveAlone (leave, 5)) {
				_DirectApproachType = DirectApproach.Select1;
			}

			// 入力があったら終了させる
			CheckInput();
			
			return false;
		};
	}

	/// <summary>
	/// A tap on the mouth gives Select0, anywhere else Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType0391(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		SetDACollider(DAC_Mouth);
		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_Mouth);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);

		};
		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave,5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}




	/// <summary>
	/// A tap on DAC_Finder gives Select0, anywhere else Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType0392(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		SetDACollider(DAC_Finder);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_Finder);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			_DirectApproachType = DirectApproach.Select0;
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};
		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave,5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}



	/// <summary>
	/// The three background colliders map to Select0, Select1 and Select2 in that order; a miss
	/// gives Select3 and five idle seconds Select4.
	/// </summary>
	void SetDirectApproachType0491( bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		SetDACollider(DAC_Sirius, DAC_Procyon, DAC_Orion);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;
			var str = IsTapCollider(pos, DAC_Sirius, DAC_Procyon, DAC_Orion);

			if(!str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select3;		//外れ
				return;
			}

			if(str == DAC_Sirius)
			{
				_DirectApproachType = DirectApproach.Select0;		//タップ１
				return;
			}

			if(str == DAC_Procyon)
			{
				_DirectApproachType = DirectApproach.Select1;		//タップ２
				return;
			}

			if(str == DAC_Orion)
			{
				_DirectApproachType = DirectApproach.Select2;		//タップ３
				return;
			}
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;
			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }

			if(CheckLeaveAlone(leave, 5.0f) == true )
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select4;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}



	/// <summary>
	/// Uses every collider along the ray, so overlapping targets are all seen; priority is mouth
	/// (Select1), then any hair (Select2), then head (Select0), then miss (Select3). Five idle
	/// seconds give Select4.
	/// </summary>
	void SetDirectApproachType0492(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		SetDACollider(DAC_Head, DAC_Mouth, DAC_FrontHair0, DAC_FrontHair1, DAC_SideHairL, DAC_SideHairR);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollidersAll(pos, DAC_Mouth);

			if(str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select1;
				return;
			}

			str = String.Empty;

			str = IsTapCollidersAll(pos, DAC_FrontHair0, DAC_FrontHair1, DAC_SideHairR, DAC_SideHairL);
			
			if(str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select2;
				return;
			}
			
			str = String.Empty;

			str = IsTapCollidersAll(pos, DAC_Head);
			
			if(str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select0;
				return;
			}

			_DirectApproachType = DirectApproach.Select3;
			return;

		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }


			if(CheckLeaveAlone(leave, 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select4;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};

	}

	/// <summary>
	/// Either palm gives Select0, any other tap Select1, five idle seconds Select2.
	/// </summary>
	void SetDirectApproachType0791(bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		SetDACollider(DAC_Palm, DAC_PalmL);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_Palm, DAC_PalmL);

			if(str.HasValue())
			{
				_DirectApproachType = DirectApproach.Select0;
				return;
			}

			_DirectApproachType = DirectApproach.Select1;
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }


			if(CheckLeaveAlone(leave, 5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select2;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};

	}

	/// <summary>
	/// Head gives Select0, the letter Select1, any other tap Select2, and five idle seconds
	/// Select3.
	/// </summary>
	void SetDirectApproachType1091( bool leave = true) {
		// カメラからのレイ判定をとり、コライダーが有効であったら、DADirect ApproachTypeに適切な値を入れてください。
		_DirectApproachLeaveTimer = 0.0f;
		_DirectApproachType = DirectApproach.None;
		SetDACollider(DAC_Head, DAC_Letter);

		Action<Vector3> CastRay = (Vector3 pos)=>{
			if(_DirectApproachType != DirectApproach.None) return;

			var str = IsTapCollider(pos, DAC_Head, DAC_Letter);

			if(str.HasValue())
			{
				if(str == DAC_Head)
				{
					_DirectApproachType = DirectApproach.Select0;
				}
				else
				{
					_DirectApproachType = DirectApproach.Select1;
				}

				return;
			}

			_DirectApproachType = DirectApproach.Select2;
			return;
		};

		InputManager._EventDelegate CheckTouch = new InputManager._EventDelegate(
			(Vector2 pos)=>{
				DA_NormalTap(pos);
			});
		InputManager.EventSingleTap = CheckTouch;
		InputManager.EventHold = CheckTouch;
		InputManager.EventSwipe = new InputManager._EventDelegate2(
			// スワイプの時はたどり着いた場所にタップがあったとして処理
			(Vector2 start, Vector2 end)=>{
				 CheckTouch(end);
			});

		_LateUpdateCommand = ()=>{
			if(!IsReadyCollisionCheck()) return;

			CastRay(_TapPosition);
		};

		// 終了。DATypeが何かしらになってたらそれに合わせて実行する
		_CheckCommand = ()=>{
			if(!_IsDirectApproachStart) { return false; }


			if(CheckLeaveAlone(leave,5.0f))
			{
				// 入力がなければ放置になります。
				_DirectApproachType = DirectApproach.Select3;
			}

			// 入力があったら終了させる
			CheckInput();

			return false;
		};
	}


	
	/// <summary>
	/// Counts idle time only while no result exists; once the total reaches sec, and leave is true,
	/// it reports idle on every later check. InitDirectApproach resets the timer.
	/// </summary>
	bool CheckLeaveAlone(bool leave, float sec)
	{
		bool result = false;
		if(_DirectApproachType == DirectApproach.None)
		{
			_DirectApproachLeaveTimer += Time.deltaTime;
			if(_DirectApproachLeaveTimer >= sec && leave == true)
			{
				result = true;
			}
		}
		return result;
	}


	/// <summary>
	/// Only the nearest hit counts, so a non-target collider in front blocks the target and the tap
	/// reads as a miss; returns the matching name or an empty string.
	/// </summary>
	string IsTapCollider(Vector3 tapPosition, params string[] TargetColliderNames) {
		if(TargetColliderNames.Length == 0) return string.Empty;
		Ray ray = _VisitCamera.ScreenPointToRay(tapPosition);
		RaycastHit hit = new RaycastHit();
		// Rayが当たったら名前を照合する
		if (Physics.Raycast(ray, out hit))
		{
			// 一致した時に文字列を返す
			for(int i = 0; i < TargetColliderNames.Length; i++)
			{
				if(hit.collider.gameObject.name != TargetColliderNames[i]) {continue;}
				return TargetColliderNames[i];
			}
		}

		return string.Empty;
	}


	/// <summary>
	/// Checks every collider the ray passes through, so a target counts even behind others; the
	/// first hit in the returned array matching any name wins.
	/// </summary>
	string IsTapCollidersAll(Vector3 tapPosition, params string[] TargetColliderNames) {
		if(TargetColliderNames.Length == 0) return string.Empty;

		Ray ray = _VisitCamera.ScreenPointToRay(tapPosition);
		RaycastHit [] hit = null;
		hit = Physics.RaycastAll(ray);

		if (hit == null || hit.Length == 0) {
			return string.Empty;
		}

		  foreach (var colRel in hit) {
             foreach (string colName in TargetColliderNames) {
                if (colRel.collider.gameObject.name != colName) { continue; }
                return colName;
            }
          }

		return String.Empty;
	}

	/// <summary>
	/// Acts once the result is a valid slot. The last slot is the idle outcome and gets no
	/// feedback; other slots give success feedback when DA_Number marks them, else tap feedback
	/// unless the challenge already gave its own (IsDirectArroachEX). With three rows and DA_Number
	/// [1,0,0], Select0 plays success, Select1 a tap, Select2 nothing. Then colliders are disabled,
	/// the jump is made and the corner menu returns.
	/// </summary>
	bool CheckInput() {
		bool Result = false;
		if( (int)_DirectApproachType > -1 && DA_BranchList.Count > (int)_DirectApproachType ) {
			DACleanUp();
			if( DA_Number.Count == (int)_DirectApproachType + 1 ) // 放置
			{
				if( DA_Number[ (int)_DirectApproachType ] == 1 )
				{
					Debug.Log("放置だけど大成功");
				}
				else
				{
					Debug.Log("放置");
		        }
			}
			else
			{
				if( DA_Number[ (int)_DirectApproachType ] == 1 )
				{
					_TouchUI.Success();
					SoundMan.RequestSE(DASuccesSE);
				}
				else if( IsDirectArroachEX == false )
				{
					_TouchUI.Tap();
					SoundMan.RequestSE(99, null);
				}
			}

			ResetCommandFromGroupID( DA_BranchList[ (int)_DirectApproachType ] );

			Result = true;
			
			_IsDirectApproachStart = false;
			CornerButton.Ins.setVisible(true);
		}
		return Result;
	}

	/// <summary>
	/// Uses the shortest signed angle between the reference and current pitch, so wrapping at 360
	/// is handled: 350 and 8 differ by 18 degrees and pass the default 15.
	/// </summary>
	bool GyroCheck(float startdeg) {
		if( isSupportGyro == false ) { return false; }
		float fseg = Mathf.Abs(Mathf.DeltaAngle(startdeg, Input.gyro.attitude.eulerAngles.x));
		Debug.Log("角度 : " + fseg);
		return fseg >= GyroOKDegree;
	}

	[Header("ジャイロがOKとみなす角度")]
	public float GyroOKDegree = 15.0f;
	#endregion


   /// <summary>
   /// Converts layer 0 normalized time to seconds in a 300 frame, 30 frames per second cycle: 0.25
   /// becomes 75 frames, which is 2.5 seconds.
   /// </summary>
   float GetRealTimeRhythmMotion(){
		float RhythmMotionZeroLevel = AnimatorExtension.NormalizeTime(_PlayerController.AnimGroup.BodyAnimator, 0);

        // リズム計算
        float number = RhythmMotionZeroLevel * RhythmMotionTotalFrame;

        // 実時間
        float RhythmMotion = number / RhythmMotionFrameRate;

        return RhythmMotion;
    }


	void CreateDebugObject(Vector3 position){
	}

	/// <summary>
	/// Drives the end-of-episode flow; it is updated only through PhaseTrailer while the main
	/// machine is in Trailer.
	/// </summary>
	FinStateMachine _FinStateMachine = new FinStateMachine();
	//再開始したときの処理の判別フラグ
	bool _IsFromContinue = false;
	// 購入対象の商品
	ShopItemMan.Data _ShopMenkaData;
	/// <summary>
	/// Steps of the end-of-episode flow; the NextEpisode, EndlessMode and ReturnMainMenu states all
	/// hand back to the main machine's Finish.
	/// </summary>
	enum FinFlow
	{
		Init,
		Start,
		DialogAllClear,
		Trailer,
		DialogBonus,
		DialogBuy,
		CheckTier,
		ListEp2OrFullPack,
		ShopInfo,
		NextEpisode,
		EndlessMode,
		WaitingMode,
		ReturnMainMenu,
	}

	[System.Serializable]
	private class FinStateMachine : StateMachine<FinFlow>{}

	/// <summary>
	/// Only registers the states; the flow begins when TrailerInit sets Start.
	/// </summary>
	void SetupFinFlow()
	{
		_FinStateMachine.SetStateMachineName(this, string.Empty);
		
		SetupFinStateInit();
		SetupFinStateStart();
		SetupFinStateAllClearBonusDialog();
		SetupFinStateTrailer();
		SetupFinStateBonusDialog();
		SetupFinStateDialogBuy();
		SetupFinStateCheckTier();
		SetupFinStateListEp2OrFullpack();
		SetupFinStateShopInfo();
		SetupFinStateNextEpisode();
		SetupFinStateEndlessMode();
		SetupFinStateWaitingMode();
		SetupFinStateReturnMainMenu();
	}

	void SetupFinStateInit()
	{
		_FinStateMachine.Add( FinFlow.Init
						 , ()=>{
						   	},
						   ()=>{
						   	},
						   ()=>{
						   	});
	}

	/// <summary>
	/// Chooses the ending path: no reserved trailer returns to the menu, the EP6 visit shows the
	/// all-clear dialog, and other episodes play the next-episode trailer. A continue into the
	/// next-episode flow first fills CurrentMenkaiID from the character and episode.
	/// </summary>
	void SetupFinStateStart()
	{
		_FinStateMachine.Add( FinFlow.Start
						 , ()=>{
						   	},
						   ()=>{
						   		if(UIMan.IsNextEpisodeFromContinue){
							   		UIDef.Chara chara = UIMan.CurrentChara;
							   		UIDef.Episode episode = MainSystem.Ins.GetCurrentEpisode();

							   		SetCurrentMenkaiIdForNextNoticePlayIfNull(chara,episode);
							   		UIMan.IsNextEpisodeFromContinue = false;
						   		}

								if( IsEpisodeLastVisit() == false)
						   		{
						   			_FinStateMachine.SetState(FinFlow.ReturnMainMenu);
						   		}
						   		else
						   		{
						   			if(IsLastEpisode() == true)
						   			{
						   				_FinStateMachine.SetState(FinFlow.DialogAllClear);
						   			}
						   			else
						   			{
						   				_FinStateMachine.SetState(FinFlow.Trailer);
						   			}
						   		}
						   	},
						   ()=>{
						   	});
	}

	/// <summary>
	/// Shows the all-clear dialog on enter and moves to EndlessMode once button 0 is pressed.
	/// </summary>
	void SetupFinStateAllClearBonusDialog()
	{
		// 全話クリアダイアログ
		FinFlow state = FinFlow.DialogAllClear;
		bool isEndDialog = false;
		Action enter = ()=>{
			isEndDialog = false;

			string dialogid = string.Concat(DialogPrefix, 1601);
			DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents(
				button0event : ()=>{
					isEndDialog = true;

				},
				button1event : null,
				button2event : null,
				button3event : null
			);

			//ダイアログ生成
			DialogSystem.Ins.CreateDialog(dialogid, ev);
		};

		Action update = ()=>{
			if(isEndDialog)
			{
				_FinStateMachine.SetState(FinFlow.EndlessMode);
			}
		};


		Action exit = ()=>{

		};

		_FinStateMachine.Add(state, enter, update, exit);

	}

	/// <summary>
	/// Waits for the trailer UI to be built and for its end button, then stops the BGM and marks
	/// the next notice as played. A free phone event for this episode shows the bonus dialog and
	/// unlocks it in the gallery save; otherwise an unbought next episode goes to CheckTier and a
	/// bought one to NextEpisode.
	/// </summary>
	void SetupFinStateTrailer()
	{
		// 次のエピソードのトレーラー
		FinFlow state = FinFlow.Trailer;
		Action enter = ()=>{
			CreateTrailer();
			UIMan.IsNextEpisodeBuyMode = true;
		};

		Action update = ()=>{
			// トレーラーの生成が終わるまで待つ
			if(_IsCreateCoroutineEnd == false) { return; }
			// トレーラーが終わるまで待つ
			if(isTrailerEnd() == false) { return; }

			// ここからトレーラーの終了時の処理
			SoundMan.RequestStopBGM();

			// 現在のエピソードの電話イベント特典があるか
			UIDef.Episode currentEp = MainSystem.Ins.GetCurrentEpisode();
			// A phone event counts as this episode's bonus when its ProductID is the string none
			// and its scenario maps to the current episode.
			var list = Singleton<ShopItemMan>.Ins.CharaDataList.Where(d => d.Content == UIDef.ContentType.TelephoneEvent)
							.Where(d => d.ProductID == "none");
			bool hasTelep = list.Any(d => UIDef.ToEpisode( d.ScenarioID ) == currentEp);

			UIDef.Episode nextEp = currentEp + 1;
			bool IsNextEpBought = Singleton<ShopItemMan>.Ins.IsBuyEpisode(nextEp);


			EndNextNoticeToSaveData();

			FinFlow nextFlow = (hasTelep == true) ? FinFlow.DialogBonus :
									(IsNextEpBought == false) ? FinFlow.CheckTier : FinFlow.NextEpisode;

			if( hasTelep == true ) {
				SoundMan.RequestSE(174, null);

				ShopItemMan.Data data = list.FirstOrDefault(d => UIDef.ToEpisode(d.ScenarioID) == currentEp);
				Save.GalleryData galleryData = SaveDataManager.I.GetSaveData<GalleryData>();
				GallerySystem.GalleryInfo info = galleryData.GetCharacterInfo();

				info.TelephoneFlag[data.EtcID] = true;
				SaveDataManager.I.SetSaveData<GalleryData>(galleryData);
				SaveDataManager.I.Save<GalleryData>();	
			} else {
				SoundMan.RequestSE(214, null);
			}

			_FinStateMachine.SetState(nextFlow);
		};

		Action exit = ()=>{
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Clears the IsNextNoticePlay flag that TrailerInit saved when the trailer began.
	/// </summary>
	void EndNextNoticeToSaveData(){
		// 次の話の予告再生終了を保存
		Save.Scenario data = SaveDataManager.I.GetSaveData<Save.Scenario>();
		data.IsNextNoticePlay = false;
		SaveDataManager.I.SetSaveData<Save.Scenario>(data);
		SaveDataManager.I.SaveNextNotice();

	}

	void CreateTrailer()
	{
		StartCoroutine( CreateTrailerCorutine() );
	}

	private bool isTrailerPlayEnd = false;
	private bool _IsCreateCoroutineEnd = false;

	GameObject EpNext = null;

	/// <summary>
	/// Clears the reservation so IsRunTrailer does not fire again, shows the next-episode UI and
	/// builds EpNext{character}{episode}: character 0 and episode 3 give
	/// Prefabs/UI/EpNext/EpNext03. Button00 plays the Start animation; Button01 starts disabled and
	/// ends the trailer when clicked. Completion is reported only after the fade chosen by
	/// TrailerFadeOff ends. Without an episode number the trailer counts as ended at once.
	/// </summary>
	IEnumerator CreateTrailerCorutine()
	{
		_IsCreateCoroutineEnd = false;
		ScenarioMan.Ins.SetReserveTrailer( false );

		var nextepui = transform.parent.FindChild("SNSandNextEP/NextEpisodeUI");
		if( nextepui != null )
			nextepui.gameObject.SetActive( true );

		int number = GetEpNo();

		if( number == -1 ) { 
			isTrailerPlayEnd = true; _IsCreateCoroutineEnd = true; yield break;
		}

		isTrailerPlayEnd = false;
		int charanum = MainSystem.Ins.CharacterNoNow;
		string prefabname = "Prefabs/UI/EpNext/EpNext{0}{1}".Formats(charanum, number);
		Debug.Log( "prefab " + prefabname );

		var prefab = AB.AssetBundleManager.LoadAsset(prefabname);
		if( prefab != null )
			EpNext = Instantiate( prefab ) as GameObject;
		
		if( EpNext != null )
			EpNext.transform.SetParent( nextepui, false );

		var button1 = EpNext.transform.FindChild("Button01").GetComponent<UnityEngine.UI.Button>();
		if( button1 != null ) {
			button1.interactable = false;
			UnityEngine.Events.UnityAction ev1 = () => { 
				button1.interactable = false;
				isTrailerPlayEnd = true;
			};
			button1.onClick.AddListener( ev1 );
		}

		var button0 = EpNext.transform.FindChild("Button00").GetComponent<UnityEngine.UI.Button>();
		if( button0 != null ) {
			button0.interactable = true;
			UnityEngine.Events.UnityAction ev0 = () => { 
				button0.interactable = false;
				SoundMan.RequestSE(214, null);
				EpNext.GetComponent<Animator>().SetTrigger("Start"); 
			};
			button0.onClick.AddListener( ev0 );
		}

		TrailerFadeOff();

		while(true)
		{
			// フェードが終わるまで待つ
			bool isEnd = (_IsFromContinue == true)? (FadeManager.IsFade == false) : (_IsActiveFadeText == false) ;
			if(isEnd)	{	break;		}
			yield return null;
		}
		_IsCreateCoroutineEnd = true;
	}

	/// <summary>
	/// Shows the bonus dialog with the phone event's name; once closed, an unbought next episode
	/// goes to CheckTier and a bought one to NextEpisode.
	/// </summary>
	void SetupFinStateBonusDialog()
	{
		// 特典ダイアログ
		FinFlow state = FinFlow.DialogBonus;

		bool isDialogEnd = false;
		Action enter = ()=>{
			string dialogid = string.Concat(DialogPrefix, 1602);

			UIDef.Episode currentEp = MainSystem.Ins.GetCurrentEpisode();
			ShopItemMan.Data data = Singleton<ShopItemMan>.Ins.CharaDataList.Where(d => d.Content == UIDef.ContentType.TelephoneEvent)
				.Where(d => d.ProductID == "none")
				.Where(d => UIDef.ToEpisode(d.ScenarioID) == currentEp).FirstOrDefault();

			string contentname = TextReplace.DelecteNewLine(data.ContentName);
			isDialogEnd = false;
			DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents(
				button0event : ()=>{
					isDialogEnd = true;
				},
				button1event : null,
				button2event : null,
				button3event : null
			);

			//ダイアログ生成
			DialogSystem.Ins.CreateDialog(dialogid, ev, string.Empty, contentname);
		};

		Action update = ()=>{
			if(!isDialogEnd){return;}

			UIDef.Episode currentEp = MainSystem.Ins.GetCurrentEpisode();
			UIDef.Episode nextEp = currentEp + 1;
			bool IsNextEpBought = Singleton<ShopItemMan>.Ins.IsBuyEpisode(nextEp);

			FinFlow nextFlow = (IsNextEpBought == false) ? FinFlow.CheckTier : FinFlow.NextEpisode;
			_FinStateMachine.SetState(nextFlow); 
		};


		Action exit = ()=>{

		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Button 0 counts store products available for this visit: one opens its shop info, two opens
	/// the list to choose between them, and any other count leaves the state unchanged. Button 1
	/// shows the buy-induction dialog.
	/// </summary>
	void SetupFinStateDialogBuy()
	{
		// 購入ダイアログ
		FinFlow state = FinFlow.DialogBuy;

		Action enter = ()=>{
			string dialogid = string.Concat(DialogPrefix, 1604);
			DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents(
				button0event : ()=>{
					List<ShopItemMan.Data> exists = Singleton<ShopItemMan>.Ins.CharaDataList
						.Where(d => d.EtcID == this.CurrentMenkaiID)
						.Where(d => Purchaser.Ins.IsExistProductID(d.ProductID))
						.ToList();
					
					int count = exists.Count;
					if(count == 1){
						_ShopMenkaData = exists.FirstOrDefault();
						if(_ShopMenkaData == null){
							Debug.LogError("VisitController SetupFinStateDialogBuy(): SetupFinStateDialogBuy not found existList!");
						}
					_FinStateMachine.SetState(FinFlow.ShopInfo);
					}else if(count == 2){
						_FinStateMachine.SetState(FinFlow.ListEp2OrFullPack);
					}
				},
				button1event : ()=>{
					CreateBuyInductionDialog();
				},
				button2event : null,
				button3event : null
			);

			//ダイアログ生成
			DialogSystem.Ins.CreateDialog(dialogid, ev);
		};

		Action update = ()=>{
		};


		Action exit = ()=>{
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Names the first available product that is not a full pack; with none, the flow returns to
	/// the menu, as it also does on cancel.
	/// </summary>
	void CreateBuyInductionDialog() 
	{
		// 購入誘導
		string dialogid = string.Concat(DialogPrefix, 1600) ;
		DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents
		{
			buttonCancel = ()=>{
				_FinStateMachine.SetState(FinFlow.ReturnMainMenu);
			}
		};
		ShopItemMan.Data data= Singleton<ShopItemMan>.Ins.CharaDataList
			.Where(d => d.EtcID == this.CurrentMenkaiID)
			.Where(d => Purchaser.Ins.IsExistProductID(d.ProductID))
			.Where(d => !d.IsFullpack)
			.FirstOrDefault();

		if(data == null){
			_FinStateMachine.SetState(FinFlow.ReturnMainMenu);
			return;
		}
		
		//ダイアログ生成
		DialogSystem.Ins.CreateDialog(dialogid, ev, string.Empty, data.ContentName);
	}

	/// <summary>
	/// Starts the price download for this visit's products behind a loading dialog. On completion,
	/// the number of available products picks the next step: none shows dia_1603, one or two go to
	/// DialogBuy. A failure report or the timeout shows dia_1605 with the next episode's name. Both
	/// error dialogs wait in WaitingMode until their button returns to the menu.
	/// </summary>
	void SetupFinStateCheckTier()
	{
		// 価格ダウンロードをチェック
		FinFlow state = FinFlow.CheckTier;

		GameTimer timer = new GameTimer(1f, false);
		GameTimer failedTimer = new GameTimer(3f, false);
		Action enter = ()=>{

			List<string> idList = Singleton<ShopItemMan>.Ins.CharaDataList
			.Where(d => d.EtcID == this.CurrentMenkaiID)
			.Select(d => d.ProductID)
			.ToList();
			if(idList.isEmpty()){
				Debug.Log("リストがないよ" + this.CurrentMenkaiID);
			}
			Purchaser.Ins.StartTierDownload( idList, null);
			// ダイアログ開く
			DialogSystem.Ins.CreateDialog("dia_3000", default(DialogSystem.ButtonEvents), string.Empty);
			DialogSystem.Ins.OpenLoadingDialog(false);

			timer.ResetTime();
			failedTimer.ResetTime();
		};

		Action update = ()=>{
			// ロード中
			if( Purchaser.Ins.IsTierDownloadEnd() == true )
			{
				List<ShopItemMan.Data> exists = Singleton<ShopItemMan>.Ins.CharaDataList
					.Where(d => d.EtcID == this.CurrentMenkaiID)
					.Where(d => Purchaser.Ins.IsExistProductID(d.ProductID)).ToList();
				int count = exists.Count;
				if(count == 0)
				{
					// 購入できる商品がない
					DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents
					{
						button0event = ()=>{
							_FinStateMachine.SetState(FinFlow.ReturnMainMenu);
						}
					};
					DialogSystem.Ins.CreateDialog("dia_1603", ev);
					_FinStateMachine.SetState(FinFlow.WaitingMode);
					return;
				}
				else if(count == 1){
					_ShopMenkaData = exists.FirstOrDefault();
					if(_ShopMenkaData == null){
						Debug.LogError("VisitController SetupFinStateDialogBuy(): SetupFinStateDialogBuy not found existList!");
					}
					_FinStateMachine.SetState(FinFlow.DialogBuy);
					return;
				}
				else if(count == 2){

					_FinStateMachine.SetState(FinFlow.DialogBuy);
					return;

				}
			}
			failedTimer.Update(1f);
			if(failedTimer.IsTimeUp() || Purchaser.Ins.IsTireFailuer())
			{
					UIDef.Episode next = MainSystem.Ins.GetCurrentEpisode() + 1;
					ShopItemMan.Data nextData = Singleton<ShopItemMan>.Ins.GetData(next);
					DialogSystem.ButtonEvents ev = new DialogSystem.ButtonEvents
					{
						button0event = ()=>{
							_FinStateMachine.SetState(FinFlow.ReturnMainMenu);
						}
					};
					DialogSystem.Ins.CreateDialog("dia_1605", ev, string.Empty, nextData.ContentName);
					_FinStateMachine.SetState(FinFlow.WaitingMode);
			}
		};

		Action exit = ()=>{
			// ロード中ダイアログを消す
			DialogSystem.Ins.CloseLoadingDialog();
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Lists this visit's products; picking one stores it and opens ShopInfo, and the corner option
	/// button goes back to DialogBuy. Leaving closes the list, the header and the corner actions.
	/// </summary>
	void SetupFinStateListEp2OrFullpack()
	{
		FinFlow state = FinFlow.ListEp2OrFullPack;

		Action enter = ()=>{
			ShopItemMan.Ins.CheckAndSetHave();
			UIShopItemList.Open();

			Action<ShopItemMan.Data> ok = (data)=>{
					_ShopMenkaData = data;
					// 購入情報へ
					_FinStateMachine.SetState(FinFlow.ShopInfo);

					ShopItemMan.Ins.ClearNew(data.ID);
			};
			// 購入可能商品のみのリストを作る
			List<UIShopItemBanner.Data> dataList = Singleton<ShopItemMan>.Ins.GetDataListFromEtcID(this.CurrentMenkaiID)
				.Select(d => UIShopItemBanner.Data.Convert(d, ok ))
				.ToList();

			UIShopItemList.UpdateItemList(
				dataList,
				UIDef.ContentType.Episode
			);
			UISabotStatusBar.OpenOnlyHeader(localization.GetInstance().getKey("ctc_cs_TitleSystem_epBuy_text"));

			UISabotStatusBar.Header.OpenCategoryNameAndOneTab(localization.GetInstance().getKey("ctc_mainmenu_menu_shop"), localization.GetInstance().getKey("ctc_cs_TitleSystem_epBuy_text"));

			// オプションボタン アクション再登録
			CornerButton.Ins.SetAction(
				onClickOption : ()=>{
					_FinStateMachine.SetState(FinFlow.DialogBuy);

				},
				onClickPause : null,
				onClickAuto : null,
				onClickHistory : null
				);
		};

		Action update = ()=>{
		};

		Action exit = ()=>{
			UIShopItemList.Close();
			UISabotStatusBar.Close();

			CornerButton.Ins.ClearAction();
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Enter receives the previous state, so the back action returns to the list when it came from
	/// there and to DialogBuy otherwise; completing the purchase goes to NextEpisode.
	/// </summary>
	void SetupFinStateShopInfo()
	{
		// 購入情報パネル
		FinFlow state = FinFlow.ShopInfo;

		Action<FinFlow> enter = (pre)=>{

			Action toNextEpisode = ()=>{
					_FinStateMachine.SetState(FinFlow.NextEpisode);
			};
			Action toPrevious = ()=>{
				FinFlow next =
				(pre == FinFlow.ListEp2OrFullPack)?FinFlow.ListEp2OrFullPack :
									FinFlow.DialogBuy;
				_FinStateMachine.SetState(next);

			};

			UIShopInfo.OpenShopNoCheckTier(_ShopMenkaData, toNextEpisode, toPrevious);
			UISabotStatusBar.OpenOnlyHeader( localization.GetInstance().getKey("ctc_cs_TitleSystem_epBuy_text") );
		};

		Action update = ()=>{
		};

		Action<FinFlow> exit = (next)=>{
			UIShopInfo.Close();
			UISabotStatusBar.Close();

			CornerButton.Ins.ClearAction();
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// The main machine goes to Finish, where _IsEnterTrailer makes PhaseFinished consume the item
	/// and leave instead of re-entering the trailer.
	/// </summary>
	void SetupFinStateNextEpisode()
	{
		FinFlow state = FinFlow.NextEpisode;
		Action enter = ()=>{
			UIMan.IsNextEpisodeBuyMode = false;
		};

		Action update = ()=>{
			_StateMachine.SetState( State.Finish );
		};

		Action exit = ()=>{
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	void SetupFinStateEndlessMode()
	{
		FinFlow state = FinFlow.EndlessMode;
		Action enter = ()=>{
			UIMan.IsNextEpisodeBuyMode = false;
		};

		Action update = ()=>{
			_StateMachine.SetState( State.Finish );
		};

		Action exit = ()=>{
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Idles while an error dialog is open; the dialog's button sets ReturnMainMenu.
	/// </summary>
	void SetupFinStateWaitingMode()
	{
		FinFlow state = FinFlow.WaitingMode;
		Action enter = ()=>{
			UIMan.IsNextEpisodeBuyMode = false;
		};

		Action update = ()=>{
		};

		Action exit = ()=>{
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	void SetupFinStateReturnMainMenu()
	{
		FinFlow state = FinFlow.ReturnMainMenu;
		Action enter = ()=>{
			UIMan.IsNextEpisodeBuyMode = false;
		};

		Action update = ()=>{
			_StateMachine.SetState( State.Finish );
		};

		Action exit = ()=>{
		};

		_FinStateMachine.Add(state, enter, update, exit);
	}

	/// <summary>
	/// Called every frame from the main machine's Trailer state.
	/// </summary>
	void PhaseTrailer() {
		_FinStateMachine.UpdateState();
	}

	bool isTrailerEnd() {
		return isTrailerPlayEnd;
	}

	bool IsLastEpisode()
	{
		UIDef.Episode currentEp = MainSystem.Ins.GetCurrentEpisode();
		return currentEp == UIDef.Episode.EP6;
	}

	/// <summary>
	/// A reserved trailer is the only sign checked for this visit being the episode's last.
	/// </summary>
	bool IsEpisodeLastVisit()
	{
		return ScenarioMan.Ins.IsReserveTrailer;
	}

	/// <summary>
	/// Saves IsNextNoticePlay, creates an episode backup and hides the character before FinFlow
	/// starts; isFromContinue is stored for TrailerFadeOff and the fade wait in
	/// CreateTrailerCorutine.
	/// </summary>
	void TrailerInit(bool isFromContinue = false) {
		// 次の話の予告再生を保存
		Save.Scenario data = SaveDataManager.I.GetSaveData<Save.Scenario>();
		data.IsNextNoticePlay = true;
		SaveDataManager.I.SetSaveData<Save.Scenario>(data);
		SaveDataManager.I.SaveNextNotice();
	
		Singleton<SaveDataManager>.Ins.CreateEpisodeBackup();

		// Player非表示
		_PlayerController.Costume.SetVisible(false);

		_FinStateMachine.SetState( FinFlow.Start );

		_IsFromContinue = isFromContinue;
	}

	/// <summary>
	/// After a continue the screen fades in from black; after a played visit the monologue fade is
	/// cleared instead, each over 0.5 seconds.
	/// </summary>
	void TrailerFadeOff()
	{
		if(_IsFromContinue == true)
		{
			FadeManager.setBlackIn( 0.5f , true );
		}
		else
		{
			ClearFadeText(time : 0.5f );
		}
	}

	/// <summary>
	/// トレーラー用の話数を取得する
	/// </summary>
	int GetEpNo() {
		// Without a visit ID the current episode value is used; otherwise the number comes from
		// the ID through SubStringLast(3, 1) and ToInt.
		if (string.IsNullOrEmpty (CurrentMenkaiID)) {
			return (int)MainSystem.Ins.GetCurrentEpisode();
		}
		return (CurrentMenkaiID.SubStringLast(3, 1).ToInt());
	}
}
