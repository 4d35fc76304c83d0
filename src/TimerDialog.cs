/*
 * Drives a modal dialog that offers gift, rest and close actions through a small state machine.
 * Hide deactivates the object. Open activates it and waits for the window animator to finish.
 * Normal accepts input, and Close plays the closing animation, then returns to Hide after a short
 * delay. Button interactivity is recomputed whenever the object is enabled and whenever Normal is
 * entered. Every button is locked when Normal is left or when a rest or close action fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// タイマーダイアログ
/// </summary>
public class TimerDialog : UIMonoBehaviour {
	[Serializable]
	class StateMachine : global::StateMachine<State> { }
	/// <summary>
	/// Seconds the Close state waits after triggering the close animation before it moves to Hide.
	/// </summary>
	private const float DestroyDelayTime = 0.2f;
	StateMachine _StateMachine = new StateMachine();
	Animator _WindowAnim;
	UIButton _GiftButton;
	UIButton _RestButton;
	UIButton _CloseButton;
	UIButton _BgPanelButton;
	Image _KeyIconImage;

	enum State {
		Init,
		Open,
		Normal,
		Close,
		Hide
	}

	void Awake() {
		_WindowAnim = this.GetDeepChildComponent<Animator>( "Window" );
		_GiftButton = this.AddDeepChildComponent<UIButton>( "Window/ButtonSet_5/DialogButton01_0" );
		_RestButton = this.AddDeepChildComponent<UIButton>( "Window/ButtonSet_5/DialogButton01_1" );
		_CloseButton = this.AddDeepChildComponent<UIButton>( "Window/CloseBtn" );
		_BgPanelButton = this.AddDeepChildComponent<UIButton>( "BlackPanel" );
		_KeyIconImage = this.GetDeepChildComponent<Image>( "Window/ButtonSet_5/DialogButton01_0/SideIcon" );

		SetButtonAction();

		// ステートのセットアップ
		SetupState();
		// Hide's enter step deactivates the object, so the dialog stays invisible until Open is
		// called.
		_StateMachine.SetState( State.Hide );
	}

	void Update() {
		_StateMachine.UpdateState();
	}

	/// <summary>
	/// Runs on every activation, including the one Open causes, so the tutorial-specific visibility
	/// is recomputed each time the dialog is shown.
	/// </summary>
	void OnEnable () {
		// 着替え可能ならギフトセットボタンは表示しない
		bool isTakeOffer = UIMan.ExecTutorialID == "tuto1_0111" || UIMan.ExecTutorialID == "tuto2_0111";
		SetActiveGiftButton( ! isTakeOffer );

		bool isTutoAccessPoint = UIMan.ExecTutorialID == "tuto1_0151" ||
						UIMan.ExecTutorialID == "tuto2_0151";
		
		// While the close button is hidden, Escape handling in Normal is off too; the background
		// panel keeps its close action.
		_CloseButton.gameObject.SetActive(false == (isTakeOffer || isTutoAccessPoint));

		SetPushButton();
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open () {
		_StateMachine.SetState( State.Open );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close () {
		_StateMachine.SetState( State.Close );
	}

	/// <summary>
	/// 待機状態へ
	/// </summary>
	public void Normal() {
		_StateMachine.SetState( State.Normal );
	}

	/// <summary>
	/// 非表示状態か
	/// </summary>
	/// <returns>The hide.</returns>
	public bool IsHide() {
		return _StateMachine.CurrentState == State.Hide;
	}

	#region SetupState
	/// <summary>
	/// ステートのセットアップ
	/// </summary>
	void SetupState() {
		_StateMachine.SetStateMachineName<TimerDialog>( this );

		SetupStateInit();
		SetupStateOpen();
		SetupStateNormal();
		SetupStateClose();
		SetupStateHide();
	}

	/// <summary>
	/// 初期化ステートのセットアップ
	/// </summary>
	void SetupStateInit () {
		_StateMachine.Add(
			State.Init,
			() => {},
			() => {},
			() => {}
		);
	}

	/// <summary>
	/// 開くステートのセットアップ
	/// </summary>
	void SetupStateOpen () {
		_StateMachine.Add(
			State.Open,
			() => {
				gameObject.SetActive(true);
				_WindowAnim.SetTrigger(AnimState_CheckDialog.OpenTriggerHash);
			},
			() => {
				// Only layer 0 is checked; the dialog stays in Open, with buttons as OnEnable left
				// them, until the open animation ends.
				if (_WindowAnim.IsEndState(0)) {
					_StateMachine.SetState( State.Normal );
				}
			},
			() => {}
		);
	}

	/// <summary>
	/// 待機状態ステートのセットアップ
	/// </summary>
	void SetupStateNormal() {
		_StateMachine.Add(
			State.Normal,
			() => {
				// Entering Normal restores interactivity, and leaving it for any state locks every
				// button again.
				SetPushButton();
			},
			() => {
				// Escape only acts while the close button is shown, so the tutorial steps that
				// hide that button also block the key.
				if (_CloseButton.gameObject.activeSelf == false) {
					return;
				}

				if (Input.GetKeyDown(KeyCode.Escape))
				{
					_CloseButton.Action();
				}
			},
			() => { SetNoPushButton(); }
		);
	}

	/// <summary>
	/// 閉じるステートのセットアップ
	/// </summary>
	void SetupStateClose () {
		// One timer is created at setup and captured by the Close callbacks, so every close reuses
		// it; ResetTime restarts the 0.2 second countdown.
		GameTimer timer = new GameTimer( DestroyDelayTime, false );

		_StateMachine.Add(
			State.Close,
			(State pre) => {
				// Requesting Close while already closing neither retriggers the animation nor
				// restarts the timer.
				if( pre == State.Close ) {
					return;
				}
				_WindowAnim.SetTrigger(AnimState_CheckDialog.CloseTriggerHash);
				timer.ResetTime();
			},
			() => {
				if (timer.Update()) {
					_StateMachine.SetState( State.Hide );
				}
			},
			( State next ) => {}
		);
	}

	/// <summary>
	/// 非表示ステートのセットアップ
	/// </summary>
	void SetupStateHide () {
		_StateMachine.Add(
			State.Hide,
			() => {
				gameObject.SetActive(false);
			},
			() => {},
			()=>{}
		);
	}
	#endregion

	#region ButtonAction
	/// <summary>
	/// ボタンアクションのセットアップ
	/// </summary>
	void SetButtonAction () {
		SetGiftButton();
		SetRestButton();
		SetCloseButton();
	}

	/// <summary>
	/// プレゼントボタンアクションのセットアップ
	/// </summary>
	void SetGiftButton () {
		Action action = () => {
			// プレゼント選択状態へ
			Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.GiftChoose);
			SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
		};

		_GiftButton.SetupAction(action);
	}

	/// <summary>
	/// 休憩ボタンアクションのセットアップ
	/// </summary>
	void SetRestButton () {
		Action action = () => {
			// Locks every button first, so no further press fires while the menu system switches
			// to its time-warp state.
			SetNoPushButton();
			Singleton<SABOT_OS>.Ins.MenuSys.SetStateTimeWarp();
			SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
		};

		_RestButton.SetupAction(action);
	}

	/// <summary>
	/// 閉じるボタンアクションのセットアップ
	/// </summary>
	void SetCloseButton () {
		Action action = () => {
			SetNoPushButton();
			Singleton<SABOT_OS>.Ins.MenuSys.SetStateNormal();
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
		};

		_CloseButton.SetupAction(action);
		// Tapping the dark background behaves exactly like the close button.
		_BgPanelButton.SetupAction(action);
	}
	#endregion

	/// <summary>
	/// The gift button is pressable only at night, with no gift request ID set, no visit request,
	/// and at least one gift item owned.
	/// </summary>
	bool CheckGift () {
		// 夜パートでない場合はダメ
		if (Singleton<MainSystem>.Ins.TimeZoneNow != MainSystem.TimeZone.Night) {
			return false;
		}

		// プレゼントリクエストがあるかをチェック
		if (StringExtensions.HasValue(Singleton<MonitoringGiftList>.Ins.RequestGiftID)) {
			return false;
		}

		// 訪問イベント中かをチェック
		if (Singleton<VisitTableMan>.Ins.IsNowRequestVisit()) {
			return false;
		}

		// 1つでもプレゼントアイテムを所持しているかをチェック
		if (HasGiftItem() == false) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// プレゼントアイテムを所持しているか
	/// </summary>
	/// <returns>The has item.</returns>
	bool HasGiftItem () {
		List<MonitoringGiftList.GiftData> itemList = Singleton<MonitoringGiftList>.Ins.GiftItemList;
		// True as soon as one listed gift has a nonzero owned count; an empty GiftItemList gives
		// false.
		bool result = itemList.Any( gift => {
			return Singleton<ItemMan>.Ins.IsHaveCountZero(gift.itemID) == false;
		} );

		return result;
	}

	void SetNoPushButton() {
		_GiftButton.SetInteractive( false );
		_RestButton.SetInteractive( false );
		_CloseButton.SetInteractive( false );
		_BgPanelButton.SetInteractive( false );
	}

	void SetPushButton() {
		bool checkGift = CheckGift();
		_GiftButton.SetInteractive( checkGift );
		// The key icon depends only on night time and owning a key item, not on whether the gift
		// button is pressable.
		bool isKeyItem = Singleton<MainSystem>.Ins.TimeZoneNow == MainSystem.TimeZone.Night && Singleton<ItemMan>.Ins.IsHaveKeyItem();
		_KeyIconImage.enabled = isKeyItem;

		_RestButton.SetInteractive( true );
		_CloseButton.SetInteractive( true );
		_BgPanelButton.SetInteractive( true );
	}

	void SetActiveGiftButton(bool active) {
		_GiftButton.gameObject.SetActive(active);
	}
}
