/*
 * Drives the optional lower parts of a shop detail panel: a scrollable warning text, a prompt and
 * button leading to the shop, two extension-status icons and an item detail block. Awake caches
 * every part by child path. Each Setup method toggles and fills one part on its own, so callers
 * combine them per item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopInfoSubText : UIMonoBehaviour {

    GameObject _attentionTextObj;
    Text _attentionText;

    GameObject _nonBuyerTextObj;
    Button _toShopButton;

    GameObject _extendNonBuyIconObj;
    GameObject _extendHadBuyIconObj;

    GameObject _detailObj;
    Text _detailTitleText;
    Text _detailText;

    ScrollRect _scrollRect;
    
    public enum Type
    {
        TELEPHONE_PLAY = 0,
        TELEPHONE_BUY = 1,
        VISIT_PLAY = 2,
        VISIT_BUY = 3,
        VITIT_BUY_EXTENSION = 4,
        NONE = 5,
    }

    void Awake () {
        _attentionTextObj = this.GetDeepChildObject("AttentionText");
        _attentionText = this.GetDeepChildComponent<Text>("AttentionText/AttentionText");

        _nonBuyerTextObj = this.GetDeepChildObject("NonBuyerText");
        _toShopButton = this.GetDeepChildComponent<Button>("Button/DialogButton00");

        _extendNonBuyIconObj = this.GetDeepChildObject("Icon_Buys/Icon_BuyVisitTime0");
        _extendHadBuyIconObj = this.GetDeepChildObject("Icon_Buys/Icon_BuyVisitTime1");

        _detailObj = this.GetDeepChildObject("ItemDetailText");
        _detailTitleText = this.GetDeepChildComponent<Text>("ItemDetailText/Title/Text");
        _detailText = this.GetDeepChildComponent<Text>("ItemDetailText/Text");

        _scrollRect = this.GetDeepChildComponent<ScrollRect>("AttentionText");
    }

    public void Open () {
        gameObject.SetActive(true);
    }

    public void Close () {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The warning object is hidden only for the two PLAY types. The text is always fetched from
    /// ShopItemMan by id and assigned, even when the object is hidden.
    /// </summary>
    public void SetupSubText(Type type, string id = "") {
        var isDispSubText = IsDispSubText(type);
        _attentionTextObj.SetActive(isDispSubText);

        var text = Singleton<ShopItemMan>.Ins.GetWarningMes(id);
        _attentionText.text = text;
    }

    /// <summary>
    /// When both flags are true the not-bought icon wins, because that check returns first; when
    /// both are false, both icons are hidden.
    /// </summary>
    public void SetupExtend(bool IsNotBuy, bool isHadBuy) {
        if(!IsNotBuy && !isHadBuy) {
            _extendNonBuyIconObj.SetActive(false);
            _extendHadBuyIconObj.SetActive(false);
            return;
        }
        if(IsNotBuy) {
            _extendNonBuyIconObj.SetActive(true);
            _extendHadBuyIconObj.SetActive(false);
            return;
        }
        if(isHadBuy) {
            _extendHadBuyIconObj.SetActive(true);
            _extendNonBuyIconObj.SetActive(false);
            return;
        }
    }

    public void SetupAttention(bool isAtention, string text = "") {
        // A normalized position of 1 is the top of a ScrollRect, so each new warning starts
        // scrolled up.
        _scrollRect.verticalNormalizedPosition = 1.0f;
        _attentionTextObj.SetActive(isAtention);

        // When the warning is hidden, the previous text is kept.
        if(isAtention) {
            _attentionText.text = text;
        }
    }

    public void SetupToShop(bool isToShop, System.Action buttonAction = null) {
        if(!isToShop) {
            _nonBuyerTextObj.SetActive(false);
            _toShopButton.gameObject.SetActive(false);
            return;
            
        }
        _nonBuyerTextObj.SetActive(true);
        _toShopButton.gameObject.SetActive(true);

        // Clearing first keeps repeated calls from stacking handlers; the lambda reads
        // buttonAction at click time.
        _toShopButton.onClick.RemoveAllListeners();
        _toShopButton.onClick.AddListener(() => { buttonAction(); });
    }

    /// <summary>
    /// Title and body are written only when shown; hiding leaves their old values.
    /// </summary>
    public void SetupItemDetail(bool isItemDetail, string title, string text) {
        if(!isItemDetail) {
            _detailObj.SetActive(false);
            return;
        }
        _detailObj.SetActive(true);
        _detailTitleText.text = title;
        _detailText.text = text;
    }

    private bool IsDispSubText(Type type) {
        if(type == Type.TELEPHONE_PLAY) {
            return false;
        }
        if(type == Type.VISIT_PLAY) {
            return false;
        }
        return true;
    }
}
