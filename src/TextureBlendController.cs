/*
 * Blends one part of the character (the face or the body, each on its own child of the model)
 * from a base texture to a second one while a motion plays. Request takes the texture pair and
 * the blend timing of a visit row: weights at 0%, 10%, ... 100% of the motion, eleven in all.
 * Each frame the weight is read at the motion's normalized time, between the two nearest entries;
 * the face motion on the face layer is followed when the row has one, else the body motion. Before
 * that motion starts the first weight holds. DisableRim turns the rim outline of the part off.
 */
using UnityEngine;

public class TextureBlendController : MonoBehaviour
{
	private const int BodyLayer = 0;
	private const int FaceLayer = 2;

	public bool DisableRim { get; set; }

	private PlayerController.TextureBlend _Blend = null;
	private string _Motion = string.Empty;
	private int _Layer = BodyLayer;
	private float _Weight = 0f;
	private AnimatorGroup _AnimGroup = null;

	void Awake()
	{
		_AnimGroup = GetComponentInParent<AnimatorGroup>();
	}

	public void Request(string baseID, string secondID, float[] timing, string faceMotID, string bodyMotID)
	{
		_Blend = new PlayerController.TextureBlend();
		_Blend.Base = baseID;
		_Blend.Sub = secondID;
		_Blend.Value = timing;
		_Motion = faceMotID.HasValue() ? faceMotID : bodyMotID;
		_Layer = faceMotID.HasValue() ? FaceLayer : BodyLayer;
		_Weight = timing.Length > 0 ? timing[0] : 0f;
		Debug.Log("TextureBlend " + baseID + " => " + secondID + " (" + _Motion + ")");
	}

	void LateUpdate()
	{
		if (_Blend == null || _Blend.Value.Length == 0 || _AnimGroup == null)
			return;

		Animator animator = (_Layer == FaceLayer) ? _AnimGroup.FaceAnimator : _AnimGroup.BodyAnimator;
		float time = Mathf.Clamp01(animator.NormalizeTime(_Motion, _Layer));

		// With eleven weights, time 0.25 lies halfway between the entries for 0.2 and 0.3.
		float pos = time * (_Blend.Value.Length - 1);
		int index = Mathf.Min((int)pos, _Blend.Value.Length - 2);
		if (index < 0)
		{
			_Weight = _Blend.Value[0];
			return;
		}
		_Weight = Mathf.Lerp(_Blend.Value[index], _Blend.Value[index + 1], pos - index);
	}
}
