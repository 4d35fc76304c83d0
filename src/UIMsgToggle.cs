/*
 * A Toggle that flips on pointer down instead of on click and keeps its selected look in step with
 * isOn. OnPointerDown submits, which flips the toggle, and selects it at once. OnPointerClick is
 * left empty so the release does not flip it back. Update and LateUpdate call OnSelect or
 * OnDeselect whenever isOn and _IsSelect disagree.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// クリックに対応した Toggle.
/// </summary>
public class UIMsgToggle : Toggle
{
	private bool _IsSelect = false;

	private void Update()
	{
		if (!_IsSelect && isOn)
		{
			OnSelect(null);
			_IsSelect = true;
		}
		if (_IsSelect && !isOn)
		{
			OnDeselect(null);
			_IsSelect = false;
		}
	}

	private void LateUpdate()
	{
		if (!_IsSelect && isOn)
		{
			OnSelect(null);
			_IsSelect = true;
		}
		if (_IsSelect && !isOn)
		{
			OnDeselect(null);
			_IsSelect = false;
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		OnSubmit(eventData);
		OnSelect(eventData);
		_IsSelect = true;
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		_IsSelect = false;
	}
	
	public override void OnPointerClick(PointerEventData eventData)
	{
	}
}
