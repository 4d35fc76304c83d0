/*
 * At start, assigns a clip to this object's Animation component; pressing M restarts the clip from
 * time 0 at normal speed, and pressing N stops it.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour {

	public AnimationClip	AnimationAsset;

	// Use this for initialization
	void Start() {
		GetComponent<Animation>().clip = AnimationAsset;
	}

	// Update is called once per frame
	void Update() {
		if( Input.GetKeyDown( KeyCode.M ) ) {
			GetComponent<Animation>()[AnimationAsset.name].time = 0f;
			GetComponent<Animation>()[AnimationAsset.name].speed = 1f;
			GetComponent<Animation>().Play();
		}
		else if( Input.GetKeyDown( KeyCode.N ) ) {
			GetComponent<Animation>().Stop();
		}
	}
}
