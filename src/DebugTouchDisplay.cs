using UnityEngine;
using Lock;

public class DebugTouchDisplay : MonoBehaviour
{
	// Use this for initialization
	private void Start()
	{
		Destroy(this);
	}
}
