using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paints every Graphic on this object with the colour ColorMan returns for ColorID, once at Start
/// and again whenever isUpdateChange is set and ColorID differs from the last applied one.
/// </summary>
public class UIColorSet :MonoBehaviour {

	[Header("設定する色定義")]
	public ColorDefine.Define ColorID;

	[Header("動的に変更するか")]
	public bool isUpdateChange;

	// Unityエディタ上からColorSet、を行うためのダミー変数
	[Button("SetColor", "色セット")]
	public int _dummy;

	ColorDefine.Define _old;

	void Start()
	{
		SetColor();
	}

	void Update()
	{
		if( isUpdateChange && ColorID != _old )
		{
			SetColor();
		}
	}

	public void SetColor()
	{
		var color = ColorMan.GetColor( ColorID );

		foreach( var graphic in GetComponents<Graphic>() )
		{
			graphic.color = color;
		}

		_old = ColorID;
	}
}
