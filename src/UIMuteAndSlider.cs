/*
 * Couples a volume slider with a mute toggle. _TmpIndex keeps the last volume set, so muting moves
 * the slider to 0 and unmuting moves it back. When the user moves the slider, it reports the index
 * and shows the toggle on for any nonzero value. When the user changes the toggle, it moves the
 * slider and reports play or mute.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スライダーとトグルを使ったデシベルサウンド調整
/// </summary>
public class UIMuteAndSlider : UIMonoBehaviour
{
	//コンポーネント
	private UIToggle _Toggle = null;
	private UISlider _Slider = null;
	//実体
	private int _TmpIndex = 0;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		_Toggle = AddDeepChildComponent<UIToggle>("ToggleMute");
		_Slider = AddDeepChildComponent<UISlider>("Slider");
	}

	/// <summary>
	/// スライダーアクションとミュートアクションを作る
	/// </summary>
	public void Setup(System.Action<int> sliderAction, System.Action<bool> playOrMuteAction)
	{
		//引数のスライダー変更時の処理
		System.Action<int> sliderChangeAction = (index) =>
		{
			//選択されたスライダーの値の保存
			_TmpIndex = index;
			//スライダーがクリックされたら最新値を反映
			sliderAction(index);
			//トグルのオンオフ表示
			bool isOn = index != 0;
			// For example, dragging to 4 stores 4 and shows the toggle on. Dragging to 0 stores 0
			// and shows it off.
			_Toggle.SetOnOff(isOn);			
		};
		_Slider.Setup(sliderChangeAction);


		//トグルアクション
		System.Action<bool> toggleAction = (isPlay) =>
		{
			//トグルの値にスライダーを付随させる
			int sliderIndex = isPlay ? _TmpIndex : 0;
			// Muting sets the slider to 0 without changing _TmpIndex. UISlider.SetSlider
			// suppresses its callback, so only playOrMuteAction reports the change.
			_Slider.SetSlider(sliderIndex);
			//引数のトグル変更時の処理を実行
			playOrMuteAction(isPlay);
		};
		_Toggle.SetupAction(toggleAction);
	}

	/// <summary>
	/// トグルを操作する
	/// </summary>
	public void SetPlayOrMute(bool isPlay)
	{
		if (isPlay)
		{
			SetSlider(_TmpIndex, true);
		}
		else
		{
			// Passing false keeps _TmpIndex, so a later SetPlayOrMute(true) restores the stored
			// value.
			SetSlider(0, false);
		}
	}

	/// <summary>
	/// スライダーを操作する
	/// </summary>
	public void SetSlider(int index, bool isTmpIndex = true)
	{
		_Slider.SetSlider(index);
		//トグルのオンオフ表示
		bool isOn = index != 0;
		_Toggle.SetOnOff(isOn);

		if (isTmpIndex)
		{
			_TmpIndex = index;
		}
	}

	/// <summary>
	/// トグルとスライダーを操作する
	/// </summary>
	public void SetSliderAndMute(int index, bool isPlay)
	{
		// The index is stored first, so with isPlay false the slider shows 0 while the index is
		// kept for unmuting.
		SetSlider(index, true);
		SetPlayOrMute(isPlay);
	}
}
