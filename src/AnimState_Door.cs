/*
 * The door prop's Animator states as full-path hashes of layer 0 ("Base Layer.<state>"), the
 * values that AnimatorStateInfo.fullPathHash reports for them.
 */
using UnityEngine;

/// <summary>
/// ドアのアニメーターステート
/// </summary>
public static class AnimState_Door
{
	public static readonly int Base_Layer_Idle = Animator.StringToHash("Base Layer.Idle");
	public static readonly int Base_Layer_hm001_km5000_r001_00_k = Animator.StringToHash("Base Layer.hm001_km5000_r001_00_k");
	public static readonly int Base_Layer_hm001_km5010_r001_00_k = Animator.StringToHash("Base Layer.hm001_km5010_r001_00_k");
}
