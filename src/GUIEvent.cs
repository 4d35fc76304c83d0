/*
 * Forwards EventSystem pointer and drag callbacks on this UI object to UnityEvents set in the
 * Inspector. Each handler invokes its matching event with no arguments, so the PointerEventData is
 * dropped and listeners get no position or button data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GUIEvent : MonoBehaviour, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler {

	public UnityEvent	EventPointerDown;
	public UnityEvent	EventPointerUp;
	public UnityEvent	EventBeginDrag;
	public UnityEvent	EventDrag;
	public UnityEvent	EventEndDrag;
	public UnityEvent	EventPointerEnter;
	public UnityEvent	EventPointerExit;

	public void OnPointerDown( PointerEventData eventData ) {
		EventPointerDown.Invoke();
	}

	public void OnPointerUp( PointerEventData eventData ) {
		EventPointerUp.Invoke();
	}

	public void OnBeginDrag( PointerEventData eventData ) {
		EventBeginDrag.Invoke();
	}

	public void OnDrag( PointerEventData eventData ) {
		EventDrag.Invoke();
	}

	public void OnEndDrag( PointerEventData eventData ) {
		EventEndDrag.Invoke();
	}

	public void OnPointerEnter( PointerEventData eventData ) {
		EventPointerEnter.Invoke();
	}

	public void OnPointerExit( PointerEventData eventData ) {
		EventPointerExit.Invoke();
	}
}
