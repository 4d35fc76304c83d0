/*
 * Parameter hashes of the check dialog's animator, whose window opens and closes on triggers
 * (CheckDialog sets OpenTrigger by name, TimerDialog both by hash).
 */
using UnityEngine;

public static class AnimState_CheckDialog
{
	public static readonly int OpenTriggerHash = Animator.StringToHash("OpenTrigger");
	public static readonly int CloseTriggerHash = Animator.StringToHash("CloseTrigger");
}
