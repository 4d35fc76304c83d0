/*
 * Shop top menu with four category buttons, each carrying a new badge. SetupButtonAction looks up
 * the buttons, binds their actions and sets the episode icon by the current character. It must run
 * before Open, because Open refreshes the badges through those button fields before showing the
 * menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class UIShopTop : UIMonoBehaviour {
    private UIShopTopButton _EpisodeButton;
    private UIShopTopButton _VisitationButton;
    private UIShopTopButton _AccessoriesButton;
    private UIShopTopButton _TelephoneEventButton;

    public void Open () {
        this.SetNew();
        gameObject.SetActive(true);
    }

    public void Close () {
        gameObject.SetActive(false);
    }

    public void SetupButtonAction (Action episode, Action visitation, Action accessories, Action telephone) {
        _EpisodeButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button00");
        _VisitationButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button01");
        _AccessoriesButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button02");
        _TelephoneEventButton = this.GetDeepChildComponent<UIShopTopButton>("panel/Button03");

        _EpisodeButton.SetupAction(episode);
        _VisitationButton.SetupAction(visitation);
        _AccessoriesButton.SetupAction(accessories);
        _TelephoneEventButton.SetupAction(telephone);

        // The episode icon differs per character and uses the same sprite names as the item rows.
        var spriteName = (UIMan.CurrentChara == UIDef.Chara.Haruto) ? "T_ContentsIcon_EP" : "T_ContentsIcon_Ep_Aoi";
        this._EpisodeButton.SetIcon(spriteName);
    }

    /// <summary>
    /// CheckAndSetHave runs first, so the four new-flag queries that follow read state after it;
    /// each flag drives one button's badge.
    /// </summary>
    private void SetNew() {
        Singleton<ShopItemMan>.Ins.CheckAndSetHave();

        var isNewEpisode = Singleton<ShopItemMan>.Ins.IsNewEpisode();
        this._EpisodeButton.SetNew(isNewEpisode);

        var isNewVisitation = Singleton<ShopItemMan>.Ins.IsNewVisitation();
        this._VisitationButton.SetNew(isNewVisitation);

        var isNewAccessory = Singleton<ShopItemMan>.Ins.IsNewAccessory();
        this._AccessoriesButton.SetNew(isNewAccessory);

        var isNewTel = Singleton<ShopItemMan>.Ins.IsNewTel();
        this._TelephoneEventButton.SetNew(isNewTel);
    }
}
