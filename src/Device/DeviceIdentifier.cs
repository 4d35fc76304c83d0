/*
 * Gives the identifier of the device the game runs on. The purchase records use it as their cipher
 * key, so they can be read back only on the device that wrote them.
 */
using UnityEngine;

namespace Device
{
	/// <summary>
	/// 端末固有の識別子
	/// </summary>
	public static class DeviceIdentifier
	{
		/// <summary>
		/// 端末の識別子を取得
		/// </summary>
		public static string GetIdentifier()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
}
