/*
 * Expands and collapses a list by playing one Animation clip forward or backward. _state allows
 * each call only from the opposite state, so repeated PlayAnim or ReverseAnim calls do nothing.
 * isAnimEnd is true only after the list is expanded and the animation has stopped.
 */
using UnityEngine;


public class ExpandItemList : MonoBehaviour {

	public AnimationClip AnimationAsset;

	enum State {
		Deploy,   	// 展開
		Collapse,    // 格納
	}

	State _state;	

	// Use this for initialization
	void Start () {
		// The list starts collapsed, so the first accepted call is PlayAnim.
		_state = State.Collapse;
	}
	
	// Update is called once per frame
	void Update () {
	}

	// 展開アニメ開始
	public void PlayAnim() {
		if( _state != State.Collapse )
			return;

		GetComponent<Animation>()[AnimationAsset.name].time = 0;
		GetComponent<Animation>()[AnimationAsset.name].speed = 1;

		GetComponent<Animation>().Play();
		_state = State.Deploy;
	}

	// 格納アニメ開始
	public void ReverseAnim() {			
		if( _state != State.Deploy )
			return;
		
		// Starts at the end of the clip with speed -1, so it plays back toward time 0.
		GetComponent<Animation>()[AnimationAsset.name].time = GetComponent<Animation>().clip.length;
		GetComponent<Animation>()[AnimationAsset.name].speed = -1;

		GetComponent<Animation>().Play();
		_state = State.Collapse;
	}
	
	// アニメーションは止まっているか
	public bool  isAnimEnd {
		get {
			if( _state == State.Deploy && GetComponent<Animation>().isPlaying == false )
				return true;
			
			return false;
		}
	}
}
