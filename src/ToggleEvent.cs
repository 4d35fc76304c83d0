/*
 * Lets a Toggle fire separate UnityEvents on click: OnPointerClick reads isOn and invokes either
 * OnToggleTrue or OnToggleFalse. Only pointer clicks trigger them, so isOn changed from code
 * invokes neither event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


/// <summary>
/// Toggleコンポーネントに対して、トグルの状態が変わった時にイベントを追加できるコンポーネント
/// </summary>
[RequireComponent(typeof(Toggle))]
public class ToggleEvent : MonoBehaviour, IPointerClickHandler {

	Toggle _toggle;

	/// <summary> Toggleコンポーネントのキャッシュ </summary>
	public Toggle toggle {
		get {
			_toggle = _toggle ?? GetComponent<Toggle>();
			return _toggle;
		}
	}

	/// <summary> Toggleの状態がTrueの時に実行するイベント </summary>
	[Header("ToggleがTrueになった時に実行されるイベント")]
	public UnityEvent	OnToggleTrue;

	/// <summary> Toggleの状態がFalseの時に実行するイベント </summary>
	[Header("ToggleがFalseになった時に実行されるイベント")]
	public UnityEvent	OnToggleFalse;

	void Start ()
    {
	}

	void Update () {
		
	}


	public void OnPointerClick(PointerEventData eventData)
    {
		if (toggle.isOn)
			OnToggleTrue.Invoke();
		else
			OnToggleFalse.Invoke();
	}

}
