/*
 * Checks and requests Android runtime permissions through JNI calls on the current activity.
 * RequestPermission sends the request, and then a throwaway GameObject's coroutine checks
 * HasPermission one frame later and calls exactly one of the two callbacks. ToName turns the enum
 * into the Android permission string, and IsMarshmallow decides whether runtime checks apply at
 * all.
 */
using System;
using System.Collections;
using UnityEngine;

namespace NativePlugin
{
	/// <summary>
	/// Android 6.0(Marshmallow)以降の実行時パーミッションをActivityに問い合わせる
	/// </summary>
	public static class AndroidPermissionBridge
	{
		/// <summary>
		/// 扱うパーミッション
		/// </summary>
		public enum Permission
		{
			EXTERNAL_STORAGE,
		}

		/// <summary>
		/// Build.VERSION_CODES.M
		/// </summary>
		private const int _MARSHMALLOW = 23;

		/// <summary>
		/// PackageManager.PERMISSION_GRANTED
		/// </summary>
		private const int _PERMISSION_GRANTED = 0;

		/// <summary>
		/// Passed as the request code of requestPermissions; the result is read by calling
		/// HasPermission again, not by matching this code in a result callback.
		/// </summary>
		private const int _REQUEST_CODE = 1;

		/// <summary>
		/// 実行時パーミッションのある端末か
		/// </summary>
		public static bool IsMarshmallow()
		{
			// The using block disposes the Java class reference once SDK_INT has been read.
			using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				return version.GetStatic<int>("SDK_INT") >= _MARSHMALLOW;
			}
		}

		/// <summary>
		/// パーミッションを持っているか。Marshmallowより前はインストール時に許可されている
		/// </summary>
		public static bool HasPermission(Permission permission)
		{
			if (!IsMarshmallow()) { return true; }
			return AndroidPluginHelper.GetActivity().Call<int>("checkSelfPermission", ToName(permission)) == _PERMISSION_GRANTED;
		}

		/// <summary>
		/// パーミッションを要求する。
		/// 許可ダイアログの間アプリは止まるので、次のフレームで結果を確認して onAllowed か onRefused を呼ぶ
		/// </summary>
		public static void RequestPermission(Permission permission, Action onAllowed, Action onRefused)
		{
			AndroidPluginHelper.GetActivity().Call("requestPermissions", new string[] { ToName(permission) }, _REQUEST_CODE);

			// Each request gets its own GameObject, so overlapping requests each wait and call
			// back on their own.
			var waiter = new GameObject("AndroidPermissionBridge").AddComponent<ResultWaiter>();
			waiter.StartCoroutine(waiter.Wait(permission, onAllowed, onRefused));
		}

		private static string ToName(Permission permission)
		{
			switch (permission)
			{
				case Permission.EXTERNAL_STORAGE: return "android.permission.WRITE_EXTERNAL_STORAGE";
				// Any enum value added later must get a case here, or every call with it throws.
				default: throw new ArgumentException("AndroidPermissionBridge : Undefined permission " + permission);
			}
		}

		/// <summary>
		/// 要求の結果を次のフレームで確認するためのオブジェクト
		/// </summary>
		private class ResultWaiter : MonoBehaviour
		{
			public IEnumerator Wait(Permission permission, Action onAllowed, Action onRefused)
			{
				yield return null;
				Destroy(gameObject);
				if (HasPermission(permission)) { onAllowed(); }
				else { onRefused(); }
			}
		}
	}
}
