/*
 * The settings screen, opened from the home menu (SettingSystem), the title's options and the
 * phone-call view. Each time it is shown it reads MainSystem.Option into its controls: a volume
 * slider with a mute toggle for BGM, SE and voice (UIMuteAndSlider), and toggles for auto play and
 * no sleep. Every change the player makes goes to MainSystem.SetConfig and is saved to the option
 * file at once; SoundMan reads the levels and mute flags back each frame.
 */
using UnityEngine;

/// <summary>
/// 設定画面
/// </summary>
public class SettingUI : UIMonoBehaviour
{
	private UIMuteAndSlider _BGM;
	private UIMuteAndSlider _SE;
	private UIMuteAndSlider _Voice;
	private UIToggle _AutoPlay;
	private UIToggle _NoSleep;

	private void Awake()
	{
		_BGM = GetDeepChildComponent<UIMuteAndSlider>("BGM");
		_SE = GetDeepChildComponent<UIMuteAndSlider>("SE");
		_Voice = GetDeepChildComponent<UIMuteAndSlider>("Voice");
		_AutoPlay = AddDeepChildComponentIfNothing<UIToggle>("AutoPlay");
		_NoSleep = AddDeepChildComponentIfNothing<UIToggle>("NoSleep");

		// A slider at 0 shows the mute toggle off, so it counts as muted; the toggle keeps the level
		// and only switches the mute flag.
		_BGM.Setup(
			(index) => { Option.VolumeBGM = index; Option.IsMuteBGM = index == 0; SaveConfig(); },
			(isPlay) => { Option.IsMuteBGM = !isPlay; SaveConfig(); });
		_SE.Setup(
			(index) => { Option.VolumeSE = index; Option.IsMuteSE = index == 0; SaveConfig(); },
			(isPlay) => { Option.IsMuteSE = !isPlay; SaveConfig(); });
		_Voice.Setup(
			(index) => { Option.VolumeVoice = index; Option.IsMuteVoice = index == 0; SaveConfig(); },
			(isPlay) => { Option.IsMuteVoice = !isPlay; SaveConfig(); });
		_AutoPlay.SetupAction((bool isOn) => { Option.IsAutoPlay = isOn; SaveConfig(); });
		_NoSleep.SetupAction((bool isOn) => { Option.IsNoSleep = isOn; SaveConfig(); });
	}

	private void OnEnable()
	{
		// 開くたびに現在の設定を表示
		_BGM.SetSliderAndMute(Option.VolumeBGM, !Option.IsMuteBGM);
		_SE.SetSliderAndMute(Option.VolumeSE, !Option.IsMuteSE);
		_Voice.SetSliderAndMute(Option.VolumeVoice, !Option.IsMuteVoice);
		_AutoPlay.SetOnOff(Option.IsAutoPlay);
		_NoSleep.SetOnOff(Option.IsNoSleep);
	}

	private MainSystem.OptionConfig Option
	{
		get { return Singleton<MainSystem>.Ins.Option; }
	}

	/// <summary>
	/// 設定の反映と保存
	/// </summary>
	private void SaveConfig()
	{
		var option = Option;
		Singleton<MainSystem>.Ins.SetConfig(
			option.VolumeBGM, option.IsMuteBGM,
			option.VolumeSE, option.IsMuteSE,
			option.VolumeVoice, option.IsMuteVoice,
			option.IsAutoPlay, option.IsNoSleep);
		SaveDataManager.I.Save<Save.Option>();
	}
}
