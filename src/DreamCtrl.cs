/*
 * A state machine that runs the dream scene's menu, game, result and tutorial screens, each
 * handled by its own controller component. Start closes all four screens, resets the current stage
 * and accessory in DreamMan, and enters Menu. Each update, the current state polls its
 * controller's end flags. Most exits first start a black fade-out, set that state's fade flag, and
 * switch only on a later frame once FadeManager reports no fade running. The entered state then
 * opens its controller and may fade back in. The only direct switch is Menu to Game, with no fade
 * either way.
 */
using System;
using UnityEngine;


/// <summary>
/// 夢管理
/// </summary>
public class DreamCtrl : UIMonoBehaviour
{
	private DreamMenuCtrl _menuCtrl;
	private DreamGameCtrl _gameCtrl;
    private DreamResultCtrl _resultCtrl;
    private DreamTutorialCtrl _tutorialCtrl;

    /// <summary>
    /// Each flag marks that its state has already started its fade-out, so setBlackOut is called
    /// once and the switch waits for the fade to finish.
    /// </summary>
    private bool _isMenuFade;
    private bool _isGameFade;
    private bool _isResultFade;
    private bool _isTutorialFade;

	private enum State
	{
		None,
        Menu,
		Game,
        Result,
        Tutorial,
	}
			
	[System.Serializable]
	private class StateMachine : global::StateMachine<State>{}
	private StateMachine _stateMachine = new StateMachine();
		
	// Use this for initialization
	void Awake ()
	{
        // All four controllers are looked up on this same GameObject, so they must be attached
        // alongside it.
        _menuCtrl = GetComponent<DreamMenuCtrl>();
        _gameCtrl = GetComponent<DreamGameCtrl>();
        _resultCtrl = GetComponent<DreamResultCtrl>();
        _tutorialCtrl = GetComponent<DreamTutorialCtrl>();

		// Every state is registered here, before Start makes the first SetState call.
		SetupStateNone();
        SetupStateMenu();
        SetupStateGame();
        SetupStateResult();
        SetupStateTutorial();

		_stateMachine.SetStateMachineName(this,string.Empty,true);
	}
	
	void Start ()
	{
        _menuCtrl.Close();
        _gameCtrl.Close();
        _resultCtrl.Close();
        _tutorialCtrl.Close();

        Singleton<DreamMan>.Ins.ReleaseEPStage();
        // Each time the scene starts, the current stage is reset to the first table entry and the
        // current accessory to the last accessory entry.
        Singleton<DreamMan>.Ins.NowStageData = Singleton<DreamMan>.Ins.TableDataList[0];
        Singleton<DreamMan>.Ins.NowAcceData = Singleton<DreamMan>.Ins.AcceDataList[Singleton<DreamMan>.Ins.AcceDataList.Count - 1];

		_stateMachine.SetState(State.Menu,true,true);
	}
	
	void Update()
	{
		_stateMachine.UpdateState();
	}
	
	void SetupStateNone()
	{
		
		Action onBegin = () =>
		{
		};
		
		Action onUpdate = () => 
        {
        };
		
		Action onEnd = () => 
        {
        };
					
		_stateMachine.Add(State.None,onBegin,onUpdate,onEnd);
	}

    void SetupStateMenu()
    {

        Action<State> onBegin = (State pre) =>
        {
            _menuCtrl.Open();

            // Coming back from any of these screens follows a black fade-out, so the menu fades
            // in; for any other previous state the menu opens without a fade.
            if (pre == State.Result ||
                pre == State.Game ||
                pre == State.Tutorial)
            {
                FadeManager.setBlackIn(1f,false);
            }

            _isMenuFade = false;
        };

        Action onUpdate = () =>
        {
            if (_menuCtrl.IsMenuEnd)
            {
                // Starting a game switches at once, with no fade-out, unlike the tutorial path
                // below.
                _stateMachine.SetState(State.Game, true, true);
            }

            // This check comes before the fade is started further down, so the switch to Tutorial
            // always happens on a later frame than setBlackOut.
            if(_isMenuFade && !FadeManager.IsFade)
            {
                _stateMachine.SetState(State.Tutorial, true, true);
            }

            if (_menuCtrl.IsTutorialStart && !_isMenuFade)
            {
                FadeManager.setBlackOut(1f,false);
                _isMenuFade = true;
            }
        };
        
        Action onEnd = () =>
        {
            _menuCtrl.Close();
        };

        _stateMachine.Add(State.Menu, onBegin, onUpdate, onEnd);
    }

