/*
 * Moves the character's mouth with the voice. While LipEnable is set and a voice plays, it steps
 * through the vowels of LipSyncPattern (a, i, u, e, o), one every VowelSec, and plays the matching
 * mouth of the set LipSyncMotID on the face animator's lip layer: vowel a of set l01 is motion
 * hm001_l011, o is hm001_l015. Without a voice, or when disabled, the mouth goes back to the rest
 * set l00. VisitController loads these motions for every set its rows name.
 */
using UnityEngine;

public class LipController : MonoBehaviour
{
	private const string MotionPrefix = "hm001_";
	private const string RestSetID = "l00";
	private const string Vowels = "aiueo";
	private const int LipLayer = 3;
	private const float VowelSec = 0.15f;
	private const float Transition = 0.05f;

	public bool LipEnable = false;
	public string LipSyncPattern = string.Empty;
	public string LipSyncMotID = string.Empty;

	private AnimatorGroup _AnimGroup = null;
	private string _PlayingMotion = string.Empty;
	private float _Time = 0f;

	void Awake()
	{
		_AnimGroup = GetComponent<AnimatorGroup>();
	}

	void Update()
	{
		string motion = MotionPrefix + RestSetID + 1;
		if (LipEnable && LipSyncMotID.HasValue() && LipSyncPattern.HasValue() && SoundMan.Ins.IsPlayVoice)
		{
			_Time += Time.deltaTime;
			int step = (int)(_Time / VowelSec) % LipSyncPattern.Length;
			int vowel = Vowels.IndexOf(LipSyncPattern[step]);
			motion = MotionPrefix + (vowel < 0 ? RestSetID + 1 : LipSyncMotID + (vowel + 1));
		}
		else
		{
			_Time = 0f;
		}

		if (motion == _PlayingMotion)
			return;
		_PlayingMotion = motion;
		_AnimGroup.CrossFade(motion, Transition, LipLayer, 0f);
	}
}
