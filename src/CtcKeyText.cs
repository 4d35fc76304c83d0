/*
 * On Start, fills a UI Text from the localization table and turns "<br>" into line breaks; if the
 * language is CHT and the Text uses one of two listed fonts, a traditional Chinese font is loaded
 * from Resources instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CtcKeyText : MonoBehaviour {
	public string mKey = string.Empty;
	protected Text mUIText;
	private string PathCHT = "Fonts/NotoSansCJKtc-Regular";

	void Start () {
		mUIText = GetComponent<Text>();
		mUIText.text = localization.GetInstance().getKey( mKey );
		mUIText.text = mUIText.text
						.Replace( "<br>", "\n" )
						;

		// Matching is by exact font asset name; any font not listed is only logged and left in
		// place.
		switch( mUIText.font.name ) {
			//フォントをその場にとってきてる雅かな～美しくない・・・
			//なんとかすれば置き換えはスクリプトだけになる
			case "ヒラギノ明朝 ProN W3":
			case "Hiragino Sans GB W3":
				if( localization.GetInstance().getNowLang() == localization.mLanguage.CHT ) {
					var font = Resources.Load(PathCHT , typeof(Font)) as Font;
					mUIText.font = font;
				}
				break;
			case "NotoSansCJKtc-Regular":break;
			default:
			Debug.Log(mKey + "===>[get defferent font]" + mUIText.font.name );
			break;
		}
	}

	private static Dictionary<string,int> sample;
}
