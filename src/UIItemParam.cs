/*
 * One row of UIItemList: a shop accessory or a held item of the gallery. Convert builds the row
 * from either record and wraps the tap callback so that the row hands its own record back.
 */
using System;

public class UIItemParam
{
	public string ID;
	public string Name;
	public string Info;
	public string IconID;
	/// <summary>
	/// ストアの価格(アイテムは空)
	/// </summary>
	public string Yen;
	public bool IsBuy;
	public bool IsNew;
	public Action PushAction;

	/// <summary>
	/// ショップのアクセサリー。アイコンは EtcID のアクセサリー
	/// </summary>
	public static UIItemParam Convert(ShopItemMan.Data data, Action<ShopItemMan.Data> pushAction)
	{
		var param = new UIItemParam();
		param.ID = data.ID;
		param.Name = TextReplace.ReplaceStr(data.ContentName);
		param.Info = data.ContentInfo;
		param.IconID = data.EtcID;
		param.Yen = Singleton<Purchase.Purchaser>.Ins.GetPrice(data.ProductID);
		param.IsBuy = Singleton<ShopItemMan>.Ins.IsBuy(data);
		param.IsNew = Singleton<ShopItemMan>.Ins.IsNew(data.ID);
		param.PushAction = () => { pushAction(data); };
		return param;
	}

	/// <summary>
	/// ギャラリーのアイテム
	/// </summary>
	public static UIItemParam Convert(ItemMan.ItemData data, Action<ItemMan.ItemData> pushAction)
	{
		var param = new UIItemParam();
		param.ID = data.ID;
		param.Name = data.Name;
		param.Info = data.Description;
		param.IconID = data.IconID;
		param.Yen = string.Empty;
		param.IsNew = !data.IsNotNew;
		param.PushAction = () => { pushAction(data); };
		return param;
	}
}
