/*
 * Mirrors the cheer prop's Animator into the public CurrentState every frame and lets callers
 * start a state or jump to its end. SetState cross-fades to a state's hash, or plays it from the
 * start when a position lock is active. CancelAnimation jumps to a state's last frame and turns
 * that lock on. While locked, LateUpdate runs after the animation has posed the rig and forces
 * _j00 to the store or use position. The lock drops once the Animator reports the state has ended,
 * or when SetState is called next.
 */
using UnityEngine;

/// <summary>
/// 応援更衣アニメーションを制御します
/// </summary>
public class CheerController : MonoBehaviour
{
  /// <summary>
  /// _invaild is 0, so a default State holds it; GetHash and GetMustState treat it exactly like
  /// Store.
  /// </summary>
  public enum State
  {
    _invaild = 0,

    [EnumDispAttribute("収納状態")]
    Store = 1,

    [EnumDispAttribute("使用中")]
    Use,

    [EnumDispAttribute("その場で立つ")]
    Stand,

    [EnumDispAttribute("座る(死角側)")]
    SitDownDead,

    [EnumDispAttribute("立つ(死角側)")]
    StandUpDead,

    [EnumDispAttribute("座る(窓側)")]
    SitDownWindow,

    [EnumDispAttribute("立つ(窓側)")]
    StandUpWindow,

    [EnumDispAttribute("座る(その場)")]
    SitDownStay,
    
    [EnumDispAttribute("立つ(その場)")]
    StandUpStay,

    [EnumDispAttribute("パズル1")]
    Pazzle1,

    [EnumDispAttribute("パズル2")]
    Pazzle2,

    [EnumDispAttribute("パズル3")]
    Pazzle3,
  }

  /// <summary>カットシーン: 位置固定中かどうか</summary>
  private bool isFixedPosition
  {
    get;
    set;
  }

  /// <summary>
  /// Set by CancelAnimation from GetMustState: true pins _j00 at StorePosition, false at
  /// UsePosition.
  /// </summary>
  private bool isFixedStore
  {
    get;
    set;
  }

  private Transform _J00Transform;

  /// <summary>カットシーン: 使用中位置</summary>
  private readonly Vector3 UsePosition = new Vector3(-0.4341728f, 0.0f, 1.175122f);

  /// <summary>カットシーン: 収納位置</summary>
  private readonly Vector3 StorePosition = new Vector3(-0.6869f, 0.0f, 1.17606f);

  /// <summary>現在の応援更衣状態</summary>
  public State CurrentState;


  private Animator _animator;
  /// <summary>
  /// Fetched lazily and cached. LateUpdate reads the backing field directly, which the first Update
  /// has already filled through this property.
  /// </summary>
  public Animator animator
  {
    get
    {
      _animator = _animator ?? GetComponent<Animator>();
      return _animator;
    }
  }

  const float DefaultTransitionDuration = 0.25f;
  public float transitionDuration = DefaultTransitionDuration;

  private void Start()
  {
    _J00Transform = transform.FindChild("null/_j00");
  }

  private void Update()
  {
    // Refreshed from the Animator every frame, so it reflects what is playing rather than what was
    // last requested.
    CurrentState = GetCurrentMotion();
  }

  private void LateUpdate()
  {
    if (isFixedPosition)
    {
      // Overrides whatever position the clip gave _j00 this frame.
      _J00Transform.position = isFixedStore ? StorePosition : UsePosition;

      // Once IsEndState returns true, the lock ends and the joint follows the animation again.
      if (_animator.IsEndState())
      {
        isFixedPosition = false;
        Debug.Log("LateUpdate 位置固定解除".Yellow());
      }
    }
  }

  private State GetCurrentMotion()
  {
    AnimState_Cheer.State state = AnimState_Cheer.GetCurrentState(animator);
    return ParseStateFromAnimState(state);
  }

