/*
 * Moves a touch-feedback RectTransform to the pointer and drives its animator: Tap and Success
 * jump there, request sound ID 99 and fire a trigger, while Swipe toggles following the pointer
 * each frame.
 */
using UnityEngine;

public class TouchUI : MonoBehaviour {

	[HideInInspector]
	public Transform Target;

	private RectTransform _Transform;
	private Animator _Animator;
	private bool isSwipe;

	void Start () {
		Target = GameObject.Find("LookTarget").transform;
		_Transform = GetComponent<RectTransform>();
		_Animator = GetComponent<Animator>();
	}
	
	void Update () {
		if (isSwipe) {
			_Transform.position = Input.mousePosition;
		}
	}

	public void Tap() {
		_Transform.position = Input.mousePosition;
		SoundMan.RequestSE(99);
		Debug.Log(StringExtensions.Red("Tap"));
		_Animator.SetTrigger("Tap");
	}
	
	public void Success() {
		_Transform.position = Input.mousePosition;
		SoundMan.RequestSE(99);
		Debug.Log(StringExtensions.Red("Success"));
		_Animator.SetTrigger("Success");
	}

	public void Swipe(bool value) {
		// Repeating the current value is ignored, so the animator bool is only set when it
		// changes.
		if (isSwipe == value) {
			return;
		}
		isSwipe = value;
		_Animator.SetBool("Swipe", value);
	}
}
