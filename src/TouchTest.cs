/*
 * Classifies mouse-button input as a tap, hold or swipe, tests the gyroscope, and shows the
 * results with OnGUI labels. Update checks each of three buttons, and its hold time, press
 * position and distance moved decide type. type is shared across buttons, so the last rule to fire
 * wins. The gyro test starts from an OnGUI button, records peak unbiased rotation rates, and sets
 * a flag when the x rate reaches 3. A registered tap handler then sets _Text from that flag.
 */
using UnityEngine;

public class TouchTest : MonoBehaviour {
	bool[]		flag = new bool[3];
	float[]		HoldTimer = new float[3];
	Vector2[]	pos = new Vector2[3];
	Type		type = Type.None;

	enum Type {
		None	= 0,
		Tap,
		Hold,
		Swipe,
	}

	public const float HoldSec = 0.65f;
	public const float SwipeDist = 30f;
	public const int MaxInput = 3;

	// Use this for initialization
	void Start() {
		Gyroscope gyro = Input.gyro;
		gyro.enabled = true;
		gyro.updateInterval = 0.5f;
	}

	// Update is called once per frame
	void Update() {
		for( int i = 0; i < MaxInput; ++i ) {
			flag[i] = Input.GetMouseButton( i );
			if( Input.GetMouseButtonUp( i ) ) {
				// A release counts as a tap only if no other gesture was classified since the
				// press and the button was held for less than 0.65 s.
				if( type == Type.None && HoldTimer[i] < HoldSec ) {
					type = Type.Tap;
				}
				HoldTimer[i] = 0f;
			}
			else if( Input.GetMouseButtonDown( i ) || Input.GetMouseButton( i ) ) {
				// Example: at 60 fps, the hold reaches HoldSec after about 39 frames.
				HoldTimer[i] += Time.deltaTime;
				if( HoldTimer[i] >= HoldSec ) {
					type = Type.Hold;
				}
			}
			// A new press resets type and stores the start point. This runs after the hold check,
			// so on the press frame type ends as None.
			if( Input.GetMouseButtonDown( i ) ) {
				type = Type.None;
				pos[i] = Input.mousePosition;
			}
			else if( Input.GetMouseButton( i ) ) {
				var tmp = ( Vector2 )Input.mousePosition;
				tmp -= pos[i];
				// Comparing squared lengths avoids a square root; 30 pixels gives a threshold of
				// 900.
				if( tmp.sqrMagnitude >= ( SwipeDist * SwipeDist ) ) {
					type = Type.Swipe;
				}
			}
		}
		if( _JyroStart ) {
			var rate = Input.gyro.rotationRateUnbiased;
			if( rate.x >= _JyroValue ) {
				_JyroCheckOK = true;
			}
			// A y rate above 5 clears the flag again. Because x is checked before y, a frame that
			// meets both conditions ends with the flag false.
			if( rate.y > 5f ) {
				_JyroCheckOK = false;
			}
			if( rate.x > _JyroMax.x ) {
				_JyroMax.x = rate.x;
			}
			if( rate.y > _JyroMax.y ) {
				_JyroMax.y = rate.y;
			}
			if( rate.z > _JyroMax.z ) {
				_JyroMax.z = rate.z;
			}
		}
	}

	const float _JyroValue = 3f;
	bool _JyroStart = false;
	bool _JyroCheckOK = false;
	float _JyroStartWait = 0f;
	Vector3 _JyroMax = Vector3.zero;
	string _Text = string.Empty;

	public void OnGUI() {
		string s;
		s = string.Format( "{0}, {1}, {2}", flag[0].ToString(), flag[1].ToString(), flag[2].ToString() );
		GUI.Label( new Rect( 50, 50, 200, 50 ), s );
		GUI.Label( new Rect( 50, 100, 200, 50 ), type.ToString() );
		s = string.Format( "{0}", Input.touchCount );
		GUI.Label( new Rect( 50, 150, 200, 50 ), s );
		GUI.Label( new Rect( 50, 200, 200, 50 ), Input.gyro.rotationRateUnbiased.ToString() );
		GUI.Label( new Rect( 50, 220, 200, 50 ), Input.gyro.rotationRate.ToString() );
		GUI.Label( new Rect( 50, 240, 200, 50 ), Input.gyro.gravity.ToString() );
		GUI.Label( new Rect( 50, 260, 200, 50 ), Input.gyro.userAcceleration.ToString() );
		GUI.Label( new Rect( 50, 280, 200, 50 ), Input.gyro.updateInterval.ToString() );
		GUI.Label( new Rect( 50, 300, 200, 50 ), _JyroMax.ToString() );

		if( GUI.Button( new Rect( Screen.width - 220, 20, 200, 80 ), "おでこテストスタート" ) ) {
			_JyroStart = true;
			_JyroCheckOK = false;
			_Text = string.Empty;
			_JyroStartWait = 0f;
			_JyroMax = Vector3.zero;
			// Assigns EventOdekoTest as InputManager's single-tap callback.
			InputManager.EventSingleTap = EventOdekoTest;
		}
		else {
			if( _JyroStart ) {
				// OnGUI can run several times per frame, so this wait grows by deltaTime on each
				// call, not once per frame.
				_JyroStartWait += Time.deltaTime;
			}
		}

		if( _Text.Length > 0 ) {
			var style = new GUIStyle();
			style.fontSize = 100;
			style.normal.textColor = Color.blue;
			GUI.Label( new Rect( 200, 250, 600, 100 ), _Text, style );
		}
	}

	public void EventOdekoTest( Vector2 pos ) {
		// Taps within the first second of the test, as measured by _JyroStartWait, are ignored.
		if( _JyroStartWait < 1f ) {
			return;
		}
		if( _JyroCheckOK ) {
			_Text = "おでこ";
		}
		else {
			_Text = "指";
		}
	}
}
