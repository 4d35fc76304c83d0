/*
 * An effect player of SoundMan's SE pool. It plays the row's clip from AudioClipPool when the clip
 * was preloaded, else from Sound/SE/<name>; the rest is SoundControllerBase's.
 */
using UnityEngine;

public class SEController : SoundControllerBase
{
	protected override bool SetResource(){
		if (IsSetCustomClip) {
			return true;
		}
		if (Singleton<AudioClipPool>.Ins.IsExistSE (CurrentData.name)) {
			Source.clip = Singleton<AudioClipPool>.Ins.GetSEClip (CurrentData.name);
		} else {
			Source.clip = AB.AssetBundleManager.LoadAsset<AudioClip> ("Sound/SE/" + CurrentData.name);
		}
		if (Source.clip == null) {
			Debug.LogError ("ファイルがありません。 path => Sound/SE/" + CurrentData.name);
			return false;
		}
		return true;
	}
}
