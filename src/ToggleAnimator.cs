/*
 * Copies a Toggle's isOn into the bool parameter named id on the sibling Animator, and writes it
 * only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle), typeof(Animator))]
public class ToggleAnimator : MonoBehaviour
{
	[Header("Animator内のBoolパラメーター")]
	public string id;

	private bool isOnOld;

	Toggle _toggle;
	public Toggle toggle{
		get{
			_toggle = _toggle ?? GetComponent<Toggle>();
			return _toggle;
		}
	}

	Animator _animator;
	public Animator animator{
		get{
			_animator = _animator ?? GetComponent<Animator>();
			return _animator;
		}
	}

	// Use this for initialization
	void Start()
	{
		// Starting from the opposite value forces the first Update to push the current isOn, and
		// OnEnable does the same after the object is re-enabled.
		isOnOld = !toggle.isOn;
	}

	// Update is called once per frame
	void Update()
	{
		if(isOnOld != toggle.isOn && id.HasValue()){
			animator.SetBool(id, toggle.isOn);

			isOnOld = toggle.isOn;
		}
	}

	public void OnEnable()
	{
		isOnOld = !toggle.isOn;
	}
}
