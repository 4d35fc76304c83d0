/*
 * Start and Update are empty, so the component does nothing at runtime.
 */
using UnityEngine;

public class UIMsgPhotoPanel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
