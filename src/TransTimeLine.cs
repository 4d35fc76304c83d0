/*
 * Each frame sizes this RectTransform to TimeLineH minus the sibling MSGUI/MSGArea's sizeDelta.
 */
using UnityEngine;

public class TransTimeLine : MonoBehaviour {

    public Vector2 TimeLineH;

	void Start () {
	    
	}
	
	void Update ()
    {
        var MSGRect = transform.parent.FindChild("MSGUI/MSGArea").GetComponent<RectTransform>();
        var Rect = GetComponent<RectTransform>();
        // For example, TimeLineH (0,1000) with a (0,300) message area gives (0,700).
        Rect.sizeDelta = TimeLineH - MSGRect.sizeDelta;
	}
}
