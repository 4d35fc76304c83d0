/*
 * Base of the Sabot OS app systems (main menu, map, messenger, gift, shop, gallery, settings).
 * SABOT_OS finds or creates each one by this type and switches it on and off through Activate.
 */
using UnityEngine;

/// <summary>
/// Sabot OS から起動・停止されるシステムの基底
/// </summary>
public abstract class BaseSystem : UIMonoBehaviour
{
	/// <summary>
	/// Sabot-OSから起動・停止
	/// Shows or hides the system's object; the systems with their own screens override it.
	/// </summary>
	public virtual void Activate(bool active)
	{
		gameObject.SetActive(active);
	}
}
