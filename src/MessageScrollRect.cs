/*
 * Scroll area that also reports taps: a pointer release that did not end a drag runs the action
 * given to SetupTapAction, which by default does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class MessageScrollRect : ScrollRect, IPointerDownHandler, IPointerUpHandler
{
	private Action _TapAction = () => { };


	public void SetupTapAction(Action tapAction)
	{
		_TapAction = tapAction;
	}


	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (eventData.dragging == true)
		{
			// dragging中はタップ判定しない
			return;
		}

		_TapAction();
	}

	/// <summary>
	/// Left empty but required, because Unity sends pointer-up events only to objects that also
	/// handle pointer-down.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
	}
}
