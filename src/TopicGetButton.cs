/*
 * Stores the two IDs given to Set and, at Start, subscribes OnTap to the Button on the same
 * object.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class TopicGetButton : MonoBehaviour {
	public string topic_id = string.Empty;
	public string PLTweetID = string.Empty;

	// Use this for initialization
	void Start () {
		var button = GetComponent<Button>();

		button.onClick.AddListener( OnTap );
	}

	public void Set(string tid, string pid)
	{
		topic_id = tid;
		PLTweetID = pid;
	}

	void OnTap()
	{
	}

}
