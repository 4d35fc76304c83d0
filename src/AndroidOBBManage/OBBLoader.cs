using System;
using System.IO;
using UnityEngine;
using NativePlugin;

namespace AndroidOBBManage
{
	/// <summary>
	/// 拡張ファイル(OBB)の確認。
	/// メインの拡張ファイル main.[versionCode].[パッケージ名].obb が ActivityのgetObbDir() にあれば完了
	/// </summary>
	public static class OBBLoader
	{
		/// <summary>
		/// 一度見つかれば、以後は問い合わせない
		/// </summary>
		private static bool _IsDone;

		/// <summary>
		/// 拡張ファイルがあるか
		/// </summary>
		public static bool IsDone
		{
			get
			{
				if (!_IsDone) { _IsDone = ExistsMainOBB(); }
				return _IsDone;
			}
		}

		/// <summary>
		/// 拡張ファイルを確認して、あれば onComplete、なければ onFailed を呼ぶ
		/// </summary>
		public static void Fetch(Action onComplete, Action onFailed)
		{
			if (IsDone) { onComplete(); }
			else { onFailed(); }
		}

		private static bool ExistsMainOBB()
		{
			var activity = AndroidPluginHelper.GetActivity();
			string packageName = activity.Call<string>("getPackageName");
			string obbDir = activity.Call<AndroidJavaObject>("getObbDir").Call<string>("getPath");
			return Directory.Exists(obbDir) && Directory.GetFiles(obbDir, "main.*." + packageName + ".obb").Length > 0;
		}
	}
}
