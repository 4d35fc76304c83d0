/*
 * Drives one placed item in the scene. A state machine decides whether the item is idle
 * (NonActive) or running a world motion or world event. LateUpdate pins the item's _j00 joint to
 * the idle pose from ItemMotionInfo while IsFixed holds. Awake strips the clone suffix from the
 * object name, looks up the item's row in the ItemMotionInfo singleton and starts the machine in
 * Init, whose update moves on to NonActive. Callers switch states with Activate and Deactivate and
 * run motions with StartAnimation, PlayAnimatoin and EndAnimation. Every Update re-evaluates
 * renderer visibility from scene focus, the monitor player's visibility and the current state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InstallationItem : MonoBehaviour, IEventSystemHandler, ISceneEventHandler
{
    /// <summary>
    /// Animator state name used as the idle motion; it is the initial motionname and the target of
    /// every reset back to idle.
    /// </summary>
    private const string DefaultAnimation = "DefalutState";

    /// <summary>
    /// ステート
    /// </summary>
    private enum State
    {
        /// <summary>
        /// なし
        /// </summary>
        Init = 0,

        /// <summary>
        /// 非アクティブ
        /// </summary>
        NonActive,

        /// <summary>
        /// アクティブワールド座標アニメーション
        /// </summary>
        Active_WorldMotion,

        /// <summary>
        /// アクティブアニメーション再生
        /// </summary>
        Active_WorldEvent,
    }

    /// <summary>
    /// ステートマシン管理
    /// </summary>
    [System.Serializable]
    private class StateMachine : StateMachine<State>
    {

    }

    /// <summary>
    /// Built in SetupStateMachine during Awake; the public methods all read its CurrentState, so
    /// they expect Awake to have run.
    /// </summary>
    private StateMachine _StateMachine;

    public string EquipName { get; private set; }

    private Renderer[] ModelRenderers;
    /// <summary>
    /// Stays default when ItemMotionInfo has no row for EquipName; its _MotionType is then _InVaild
    /// (0), so Activate changes nothing.
    /// </summary>
    private ItemMotionInfo.ItemInfo CurrentItemInfo;

    /// <summary>
    /// Set only by SetDefalutTransform; while false, FixedPosition leaves _J00 alone even though
    /// IsFixed is true.
    /// </summary>
    private bool IsDataSet;
    private Vector3 _Position;
    private Vector3 _Rotation;

    /// <summary>
    /// Child at the nested path null/_j00; when the model lacks it this stays null and pinning is
    /// skipped.
    /// </summary>
    private Transform _J00;
    private Animator _Animator;

    /// <summary>
    /// While true, LateUpdate overwrites _J00's world position and rotation every frame, cancelling
    /// any motion on that joint.
    /// </summary>
    private bool IsFixed;

    /// <summary>
    /// Set on entering NonActive when EquipName is a key of HierarchicalJointTable; cleared once
    /// the one-update wait has switched to the default motion.
    /// </summary>
    private bool IsHierarchicalJointPrefab;
    private bool IsCount1Frame;

    public bool IsVisibleAtAnimation { get; private set; }

    public bool IsVisible { get; private set; }

    private string motionname = string.Empty;

    private void Awake()
    {
        motionname = DefaultAnimation;
        EquipName = gameObject.name;

        _J00 = transform.FindChild("null/_j00");
        _Animator = GetComponent<Animator>();

        ModelRenderers = GetComponentsInChildren<Renderer>(true);

        if (_Animator != null)
        {
            // AlwaysAnimate keeps the animator evaluating while CheckVisible has the renderers
            // disabled, so motions keep running while the item is hidden.
            _Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            _Animator.Rebind();
        }
        GetItemInfo();
        SetupStateMachine();

        IsVisibleAtAnimation = true;
        IsVisible = true;
    }

    private void Update()
    {
        _StateMachine.UpdateState();

        CheckVisible();
    }

    /// <summary>
    /// Unity runs LateUpdate after the animator has written its pose, so pinning here overrides
    /// whatever the current motion put on _J00.
    /// </summary>
    private void LateUpdate()
    {
        if (IsFixed)
        {
            FixedPosition();
        }
    }

    private void SetupStateMachine()
    {
        _StateMachine = new StateMachine();
        _StateMachine.SetStateMachineName<InstallationItem>(this);

        SetupStateInit();
        SetupStateNonActive();
        SetupStateActive_WorldMotion();
        SetupStateActive_WorldEvent();

        // Init's update action switches straight to NonActive, so the idle reset in NonActive's
        // begin action happens on the first state update rather than inside Awake.
        _StateMachine.SetState(State.Init);
    }

    private void SetupStateInit()
    {
        State state = State.Init;

        System.Action begin = new System.Action(() =>
        {
            IsFixed = true;
        });

        System.Action update = new System.Action(() =>
        {
            _StateMachine.SetState(State.NonActive);
        });
             
        System.Action end = new System.Action(() =>
        {

        });

        _StateMachine.Add(state, begin, update, end);
    }

    private void SetupStateNonActive()
    {
        State state = State.NonActive;

        System.Action begin = new System.Action(() =>
        {
            // With a linked entry, ResetAnimation shows that motion's last frame and the update
            // action below crossfades to the default state one update later.
            IsHierarchicalJointPrefab = Singleton<ItemMotionInfo>.Ins.HierarchicalJointTable.ContainsKey(EquipName);
            IsCount1Frame = false;

            ResetAnimation(IsHierarchicalJointPrefab);

            IsFixed = true;
            CheckVisible();
        });

        System.Action update = new System.Action(() =>
        {

            if (IsHierarchicalJointPrefab == false)
            {
                return;
            }

            // Trace: first update after entry, IsCount1Frame is false, so it becomes true and the
            // call returns false; second update crossfades to DefaultAnimation and returns true,
            // which clears the flag so later updates return early.
            if (GotoDefaultMotionOnWait(ref IsCount1Frame) == true)
            {
                IsHierarchicalJointPrefab = false;
            }
        });

        System.Action end = new System.Action(() =>
        {

        });
        _StateMachine.Add(state, begin, update, end);
    }

    private void SetupStateActive_WorldMotion()
    {
        State state = State.Active_WorldMotion;

        // Both active states set IsFixed on entry and on exit, so the item stays pinned until a
        // motion call clears the flag, and leaving the state pins it again.
        System.Action begin = new System.Action(() =>
        {
            IsFixed = true;
        });

        System.Action update = new System.Action(() =>
        {

        });

        System.Action end = new System.Action(() =>
        {
            IsFixed = true;
        });
        _StateMachine.Add(state, begin, update, end);
    }

    private void SetupStateActive_WorldEvent()
    {
        State state = State.Active_WorldEvent;

        System.Action begin = new System.Action(() =>
        {
            IsFixed = true;
        });

        System.Action update = new System.Action(() =>
        {

        });

        System.Action end = new System.Action(() =>
        {
            IsFixed = true;
        });

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// Applies one flag to every renderer collected in Awake, including those on inactive children;
    /// runs each Update, on scene start and end, and from SetVisible.
    /// </summary>
    public void CheckVisible()
    {
        bool flag = GetVisibleFlag();
        foreach (Renderer renderer in ModelRenderers)
        {
            renderer.enabled = flag;
        }
    }

    /// <summary>
    /// A row with an empty PrefabName leaves IsDataSet and the stored pose unchanged; a row without
    /// idle values clears IsDataSet, which stops pinning.
    /// </summary>
    public void SetDefalutTransform(ItemMotionInfo.ItemInfo info)
    {
        if (info.PrefabName.HasValue() == false)
        {
            return;
        }

        IsDataSet = !info.IsNotIdleData;
        if (IsDataSet == false)
        {
            return;
        }

        _Position = info.IdlePosition;
        _Rotation = info.IdleRotationEuler;
    }

    /// <summary>
    /// Calls made while already in an active state return early, so the state is not restarted;
    /// DispChange, AnimEvent and _InVaild leave the state unchanged.
    /// </summary>
    public void Activate()
    {
        if (_StateMachine.CurrentState == State.Active_WorldMotion)
        {
            return;
        }

        if (_StateMachine.CurrentState == State.Active_WorldEvent)
        {
            return;
        }

        switch (CurrentItemInfo._MotionType)
        {
            case ItemMotionInfo.MotionType._InVaild:
                break;

            case ItemMotionInfo.MotionType.World:
                _StateMachine.SetState(State.Active_WorldMotion);
                break;

            case ItemMotionInfo.MotionType.WorldEvent:
                _StateMachine.SetState(State.Active_WorldEvent);
                break;
        }
    }

    public void Deactivate()
    {
        _StateMachine.SetState(State.NonActive);
    }

    /// <summary>
    /// Only acts in Active_WorldEvent. Clearing IsFixed stops LateUpdate pinning and also lets
    /// CanPlayMotion accept later PlayAnimatoin calls; a duration of 0 on layer 0 switches
    /// instantly.
    /// </summary>
    public void StartAnimation(string motion)
    {
        if (_StateMachine.CurrentState != State.Active_WorldEvent)
        {
            return;
        }

        IsFixed = false;
        _Animator.CrossFade(motion, 0, 0);
        motionname = motion;
    }

    /// <summary>
    /// ReloadState goes back through the state machine; in this class only the states' begin and
    /// end actions set IsFixed back to true.
    /// </summary>
    public void EndAnimation()
    {
        _StateMachine.ReloadState();
    }

    /// <summary>
    /// Runs in any state that CanPlayMotion allows. In NonActive IsFixed stays true, so _J00
    /// remains pinned while the rest of the model animates; the last 0 starts the motion at
    /// normalized time 0.
    /// </summary>
    public void PlayAnimatoin(string motion)
    {
        if (_Animator == null)
        {
            return;
        }

        if (CanPlayMotion() == false)
        {
            return;
        }

        if (_StateMachine.CurrentState == State.Active_WorldMotion)
        {
            IsFixed = false;
        }

        _Animator.CrossFade(motion, 0, 0, 0);
        motionname = motion;
    }

    /// <summary>
    /// DestroyImmediate removes the object at once instead of at the end of the frame, so the item
    /// must not be used afterwards in the same call chain.
    /// </summary>
    public void Delete()
    {
        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// Stores the flag that is used while the monitor player is visible, and reapplies visibility
    /// at once instead of waiting for the next Update.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
        if (IsVisibleAtAnimation != isVisible)
        {
            IsVisibleAtAnimation = isVisible;
        }

        CheckVisible();
    }

    private void GetItemInfo()
    {       
        // Unity appends "(Clone)" to instantiated copies; removing it lets an instance match table
        // keys such as those in HierarchicalJointTable.
        if (EquipName.EndsWith("(Clone)") == true)
        {
            EquipName = EquipName.Replace("(Clone)", string.Empty);
        }

        // Checking first avoids the search-error log that GetItemInfo writes on a miss.
        if(Singleton<ItemMotionInfo>.Ins.IsExistData(EquipName) == false)
        {
            return;
        }

        CurrentItemInfo = Singleton<ItemMotionInfo>.Ins.GetItemInfo(EquipName);
    }

    /// <summary>
    /// Init always blocks; Active_WorldEvent blocks until StartAnimation clears IsFixed; NonActive
    /// and Active_WorldMotion always allow a motion.
    /// </summary>
    private bool CanPlayMotion()
    {
        if (_StateMachine.CurrentState == State.Init)
        {
            return false;
        }

        // ワールドイベントで固定中はアニメーション不可
        if (_StateMachine.CurrentState == State.Active_WorldEvent)
        {
            if (IsFixed == true)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Writes the stored world pose onto _J00; the Euler angles, in degrees, are converted with
    /// Quaternion.Euler.
    /// </summary>
    private void FixedPosition()
    {
        if (IsDataSet == false)
        {
            return;
        }

        if (_J00 == null)
        {
            return;
        }

        _J00.position = _Position;
        _J00.rotation = Quaternion.Euler(_Rotation);
    }

    private void ResetAnimation(bool isJointPrefab)
    {
        if(_Animator == null)
        {
            return;
        }          

        if (isJointPrefab == false)
        {
            _Animator.CrossFade(DefaultAnimation, 0, 0);
            motionname = DefaultAnimation;
            return;
        }

        Singleton<MonitoringSystem>.Ins.Log(this, "本類の終了処理");

        //接合済みモーションが存在する場合、指定モーションを終了位置へ実行
        string motion= Singleton<ItemMotionInfo>.Ins.HierarchicalJointTable[EquipName];

        // Normalized time 1.0 on layer 0 jumps to the motion's last frame instead of playing it
        // through.
        _Animator.Play(motion, 0, 1.0f);
        motionname = motion;
    }

    private bool GotoDefaultMotionOnWait(ref bool isCount)
    {
        if (isCount == false)
        {
            isCount = true;
            return false;
        }

        _Animator.CrossFade(DefaultAnimation, 0, 0);
        motionname = DefaultAnimation;
        return true;
    }

    /// <summary>
    /// Example: scene focused, monitor player hidden, state Active_WorldEvent, so IsAnimation is
    /// true and the renderers go off; the same in NonActive gives on. While the player is visible
    /// the result is IsVisibleAtAnimation whatever the state.
    /// </summary>
    private bool GetVisibleFlag()
    {
        //ピント外シーンなら非表示
        if(Singleton<MonitoringSystem>.Ins.MonitoringSceneController.IsFocus == false)
        {
            return false;
        }

        //ピントが当たっているシーンはモーション値を参照 (UI操作の場合、効かない）
        if(Singleton<MonitoringSystem>.Ins.MonitorPlayer.IsVisible == false)
        {
            return IsAnimation() == false;
        }
        return IsVisibleAtAnimation;
    }

    private bool IsAnimation()
    {
        if(_StateMachine.CurrentState == State.Active_WorldEvent)
        {
            return true;
        }

        if(_StateMachine.CurrentState == State.Active_WorldMotion)
        {
            return true;
        }

        return false;
    }

    #region ISceneEventHandler
    /// <summary>
    /// Scene start and end refresh visibility immediately rather than on the next Update.
    /// </summary>
    public void SceneStart()
    {
        CheckVisible();
    }

    public void SceneEnd()
    {
        CheckVisible();
    }
    #endregion
}