  /// <summary>
  /// Several Animator states collapse onto one value: _Invalid, Base_Layer_Store and any unlisted
  /// state all give Store.
  /// </summary>
  private static State ParseStateFromAnimState(AnimState_Cheer.State state)
  {
    switch (state)
    {
      case AnimState_Cheer.State._Invalid: return State.Store;
      case AnimState_Cheer.State.Base_Layer_Store: return State.Store;
      case AnimState_Cheer.State.Base_Layer_Use: return State.Use;
      case AnimState_Cheer.State.Base_Layer_hm001_km1010: return State.SitDownDead;
      case AnimState_Cheer.State.Base_Layer_hm001_km1020: return State.StandUpDead;
      case AnimState_Cheer.State.Base_Layer_hm001_km1030: return State.SitDownWindow;
      case AnimState_Cheer.State.Base_Layer_hm001_km1040: return State.StandUpWindow;
      case AnimState_Cheer.State.Base_Layer_hm001_km1221_r001_01: return State.StandUpStay;
      case AnimState_Cheer.State.Base_Layer_Stand: return State.Stand;
      case AnimState_Cheer.State.Base_Layer_hm001_km1223_r001_01: return State.SitDownStay;
      case AnimState_Cheer.State.Base_Layer_hm001_km1501_r001_01: return State.Pazzle1;
      case AnimState_Cheer.State.Base_Layer_hm001_km1502_s_r001_01: return State.Pazzle2;
      case AnimState_Cheer.State.Base_Layer_hm001_km1503_r001_01: return State.Pazzle3;
    }
    return State.Store;
  }

  /// <summary>
  /// Each case builds a small array and returns one element of it, which is passed to Play or
  /// CrossFade as the layer 0 state hash; _invaild and unlisted values give the same hash as Store.
  /// </summary>
  private int GetHash(State state)
  {
    switch (state)
    {
      case State._invaild: 
      case State.Store: return new int[] { -1143326479 }[0];
      case State.Use: return new int[] { -1143326479, 175063250 }[1];
      case State.Stand: return new int[] { -1143326479, 175063250, 540309552 }[2];
      case State.SitDownDead: return new int[] { -1143326479, 175063250, 1025064701 }[2];
      case State.StandUpDead: return new int[] { -1143326479, 175063250, 372534590 }[2];
      case State.SitDownWindow: return new int[] { -1143326479, 175063250, 254762111 }[2];
      case State.StandUpWindow: return new int[] { -1143326479, 175063250, 1081002680 }[2];
      case State.SitDownStay: return new int[] { -1143326479, 175063250, -34910627 }[2];
      case State.StandUpStay: return new int[] { -1143326479, 175063250, -753047845 }[2];
      case State.Pazzle1: return new int[] { -1143326479, 175063250, -19684507 }[2];
      case State.Pazzle2: return new int[] { -1143326479, 175063250, -434527962 }[2];
      case State.Pazzle3: return new int[] { -1143326479, 175063250, -802845725 }[2];
    }
    return new int[] { -1143326479 }[0];
  }
  
  /// <summary>
  /// With a lock active, the lock is cleared and the state starts at normalized time 0 with no
  /// blend from the pinned pose; otherwise it cross-fades over transitionDuration.
  /// </summary>
  public void SetState(State state)
  {
    if (isFixedPosition)
    {
      isFixedPosition = false;
      Debug.Log("SetState 位置固定解除 {0}".Formats(state.ToString()).Yellow());

      animator.Play(GetHash(state), 0, 0.0f);
    }
    else
    {
      animator.CrossFade(GetHash(state), this.transitionDuration, 0);
    }
  }
  
  /// <summary>
  /// Plays the given state at normalized time 1, its final frame, and pins _j00 until that state
  /// ends or SetState runs. Example: StandUpWindow maps to Store, so the joint is held at
  /// StorePosition; SitDownStay maps to Use and holds UsePosition.
  /// </summary>
  public void CancelAnimation(State state)
  {
    var _mustState = GetMustState(state);

    isFixedPosition = true;
    isFixedStore = _mustState == State.Store;

    animator.Play(GetHash(state), 0, 1.0f);
  }

  /// <summary>
  /// Sorts states by which fixed position they finish at: Store, _invaild, StandUpDead and
  /// StandUpWindow give Store, and the rest give Use.
  /// </summary>
  private State GetMustState(State state)
  {
    switch (state)
    {
      case State._invaild:
      case State.Store: 
        return State.Store;

      case State.Use:
      case State.Stand:
      case State.SitDownDead: 
      case State.SitDownStay: 
      case State.SitDownWindow:
      case State.StandUpStay:
      case State.Pazzle1:
      case State.Pazzle2:
      case State.Pazzle3:
        return State.Use;

      case State.StandUpDead:
      case State.StandUpWindow:
        return State.Store;
    }
    
    return State.Store;
  }
}
