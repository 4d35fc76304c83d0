/*
 * Plays a character model's motions by name on its body and face animators. A motion name is a
 * state of the layer it is played on: layer 0 (or -1, the default) is the body layer, whose states
 * are "Body.<motion>" on the body animator; layer 2 is the face layer ("Face.<motion>") and layer
 * 3 the lip layer ("Lip.<motion>"), both on the face animator. PlayerController compares the
 * current states with Animator.StringToHash("Body." + motion) and ("Face." + motion), so the full
 * paths are what gets played. Both animators are the model's own Animator unless the prefab sets
 * another. SetAnimation loads the clips of the motions a visit will use.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorGroup : MonoBehaviour
{
	private const int FaceLayer = 2;
	private const int LipLayer = 3;

	[SerializeField] private Animator _BodyAnimator = null;
	[SerializeField] private Animator _FaceAnimator = null;

	private Dictionary<string, AnimationClip> _Clips = new Dictionary<string, AnimationClip>();

	public Animator BodyAnimator
	{
		get
		{
			_BodyAnimator = _BodyAnimator ?? GetComponent<Animator>();
			return _BodyAnimator;
		}
	}

	public Animator FaceAnimator
	{
		get
		{
			_FaceAnimator = _FaceAnimator ?? BodyAnimator;
			return _FaceAnimator;
		}
	}

	/// <summary>
	/// Loads each named motion's clip once; a name already loaded is skipped.
	/// </summary>
	public void SetAnimation(string[] names)
	{
		foreach (var name in names)
		{
			if (!_Clips.ContainsKey(name))
				_Clips.Add(name, AnimationLoader.Load(name));
		}
	}

	public void Play(string name, int layer = -1, float normalizedTime = float.NegativeInfinity)
	{
		GetAnimator(layer).Play(GetStatePath(name, layer), Mathf.Max(layer, 0), normalizedTime);
	}

	public void CrossFade(string name, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
	{
		GetAnimator(layer).CrossFade(GetStatePath(name, layer), transitionDuration, Mathf.Max(layer, 0), normalizedTime);
	}

	private Animator GetAnimator(int layer)
	{
		return layer >= FaceLayer ? FaceAnimator : BodyAnimator;
	}

	private static string GetStatePath(string name, int layer)
	{
		if (layer == LipLayer)
			return "Lip." + name;
		if (layer == FaceLayer)
			return "Face." + name;
		return "Body." + name;
	}
}
