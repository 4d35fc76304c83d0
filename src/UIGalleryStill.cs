/*
 * Builds the picture gallery list. Open destroys earlier items and clones a hidden template once
 * for each entry in StillMan's table. Each clone goes under the story or quest panel depending on
 * its path prefix. A clone shows its still with a new mark when its flag is set, or a blank
 * otherwise. Open also sets a flag so the next Update resizes the scroll panel once the items
 * exist. Update turns scrolling off while a still is being displayed.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CGギャラリーのスチル一覧
/// </summary>
public class UIGalleryStill : UIMonoBehaviour
{
	/// <summary>参照表示用のスチル.</summary>
	private GameObject _StillObj;
	/// <summary>ストーリースチル.</summary>
	private Transform _ListTopStroy;
	/// <summary>クエストスチル.</summary>
	private Transform _ListTopQuest;

	/// <summary>リストにアイテムが追加された.</summary>
	private bool _IsUpdatePanel;

	/// <summary>スチル表示したアイテム.</summary>
	private List<GameObject> _ItemList = new List<GameObject>();
	/// <summary>スクロール.</summary>
	private ScrollRect _ScrollRect;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// The template sits inside the story list and is kept inactive; only its clones are
		// switched on.
		_StillObj = this.GetDeepChildObject( "StillList/Panel/ListPanel00/StillItem" );
		_ListTopStroy = this.GetDeepChildComponent<Transform>( "StillList/Panel/ListPanel00" );
		_ListTopQuest = this.GetDeepChildComponent<Transform>( "StillList/Panel/ListPanel01" );
		_StillObj.SetActive( false );
		_ScrollRect = this.GetDeepChildComponent<ScrollRect>( "StillList" );
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if( _IsUpdatePanel )
		{
			_IsUpdatePanel		= false;
			// The flag is cleared first, so the resize runs once per Open.
			RefreshSizeDelta();
		}

		//スクロール再生中は使用しない
		_ScrollRect.enabled	= !Singleton<StillController>.Ins.IsDispStill;
	}
	
	/// <summary>
	/// 開く.
	/// </summary>
	public	void	Open()
	{
		gameObject.SetActive( true );
		DestroyStillList();
		CreateStillList();
		_IsUpdatePanel	= true;
		_ScrollRect.verticalNormalizedPosition = 1.0f;	//表示位置を一番上にする.
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public	void	Close()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// スチル作成.
	/// </summary>
	private	void	CreateStillList()
	{
		foreach( var data in Singleton<StillMan>.Ins.TableDataList )
		{
			var obj = CreateStill( data );
			_ItemList.Add( obj );
		}
	}

	/// <summary>
	/// スチルを作成する.
	/// </summary>
	/// <param name="data"></param>
	private GameObject CreateStill( StillMan.StillTableData data )
	{
		GameObject	createObj	= GameObject.Instantiate( _StillObj );
		// Clones are named by still ID.
		createObj.name = data.ID;
		createObj.SetActive( true );
		Transform	parent		= GetParent( data.Path );
		createObj.transform.SetParent( parent, false );

		var item = createObj.GetComponent<StillItem>();
		var isNew = Singleton<StillMan>.Ins.IsNew( data.ID );
		
		// Unlocked stills show their image and new mark; locked ones show a blank placeholder.
		if( Singleton<StillMan>.Ins.StillFlags[data.ID] )
		{
			item.SetStill( data.ID, isNew );
		}
		else
		{
			item.SetBlank();
		}
		return createObj;
	}

	/// <summary>
	/// 親を取得.
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	private Transform	GetParent( string path )
	{
		//理由は違うが、表示対象になった分類のリストの一番上につける
		if( path.StartsWith( "ses" ) )
		{
			// Paths starting with "ses" go under the story list; every other path goes under the
			// quest list.
			return _ListTopStroy;
		}
		return _ListTopQuest;
	}

	/// <summary>
	/// スチルリスト削除
	/// </summary>
	private void DestroyStillList()
	{
		// Destroyed objects compare equal to null in Unity, so items already gone are skipped. The
		// list is then emptied for the next build.
		_ItemList
			.Where( obj => obj != null )
			.ToList()
			.ForEach( obj => { Destroy( obj ); } );
		_ItemList.Clear();
	}

	/// <summary>
	/// 画面リサイズ
	/// </summary>
	private	void	RefreshSizeDelta()
	{
		//スチルリスト
		var canvas		= transform.FindChild( "StillList/Panel" ).GetComponent<RectTransform>();
		Rect viewRect	= transform.FindChild( "StillList" ).GetComponent<RectTransform>().rect;

		//Panelからビューのrect.height分た短い必要がある
		float		listHeight	= 0.0f;
		// Adds up the heights of every RectTransform child of Panel, namely the story and quest
		// lists.
		foreach( Transform listTop in canvas )		//ストーリー、クエスト
		{
			RectTransform	listtementRect	= listTop as RectTransform;
			if( listtementRect != null )
			{
				listHeight	+= listtementRect.sizeDelta.y;
			}
		}

		Vector2		vanvasSize	= canvas.sizeDelta;
		// Panel height is the total list height minus the view height. For example, lists of 1200
		// and 800 with a 600 view give 2000 - 600 = 1400.
		vanvasSize.y	= listHeight - viewRect.height;
		canvas.sizeDelta	= vanvasSize;
	}

}
