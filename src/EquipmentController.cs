/*
 * Runs one hand-held item spawned under a joint: it reads the item's motion settings, plays its
 * Animator clips and decides each frame which renderers draw. A state machine moves from Init to
 * NonActive on the first Update. Activate enters Active_DispChange or Active_AnimEvent according
 * to the item's MotionType, and Deactivate returns the item to NonActive. Visibility combines
 * scene focus, the monitor player's visibility and IsVisibleAtAnimation. SetDispChangeData arms a
 * timed swap that turns one named child renderer on and another off once the body motion passes a
 * given normalized time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class EquipmentController : MonoBehaviour,
                                    IEventSystemHandler, ISceneEventHandler
{
  /// <summary>
  /// Played by ResetAnimation and stored as motionname in Awake.
  /// </summary>
  private const string DefaultAnimation = "DefalutState";
  public string EquipName { get; private set; }
  public string JointName { get; private set; }

  /// <summary>
  /// アニメーションによる表示状態
  /// </summary>
  public bool IsVisibleAtAnimation { get; private set; }

  /// <summary>
  /// オブジェクト表示状態
  /// </summary>
  public bool IsVisible { get; private set; }

  /// <summary>
  /// 表示モデル変更中かどうかのフラグ(DispChange時はfalseでリセット)
  /// </summary>
  public bool IsRunDispChange { get; private set; }

  private EquipmentController.StateMachine _StateMachine;
  private Animator _Animator = null;
  private AnimatorGroup CharactorAnimator = null;
  private MonitorPlayerController _Player = null;
  private ItemMotionInfo.ItemInfo CurrentItemInfo;
  private Renderer[] ModelRenderers;

  private string _DispOnObject = string.Empty;
  private string _DispOffObject = string.Empty;
  private float _DispChangeTiming = 0.0f;
  private string _TargetMotionName = string.Empty;

  /// <summary>
  /// Stays true after the timed swap finishes, while IsRunDispChange goes false; IsDispChanged
  /// reads that pair as a completed swap.
  /// </summary>
  private bool _IsRequestDispChange = false;

  [Serializable]
  private class StateMachine : StateMachine<State>
  {
  }

  enum State
  {
    Init,                   /// 初期化処理
    NonActive,              /// 非使用状態
    Active_DispChange,      /// モデル切り替え状態
    Active_AnimEvent,       /// アニメーションイベント状態
  }

  /// <summary>
  /// Runs during AddComponent in EquipmentMan, after the object has been renamed and parented, so
  /// EquipName is the clean prefab name and JointName is the joint.
  /// </summary>
  private void Awake()
  {
    motionname = DefaultAnimation;
    EquipName = gameObject.name;
    JointName = gameObject.transform.parent.name;
    _Animator = gameObject.GetComponent<Animator>();
    if (_Animator != null)
    {
      // The item hides by switching renderers off, and AlwaysAnimate keeps its clip advancing
      // while they are off.
      _Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
      _Animator.Rebind();
    }
    CharactorAnimator = GetComponentInParent<AnimatorGroup>();
    ModelRenderers = GetComponentsInChildren<Renderer>(true);
    IsRunDispChange = false;
    IsVisibleAtAnimation = true;
    IsVisible = true;

    GetItemInfo();
    SetupState();
  }
  
  private void Update()
  {
    // The state machine runs first, then visibility, then the swap check. A swap sets renderers
    // directly, and from the next frame on CheckVisible keeps that result because IsDispChanged
    // then holds.
    _StateMachine.UpdateState();
    CheckVisible();
    if (IsRunDispChange)
    {
      DispCheckUpdate();
    }
  }

  /// <summary>
  /// モデルの切り替え情報をセットする
  /// </summary>
  public void SetDispChangeData(string motion, float Timing, string Onparts, string Offparts)
  {
    // Timing is compared with the normalized time of motion on the body animator; for example, 0.5
    // swaps halfway through. Part names must match renderer object names exactly, and an empty
    // name leaves that side alone.
    IsRunDispChange = true;
    _IsRequestDispChange = true;
    _DispChangeTiming = Timing;
    _DispOnObject = Onparts;
    _DispOffObject = Offparts;
    _TargetMotionName = motion;
  }

  /// <summary>
  /// モデルの切り替え情報を解除する
  /// </summary>
  public void ResetDispChangeData()
  {
    // The part names are emptied, so every renderer, including the former swap parts, follows
    // IsVisible again.
    IsRunDispChange = false;
    _IsRequestDispChange = false;
    _DispChangeTiming = 0.0f;
    _DispOnObject = string.Empty;
    _DispOffObject = string.Empty;

    CheckVisible();
  }

  /// <summary>
  /// 装備品（小物）を使用状態にする
  /// </summary>
  public void Activate()
  {
    // Items that are already active keep their mode; only Init or NonActive can move on.
    if (_StateMachine.CurrentState == State.Active_AnimEvent)
    {
      return;
    }

    if (_StateMachine.CurrentState == State.Active_DispChange)
    {
      return;
    }

    // _InVaild and unlisted types leave the state unchanged.
    switch (CurrentItemInfo._MotionType)
    {
      case ItemMotionInfo.MotionType._InVaild:
        break;

      case ItemMotionInfo.MotionType.DispChange:
        _StateMachine.SetState(State.Active_DispChange);
        break;

      case ItemMotionInfo.MotionType.AnimEvent:
        _StateMachine.SetState(State.Active_AnimEvent);
        break;

      default:
        break;
    }
  }

  /// <summary>
  /// 装備品（小物）を非使用状態にする
  /// </summary>
  public void Deactivate()
  {
    _StateMachine.SetState(State.NonActive);
  }

  /// <summary>
  /// アニメーションイベントで送られてくるモードによる動作開始モーション再生
  /// </summary>
  public void StartAnimation(string motion)
  {
    // Acts only in Active_AnimEvent. The clip starts at once, and the item is shown one frame
    // later.
    if (_StateMachine.CurrentState != State.Active_AnimEvent)
    {
      return;
    }

    _Animator.CrossFade(motion, 0.0f, 0);
    this.motionname = motion;
    StartCoroutine(ChangeVisibleAfter1Frame());
  }

  /// <summary>
  /// 1f 表示切り替えを行わなくても再生開始の1fめだけ、生成物が上書きでチラつくため、再生開始1f後に表示する
  /// </summary>
  IEnumerator ChangeVisibleAfter1Frame()
  {
    yield return null;
    SetDisp(true);
  }

  /// <summary>
  /// アニメーションイベントで送られてくる終了モーション再生
  /// </summary>
  public void EndAnimation()
  {
    _StateMachine.ReloadState();
  }

  public void PlayAnimatoin(string motion)
  {
    if (_Animator == null)
    {
      return;
    }

    // Init blocks playback. In Active_AnimEvent only an item with IsVisibleAtAnimation set plays,
    // so an event item still hidden ignores this call.
    if (!CanPlayMotion())
    {
      return;
    }

    // モデルの切り替えの場合には表示を出し直す
    if (_StateMachine.CurrentState == State.Active_DispChange)
    {
      SetDisp(true);
    }

    _Animator.CrossFade(motion, 0.0f, 0);
    this.motionname = motion;
  }

  private string motionname = string.Empty;

  private bool CanPlayMotion()
  {
    if (_StateMachine.CurrentState == State.Init)
    {
      return false;
    }

    if (_StateMachine.CurrentState == State.Active_AnimEvent)
    {
      return IsVisibleAtAnimation;
    }

    return true;
  }

  private void ResetAnimation()
  {
    if (_Animator == null)
    {
      return;
    }

    _Animator.CrossFade(DefaultAnimation, 0.0f, 0);
    this.motionname= DefaultAnimation;
  }

  public void Delete()
  {
    DestroyImmediate(this.gameObject);
  }

  /// <summary>
  /// States are registered before the first SetState. Init hides the item on entry and moves to
  /// NonActive on the first Update.
  /// </summary>
  private void SetupState()
  {
    _StateMachine = new StateMachine();
    _StateMachine.SetStateMachineName(this);
    SetupStateInit();
    SetupStateNonActive();
    SetupStateActive_DispChange();
    SetupStateActive_AnimEvent();

    _StateMachine.SetState(State.Init);
  }

  private void SetupStateInit()
  {
    State state = State.Init;

    Action stateStart = () =>
    {
      IsVisibleAtAnimation = true;
      SetDisp(false);
    };
    Action stateUpdate = () =>
    {
      _StateMachine.SetState(State.NonActive);
    };
    Action stateEnd = () =>
    {

    };

    _StateMachine.Add(state, stateStart, stateUpdate, stateEnd);
  }

  private void SetupStateNonActive()
  {
    State state = State.NonActive;

    Action stateStart = () =>
    {
      // The Animator goes back to the default clip before hiding, so the next activation starts
      // from it.
      ResetAnimation();
      SetDisp(false);
    };
    Action stateUpdate = () =>
    {

    };
    Action stateEnd = () =>
    {

    };

    _StateMachine.Add(state, stateStart, stateUpdate, stateEnd);
  }

  private void SetupStateActive_DispChange()
  {
    State state = State.Active_DispChange;

    // Both active modes start and end hidden. DispChange items reappear when PlayAnimatoin runs,
    // and AnimEvent items reappear through StartAnimation.
    Action stateStart = () =>
    {
      SetDisp(false);
    };
    Action stateUpdate = () =>
    {

    };
    Action stateEnd = () =>
    {
      SetDisp(false);
    };

    _StateMachine.Add(state, stateStart, stateUpdate, stateEnd);
  }

  private void SetupStateActive_AnimEvent()
  {
    State state = State.Active_AnimEvent;

    Action stateStart = () =>
    {
      SetDisp(false);
    };
    Action stateUpdate = () =>
    {

    };
    Action stateEnd = () =>
    {
      SetDisp(false);
    };

    _StateMachine.Add(state, stateStart, stateUpdate, stateEnd);
  }

  private void GetItemInfo()
  {
    // Instantiated copies carry this suffix; removing it makes the lookup use the prefab name.
    if (EquipName.EndsWith("(Clone)"))
    {
      EquipName = EquipName.Replace("(Clone)", string.Empty);
    }

    // With no data for the name, CurrentItemInfo is left at its default.
    if (!Singleton<ItemMotionInfo>.Ins.IsExistData(EquipName))
    {
      return;
    }
    CurrentItemInfo = ItemMotionInfo.Ins.GetItemInfo(EquipName, JointName);
  }

  /// <summary>
  /// RoomObject receives the inverse of value for the same EquipName, so the two settings are
  /// always opposite.
  /// </summary>
  private void SetDisp(bool value)
  {
    if (IsVisibleAtAnimation != value)
    {
      IsVisibleAtAnimation = value;
    }

    CheckVisible();

    Singleton<RoomObject>.Ins.SetDispLocateObject(EquipName, !value);
  }

  /// <summary>
  /// アニメーションイベント及び、シーン表示状態に応じて、表示非表示を設定する
  /// ※手物についてはアクティブ非アクティブで表示しているため、手物変更 -> それまでは非表示にしておくという仕様がある
  /// </summary>
  private void CheckVisible()
  {
    // Renderers named as the On part stay off until the swap has finished, and the Off part
    // follows IsVisible only until then; all others follow IsVisible. Example: while a requested
    // swap is still running, On is off and Off shows; after it finishes, they trade places.
    IsVisible = GetVisibleFlag();
    foreach (var renderer in ModelRenderers)
    {
      if (IsDispOnObjectRenderer(renderer))
      {
        renderer.enabled = IsDispChanged() ? IsVisible : false;
      }
      else if (IsDispOffObjectRenderer(renderer))
      {
        renderer.enabled = IsDispChanged() ? false : IsVisible;
      }
      else
      {
        renderer.enabled = IsVisible;
      }
    }
  }

  private bool GetVisibleFlag()
  {
    // The item is hidden if the scene is not focused, the monitor player is hidden or the
    // animation flag is off.
    if (!MonitoringSystem.Ins.MonitoringSceneController.IsFocus)
    {
      return false;
    }

    if (!MonitoringSystem.Ins.MonitorPlayer.IsVisible)
    {
      return false;
    }

    return IsVisibleAtAnimation;
  }

  private bool IsDispChanged()
  {
    // True only after DispCheckUpdate has cleared IsRunDispChange following a request.
    return _IsRequestDispChange && !IsRunDispChange;
  }
  private bool IsDispOnObjectRenderer(Renderer renderer)
  {
    return IsDispRenderer(renderer, _DispOnObject);
  }

  private bool IsDispOffObjectRenderer(Renderer renderer)
  {
    return IsDispRenderer(renderer, _DispOffObject);
  }

  /// <summary>
  /// Matches by exact GameObject name; an empty target matches nothing.
  /// </summary>
  private bool IsDispRenderer(Renderer renderer, string targetName)
  {
    if (!targetName.HasValue())
    {
      return false;
    }

    if (renderer.gameObject.name != targetName)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Without a parent AnimatorGroup the swap is dropped at once, and IsDispChanged becomes true.
  /// </summary>
  private void DispCheckUpdate()
  {
    if (CharactorAnimator == null)
    {
      IsRunDispChange = false;
      return;
    }

    var currentMotionTime = CharactorAnimator.BodyAnimator.NormalizeTime(_TargetMotionName);

    // Waits while the body motion's normalized time is below the timing. With timing 0.4 and time
    // 0.3 it returns; at 0.4 the swap runs once and IsRunDispChange goes false, so Update stops
    // calling this.
    if (_DispChangeTiming > currentMotionTime)
    {
      return;
    }

    if (_DispOnObject.HasValue())
    {
      var OnObject = gameObject.GetComponent<Transform>().FindChild(_DispOnObject);
      OnObject.GetComponent<Renderer>().enabled = true;
    }
    if (_DispOffObject.HasValue())
    {
      var OffObject = gameObject.GetComponent<Transform>().FindChild(_DispOffObject);
      OffObject.GetComponent<Renderer>().enabled = false;
    }
    IsRunDispChange = false;
  }

  /// <summary>
  /// ステージ表示状態が切り替わったら呼び出され、表示状態を直す
  /// </summary>
  public void SceneStart()
  {
    // Both scene callbacks only re-evaluate visibility, because GetVisibleFlag reads scene focus.
    CheckVisible();
  }

  /// <summary>
  /// ステージ表示状態が切り替わったら呼び出され、表示状態を直す
  /// </summary>
  public void SceneEnd()
  {
    CheckVisible();
  }
}
