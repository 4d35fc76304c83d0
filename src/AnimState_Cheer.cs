/*
 * The cheer prop's Animator states. Each State value stands for the layer 0 state whose full path
 * is "Base Layer.<name>"; the hashes are the ones CheerController plays. GetCurrentState reads the
 * state layer 0 is in and gives _Invalid for a hash that is not listed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 応援更衣のアニメーターステート
/// </summary>
public static class AnimState_Cheer
{
	public enum State
	{
		_Invalid = 0,
		Base_Layer_Store,
		Base_Layer_Use,
		Base_Layer_Stand,
		Base_Layer_hm001_km1010,
		Base_Layer_hm001_km1020,
		Base_Layer_hm001_km1030,
		Base_Layer_hm001_km1040,
		Base_Layer_hm001_km1221_r001_01,
		Base_Layer_hm001_km1223_r001_01,
		Base_Layer_hm001_km1501_r001_01,
		Base_Layer_hm001_km1502_s_r001_01,
		Base_Layer_hm001_km1503_r001_01,
	}

	/// <summary>
	/// フルパスのハッシュからステートへ
	/// </summary>
	private static readonly Dictionary<int, State> _HashToState = new Dictionary<int, State>
	{
		{ Animator.StringToHash("Base Layer.Store"), State.Base_Layer_Store },
		{ Animator.StringToHash("Base Layer.Use"), State.Base_Layer_Use },
		{ Animator.StringToHash("Base Layer.Stand"), State.Base_Layer_Stand },
		{ Animator.StringToHash("Base Layer.hm001_km1010"), State.Base_Layer_hm001_km1010 },
		{ Animator.StringToHash("Base Layer.hm001_km1020"), State.Base_Layer_hm001_km1020 },
		{ Animator.StringToHash("Base Layer.hm001_km1030"), State.Base_Layer_hm001_km1030 },
		{ Animator.StringToHash("Base Layer.hm001_km1040"), State.Base_Layer_hm001_km1040 },
		{ Animator.StringToHash("Base Layer.hm001_km1221_r001_01"), State.Base_Layer_hm001_km1221_r001_01 },
		{ Animator.StringToHash("Base Layer.hm001_km1223_r001_01"), State.Base_Layer_hm001_km1223_r001_01 },
		{ Animator.StringToHash("Base Layer.hm001_km1501_r001_01"), State.Base_Layer_hm001_km1501_r001_01 },
		{ Animator.StringToHash("Base Layer.hm001_km1502_s_r001_01"), State.Base_Layer_hm001_km1502_s_r001_01 },
		{ Animator.StringToHash("Base Layer.hm001_km1503_r001_01"), State.Base_Layer_hm001_km1503_r001_01 },
	};

	/// <summary>
	/// レイヤー0の現在のステート
	/// </summary>
	public static State GetCurrentState(Animator animator)
	{
		State state;
		if (_HashToState.TryGetValue(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, out state))
		{
			return state;
		}
		return State._Invalid;
	}
}
