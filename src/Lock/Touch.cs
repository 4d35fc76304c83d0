/*
 * Turns mouse button 0 into a touch with a per-frame lifecycle. Touch holds one contact's state,
 * ID, timestamp and current and previous position, and compares equal by Id alone.
 * TouchInputControllerImpl keeps one list per state. Each Update first promotes last frame's new
 * touches to STAY and empties the begin, end and cancel lists, and only then reads this frame's
 * button events, so those three lists hold a touch only during the frame its event happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lock
{
	public class Touch : UnityEngine.Object, IDebugNonStop, UnityEngine.EventSystems.IEventSystemHandler, IEquatable<Touch>
	{
		public enum STATE
		{
			UNKNOWN = 0,
			BEGIN, // ターンが開始
			STAY,  // 滞在中
			MOVE,  // 移動した瞬間
			END,   //指 or マウス を離した瞬間
			CANCEL,//なんらかの理由でキャンセルされた瞬間
		}


		public const int INVALID_ID = -1;

		public STATE    State;


		public int		Id;
		public float	TimeStamp;


		public Touch()
		{
			State = STATE.BEGIN;


			Position = Vector2.zero;
			Id = INVALID_ID;

			// Time.time is scaled game time, so it stops advancing while timeScale is 0.
			TimeStamp = Time.time;
		}

		private Vector2 _position;
		public Vector2 Position
		{
			get { return _position; }
			set
			{
				// Each assignment shifts the old value into PreviousPosition; after the
				// constructor's zero assignment, the first real position leaves PreviousPosition
				// at zero.
				PreviousPosition = _position;
				_position = value;
			}
		}

		public Vector2 PreviousPosition
		{
			get; private set;
		}

		public override bool Equals(System.Object o)
		{
			if (o == null)
			{
				return false;
			}

			Touch t = o as Touch;
			if (t == (Touch)null)
			{
				return false;
			}

			return this.Id.Equals(t.Id);
		}
		/// <summary>
		/// Returns Id so hashing agrees with the Id-based Equals; two distinct objects with the
		/// same Id count as the same touch.
		/// </summary>
		public override int GetHashCode()
		{
			return Id;
		}
		public override string ToString()
		{
			return string.Format("" +
				"ID:" + Id +
				"STATE:" + State +
				"POS:" + Position +
				"TimeStamp:" + TimeStamp
				);
		}
		public bool Equals(Touch other)
		{
			if (other == (Touch)null)
			{
				return false;
			}

			return this.Id.Equals(other.Id);
		}

		/// <summary>
		/// Checks reference first and nulls second, so null == null is true and a Touch never
		/// equals null.
		/// </summary>
		public static bool operator ==(Touch lhs, Touch rhs)
		{
			if (System.Object.ReferenceEquals(lhs, rhs))
			{
				return true;
			}

			if (System.Object.ReferenceEquals(lhs, null))
			{
				return false;
			}
			if (System.Object.ReferenceEquals(rhs, null))
			{
				return false;
			}

			return lhs.Id.Equals(rhs.Id);
		}

		public static bool operator !=(Touch lhs, Touch rhs)
		{
			if (System.Object.ReferenceEquals(lhs, rhs))
			{
				return false;
			}

			if (System.Object.ReferenceEquals(lhs, null))
			{
				return true;
			}
			if (System.Object.ReferenceEquals(rhs, null))
			{
				return true;
			}

			return !lhs.Equals(rhs);
		}
	}


	class TouchInputControllerImpl
	{
		private List<Touch> _begins = new List<Touch>();
		private List<Touch> _stays = new List<Touch>();
		private List<Touch> _moves = new List<Touch>();
		private List<Touch> _ends = new List<Touch>();
		private List<Touch> _cancels = new List<Touch>();

		public TouchInputControllerImpl()
		{
		}

		public void Update()
		{
			// Example: a press in frame 1 puts a BEGIN touch in _begins, frame 2 moves it to
			// _stays as STAY, a release in frame 3 marks it END in _ends and drops it from _stays,
			// and frame 4 clears _ends.
			foreach (var e in _begins)
			{
				e.State = Touch.STATE.STAY;
				_stays.Add(e);
			}

			//Begins ← Stays
			if (_begins.Count > 0)
			{
				_begins.Clear();
			}

			if (_ends.Count > 0)
			{
				_ends.Clear();
			}
			if (_cancels.Count > 0)
			{
				_cancels.Clear();
			}

			const int MOUSE_ID = 0;
			var pressed = Input.GetMouseButtonDown(0);
			var released = Input.GetMouseButtonUp(0);

			if (pressed)
			{
				var touch = new Touch();
				touch.Position = Input.mousePosition;
				touch.Id = MOUSE_ID;
				_begins.Add(touch);
			}
			else if (released)
			{
				var touch = _begins.Find((x) => { return x.Id == MOUSE_ID; });
				if (touch == null) touch = _stays.Find((x) => { return x.Id == MOUSE_ID; });
				if (touch == null) touch = _moves.Find((x) => { return x.Id == MOUSE_ID; });

				// If the right button is held when the left is released, the touch is marked
				// CANCEL instead of END.
				if (Input.GetMouseButton(1))
				{
					touch.State = Touch.STATE.CANCEL;
					_cancels.Add(touch);
				}
				else
				{
					touch.State = Touch.STATE.END;
					_ends.Add(touch);
				}
				_stays.Remove(touch);
				_moves.Remove(touch);
			}
		}
	}

}
