/*
 * An empty MonoBehaviour; its Start and Update contain no code.
 */
using UnityEngine;

public class UIExtensions : MonoBehaviour {
	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update() {

	}
}