    void SetupStateGame()
    {
        Action onBegin = () =>
        {
            // The game screen opens without a fade-in, matching the menu's unfaded hand-over.
            _gameCtrl.Open();

            _isGameFade = false;
        };

        Action onUpdate = () =>
        {
            // Both exits share one fade flag: whichever of game end or pause end is seen first
            // starts the fade, and once it has finished the flags choose Result or Menu.
            if (_isGameFade && !FadeManager.IsFade)
            {
                if (_gameCtrl.IsGameEnd)
                {
                    _stateMachine.SetState(State.Result, true, true);
                }
                if (_gameCtrl.IsPauseEnd)
                {
                    _stateMachine.SetState(State.Menu, true, true);
                }
            }

            if (_gameCtrl.IsGameEnd && !_isGameFade)
            {
                FadeManager.setBlackOut(1f,false);
                 _isGameFade = true;
            }

            if (_gameCtrl.IsPauseEnd && !_isGameFade)
            {
                FadeManager.setBlackOut(1f,false);
                _isGameFade = true;
            }
        };

        Action onEnd = () =>
        {
            _gameCtrl.Close();
        };

        _stateMachine.Add(State.Game, onBegin, onUpdate, onEnd);
    }

    void SetupStateResult()
    {        
        Action<State> onBegin = (State prev) =>
        {
            _resultCtrl.Open();

            // Result always fades in, since both Game and Tutorial fade out before handing over.
            FadeManager.setBlackIn(1f,false);
            _isResultFade = false;
        };

        Action onUpdate = () =>
        {
            if (_isResultFade && !FadeManager.IsFade)
            {
                _stateMachine.SetState(State.Menu, true, true);
            }

            if (_resultCtrl.IsResultEnd && !_isResultFade)
            {
                FadeManager.setBlackOut(1f, false);
                _isResultFade = true;
            }
        };

        Action<State> onEnd = (State next) =>
        {
            _resultCtrl.Close();
            // Tutorial's own onEnd closes nothing, so after the Tutorial-to-Result path the
            // tutorial controller is still open and is closed here.
            if (Singleton<DreamMan>.Ins.IsTutorial)
            {
                _tutorialCtrl.Close();
            }
        };
        
        _stateMachine.Add(State.Result, onBegin, onUpdate, onEnd);
    }

    void SetupStateTutorial()
    {
        Action onBegin = () =>
        {
            _tutorialCtrl.Open();

            _isTutorialFade = false;
            FadeManager.setBlackIn(1f,false);
        };

        Action onUpdate = () =>
        {
            // Same pattern as Game: act only after this state's fade-out has started and finished.
            if (_isTutorialFade && !FadeManager.IsFade)
            {
                if (_tutorialCtrl.IsTutorialEnd)
                {
                    _stateMachine.SetState(State.Result, true, true);
                }

                if (_tutorialCtrl.IsPauseEnd)
                {
                    // The pause exit closes the tutorial controller itself, because neither this
                    // state's onEnd nor the Menu path closes it.
                    _tutorialCtrl.Close();
                    _stateMachine.SetState(State.Menu, true, true);
                }
            }

            if (_tutorialCtrl.IsTutorialEnd && !_isTutorialFade)
            {
                FadeManager.setBlackOut(1f, false);
                _isTutorialFade = true;
            }

            if (_tutorialCtrl.IsPauseEnd && !_isTutorialFade)
            {
                FadeManager.setBlackOut(1f, false);
                _isTutorialFade = true;
            }
        };

        Action<State> onEnd = (State next) =>
        {

        };

        _stateMachine.Add(State.Tutorial, onBegin, onUpdate, onEnd);
    }
}
