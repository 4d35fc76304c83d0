/*
 * Makes an Image drift upward and wrap back to the bottom with a new random x and an added random
 * rotation once it passes the top. Its range comes from the CanvasScaler found at _parentPath. An
 * optional mode also fades alpha down and respawns the particle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISabotOsBgParticle : UIMonoBehaviour {
	[SerializeField]
	[Header( "左右への拡散範囲(-dispersion～dispersion)" )]
	private float _dispersion = 80;

	[SerializeField]
	[Header( "上への移動速度" )]
	private float _velocity = 1f;

	[SerializeField]
	[Header( "移動速度の可変値" )]
	private float _velocityRange = 1f;

	[SerializeField]
	[Header( "アルファの最小値" )]
	private float _alphaMin = 0.05f;

	[SerializeField]
	[Header( "アルファの最大値" )]
	private float _alphaMax = 1f;
	
	[SerializeField]
	[Header( "アルファをランダムにしない" )]
	private bool _alphaFix = false;

	[SerializeField]
	[Header( "アルファのアニメーションをする" )]
	private bool _alphaAnimation = false;

	[SerializeField]
	[Header( "親のパス" )]
	private string _parentPath = "/MainMenu";

	private float _parentHeight;
	private Image _image;
	private Color _colorVelocity = new Color( 0f, 0f, 0f, -0.15f );

	// Use this for initialization
	private void Start() {
var comp=GameObject.Find(_parentPath).GetComponent<CanvasScaler>();

		_image = GetComponent<Image>();
		// The limit is half the reference height plus 100; for example, a height of 1334 gives a
		// range of ±767.
		_parentHeight = comp.referenceResolution.y/2+100;

		// Speed is picked once per particle; the defaults 1 ± 1 give 0 to 2. A range larger than
		// _velocity allows downward drift that never reaches the top.
		_velocity += UnityEngine.Random.Range( -_velocityRange, _velocityRange );
		
		// 最初の位置はランダムにする
		var randumPos = UnityEngine.Random.Range( -_parentHeight, _parentHeight );
		setPosition( randumPos );
		if(_alphaFix==false)
		{
			setColor();
		}


	}

	// Update is called once per frame
	private void Update() {
		// 移動
		gameObject.transform.localPosition += Vector3.up * _velocity * Time.deltaTime;
		
		// 上部画面に出たらランダムな位置に戻す
		if( gameObject.transform.localPosition.y > _parentHeight ) {
			setPosition( -_parentHeight );
		}

		if( _alphaAnimation ) {
			UpdateColor();
		}
	}

	private void setPosition( float y ) {
		var width = UnityEngine.Random.Range( -_dispersion, _dispersion );

		gameObject.transform.localPosition = new Vector3( width, y, 0 );
		// Rotate adds a random whole-degree angle to the current rotation rather than setting it.
		gameObject.transform.Rotate( new Vector3( 0, 0, UnityEngine.Random.Range( 0, 360 ) ) );
	}

	private void setColor( float alpha = -1 ) {
		// Multiplying by (1,1,1,0) zeroes alpha but keeps RGB, so the following addition sets
		// alpha exactly.
		_image.color *= new Color( 1f, 1f, 1f, 0f );
		if( alpha < 0 ) {
			_image.color += new Color( 0f, 0f, 0f, UnityEngine.Random.Range( _alphaMin, _alphaMax ) );
		}
		else {
			_image.color += new Color( 0f, 0f, 0f, alpha );
		}
	}

	private void UpdateColor() {
		// The check adds the full per-second step rather than a deltaTime-scaled one. For example,
		// alpha 0.19 gives 0.04, which is below 0.05, so the particle respawns at full alpha and a
		// random height.
		if( _image.color.a + _colorVelocity.a < 0.05f ) {
			setColor( 1 );
			setPosition( UnityEngine.Random.Range( -_parentHeight, _parentHeight ) );
		}
		else {
			_image.color += _colorVelocity * Time.deltaTime;
		}
	}
}
