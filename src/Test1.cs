/*
 * StateMachineBehaviour that overrides all five state callbacks with empty bodies; Unity calls
 * them on state enter, each update, exit, root motion and IK, and each does nothing.
 */
using UnityEngine;


/// <summary>
/// AnimatorController、StateMachineで使用する
/// Stateごとに呼ばれる関数群がoverrideできる
/// </summary>
public class Test1 : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
	override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
