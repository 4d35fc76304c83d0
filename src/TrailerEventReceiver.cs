/*
 * Passes timeline events on to the sound manager, logging each request and forwarding an SE or BGM
 * ID, or a single voice name wrapped in a one-element array.
 */
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// TimeLine上で再生されたタイムラインにアタッチされているスクリプトに送られてくるイベントを受けとるためのクラス
/// </summary>
public class TrailerEventReceiver : MonoBehaviour {

	/// <summary>
	/// SEの設定
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void SetSE(int id) {
		Debug.Log("Trailer SE => " + id );
		SoundMan.RequestSE(id);
	}

	/// <summary>
	/// BGM設定
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void SetBGM(int id) {
		Debug.Log("Trailer BGM => " + id );

		SoundMan.RequestBGM(id);
	}

	/// <summary>
	/// ボイスの設定
	/// </summary>
	/// <param name="voicename">Voicename.</param>
	public void SetVoice(string voicename) {
		Debug.Log("Trailer Voice => " + voicename);
		SoundMan.RequestVoice(new string[] { voicename });
	}
}
