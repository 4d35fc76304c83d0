/*
 * Drives the footer: a monitoring button hidden on Awake and shown through SetActiveMonitoring,
 * and a shop notice whose show, slide-out and close steps are passed to UIAboutShopText.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class UISabotOsFooter : UIMonoBehaviour {
	private GameObject _MonitoringObj;
	private UIAboutShopText _AboutShopTextAnim;
	private Text _AboutShopText;
	// Use this for initialization
	private void Awake() {
		_MonitoringObj = GetDeepChildObject( "Monitoring_Btn" );
		_MonitoringObj.SetActive( false );
		_AboutShopTextAnim = GetDeepChildComponent<UIAboutShopText>( "AboutShopText" );
		_AboutShopText	= GetDeepChildComponent<Text>( "AboutShopText/Text" );
	}
	
	public void Open() { gameObject.SetActive( true ); }
	public void Close() { gameObject.SetActive( false ); }


	public void SetActiveMonitoring( bool active ) {
		_MonitoringObj.SetActive( active );
	}
	public void OpenShopText( string text ) {
		_AboutShopTextAnim.OpenAndIn();
		_AboutShopText.text = text;
		// Literal "<br>" tokens become newlines, so "A<br>B" shows on two lines; the text is set
		// after the animation starts.
		_AboutShopText.text = _AboutShopText.text.Replace( "<br>", "\n" );
	}
	public void OutShopText() {
		_AboutShopTextAnim.Out();
	}
	public void CloseShopText() {
		_AboutShopTextAnim.Close();
	}
}
