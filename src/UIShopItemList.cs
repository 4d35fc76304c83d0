/*
 * Manages the shop's scrollable item list as a singleton reached through Ins. Awake clones a fixed
 * pool of banner rows from a hidden template, and UpdateItemList reuses that pool for each list,
 * filling one row per entry and hiding the rest. A header image is chosen by character and content
 * type, a locked placeholder stands in for an empty list, and Close saves the scroll position so
 * SetScrollVertical can restore it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using Purchase;

public class UIShopItemList : Singleton<UIShopItemList> {
    const int MaxItemNum = 40;

    List<UIShopItemBanner> _ItemPanelList = new List<UIShopItemBanner>();
    GameObject _ItemPanelOriginal;

    GameObject _LockedItemObj;

    ScrollRect _ScrollRect;
    Image _EpisodeImage;
    Image _TitleImage;

    /// <summary>
    /// The template is hidden so only clones appear. The Close call at the end hides the list and
    /// also writes its starting scroll position into UIMan.ScrollRectVerticalRate.
    /// </summary>
    void Awake () {
        _ScrollRect = this.GetDeepChildComponent<ScrollRect>("BannerList");
        _LockedItemObj = this.GetDeepChildObject("LockedItem");
        _EpisodeImage = this.GetDeepChildComponent<Image>("BannerList/Panel/BannerContainer/BannerImage0");
        _TitleImage = this.GetDeepChildComponent<Image>("BannerList/Panel/BannerContainer/BannerImage1");
            
        _ItemPanelOriginal = this.GetDeepChildObject("BannerList/Panel/Banner");
        _ItemPanelOriginal.SetActive(false);
        CreateItemList(MaxItemNum);
        Close();
    }
    
    public static void Open () {
        Ins.gameObject.SetActive(true);
    }

    public static void Close () {
        UIMan.ScrollRectVerticalRate = Ins._ScrollRect.verticalNormalizedPosition;
        Ins.gameObject.SetActive(false);
    }

    /// <summary>
    /// The template is switched on while cloning so each clone starts active, then switched off
    /// again. Previous clones are destroyed first, so the pool always holds exactly num rows.
    /// </summary>
    private void CreateItemList (int num) {
        
        DestroyItemList();
        _ItemPanelOriginal.SetActive(true);
        for ( int index = 0; index < num; index++ ) {
            var go = _ItemPanelOriginal.Clone("item_" + index);

            var panel = go.GetComponent<UIShopItemBanner>();
            _ItemPanelList.Add(panel);
        }

        _ItemPanelOriginal.SetActive(false);
    }

    /// <summary>
    /// Row i shows entry i for i below 40: for example, 3 entries leave rows 0 to 2 filled and rows
    /// 3 to 39 hidden, and entries past index 39 are not shown. The header is set before the empty
    /// check, so an empty list hides both header images.
    /// </summary>
    public static void UpdateItemList(List<UIShopItemBanner.Data> paramList, UIDef.ContentType content) {
        var isEmptyItem = paramList.Count == 0;
        var chara = MainSystem.CurrentChara;
        Ins.SetBanner(chara, content, isEmptyItem);

        if (isEmptyItem) {
            Ins._LockedItemObj.SetActive(true);
            Ins._ItemPanelList.ForEach (panel => {
                panel.gameObject.SetActive(false);
            });
            return;
        }

        Ins._LockedItemObj.SetActive(false);

        for ( int index = 0; index < MaxItemNum; index++ ) {
            if ( paramList.Count <= index ) {
                Ins._ItemPanelList[index].gameObject.SetActive(false);
            } else {
                Debug.Log("[UIShopItemList][UpdateItemList]" + paramList[index] );
                Ins._ItemPanelList[index].gameObject.SetActive(true);
                Ins._ItemPanelList[index].Setup( paramList[index] );
            }
        }
    }

    /// <summary>
    /// True while the vertical scroll speed exceeds 0.005 in either direction.
    /// </summary>
    public bool IsChangeScroll {
        get {
            return Mathf.Abs( _ScrollRect.velocity.y ) > 0.005f;
        }
    }

    /// <summary>
    /// True restores the position saved by Close; false jumps to the top, since 1 is the top of a
    /// ScrollRect.
    /// </summary>
    public  void SetScrollVertical (bool isTmpPos) {
        var height = isTmpPos ? UIMan.ScrollRectVerticalRate : 1.0f;
        Ins._ScrollRect.verticalNormalizedPosition = height;
    }

    private void DestroyItemList () {
        _ItemPanelList.ForEach (item => {
            Destroy( item.gameObject );
        });
        _ItemPanelList.Clear();
    }

    /// <summary>
    /// Episode uses its own image. The visit and telephone types use the title image with a
    /// per-character sprite, and other content types enable the title image but keep its previous
    /// sprite.
    /// </summary>
    private void SetBanner (UIDef.Chara chara, UIDef.ContentType content, bool isEmptyItem) {
        if (isEmptyItem) {
            this._TitleImage.enabled = false;
            this._EpisodeImage.enabled = false;
            return;
        }

        if ( content == UIDef.ContentType.Episode ) {
            this._TitleImage.enabled = false;
            this._EpisodeImage.enabled = true;
            var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_banner1_Ep" : "T_Shop_banner2_Ep";
            this._EpisodeImage.sprite = ResourceManager.GetSprite( spriteName );
            return;
        }

        this._TitleImage.enabled = true;
        this._EpisodeImage.enabled = false;
        if ( content == UIDef.ContentType.ExtraVisitation ) {
            var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_01_0" : "T_Shop_Banner2_01_0";
            this._TitleImage.sprite = ResourceManager.GetSprite( spriteName );
            return;
        }

        if ( content == UIDef.ContentType.MemorialVisitation ) {
            var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_01_1" : "T_Shop_Banner2_01_1";
            this._TitleImage.sprite = ResourceManager.GetSprite( spriteName );
            return;
        }

        if ( content == UIDef.ContentType.SpecialVisitation ) {
            var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_01_2" : "T_Shop_Banner2_01_2";
            this._TitleImage.sprite = ResourceManager.GetSprite( spriteName );
            return;
        }

        if ( content == UIDef.ContentType.TelephoneEvent ) {
            var spriteName = (chara == UIDef.Chara.Haruto) ? "T_Shop_Banner1_Tel" : "T_Shop_Banner2_Tel";
            this._TitleImage.sprite = ResourceManager.GetSprite( spriteName );
            return;
        }
    }
}
