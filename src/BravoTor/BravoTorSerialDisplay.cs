/*
 * Removes this component from its GameObject as soon as Unity wakes it, so it never does anything
 * else.
 */
using UnityEngine;

namespace BravoTor
{
	public class BravoTorSerialDisplay : MonoBehaviour
	{
		#region UnityEvnet

		//================================================
		// Unity Intrinsic Function
		//================================================
		private void Awake()
		{
			//ロムエクじゃないならこんなGameObjectいらないじゃろ
			Destroy( this );
		}

		#endregion
	}
}
