/*
 * MonoBehaviour with empty Start and Update; it adds no behaviour.
 */
using UnityEngine;

public class UITitleRights : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
