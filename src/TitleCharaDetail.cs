/*
 * The title's character profile panel (CharaDetailHaruto, CharaDetailAoi). Setup fills it from
 * TitleCharaInfoMan's data for the character: name, voice cast, story title and note, personality
 * and three genres, and makes each of the three voice buttons play its sample voice.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイトル<chara>紹介の詳細欄
/// </summary>
public class TitleCharaDetail : UIMonoBehaviour
{
	/// <summary>
	/// 詳細欄の表示を更新する
	/// </summary>
	public void Setup(UIDef.Chara chara)
	{
		var data = Singleton<TitleCharaInfoMan>.Ins.GetData(chara);
		// Without a profile row the panel keeps whatever it showed.
		if (data == null)
		{
			return;
		}

		GetDeepChildComponent<Text>("Detail/Name").text = data.Name;
		GetDeepChildComponent<Text>("Detail/CVName").text = data.CVName;
		GetDeepChildComponent<Text>("Detail/StoryTitle").text = data.StoryTitle;
		GetDeepChildComponent<Text>("Detail/StorySub").text = data.StorySub;
		GetDeepChildComponent<Text>("Detail/Personality").text = data.Personality;

		for (int i = 0; i < data.GenreList.Count; i++)
		{
			GetDeepChildComponent<Text>("Detail/Genre0" + i).text = data.GenreList[i];
		}

		for (int i = 0; i < data.VoiceList.Count; i++)
		{
			var voice = data.VoiceList[i];
			var button = AddDeepChildComponentIfNothing<UIButton>("Detail/Voice0" + i);
			button.SetupAction(() =>
			{
				SoundMan.RequestVoice(chara, voice);
			});
		}
	}
}
