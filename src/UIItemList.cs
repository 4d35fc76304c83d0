/*
 * A scrollable list of items: the shop's accessories (with price and bought mark) and the
 * gallery's held items. CreateItemList clones the hidden row template once for each row and
 * destroys the rows of the previous list; an empty list shows LockedItem instead. Rows are named
 * after their item ID, so ClearNew can find one. SetScrollTemporarily keeps the scroll position
 * when the list is left, and SetScrollVertical(true) puts it back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIItemList : UIMonoBehaviour
{
	private ScrollRect _ScrollRect;
	private GameObject _ItemOriginal;
	private GameObject _LockedItemObj;

	private List<GameObject> _ItemObjList = new List<GameObject>();

	/// <summary>
	/// ショップの一覧(価格と購入済みを表示する)
	/// </summary>
	private bool _IsShop;

	/// <summary>
	/// 一時保存したスクロール位置(1 が先頭)
	/// </summary>
	private float _TmpScrollRate = 1.0f;

	private bool _IsEndInit;

	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// The list may be used before Awake, while its object is still inactive.
	/// </summary>
	private void Init()
	{
		if (_IsEndInit)
		{
			return;
		}
		_ScrollRect = GetDeepChildComponent<ScrollRect>("ItemList");
		_ItemOriginal = GetDeepChildObject("ItemList/Panel/Item");
		_LockedItemObj = GetDeepChildObject("LockedItem");
		_ItemOriginal.SetActive(false);
		_IsEndInit = true;
	}

	public void Open(bool isShop)
	{
		Init();
		_IsShop = isShop;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// True while the vertical scroll speed exceeds 0.005 in either direction.
	/// </summary>
	public bool IsChangeScroll
	{
		get
		{
			Init();
			return Mathf.Abs(_ScrollRect.velocity.y) > 0.005f;
		}
	}

	/// <summary>
	/// 今のスクロール位置を覚えておく
	/// </summary>
	public void SetScrollTemporarily()
	{
		Init();
		_TmpScrollRate = _ScrollRect.verticalNormalizedPosition;
	}

	/// <summary>
	/// True restores the position kept by SetScrollTemporarily; false goes to the top.
	/// </summary>
	public void SetScrollVertical(bool isTmpPos)
	{
		Init();
		_ScrollRect.verticalNormalizedPosition = isTmpPos ? _TmpScrollRate : 1.0f;
		_ScrollRect.velocity = Vector2.zero;
	}

	public void CreateItemList(List<UIItemParam> paramList)
	{
		Init();
		DestroyItemList();

		_LockedItemObj.SetActive(paramList.Count == 0);

		foreach (var param in paramList)
		{
			var obj = _ItemOriginal.Clone(param.ID);
			obj.SetActive(true);
			SetupItem(obj, param);
			_ItemObjList.Add(obj);
		}
	}

	private void SetupItem(GameObject obj, UIItemParam param)
	{
		obj.GetDeepChildComponent<Text>("Name").text = param.Name;
		obj.GetDeepChildComponent<Text>("Info").text = param.Info;
		obj.GetDeepChildComponent<Image>("Icon").sprite = ResourceManager.GetSprite(param.IconID);
		obj.GetDeepChildComponent<Image>("Icon_New").enabled = param.IsNew;

		// The price shows only in the shop and only for an item not yet bought.
		obj.GetDeepChildObject("Price").SetActive(_IsShop && !param.IsBuy);
		obj.GetDeepChildComponent<Text>("Price/Text").text = param.Yen;
		obj.GetDeepChildObject("Icon_Buy").SetActive(_IsShop && param.IsBuy);

		obj.GetComponent<UIButton>().SetupAction(param.PushAction);
	}

	/// <summary>
	/// IDの行のNEW表示を消す
	/// </summary>
	public void ClearNew(string id)
	{
		var obj = _ItemObjList.FirstOrDefault(o => o != null && o.name == id);
		if (obj == null)
		{
			return;
		}
		obj.GetDeepChildComponent<Image>("Icon_New").enabled = false;
	}

	private void DestroyItemList()
	{
		_ItemObjList.Where(obj => obj != null).ToList().ForEach(obj => Destroy(obj));
		_ItemObjList.Clear();
	}
}
