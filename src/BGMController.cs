/*
 * A music player of SoundMan's BGM pool. It plays the row's clip from Sound/BGM/<name>, or the
 * joined loop clip that SoundMan hands in; the rest is SoundControllerBase's.
 */
using UnityEngine;

public class BGMController : SoundControllerBase
{
	protected override bool SetResource(){
		if (IsSetCustomClip) {
			return true;
		}
		Source.clip = AB.AssetBundleManager.LoadAsset<AudioClip> ("Sound/BGM/" + CurrentData.name);
		if (Source.clip == null) {
			Debug.LogError ("ファイルがありません。 path => Sound/BGM/" + CurrentData.name);
			return false;
		}
		return true;
	}
}
