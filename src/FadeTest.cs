/*
 * Inspector context-menu commands that each queue one of the four FadeManager fades for Sec
 * seconds without forcing, so they run after any fades already queued.
 */
using UnityEngine;

public class FadeTest : MonoBehaviour {

	public float	Sec = 3f;

	[ContextMenu( "BlackIn" )]
	public void BlackIn() {
		FadeManager.setBlackIn( Sec, false );
	}

	[ContextMenu( "BlackOut" )]
	public void BlackOut() {
		FadeManager.setBlackOut( Sec, false );
	}

	[ContextMenu( "WhiteIn" )]
	public void WhiteIn() {
		FadeManager.setWhiteIn( Sec, false );
	}

	[ContextMenu( "WhiteOut" )]
	public void WhiteOut() {
		FadeManager.setWhiteOut( Sec, false );
	}
}
