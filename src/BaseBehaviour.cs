/*
 * Base component whose only state is a serialized pause flag, read and written through
 * IsEnablePause.
 */
using UnityEngine;

/// <summary>
/// コンポーネントの基底
/// </summary>
public class BaseBehaviour : MonoBehaviour
{
	[SerializeField]
	private bool _IsEnablePause;


	/// <summary>
	/// ポーズボタンをブロックするかどうか
	/// </summary>
	public bool IsEnablePause
	{
		get
		{
			return this._IsEnablePause;
		}
		set
		{
			this._IsEnablePause = value;
		}
	}
}
