using UnityEngine;

/// <summary>
/// Destroys this object once TargetAnimator's layer-0 state matches TargetState and its
/// normalizedTime passes lifenormalizetime; a value of 2 means after two full loops.
/// </summary>
public class UIEffect : MonoBehaviour 
{
	[Header("対象のアニメーター")]
	public Animator TargetAnimator;
	[Header("対象のステート")]
	public string TargetState;
	
	[Header("消滅タイミング（アニメーションのループ数）")]
	public float lifenormalizetime;

	void Update()
	{
		if( TargetAnimator == null ) return;
		var stateInfo = TargetAnimator.GetCurrentAnimatorStateInfo(0);
		// fullPathHash includes the layer name, so TargetState must be the full path.
		if( stateInfo.fullPathHash == Animator.StringToHash(TargetState) ){
			if(stateInfo.normalizedTime > lifenormalizetime)
			{
				Destroy(this.gameObject);
			}
		}
	}
}
