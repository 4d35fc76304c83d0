/*
 * Drives the phone-like home screen as a finite state machine. Awake loads any UI prefabs left
 * empty and registers one set of start, update and end handlers per State. On first read, each
 * subsystem property either finds an existing system or instantiates its prefab under this object.
 * Transitions come from ChangeState, from SetState calls inside handlers, or from a static request
 * flag that is consumed when this scene's SceneController reports entry. Scene enter and exit
 * switch the status bar, the room BGM and every child Canvas; each canvas's enabled flag is stored
 * on exit and restored on the next entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sabot OS
/// UI と 各システムへの橋渡し、ステートの管理を行う
/// UIMap, Message, Gift, Shop, Gallery, Setting を必要に応じて新規作成。それぞれUIリソースをもつ。
/// </summary>
public class SABOT_OS : Singleton<SABOT_OS>
{
	/// <summary>
	/// Unlike the other system properties, this one never instantiates a prefab. It stays null if
	/// no MainMenuSystem already exists in the scene.
	/// </summary>
	public MainMenuSystem MenuSys { get { GetOrFindSystem(ref _MainMenuSystem); return _MainMenuSystem; } }
	public UIMapSystem MapSys { get { GetOrFindOrCreateSystem(ref _UIMapSystem, Prefab_UIMap, "UIMap"); return _UIMapSystem; } }
	public MessageSystem MsgSys { get { GetOrFindOrCreateSystem(ref _MessageSystem, Prefab_Message, "Message"); return _MessageSystem; } }
	public GiftSystem GiftSys { get { GetOrFindOrCreateSystem(ref _GiftSystem, Prefabs_Gift, "Gift"); return _GiftSystem; } }
	public ShopSystem ShopSys { get { GetOrFindOrCreateSystem(ref _ShopSystem, Prefabs_Shop, "Shop"); return _ShopSystem; } }
	public GallerySystem GallerySys { get { GetOrFindOrCreateSystem(ref _GallerySystem, Prefabs_Gallery, "Gallery"); return _GallerySystem; } }
	public SettingSystem SettingSys { get { GetOrFindOrCreateSystem(ref _SettingSystem, Prefabs_Setting, "SettingMenu"); return _SettingSystem; } }
	public State CurrentState { get { return _StateMachine.CurrentState; } }
	public SceneController MainSceneController { get; private set; }

	[SerializeField] private GameObject _BGPanelObj = default;
	/// <summary>
	/// Any of these left null in the Inspector is loaded from the asset bundle by PrefabCheckAll in
	/// Awake. That has to happen before a system property below is first read.
	/// </summary>
	[SerializeField]
	private GameObject
		Prefab_UIMap,
		Prefab_Message,
		Prefabs_Gift,
		Prefabs_Gallery,
		Prefabs_Shop,
		Prefabs_Setting;
	// Init回避のため最初はAWAKEで行う
	#region UnityFunction
	private void Awake()
	{
		// Prefabs are loaded first because the system properties read in Start instantiate them.
		// The state machine is registered here so that ChangeState works from Start onward.
		PrefabCheckAll();
		SetupState();	// １つだけ強制Init, Awake
		_wallPaper = this.GetDeepChildComponent<Animator>("WallPaper");
	}

	private void Start()
	{
		// 各Activeを呼んで非アクティブにしておく
		MenuSys.Activate(false);
		// Reading each property finds or creates every subsystem up front and then switches it
		// off, so no screen is visible until a state handler turns one on.
		MapSys.Activate(false);
		MsgSys.Activate(false);
		GiftSys.Activate(false);
		ShopSys.Activate(false);
		GallerySys.Activate(false);
		SettingSys.Activate(false);

		// The enter and exit events only report later changes. The current focus is therefore
		// applied once after subscribing: a focused scene runs the enter path, and an unfocused
		// one runs the exit path.
		var scene_controller = GetComponent<SceneController>();
		scene_controller.EvSceneEnter += this.SABOT_OS_EvSceneEnter;
		scene_controller.EvSceneExit += this.SABOT_OS_EvSceneExit;
		// メニュー起動関係
		SABOT_OS_EvScene( scene_controller.IsFocus);

		// 時間ごとのメニュー設定
		SetWallPaper(Singleton<MainSystem>.Ins.TimeZoneNow);
	}

	private void Update()
	{
		// Only runs the current state's update handler. Pending RequestStateChange calls are not
		// consumed here; they are consumed on scene entry.
		_StateMachine.UpdateState();
	}
	#endregion UnityFunction

	/// <summary>
	/// FSM のステートを変更
	/// </summary>
	/// <param name="state">変更するステート</param>
	public void ChangeState(State state)
	{
		// A request for the current state is ignored, so its end and start handlers do not run
		// again. Handlers that call _StateMachine.SetState directly skip this check.
		if (state == _StateMachine.CurrentState)
		{
			return;
		}
		_StateMachine.SetState(state);
	}

	/// <summary>
	/// MainMenuに戻る
	/// </summary>
	public void ReturnMainMenu()
	{
		ChangeState(State.MainMenu);
	}

	/// <summary>
	/// 壁紙変更　アニメーターでできる
	/// </summary>
	/// <param name="type"></param>
	public void ChangeWallPaper(MainSystem.TimeZone type)
	{
		// ChangeWallPaper plays the animator's transition states, while SetWallPaper jumps
		// straight to the resting ones. Any other TimeZone value leaves the animator unchanged.
		switch (type)
		{
			case MainSystem.TimeZone.Morning:     _wallPaper.Play("ToMorning"); break;
			case MainSystem.TimeZone.Afternoon:   _wallPaper.Play("ToNoon"); break;
			case MainSystem.TimeZone.Night:       _wallPaper.Play("ToNight"); break;
		}
	}

	/// <summary>
	/// 壁紙の変更
	/// </summary>
	/// <param name="type"></param>
	public void SetWallPaper(MainSystem.TimeZone type)
	{
		switch (type)
		{
			case MainSystem.TimeZone.Morning:     _wallPaper.Play("Morning"); break;
			case MainSystem.TimeZone.Afternoon:   _wallPaper.Play("Noon"); break;
			case MainSystem.TimeZone.Night:       _wallPaper.Play("Night"); break;
		}
	}

	/// <summary>
	/// 他のオブジェクトが最初のオブジェクトにかぶらないようにする
	/// </summary>
	public void SetFront()
	{
		// As the last sibling, this UI draws after its siblings and so appears on top of them.
		transform.SetAsLastSibling();
	}

	/// <summary>
	/// Advmapから別シーンに行くときはこの関数を使います。
	/// </summary>
	public void changeAdvMapToMessage()
	{
		MessageSystem.RecentState = State.AdvMap;

		ChangeState(State.Messenger);
	}
	#region StateMachine

	/// <summary>
	/// 状態を管理するステートマシーン
	/// </summary>
	[Serializable]
	private class StateMachine : StateMachine<State> { }

	/// <summary>
	/// UIシステムの状態
	/// </summary>
	public enum State
	{
		Init,		// 初期化
		MainMenu,   // メインメニュー
		AdvMap,     // 通常
		Messenger,	// クエスト確認
		GiftChoose, // プレゼント画面
		Gallery,	// 録音再生
		Shop,		// 通販
		Setting,    // 設定
		Monitoring, // シーン遷移
		Visitation, // カレンダーイベント
		Dream,		// 夢
	}

	/// <summary>
	/// ステートマシンのセットアップ
	/// </summary>
	private void SetupState()
	{
		// Each SetupState method adds exactly one State with its start, update and end handlers.
		// Init gets empty handlers, so leaving it has no side effects.
		_StateMachine.SetStateMachineName(this, string.Empty);
		SetupStateInit();
		SetupStateMainMenu();
		SetupStateMessenger();
		SetupStateMonitoring();
		SetupStateSetting();
		SetupStateVisitation();

		SetupStateGiftChoose();		//託児所遊び用

		SetupStateGallery();
		SetupStateShop();
		SetupStateDream();
		SetupStateAdvMap();
	}

	private void SetupStateInit()
	{
		_StateMachine.Add(
			State.Init,
			() => { /* Do Nothing */ },
			() => { /* Do Nothing */ },
			() => { /* Do Nothing */ });
	}

	/// <summary>
	/// ステート：MainMenu
	/// </summary>
	private void SetupStateMainMenu()
	{
		State myState = State.MainMenu;
		// Runs on every return to the menu. Before anything is shown, it calls CheckAndSetHave on
		// the gallery, telephone-table and shop managers.
		Action<State> stateStart = pre =>
		{
			Singleton<GalleryVisitMan>.Ins.CheckAndSetHave();
			Singleton<TelephoneTableMan>.Ins.CheckAndSetHave();
			Singleton<ShopItemMan>.Ins.CheckAndSetHave();
			// id_num is CharacterNoNow plus one. For example, character 0 gives 1, so the check
			// below compares against "ev1_0023" and "tuto1_0140".
			int id_num = Singleton<MainSystem>.Ins.CharacterNoNow + 1;

			// 夢終了再生する必要ある時
			if((Singleton<ScenarioMan>.Ins.InProgressID ==("ev"+ id_num + "_0023") )
				&&Singleton<TutorialMan>.Ins.InprogressID ==("tuto" + id_num + "_0140"))
			{
				// Redirecting to AdvMap inside the start handler returns before the save, the
				// scenario check and menu activation, so the main menu is not shown in this case.
				_StateMachine.SetState(State.AdvMap);
				return;
			}

			// ギフトからの遷移時は、コメントを使いまわすので、
			// セーブするとコメントが空文字で記録されてしまう
			// ゆえに、現状のコメントで保存しないようにする
			if (pre != State.GiftChoose)
			{
				SaveDataManager.I.SaveMainMenu();
			}

			// ここでどの状態からでもメインメニューに帰ってくると予定を実行する
			Singleton<ScenarioMan>.Ins.CheckNextScenarioInWaitMode();

			// ここでメインメニュー起動処理
			MenuSys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
			// Dream ステートだけ例外で、起動完了処理を行っているので、
			// それ用のフラグ設定必要
		};
		// When leaving for Visitation this returns early, so MenuSys stays active behind it.
		// Visitation's own handlers do nothing, so nothing else hides the menu there.
		Action<State> stateEnd = next =>
		{
			// メインメニューから電話機に行くのはLost
			if(next == State.Visitation)
			{
				return;
			}
			// ここでメインメニュー終了処理
			MenuSys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	// 通常ＡＤＶ画面ここから
	private void SetupStateAdvMap()
	{
		State myState = State.AdvMap;
		// The map system is on exactly while AdvMap is the current state. Gift, Shop, Gallery and
		// Setting follow the same on/off pattern with their own systems.
		Action stateStart = () =>
		{
			MapSys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			MapSys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	/// <summary>
	/// ステート：Messenger
	/// </summary>
	private void SetupStateMessenger()
	{
		State myState = State.Messenger;
		Action<State> stateStart = pre =>
		{
			// Stores the state being left so MessageSystem can use it. This overwrites any value
			// assigned earlier, including the one set in changeAdvMapToMessage.
			MessageSystem.RecentState = pre;
			MsgSys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action<State> stateEnd = next =>
		{
			MsgSys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	private void SetupStateGiftChoose()
	{
		State myState = State.GiftChoose;
		Action stateStart = () =>
		{
			GiftSys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			GiftSys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	private void SetupStateShop()
	{
		State myState = State.Shop;
		Action stateStart = () =>
		{
			ShopSys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			ShopSys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	private void SetupStateGallery()
	{
		State myState = State.Gallery;
		Action stateStart = () =>
		{
			GallerySys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			GallerySys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	private void SetupStateSetting()
	{
		State myState = State.Setting;
		Action stateStart = () =>
		{
			SettingSys.Activate(true);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			SettingSys.Activate(false);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	/// <summary>
	/// ステート：Monitoring
	/// </summary>
	private void SetupStateMonitoring()
	{
		State myState = State.Monitoring;
		Action stateStart = () =>
		{
			// Loads the Monitoring scene without deactivating any subsystem. When the state ends,
			// the wallpaper is reset to the current time zone with SetWallPaper, so no transition
			// animation plays.
			SceneMan.Change(SceneMan.Scene.Monitoring, false, SysDef.InGameStartState.NONE);
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			// もどる場合だいたい時間かわってるからね
			SetWallPaper(Singleton<MainSystem>.Ins.TimeZoneNow);
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	/// <summary>
	/// ステート：Visitation
	/// </summary>
	private void SetupStateVisitation()
	{
		State myState = State.Visitation;
		Action stateStart = () =>
		{
			// ここは、電話以外使われていない
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
			// ロストされる
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}

	/// <summary>
	/// ステート：Dream
	/// </summary>
	private void SetupStateDream()
	{
		State myState = State.Dream;
		// Dream points are reset before the Dream scene is requested, and CornerButton actions are
		// cleared after it. The end handler is empty, and SABOT_OS_EvSceneExit skips its BGM
		// request while the state is Dream.
		Action stateStart = () =>
		{
			// DreamPoint全獲得から起動。Dream以外の遷移はあり得ない。
			Singleton<MainSystem>.Ins.ResetDreamPoint();
			// ここで起動フラグを戻す必要あり。
			// ADVシステムを終了させる。
			// Sabot-OS は残しておく。
			SceneMan.Change(SceneMan.Scene.Dream, false, SysDef.InGameStartState.NONE);

			// 夢行くのちょっと方法ちがうけど。
			Singleton<CornerButton>.Ins.ClearAction();
		};
		Action stateUpdate = () =>
		{
			// Update 必要ない？
		};
		Action stateEnd = () =>
		{
		};
		_StateMachine.Add(myState, stateStart, stateUpdate, stateEnd);
	}
	#endregion StateMachine

	#region SABOT_OS_Control
	/// <summary>
	/// システム間でのステートの変更要求
	/// </summary>
	/// <param name="state">次のステート</param>
	public static void RequestStateChange(State state)
	{
		// The request lives in static fields, so it stays pending until a SABOT_OS scene entry
		// consumes it. A second request before then replaces _NextState.
		_IsNeedStateChange = true;
		_NextState = state;
	}
	/// <summary>
	/// 変更要求があるかどうか
	/// </summary>
	/// <returns></returns>
	public static bool IsNeedStateChange()
	{
		return _IsNeedStateChange;
	}

	/// <summary>
	/// 変更要求があるかどうかの判定と、ステートの変更を行う
	/// </summary>
	private void ChangeStateIfFlag()
	{
		// The flag is cleared before the comparison, so a request for the state that is already
		// current is dropped rather than kept pending.
		if (!_IsNeedStateChange)
		{
			return;
		}
		_IsNeedStateChange = false;

		if (CurrentState == _NextState)
		{
			return;
		}
		Debug.Log("SabotOS Update Change".Red());
		ChangeState(_NextState);
	}

	/// <summary>
	/// SceneControllerの起動終了通知を受ける
	/// </summary>
	/// <remarks>
	/// Sabot OSをDMシーンで使用するために、SceneControllerを使用する。
	/// </remarks>
	/// <param name="isActive"></param>
	private void SABOT_OS_EvScene(bool isActive)
	{
		if (isActive)
		{
			SABOT_OS_EvSceneEnter();
		}
		else
		{
			SABOT_OS_EvSceneExit();
		}
	}

	/// <summary>
	/// 自身（SabotOS.cs)のシーンの起動完了
	/// </summary>
	/// <remarks>
	/// ここでシーンコントローラーから起動完了、終了完了の通知関数の通達を行っているが内部での委譲が必要。
	/// 今後settingSysなどのサブシーンは、シーン管理下においておくべきではないと考える。
	///</remarks>
	private void SABOT_OS_EvSceneEnter()
	{
		// The branches run in priority order. A telephone request or a gallery visit forces
		// Gallery through SetState, which bypasses ChangeState's same-state check and leaves any
		// pending request unconsumed. Only when neither flag is set does a pending request decide
		// the state; without one, MainMenu is used.
		UISabotStatusBar.Open();
		UISabotStatusBar.Header.OpenTimeZone();

		// 電話をすっ飛ばして電話帳からかけた時だけこはいる 
		if (UIMan.IsRequestTelephoneFromVisit)
		{
			_StateMachine.SetState(State.Gallery);
		}
		else if (UIMan.IsGalleryVisit)
		{
			_StateMachine.SetState(State.Gallery);
		}
		else if (!_IsNeedStateChange)
		{
			// サボスOSが起動した場合ステートはInitであることが確定しているので、
			// MainMenuステートに変更する
			ChangeState(State.MainMenu);
		}
		else
		{
			// ここで渡されたステートを使うがChangeStateがあるか分からん・・・
			ChangeStateIfFlag();
		}
		Debug.Log("SABOT_OS_EvSceneEnter");

		// BGMの再生チェック（基本止まっているはずなので再生）
		PlayMainMenuBGM();
		//ここでCanvasをアクティブにする
		SetAciveCanvas();
	}

	/// <summary>
	/// メインメニューのBGMチェック・再生
	/// </summary>
	/// <remarks>
	/// Visitationへの遷移ではコールされない
	/// </remarks>
	private void PlayMainMenuBGM()
	{
		// 特殊例外　電話をっ飛ばして着た時は、そもそもサボコメ入らない
		if (UIMan.IsRequestTelephoneFromVisit)
		{
			// 電話着信になるケースで、予めBGMが停止してしまうのを防ぐため
			return;
		}

		// BGM再生
		var bgmId = Singleton<MainSystem>.Ins.GetMyRoomBGM();
		// Compares the room BGM's command name with the names already playing, so returning to
		// this scene with the same track does not restart it.
		var bgmData = Singleton<SoundMan>.Ins.GetBGMCommand((int)bgmId);
		if (Singleton<SoundMan>.Ins.PlayingBGMs.Contains(bgmData.name))
		{
			// 再生可能なBGMと一致している場合は再生しない（Visitation復旧用）
			return;
		}
		SoundMan.RequestBGM(bgmId);
	}

	/// <summary>
	/// 自身（SabotOS.cs)のシーンの終了完了
	/// </summary>
	/// <remarks>
	/// ここでシーンコントローラーから起動完了、終了完了の通知関数の通達を行っているが内部での委譲が必要。
	/// 今後settingSysなどのサブシーンは、シーン管理下においておくべきではないと考える。
	///</remarks>
	private void SABOT_OS_EvSceneExit()
	{
		// Mirrors entry: the status bar closes, the room BGM is requested unless the state is
		// Dream, and all child canvases are hidden with their previous flags saved.
		UISabotStatusBar.Close();

		Debug.Log("SABOT_OS_EvSceneExit");

		// BGM 停止
		if (CurrentState != State.Dream)
		{
			SoundMan.RequestBGM(Singleton<MainSystem>.Ins.GetMyRoomBGM(true));
		}

		//ここでCanvasを非アクティブにする
		SetNonActiveAndUpdateFlagCanvas();
	}

	/// <summary>
	/// SabotOSの起動終了時以外の処理
	/// </summary>
	private void SetAciveCanvas()
	{
		// Inactive children are included. A canvas recorded on the last exit gets its saved flag
		// back, and one that was not recorded is enabled. On the first entry the dictionary is
		// empty, so every canvas is enabled. A canvas that was disabled before exit stays disabled
		// after the next entry.
		var canvases = GetComponentsInChildren<Canvas>(true);
		foreach (var item in canvases)
		{
			item.enabled = CanvasFlags.ContainsKey(item) == true ? CanvasFlags[item] : true;
		}

		// Because the dictionary is cleared, a second entry without an exit in between enables
		// every canvas.
		CanvasFlags.Clear();
	}

	private void SetNonActiveAndUpdateFlagCanvas()
	{
		// A new dictionary on each exit means only the flags from the most recent exit are
		// restored.
		CanvasFlags = new Dictionary<Canvas, bool>();

		var canvases = GetComponentsInChildren<Canvas>(true);
		foreach (var item in canvases)
		{
			CanvasFlags.Add(item, item.enabled);
			item.enabled = false;
		}
	}
	#endregion SABOT_OS_Control

	/// <summary>
	/// 各プレハブのちぇっくぅ
	/// </summary>
	private void PrefabCheckAll()
	{
		// それぞれのUIプレハブをここでロード。何度もロードしたくない
		PrefabCheck(ref Prefab_UIMap, "Prefabs/UI/UIMap");
		PrefabCheck(ref Prefab_Message, "Prefabs/Message");
		PrefabCheck(ref Prefabs_Gift, "Prefabs/GiftSystem");
		PrefabCheck(ref Prefabs_Gallery, "Prefabs/Gallery");
		PrefabCheck(ref Prefabs_Shop, "Prefabs/Shop");
		PrefabCheck(ref Prefabs_Setting, "Prefabs/Setting");
	}

	/// <summary>
	/// プレハブのロード
	/// </summary>
	/// <param name="prefab"></param>
	/// <param name="prefabPath"></param>
	private void PrefabCheck(ref GameObject prefab, string prefabPath)
	{
		// A prefab assigned in the Inspector takes precedence. Only a null field is loaded from
		// the asset bundle path, so each prefab is loaded at most once per instance.
		if (prefab != null)
		{
			return;
		}
		prefab = AB.AssetBundleManager.LoadAsset<GameObject>(prefabPath);
	}

	/// <summary>
	/// SabotOSが起動する前からオブジェクトが存在している場合に使う
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="system"></param>
	private void GetOrFindSystem<T>(ref T system) where T : BaseSystem
	{
		if (system != null) return;
		// FindObjectOfType searches every loaded scene object, not just this object's children,
		// and returns the first active match.
		system = FindObjectOfType<T>();
	}

	/// <summary>
	/// 各Systemを検索もしくは生成。
	/// </summary>
	/// <remarks>
	/// 使用しているものは、UIMap、メッセンジャー、ギフト、通販、ギャラリー、設定の６つ
	/// </remarks>
	/// <typeparam name="T"></typeparam>
	/// <param name="system"></param>
	/// <param name="prefab"></param>
	/// <param name="name"></param>
	private void GetOrFindOrCreateSystem<T>(ref T system, GameObject prefab, string name) where T : BaseSystem
	{
		if (system != null) return;
		system = FindObjectOfType<T>();
		if (system != null) return;
		// Reached only when no existing instance was found. The prefab is parented here with
		// worldPositionStays false so it keeps its local layout. It is then found again by type,
		// so the prefab must contain a T component for the property to return non-null.
		var obj = Instantiate(prefab);
		obj.transform.SetParent(transform, false);
		obj.name = name;
		system = FindObjectOfType<T>();
	}

	/// <summary>
	/// Holds each child Canvas's enabled flag between a scene exit and the next entry, and is empty
	/// at all other times.
	/// </summary>
	private Dictionary<Canvas, bool> CanvasFlags = new Dictionary<Canvas, bool>();
	private Animator _wallPaper;
	private StateMachine _StateMachine = new StateMachine();
	private MainMenuSystem _MainMenuSystem = default;
	private UIMapSystem _UIMapSystem = default;
	private MessageSystem _MessageSystem = default;
	private GiftSystem _GiftSystem = default;
	private GallerySystem _GallerySystem = default;
	private ShopSystem _ShopSystem = default;
	private SettingSystem _SettingSystem = default;

	/// <summary>
	/// These are static, so the pending request is shared by every SABOT_OS instance and outlives
	/// any one of them.
	/// </summary>
	private static bool _IsNeedStateChange = false;		// State 変更が必要かどうか
	private static State _NextState = State.Init;     // システム間のState変更要求
}
