using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


// ひとまず必要なクラスと定義
public class TempVisitSetup : Singleton<TempVisitSetup>
{
	[EnumDisp("（仮）キャラ定義")]
	public enum TempEnumChara
	{
		[EnumDisp("ハルト")]
		Haruto,

		[EnumDisp("アオイ")]
		Aoi,
	};
	public TempEnumChara Chara;
	public string BGModel = "r000";     // 背景モデルＩＤ
	public bool isEnding = false;       // 生存ルートのエンディング：CTC_VISITチェック用

	public TempVisitSetup()
	{
	}
	public void Awake()
	{
		CheckInstance();
		if( this == Ins )
		{
			DontDestroyOnLoad( gameObject );
		}
		else
		{
			Destroy( gameObject );
		}
	}
	// Use this for initialization
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}
}
