/*
 * Title-screen carousel that slides a Characters RectTransform between x = 0 (Haruto) and x =
 * -1440 (Aoi). A state machine drives it through the shared _PrePos and _NextPos, the start and
 * end of the current move. A one-finger press enters Drag, release enters AfterDragAnim, the
 * arrows enter ArrowAnim, and all three settle in Wait, which re-reads the position and points
 * _NextPos at the other end. The nested UIFadeController hides the button layer and name labels
 * while moving, and FlickManager samples pointer x to detect flicks. LateUpdate ticks all of these
 * each frame, then refreshes the Continue and EpisodeLoad buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class UITitleScroll : UIMonoBehaviour, IPointerDownHandler {

    #region StateMachine
    private enum State
    {
        Init,
        Wait,
        Drag,
        ArrowAnim,
        AfterDragAnim,
    }

    [Serializable]
    private class StateMachine : StateMachine<State>
    {

    }
    #endregion

    /// <summary>
    /// Ends of the slide: x = 0 shows Haruto, x = -1440 shows Aoi; SetPos clamps every position
    /// into this range.
    /// </summary>
    private static readonly float RightMax = 0;
    private static readonly float LeftMax = -1440;

    /// <summary>
    /// Target end of the current move; Wait recomputes it, so this starting value lasts only until
    /// then.
    /// </summary>
    private float _NextPos = -1440f;

    private RectTransform        _Trans;
    private CanvasGroup _HarutoCanvasGroup;
    private CanvasGroup _AoiCanvasGroup;
    private CanvasGroup _HarutoNameCanvasGroup;
    private CanvasGroup _AoiNameCanvasGroup;

    private StateMachine _StateMachine = new StateMachine();

    private UIFadeController _UIFadeController;

    [SerializeField]
    private AnimationCurve _ArrowAnimCurve;

    [SerializeField]
    private AnimationCurve _AfterDragAnimCurve;

    private Button _RightButton;
    private Button _LeftButton;

    /// <summary>
    /// Tracks the character at _PrePos, so during a move it names the one being left, which
    /// SetCharaCanvasGroup fades out.
    /// </summary>
    private UIDef.Chara _CurrentChara = UIDef.Chara.Haruto;
    /// <summary>
    /// Presses are ignored until SetCanTap(true) is called.
    /// </summary>
    private bool _IsCanTap = false;
    private bool IsHaveHarutoSave;
    private bool IsHaveAoiSave;
    private GameObject _ContinueButton;
    private GameObject _EpisodeLoadButton;
    private bool _IsExistAnyBackupForHaruto;
    private bool _IsExistAnyBackupForAoi;
    private FlickManager _FlickManager = new FlickManager();

    /// <summary>
    /// Lookups come before SetupState because the Wait state entered there uses _Trans,
    /// _PageControl and _UIFadeController.
    /// </summary>
    private void Awake()
    {
        _RightButton = GetDeepChildComponent<Button>("UI/ButtonR");
        _LeftButton = GetDeepChildComponent<Button>("UI/ButtonL");
        _ContinueButton = GetDeepChildObject("UI/ButtonContinue");
        _EpisodeLoadButton = GetDeepChildObject("UI/ButtonEpisodeLoad");
        _Trans              = GetDeepChildComponent<RectTransform>("Characters");
        _HarutoCanvasGroup = GetDeepChildComponent<CanvasGroup>("Characters/Character00");
        _AoiCanvasGroup = GetDeepChildComponent<CanvasGroup>("Characters/Character01");
        _HarutoNameCanvasGroup = GetDeepChildComponent<CanvasGroup>("Characters/Character00/CharaName");
        _AoiNameCanvasGroup = GetDeepChildComponent<CanvasGroup>("Characters/Character01/CharaName");
        _PageControl = GetDeepChildComponent<Transform>("PageControl");

        // Name labels go to the fade controller, which sets their alpha together with the UI
        // layer.
        _UIFadeController = new UIFadeController(gameObject, _HarutoNameCanvasGroup, _AoiNameCanvasGroup);

        SetupState();

        // 矢印の表示
        SetActiveArrow();
    }

    /// <summary>
    /// Save flags are read here and again on Refresh; the per-frame button updates only read these
    /// cached flags, so saves made later show up only after Refresh.
    /// </summary>
    private void Start()
    {
        // キャラクターごとのセーブデータが存在するか
        SetIsCharaSave();

    }

    /// <summary>
    /// Order matters: flick history is sampled before the state machine runs, so Drag's release
    /// check sees this frame's x, and button visibility runs last, after IsHaruto may have changed.
    /// </summary>
    private void LateUpdate()
    {
        _FlickManager.Update(Input.mousePosition.x);

        _StateMachine.UpdateState();

        _UIFadeController.UpdateState();

        // コンティニューの表示更新
        UpdateContinueButton();
        // エピソードロードの表示更新
        UpdateEpisodeLoadButton();
    }

    public UIDef.Chara SelectChara { get { return _CurrentChara; } }
    /// <summary>
    /// True in any state other than Wait, so during a drag or either slide animation.
    /// </summary>
    public bool IsScroll
    {
        get
        {
            return (_StateMachine.CurrentState != State.Wait);
        }
    }

    public void SetCanTap(bool isCanTap)
    {
        _IsCanTap = isCanTap;
    }

    /// <summary>
    /// Jumps straight to a character's end without animation; entering Wait then sets _PrePos to
    /// that end and _NextPos to the other.
    /// </summary>
    public void SetChara(UIDef.Chara chara)
    {
        float x = (chara == UIDef.Chara.Haruto) ? RightMax : LeftMax;
        SetPos(x);
        _StateMachine.SetState(State.Wait, true, true);
    }

    /// <summary>
    /// Moves from Haruto's end (0) toward Aoi's (-1440); ArrowAnim plays the slide from rate 0 to 1
    /// along this span.
    /// </summary>
    public void PushRightArrow()
    {
        _PrePos = RightMax;
        _NextPos = LeftMax;
        _StateMachine.SetState(State.ArrowAnim, true, true);
    }

    /// <summary>
    /// Reverse of PushRightArrow: from Aoi's end back to Haruto's.
    /// </summary>
    public void PushLeftArrow()
    {
        _PrePos = LeftMax;
        _NextPos = RightMax;
        _StateMachine.SetState(State.ArrowAnim, true, true);
    }
    public void Refresh()
    {
        // キャラクターごとのセーブデータが存在するか
        SetIsCharaSave();
    }
    /// <summary>
    /// Caches per-character save and backup flags that UpdateContinueButton and
    /// UpdateEpisodeLoadButton read every frame.
    /// </summary>
    private void SetIsCharaSave()
    {
        IsHaveHarutoSave = UIMan.IsHaveSaveData_Haruto;
        _IsExistAnyBackupForHaruto = SaveDataManager.Ins.IsExistAnyBackUp(UIDef.Chara.Haruto);
        
        IsHaveAoiSave = UIMan.IsHaveSaveData_Aoi;
        _IsExistAnyBackupForAoi = SaveDataManager.Ins.IsExistAnyBackUp(UIDef.Chara.Aoi);
    }

    #region Event
    //! ポインタが押された
    //! @note    このUIの複数指対応は行わない
    //! @note    左下に出ているオンラインのマルチタッチと干渉するため,マルチタッチを許可してはいけない
    public void OnPointerDown(PointerEventData eventData)
    {
        // タッチ数
        if (Input.touchCount != 1)
        {
            return;
        }
        // 先頭チャンク
        if (Input.touches[0].fingerId != 0)
        {
            return;
        }
        // Together with the checks above, only a lone touch with fingerId 0 gets here; a mouse
        // press reports zero touches and is dropped.
        if (_IsCanTap == false)
        {
            return;
        }

        // Fading out starts at the press, before any movement; Drag's own init records the start x
        // and current rate.
        _UIFadeController.FadeOut();
        _StateMachine.SetState(State.Drag, true, true);
    }
    #endregion

    #region State
    private void SetupState()
    {
        _StateMachine.SetStateMachineName(this);

        SetupStateAfterDragAnim();
        SetupStateArrowAnim();
        SetupStateDrag();
        SetupStateInit();
        SetupStateWait();
        // All states are registered before the first SetState, and Wait is the resting state.
        _StateMachine.SetState(State.Wait, true, true);
    }



    // コンティニューボタン更新
    private void UpdateContinueButton()
    {
        // Shows Continue only if the character at _PrePos has a save; during a move this is the
        // character being left.
        bool isActive = IsHaveHarutoSave;
        if (IsHaruto == false)
        {
            isActive = IsHaveAoiSave;
        }
        _ContinueButton.SetActive(isActive);
    }

    // エピソードロード表示更新
    private void UpdateEpisodeLoadButton()
    {
        // EpisodeLoad also appears when only a backup exists for that character.
        bool isActive = (IsHaveHarutoSave) || (_IsExistAnyBackupForHaruto);
         if (IsHaruto == false)
        {
            isActive = (IsHaveAoiSave) || (_IsExistAnyBackupForAoi);
        }

        _EpisodeLoadButton.SetActive(isActive);
    }

    // 矢印の表示の切り替え
    private void SetActiveArrow()
    {
        // At Haruto only the right arrow shows and takes raycasts, at Aoi only the left one; each
        // leads to the other character.
        _RightButton.gameObject.GetComponent<CanvasGroup>().alpha = (IsHaruto) ? 1f : 0f;
        _RightButton.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = IsHaruto;

        _LeftButton.gameObject.GetComponent<CanvasGroup>().alpha = (IsHaruto) ? 0f : 1f;
        _LeftButton.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = !IsHaruto;
    }

    #region Init
    private void SetupStateInit()
    {
        State state = State.Init;

        Action init = () =>
        {
        };
        Action update = () =>
        {
        };
        Action end = () =>
        {
        };
        _StateMachine.Add(state, init, update, end);
    }
    #endregion

    #region Wait
    private void UpdateCurrentChara()
    {
        _CurrentChara = (IsHaruto) ? UIDef.Chara.Haruto : UIDef.Chara.Aoi;
    }
    /// <summary>
    /// Any _PrePos above -770 counts as Haruto, so 0 gives true and -1440 false; it follows the
    /// start of the move, not the live position.
    /// </summary>
    private bool IsHaruto
    {
        get
        {
            return (_PrePos > -770f);
        }
    }
    //! 待機状態
    private void SetupStateWait()
    {
        State state = State.Wait;

        Action init = () =>
        {
            // The settled position becomes the new start and the target flips to the opposite end,
            // so a drag from here heads for the other character.
            _PrePos = _Trans.anchoredPosition.x;
            _NextPos = (IsHaruto) ? LeftMax : RightMax;
            UpdateCurrentChara();
            // Rate 0 means the view sits at _PrePos, so the page indicator shows the current
            // character.
            UpdatePageControl(0);

            // Restores the buttons and name labels that a press or arrow faded out.
            _UIFadeController.FadeIn(IsHaruto);
            SetActiveArrow();
        };
        Action update = () =>
        {
        };
        Action end = () =>
        {
        };
        _StateMachine.Add(state, init, update, end);
    }
    #endregion
    #region Drag
    /// <summary>
    /// Screen-pixel x used both for the drag offset and by the flick sampler.
    /// </summary>
    private float GetPosX
    {
        get
        {
            return Input.mousePosition.x;
        }
    }
    //! ドラッグ状態
    private void SetupStateDrag()
    {
        State state = State.Drag;

        float tapStart = 0;
        float posRateStart = 0;
        float preFrameTap = 0;
        Action init = () =>
        {
            // Start x and starting rate are captured so later frames move relative to where the
            // finger landed instead of jumping to it.
            tapStart = GetPosX;
            posRateStart = GetPosRate();
            preFrameTap = GetPosX;
        };
        Action update = () =>
        {
            float tapNow = GetPosX;
            float tap = tapNow - tapStart;
            float tapAbs = Mathf.Abs(tap);

            // Finger travel is scaled by screen width: a drag across the full screen covers the
            // whole 1440 span.
            float rate = tap / Screen.width;
            float posRate = rate + posRateStart;
            // IsToRIght false means x must fall, so leftward travel must raise the rate. Example:
            // width 1080, from Haruto (pre 0, next -1440), start rate 0, finger moves 540 px left:
            // tap -540, rate -0.5, posRate 0.5, x = -720.
            if (IsToRIght == false)
            {
                posRate = -rate + posRateStart;
            }
            // Clamping keeps overshoot from sliding past either end.
            posRate = Mathf.Clamp01(posRate);
            SetPosRate(posRate);
            SetCharaCanvasGroup(posRate);
            UpdatePageControl(posRate);

            // The drag ends when the single touch is gone or another finger takes its place.
            if ((Input.touchCount != 1) || (Input.touches[0].fingerId != 0))
            {
                // A flick decides by direction: IsLeft equal to IsToRIght means the flick opposes
                // the target, so swapping the ends makes the follow-up slide return to the start.
                if (_FlickManager.IsFlick)
                {
                    if (_FlickManager.IsLeft == IsToRIght)
                    {
                        float tmp = _PrePos;
                        _PrePos = _NextPos;
                        _NextPos = tmp;
                    }
                }
                else
                {
                    // Without a flick, stopping short of halfway returns to the start. Example:
                    // posRate 0.3 swaps the ends, so AfterDragAnim's GetPosRate reads 0.7 and
                    // finishes the remaining 0.3 back.
                    if (posRate < 0.5f)
                    {
                        float tmp = _PrePos;
                        _PrePos = _NextPos;
                        _NextPos = tmp;
                    }
                }
                // Kept for AfterDragAnim, which picks its duration from it.
                _IsFlick = _FlickManager.IsFlick;
                _StateMachine.SetState(State.AfterDragAnim, true, true);
            }
        };
        Action end = () =>
        {
        };
        _StateMachine.Add(state, init, update, end);
    }

    /// <summary>
    /// The current character's alpha goes from 1 to 0 as rate goes from 0 to 1, and the other's
    /// from 0 to 1; at rate 0.25 they are 0.75 and 0.25.
    /// </summary>
    private void SetCharaCanvasGroup(float rate)
    {
        GetCharaCanvasGroup(_CurrentChara).alpha = 1 - rate;
        GetInverseCharaCanvasGroup(_CurrentChara).alpha = rate;
    }

    private CanvasGroup GetCharaCanvasGroup(UIDef.Chara chara)
    {
        return (chara == UIDef.Chara.Haruto) ? _HarutoCanvasGroup : _AoiCanvasGroup;
    }

    private CanvasGroup GetInverseCharaCanvasGroup(UIDef.Chara chara)
    {
        return (chara == UIDef.Chara.Aoi) ? _HarutoCanvasGroup : _AoiCanvasGroup;
    }
    #endregion

    #region Position
    private void SetPos(float x)
    {
        var pos = _Trans.anchoredPosition;
        pos.x = Mathf.Clamp(x, LeftMax, RightMax);
        _Trans.anchoredPosition = pos;
    }

    private float GetPos()
    {
        return _Trans.anchoredPosition.x;
    }

    /// <summary>
    /// Where the current x sits between _PrePos (0) and _NextPos (1). Example: pre 0, next -1440, x
    /// -360 gives -360 / -1440 = 0.25.
    /// </summary>
    private float GetPosRate()
    {
        float all = (_NextPos - _PrePos);
        float length = (GetPos() - _PrePos);
        return (length / all);
    }

    /// <summary>
    /// Inverse of GetPosRate; rates outside 0 to 1 are caught by SetPos's clamp.
    /// </summary>
    private void SetPosRate(float rate)
    {
        float all = (_NextPos - _PrePos);
        float length = (all * rate);
        float pos = _PrePos + length;

        SetPos(pos);
    }
    private float _PreTapPos = 0;
    private float _PrePos = 0;
    /// <summary>
    /// True when the move goes from Aoi's end toward Haruto's, so x rises as the rate rises.
    /// </summary>
    private bool IsToRIght
    {
        get
        {
            return (_PrePos < _NextPos);
        }
    }
    private bool _IsFlick = false;
    #endregion

    #region AnimationState
    private void SetupStateArrowAnim()
    {
        State state = State.ArrowAnim;
        var timer = new GameTimer(0.66666666666f);
        Action init = () =>
        {
            _UIFadeController.FadeOut();
            timer.ResetTime();
        };
        Action update = () =>
        {
            // The slide waits until the controls are fully hidden, and the timer does not advance
            // meanwhile, so the full duration plays after the fade.
            if (_UIFadeController.IsHide == false)
            {
                return;
            }
            
            timer.Update(1.0f);

            // The curve shapes timer progress into the position rate, which also drives the
            // character alphas and the page indicator.
            float rate = _ArrowAnimCurve.Evaluate(timer.TimeRate);
            SetPosRate(rate);
            SetCharaCanvasGroup(rate);
            UpdatePageControl(rate);

            if (timer.IsTimeUp())
            {
                // Snapping to rate 1 puts x exactly on the end before Wait reads it back into
                // _PrePos.
                SetPosRate(1);
                _UIFadeController.FadeIn();
                _StateMachine.SetState(State.Wait, true, true);
            }
        };
        Action end = () =>
        {
        };
        _StateMachine.Add(state, init, update, end);
    }

    private void SetupStateAfterDragAnim()
    {
        State state = State.AfterDragAnim;
        var timer = new GameTimer(0.3f);
        float startRate = 0;
        Action init = () =>
        {
            // Flicks get the longer duration, plain releases 0.3.
            timer.LimitTime = (_IsFlick) ? 0.66666666666f : 0.3f;
            timer.ResetTime();
            // Read after any swap in Drag, so it is measured toward the chosen end.
            startRate = GetPosRate();
            // _PrePos may have been swapped, so _CurrentChara is re-derived to keep
            // SetCharaCanvasGroup fading the right character.
            UpdateCurrentChara();
        };
        Action update = () =>
        {
            timer.Update(1.0f);

            // Maps timer progress onto the remaining span from startRate to 1. Example: startRate
            // 0.7 with half the time gone gives 0.85 before the curve.
            float rate = timer.TimeRate * (1.0f- startRate) + startRate;
            rate = _AfterDragAnimCurve.Evaluate(rate);
            SetPosRate(rate);
            SetCharaCanvasGroup(rate);
            UpdatePageControl(rate);

            if (timer.IsTimeUp())
            {
                SetPosRate(1);
                _StateMachine.SetState(State.Wait, true, true);
            }
        };
        Action end = () =>
        {
        };
        _StateMachine.Add(state, init, update, end);
    }
    #endregion
    #endregion

    #region UIFadeController
    /// <summary>
    /// Fades the UI layer and both name labels together, and resumes a half-finished fade from the
    /// current alpha instead of restarting it.
    /// </summary>
    private class UIFadeController
    {
        #region StateMachine
        private enum State
        {
            Init,
            Wait,
            FadeIn,
            FadeOut,
            Hide,
        }

        private class StateMachine : StateMachine<State>
        {

        }
        #endregion

        #region valuable
        private StateMachine _StateMachine = new StateMachine();
        GameTimer _FadeTimer = new GameTimer(0.1f);

        private CanvasGroup _UICanvasGroup;
        private CanvasGroup _HarutoCanvasGroup;
        private CanvasGroup _AoiCanvasGroup;
        #endregion
        #region public
        public UIFadeController(GameObject obj, CanvasGroup haruto, CanvasGroup aoi)
        {
            _UICanvasGroup = obj.GetDeepChildComponent<CanvasGroup>("UI");
            _HarutoCanvasGroup = haruto;
            _AoiCanvasGroup = aoi;
            SetupState();
        }

        public bool IsFade
        {
            get
            {
                var state = _StateMachine.CurrentState;
                if (state == State.FadeIn)
                {
                    return true;
                }
                if (state == State.FadeOut)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsWait
        {
            get
            {
                return (_StateMachine.CurrentState == State.Wait);
            }
        }
        public bool IsHide
        {
            get
            {
                return (_StateMachine.CurrentState == State.Hide);
            }
        }


        public void UpdateState()
        {
            _StateMachine.UpdateState();
        }

        public void FadeIn()
        {
            _StateMachine.SetState(State.FadeIn, true, true);
        }
        public void FadeIn(bool isLeftArrow)
        {
            _StateMachine.SetState(State.FadeIn, true, true);
        }

        public void FadeOut()
        {
            _StateMachine.SetState(State.FadeOut, true, true);
        }
        #endregion

        #region private
        private void SetupState()
        {
            SetupStateInit();
            SetupStateWait();
            SetupStateHide();
            SetupStateFadeIn();
            SetupStateFadeOut();
        }
        private void SetupStateInit()
        {
            State state = State.Init;

            Action init = () =>
            {
            };
            Action update = () =>
            {
            };
            Action end = () =>
            {

            };
            _StateMachine.Add(state, init, update, end);

        }

        private void SetupStateWait()
        {
            State state = State.Wait;

            Action init = () =>
            {
                // Wait is the fully shown state: alpha 1 and interactable.
                _UICanvasGroup.alpha = 1f;
                _UICanvasGroup.interactable = true;
            };
            Action update = () =>
            {
            };
            Action end = () =>
            {
            };
            _StateMachine.Add(state, init, update, end);
        }
        private void SetupStateFadeIn()
        {
            State state = State.FadeIn;

            Action init = () =>
            {
                // Controls become interactable at the start of fade-in, not when it finishes.
                _UICanvasGroup.interactable = true;
                // Seeding the timer with the current alpha lets alpha continue from where it is,
                // e.g. 0.4, instead of jumping to 0.
                _FadeTimer.SetTimeRate(_UICanvasGroup.alpha);
            };
            Action update = () =>
            {
                _FadeTimer.Update(1f);
                _UICanvasGroup.alpha = _FadeTimer.TimeRate;

                // Name labels follow the same alpha as the UI layer.
                _HarutoCanvasGroup.alpha = _FadeTimer.TimeRate;
                _AoiCanvasGroup.alpha = _FadeTimer.TimeRate;

                if (_FadeTimer.IsTimeUp())
                {
                    _StateMachine.SetState(State.Wait, true, true);
                }
            };
            Action end = () =>
            {
            };
            _StateMachine.Add(state, init, update, end);
        }
        private void SetupStateFadeOut()
        {
            State state = State.FadeOut;

            Action init = () =>
            {
                // Controls stop responding as soon as fading out begins.
                _UICanvasGroup.interactable = false;
                // Inverted because alpha is 1 - TimeRate here: from alpha 0.4 the rate starts at
                // 0.6.
                _FadeTimer.SetTimeRate(1.0f - _UICanvasGroup.alpha);
            };
            Action update = () =>
            {
                _FadeTimer.Update(1f);
                _UICanvasGroup.alpha = 1 - _FadeTimer.TimeRate;

                _HarutoCanvasGroup.alpha = 1 - _FadeTimer.TimeRate;
                _AoiCanvasGroup.alpha = 1 - _FadeTimer.TimeRate;

                if (_FadeTimer.IsTimeUp())
                {
                    // Hide is the state ArrowAnim waits for before sliding.
                    _StateMachine.SetState(State.Hide, true, true);
                }
            };
            Action end = () =>
            {
            };
            _StateMachine.Add(state, init, update, end);
        }
        private void SetupStateHide()
        {
            State state = State.Hide;

            Action init = () =>
            {
                _UICanvasGroup.alpha = 0;
                _UICanvasGroup.interactable = false;
            };
            Action update = () =>
            {
            };
            Action end = () =>
            {
            };
            _StateMachine.Add(state, init, update, end);
        }
        #endregion
    }
    #endregion

    #region FlickManager
    private class FlickManager
    {
        /// <summary>
        /// A flick is more than 5 px of x movement between the newest and oldest of the last 3
        /// samples.
        /// </summary>
        private static float FlickPixelThreshold = 5;
        private static int FlickFrame = 3;


        float[] _PosXForFlick = new float[FlickFrame];
        public void Update(float x)
        {
            // A new press fills the history with the press x so earlier movement cannot read as a
            // flick.
            if (Input.GetMouseButtonDown(0))
            {
                SetAllToArray(ref _PosXForFlick, x);
            }
            else
            { 
                InsertToArray(ref _PosXForFlick, x);
            }
        }

        public bool IsFlick
        {
            get
            {
                float diff = _PosXForFlick[0] - _PosXForFlick[_PosXForFlick.Length-1];
                return (Mathf.Abs(diff) > FlickPixelThreshold);
            }
        }

        public bool IsLeft
        {
            get
            {
                // Index 0 is the newest sample, so a negative diff means the pointer moved left.
                float diff = _PosXForFlick[0] - _PosXForFlick[_PosXForFlick.Length-1];
                return diff < 0;
            }
        }

        private void SetAllToArray(ref float[] array, float val)
        {
            for (int i = 0; i < array.Length; ++i)
            {
                array[i] = val;
            }
        }
        /// <summary>
        /// Shifts samples one slot toward the end, dropping the oldest, and writes the new value at
        /// index 0. Example: [3,2,1] with 4 becomes [4,3,2].
        /// </summary>
        private void InsertToArray(ref float[] array, float val)
        {
            for (int i = 0; i < array.Length; ++i)
            {
                int index = array.Length - i - 1;
                if (index == 0)
                {
                    array[index] = val;
                }
                else
                {
                    array[index] = array[index - 1];
                }
            }
        }
    }
    #endregion

    #region PageControl
    private Transform _PageControl;
    /// <summary>
    /// Rotates the page indicator about y: 0 while the view is nearer Haruto, 180 while nearer Aoi.
    /// From Haruto the flip happens at rate 0.5, and from Aoi the mapping is reversed.
    /// </summary>
    private void UpdatePageControl(float rate)
    {
        float y = 0;
        if (IsHaruto)
        {
            y = (rate < 0.5f) ? 0 : 180;
        }
        else
        {
            y = (rate < 0.5f) ? 180 : 0;
        }
        _PageControl.rotation = Quaternion.Euler(0, y, 0);
    }
    #endregion
}
