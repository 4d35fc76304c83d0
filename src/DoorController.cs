/*
 * Tracks the door Animator's layer 0 state as a State value and switches states on request.
 * ResetState sets a lock under which LateUpdate pins _j00 at FixedPosition with zero rotation
 * every frame. The lock clears when Update sees the parsed state change, or when SetState is
 * called, which then plays the target from its start instead of cross-fading.
 */
using UnityEngine;

/// <summary>
/// ドアの状態を制御します
/// </summary>
public class DoorController : MonoBehaviour
{
  public enum State
  {
    Idle                    = 0,  // 開閉待機中
    Active_Ont_To_In        = 1,  // 入室アクション中
    Active_In_To_Out        = 2,  // 退室アクション中
  }

  public State CurrentState;
  public State OldState;
  private Animator _animator;

  /// <summary>
  /// Set only by ResetState; cleared by a state change seen in Update or by SetState.
  /// </summary>
  private bool _IsFixed = false;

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

  /// <summary>カットシーン: 固定位置</summary>
  private readonly Vector3 FixedPosition = new Vector3(-1.85160f, 0.0f, -0.56371f);

  /// <summary>カットシーン: 固定回転</summary>
  private readonly Vector3 FixedRotation = new Vector3(0.0f, 0.0f, 0.0f);

  private Transform _J00Transform;

  private void Start()
  {
    _J00Transform = transform.FindChild("null/_j00");
  }

  private void Update()
  {
    CurrentState = GetCurrentMotion();

    // Compares with last frame's value, so the lock lasts until the parsed state differs. Unknown
    // hashes parse as Idle, so moving from an unknown state into Idle does not count as a change.
    if (OldState != CurrentState && _IsFixed)
    {
      _IsFixed = false;
    }

    OldState = CurrentState;
  }

  private void LateUpdate()
  {
    if (!_IsFixed)
    {
      return;
    }

    _J00Transform.position = FixedPosition;
    _J00Transform.eulerAngles = FixedRotation;
  }

  private State GetCurrentMotion()
  {
    var hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;

    return ParseStateHash(hash);
  }

  /// <summary>
  /// Compares a full-path hash with the AnimState_Door constants; any other hash maps to Idle.
  /// </summary>
  public static State ParseStateHash(int hash)
  {
    if (hash == AnimState_Door.Base_Layer_Idle)
    {
      return State.Idle;
    }

    if (hash == AnimState_Door.Base_Layer_hm001_km5000_r001_00_k)
    {
      return State.Active_Ont_To_In;
    }

    if (hash == AnimState_Door.Base_Layer_hm001_km5010_r001_00_k)
    {
      return State.Active_In_To_Out;
    }

    return State.Idle;
  }

  public int GetHash(State state)
  {
    int Hash = 0;
    switch (state)
    {
      case State.Idle:
        Hash = AnimState_Door.Base_Layer_Idle;
        break;

      case State.Active_Ont_To_In:
        Hash = AnimState_Door.Base_Layer_hm001_km5000_r001_00_k;
        break;

      case State.Active_In_To_Out:
        Hash = AnimState_Door.Base_Layer_hm001_km5010_r001_00_k;
        break;

      default:
        Hash = AnimState_Door.Base_Layer_Idle;
        break;
    }
    return Hash;
  }

  public void SetState(State state)
  {
    if (_IsFixed)
    {
      _IsFixed = false;
      animator.Play(GetHash(state), 0, 0.0f);
    }
    else
    {
      animator.CrossFade(GetHash(state), transitionDuration, 0);
    }
  }

  public void ResetState()
  {
    _IsFixed = true;
  }
}
