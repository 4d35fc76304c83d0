/*
 * Shows the entries of stringList one after another on the Text on this object, moving on one
 * entry every Interval seconds and wrapping back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAnimation :MonoBehaviour
{
	[Header("表示する文字列")]
	public string[] stringList;

	[Header("切り替える間隔(秒)")]
	public float Interval = 1f;
	private Text _textComp;
	private float _timeCount;
	private int _animCount;

	private void Start()
	{
		_textComp = GetComponent<Text>();

		if (_textComp == null)
		{
			throw new System.Exception("Textコンポーネントが無いよ");
		}
		// stringList must hold at least one entry, because index 0 is read here.
		_textComp.text = stringList[_animCount];
	}

	/// <summary>
	/// 文字列を設定
	/// </summary>
	private void setString()
	{
		if(stringList.Length < _animCount){
			return;
		}
		_textComp.text = stringList[_animCount];
	}

	/// <summary>
	/// 毎フレーム文字列を指定時間ごとに変更する
	/// </summary>
	private void Update()
	{
		_timeCount += Time.deltaTime;

		if( _timeCount > Interval ){
			// Subtracting instead of zeroing keeps the leftover time, so switches stay on the
			// Interval grid even when frame times vary.
			_timeCount -= Interval;
			if(++_animCount >= stringList.Length)
			{
				_animCount = 0;
			}
			setString();
		}
	}
}
