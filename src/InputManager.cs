/*
 * Turns the pointer (mouse button 0, which a touch also drives) into tap, hold and swipe events
 * for whoever has set a handler. A release before HoldSec that moved less than SwipeDist is a
 * single tap at the release point; a press kept for HoldSec without moving that far is a hold,
 * reported once while still pressed; a release after moving SwipeDist or more is a swipe from the
 * press point to the release point. While ReqState is Disable (a UI element such as the text
 * window is being pressed) the pointer is ignored and a press under way is dropped. A callback
 * given to StartDirectApproach runs once the pointer is free, so the tap that led into a touch
 * challenge is not taken as its answer. Handlers and state are static; the component reads the
 * input each frame.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public enum State
	{
		Enable,
		Disable,
	}

	public delegate void _EventDelegate(Vector2 pos);
	public delegate void _EventDelegate2(Vector2 start, Vector2 end);

	/// <summary>
	/// The same limits as TouchTest's tap, hold and swipe labels.
	/// </summary>
	public const float HoldSec = 0.65f;
	public const float SwipeDist = 30f;

	public static _EventDelegate EventSingleTap = null;
	public static _EventDelegate EventHold = null;
	public static _EventDelegate2 EventSwipe = null;
	public static State ReqState = State.Enable;

	private static Action _OnStartDirectApproach = null;
	private static bool _IsPress = false;
	private static bool _IsHold = false;
	private static float _PressTime = 0f;
	private static Vector2 _PressPosition = Vector2.zero;

	/// <summary>
	/// Drops every handler, a waiting challenge start and the press under way.
	/// </summary>
	public static void Clear()
	{
		EventSingleTap = null;
		EventHold = null;
		EventSwipe = null;
		_OnStartDirectApproach = null;
		_IsPress = false;
	}

	public static void StartDirectApproach(Action onStart)
	{
		_OnStartDirectApproach = onStart;
	}

	void Update()
	{
		if (ReqState == State.Disable)
		{
			_IsPress = false;
			return;
		}

		if (_OnStartDirectApproach != null && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
		{
			Action onStart = _OnStartDirectApproach;
			_OnStartDirectApproach = null;
			onStart();
		}

		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			_IsPress = true;
			_IsHold = false;
			_PressTime = 0f;
			_PressPosition = pos;
			return;
		}
		if (!_IsPress)
			return;

		bool isFar = (pos - _PressPosition).sqrMagnitude >= SwipeDist * SwipeDist;
		if (!Input.GetMouseButton(0))
		{
			// 離した
			_IsPress = false;
			if (_IsHold)
				return;
			if (isFar)
			{
				if (EventSwipe != null)
					EventSwipe(_PressPosition, pos);
			}
			else if (EventSingleTap != null)
			{
				EventSingleTap(pos);
			}
			return;
		}

		// 押し続けている
		_PressTime += Time.deltaTime;
		if (!_IsHold && !isFar && _PressTime >= HoldSec)
		{
			_IsHold = true;
			if (EventHold != null)
				EventHold(pos);
		}
	}
}
