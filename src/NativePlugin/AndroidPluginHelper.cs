/*
 * Shared JNI helpers: GetActivity reads UnityPlayer.currentActivity, which the permission and
 * plugin calls go through, and straryToJObj wraps a C# string array as a Java String[].
 */
using UnityEngine;

namespace NativePlugin
{
	/// <summary>
	/// Androidプラグイン呼び出しの共通処理
	/// </summary>
	public static class AndroidPluginHelper
	{
		/// <summary>
		/// UnityPlayerの現在のActivityを返す
		/// </summary>
		public static AndroidJavaObject GetActivity()
		{
			// Only the class reference is disposed here; the returned activity object goes to the
			// caller.
			using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}

		/// <summary>
		/// string配列をJavaのString[]にする
		/// </summary>
		public static AndroidJavaObject straryToJObj(string[] strs)
		{
			return new AndroidJavaObject(AndroidJNIHelper.ConvertToJNIArray(strs));
		}
	}
}
