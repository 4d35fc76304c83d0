/*
 * The visit's second message line (VisitTextArea/SubMessage). VisitController hides it whenever
 * the main text, an event message or a touch challenge takes the screen.
 */
using UnityEngine;

public class VisitationSubMessageController : UIMonoBehaviour
{
	public void ReqViewOff()
	{
		GetDeepChildObject("SubMessage").SetActive(false);
	}
}
