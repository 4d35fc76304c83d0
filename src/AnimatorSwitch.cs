/*
 * Fires Animator triggers from inspector buttons or other callers: each public method fetches the
 * Animator once through Init and sets one trigger, doing nothing when the object has no Animator.
 * The _dum int fields are never read; they only carry Button attributes naming these methods.
 */
using UnityEngine;

public class AnimatorSwitch : MonoBehaviour
{
	Animator MyAnim;

	bool Init()
	{
		if (MyAnim != null)
		{
			return true;
		}
		MyAnim = GetComponent<Animator>();

		if (MyAnim == null)
		{
			return false;
		}

		return true;
	}

	[Button("OpenTrigger", "OpenTrigger")]
	public int _dum1;

	[Button("CloseTrigger", "CloseTrigger")]
	public int _dum2;

	[Button("OpenTrigger2", "Open")]
	public int _dum3;

	[Button("CloseTrigger2", "Close")]
	public int _dum4;

	[Button("BackClose", "BackClose")]
	public int _dum5;

	public void OpenTrigger()
	{
		if (!Init())
		{
			return;
		}
		MyAnim.SetTrigger("OpenTrigger");
	}

	public void CloseTrigger()
	{
		if (!Init())
		{
			return;
		}
		MyAnim.SetTrigger("CloseTrigger");
	}

	public void OpenTrigger2()
	{
		if (!Init())
		{
			return;
		}
		// Method and trigger names differ here: OpenTrigger2 sets "Open" and CloseTrigger2 sets
		// "Close".
		MyAnim.SetTrigger("Open");
	}

	public void CloseTrigger2()
	{
		if (!Init())
		{
			return;
		}
		MyAnim.SetTrigger("Close");
	}
	public void BackClose()
	{

		if (!Init())
		{
			return;
		}
		MyAnim.SetTrigger("BackClose");
	}
}
