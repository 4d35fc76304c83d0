/*
 * The home screen of Sabot OS (the MainMenu state). Its app buttons enter the other SABOT_OS states
 * through ChangeState, the Dream one only once the dream gauge is full (the Dream state starts from
 * a full gauge). Its clock button opens the timer dialog, whose rest button moves to TimeWarp:
 * the time of day goes on by one step through MainSystem.ProgressTimeZone while the header clock
 * and the wallpaper play their change, and the menu comes back when the clock has finished. The
 * corner buttons open the back log and the messenger. A StateMachine ticked in Update runs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// メインメニュー
/// </summary>
public class MainMenuSystem : BaseSystem
{
	private enum State
	{
		Init,
		Normal,		// メニュー操作
		Timer,		// タイマーダイアログ
		TimeWarp,	// 時間経過
		BackLog,	// バックログ
	}

	private class StateMachine : StateMachine<State> { }

	/// <summary>
	/// アプリのボタン（パス）と、押したときのステート
	/// </summary>
	private static readonly Dictionary<string, SABOT_OS.State> AppList = new Dictionary<string, SABOT_OS.State>
	{
		{ "Menu/Btn_Message",    SABOT_OS.State.Messenger },
		{ "Menu/Btn_Map",        SABOT_OS.State.AdvMap },
		{ "Menu/Btn_Shop",       SABOT_OS.State.Shop },
		{ "Menu/Btn_Gallery",    SABOT_OS.State.Gallery },
		{ "Menu/Btn_Setting",    SABOT_OS.State.Setting },
		{ "Menu/Btn_Monitoring", SABOT_OS.State.Monitoring },
		{ "Menu/Btn_Dream",      SABOT_OS.State.Dream },
	};

	/// <summary>
	/// The header clock's change clips, as UIHeaderTime names them; while one plays the time warp
	/// goes on.
	/// </summary>
	private static readonly string[] ClockChangeAnimList = { "Morning_Noon", "Noon_Night", "Night_Morning" };

	private StateMachine _StateMachine = new StateMachine();
	private List<UIButton> _AppButtonList = new List<UIButton>();
	private UIButton _DreamButton;
	private UIButton _ClockButton;
	private TimerDialog _TimerDialog;

	private void Awake()
	{
		foreach (var app in AppList)
		{
			var state = app.Value;
			var button = AddDeepChildComponentIfNothing<UIButton>(app.Key);
			button.SetupAction(() =>
			{
				SoundMan.RequestSE(SoundDefine.SEList.UI_OK);
				Singleton<SABOT_OS>.Ins.ChangeState(state);
			});
			_AppButtonList.Add(button);
			if (state == SABOT_OS.State.Dream)
			{
				_DreamButton = button;
			}
		}

		_ClockButton = AddDeepChildComponentIfNothing<UIButton>("Btn_Clock");
		_ClockButton.SetupAction(() =>
		{
			SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
			_StateMachine.SetState(State.Timer);
		});

		_TimerDialog = GetDeepChildComponent<TimerDialog>("TimerDialog");

		SetupState();
	}

	private void Update()
	{
		_StateMachine.UpdateState();
	}

	/// <summary>
	/// Sabot-OSから起動・停止
	/// </summary>
	public override void Activate(bool active)
	{
		if (active)
		{
			gameObject.SetActive(true);
			UISabotStatusBar.Open();
			UISabotStatusBar.Header.OpenTimeZone();
			_StateMachine.SetState(State.Normal);
		}
		else
		{
			// Leaving the current state closes whatever it opened (the timer dialog, the back log).
			_StateMachine.SetState(State.Init);
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 休憩：時間を進める
	/// </summary>
	public void SetStateTimeWarp()
	{
		_StateMachine.SetState(State.TimeWarp);
	}

	/// <summary>
	/// メニュー操作に戻る
	/// </summary>
	public void SetStateNormal()
	{
		_StateMachine.SetState(State.Normal);
	}

	#region State
	private void SetupState()
	{
		_StateMachine.SetStateMachineName<MainMenuSystem>(this);
		SetupStateInit();
		SetupStateNormal();
		SetupStateTimer();
		SetupStateTimeWarp();
		SetupStateBackLog();
	}

	private void SetupStateInit()
	{
		_StateMachine.Add(State.Init, () => { }, () => { }, () => { });
	}

	private void SetupStateNormal()
	{
		Action begin = () =>
		{
			_AppButtonList.ForEach(b => b.SetInteractive(true));
			_DreamButton.SetInteractive(Singleton<MainSystem>.Ins.IsDreamGaugeMax);
			_ClockButton.SetInteractive(true);
			Singleton<CornerButton>.Ins.SetAction(null, () => _StateMachine.SetState(State.BackLog), () => Singleton<SABOT_OS>.Ins.ChangeState(SABOT_OS.State.Messenger), null);
		};
		Action update = () => { };
		Action end = () =>
		{
			// Leaving the menu locks its buttons, so a second tap can't start another app meanwhile.
			_AppButtonList.ForEach(b => b.SetInteractive(false));
			_ClockButton.SetInteractive(false);
		};
		_StateMachine.Add(State.Normal, begin, update, end);
	}

	private void SetupStateTimer()
	{
		Action begin = () =>
		{
			// The dialog takes the back key itself.
			Singleton<CornerButton>.Ins.ClearAction();
			_TimerDialog.Open();
		};
		Action update = () => { };
		Action end = () =>
		{
			if (!_TimerDialog.IsHide())
			{
				_TimerDialog.Close();
			}
		};
		_StateMachine.Add(State.Timer, begin, update, end);
	}

	private void SetupStateTimeWarp()
	{
		Action begin = () =>
		{
			var mainSystem = Singleton<MainSystem>.Ins;
			// ChangeAnim takes the time of day being left.
			UISabotStatusBar.Header.Clock.ChangeAnim(mainSystem.TimeZoneNow);
			mainSystem.ProgressTimeZone();
			Singleton<SABOT_OS>.Ins.ChangeWallPaper(mainSystem.TimeZoneNow);
			SaveDataManager.I.SaveTimeZoneChange();
		};
		Action update = () =>
		{
			var clock = UISabotStatusBar.Header.Clock.GetComponent<Animator>();
			if (ClockChangeAnimList.Any(anim => clock.IsName(anim)))
			{
				return;
			}
			_StateMachine.SetState(State.Normal);
		};
		Action end = () => { };
		_StateMachine.Add(State.TimeWarp, begin, update, end);
	}

	private void SetupStateBackLog()
	{
		Action begin = () =>
		{
			BackLogManager.Ins.SetDisp(true);
			Singleton<CornerButton>.Ins.SetAction(() => _StateMachine.SetState(State.Normal), null, null, null);
		};
		Action update = () => { };
		Action end = () =>
		{
			BackLogManager.Ins.SetDisp(false);
		};
		_StateMachine.Add(State.BackLog, begin, update, end);
	}
	#endregion State
}
