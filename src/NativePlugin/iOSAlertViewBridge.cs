/*
 * Native iOS alert functions linked into the app: one shows a dialog with a cancel button and two
 * choices, and the others report whether it is still shown, read the chosen button index and reset
 * it.
 */
namespace NativePlugin
{
	public static class iOSAlertViewBridge
	{
		[System.Runtime.InteropServices.DllImport("__Internal")]
		public static extern void callAlertView ( string Title, string Message, string Cancel, string Select1, string Select2 );
        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern void resetButtonIndex();
        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern uint getSelectButtonIndex();
        [System.Runtime.InteropServices.DllImport("__Internal")]
        public static extern bool isAlertViewActive();
	}
}
