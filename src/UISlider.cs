/*
 * Wraps a Slider whose value is reported as an int index. Setup replaces the change listener.
 * SetSlider moves the slider from code with the callback suppressed, so only user changes reach
 * the action.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// サウンドのスライダーを作る
/// </summary>
public class UISlider : UIMonoBehaviour
{
	//コンポーネント
	private Slider _Slider = null;
	//実体
	private bool _isNoCallAction = false;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		_Slider = GetComponent<Slider>();
		if (_Slider != null)
		{
			return;
		}
			LogUI("スライダーコンポーネントがありません");
	}

	/// <summary>
	/// アクションを作る
	/// </summary>
	public void Setup(System.Action<int> action)
	{
		_Slider.onValueChanged.RemoveAllListeners();

		UnityEngine.Events.UnityAction<float> sliderChangeAction = (float val) =>
		{
			//選択されたスライダーの値を返す
			if (_isNoCallAction)
			{
				return;
			}
			// The cast truncates, so 2.9 becomes 2. A slider set to whole numbers gives exact
			// indexes.
			int index = (int)val;
			action(index);
		};
		_Slider.onValueChanged.AddListener(sliderChangeAction);
	}

	/// <summary>
	/// スライダーを操作する
	/// </summary>
	/// <param name="index">スライダーの値</param>
	public void SetSlider(int index)
	{
		// Setting value fires onValueChanged at once, so the flag is raised around the assignment
		// to silence the action and cleared right after.
		_isNoCallAction = true;
		_Slider.value = index;
		_isNoCallAction = false;
	}

	/// <summary>
	/// ミュートの場合は0。それ以外は1に
	/// </summary>
	public void SetSlider(bool isOn)
	{
		int index = isOn ? 1 : 0;
		SetSlider(index);
	}
}
