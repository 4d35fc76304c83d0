/*
 * Renders one row in the shop item list: title, info, a price in one of two boxes, price-down,
 * sale, bought and new markers, a visit category mark and a content icon. Data.Convert builds a
 * row model from a ShopItemMan record by querying ShopItemMan and Purchaser. Setup applies that
 * model to the serialized parts and binds the tap action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Purchase;


public class UIShopItemBanner : UIMonoBehaviour {
    // Prefabで設定

    [SerializeField]
    Text _TitleText;

    // Prefabで設定
    [SerializeField]
    Text _InfoText;

    // Prefabで設定
    [SerializeField]
    Text _SaleText;
    
    // Prefabで設定
    [SerializeField]
    Text _Yen000Text;
        
    // Prefabで設定
    [SerializeField]
    Text _Yen0000Text;

    // Prefabで設定
    [SerializeField]
    GameObject _PriceDownObj;

    // Prefabで設定
    [SerializeField]
    GameObject _FunnyObj;

    // Prefabで設定
    [SerializeField]
    GameObject _PureObj;

    // Prefabで設定
    [SerializeField]
    GameObject _SaleObj;

    // Prefabで設定
    [SerializeField]
    GameObject _BuyRibbon;

    // Prefabで設定
    [SerializeField]
    UIButton _Button;

    // Prefabで設定
    [SerializeField]
    Image _NewImage;

    // Prefabで設定
    [SerializeField]
    Image _NextArrowImage;

    // Prefabで設定
    [SerializeField]
    Image _IconImage;
    
    public class Data {
        public UIDef.Chara Chara;
        public UIDef.ContentType ContentType;
        public UIDef.VisitationType VisitType;
        public string Title;
        public string Info;
        public string Yen;
        public bool IsBuy;
        public bool IsEpisodeSale;
        public bool IsNew;
        public bool IsPriceDown;
        public Action PushAction;

        /// <summary>
        /// Chara is always set to Haruto here. The tap callback is wrapped in a closure that
        /// captures the source record, so the button passes that record back to pushAction when
        /// pressed.
        /// </summary>
        public static Data Convert(ShopItemMan.Data data, Action<ShopItemMan.Data> pushAction) {
            var param = new Data();
            param.Chara = UIDef.Chara.Haruto;
            param.ContentType = data.Content;
            param.VisitType = data.VisitType;
            param.Title = TextReplace.ReplaceStr( data.ContentName );
            param.Info = data.ContentInfo;
            param.Yen = Singleton<Purchaser>.Ins.GetPrice( data.ProductID );
            param.IsEpisodeSale = data.IsFullpack;
            param.IsBuy = Singleton<ShopItemMan>.Ins.IsBuyConsiderFullpack( data );
            param.IsNew = Singleton<ShopItemMan>.Ins.IsNew( data.ID );
            param.IsPriceDown = Singleton<ShopItemMan>.Ins.IsPriceDown( data );
            param.PushAction = () => {
                pushAction( data );
            };
            return param;
        }
    }

    public void Setup(Data data) {
        _TitleText.text = data.Title;
        _InfoText.text = data.Info;
        

        // A bought item shows no price. Otherwise a four-character price goes in the short box,
        // and a price of any other length, longer or shorter, goes in the long box; only one box's
        // parent is left active.
        if (data.IsBuy) {
            _Yen000Text.transform.parent.gameObject.SetActive(false);
            _Yen0000Text.transform.parent.gameObject.SetActive(false);
        } else if (data.Yen.Length == 4 ){
            _Yen000Text.text = data.Yen;
            _Yen000Text.transform.parent.gameObject.SetActive(true);
            _Yen0000Text.transform.parent.gameObject.SetActive(false);
        } else {
            _Yen0000Text.text = data.Yen;
            _Yen0000Text.transform.parent.gameObject.SetActive(true);
            _Yen000Text.transform.parent.gameObject.SetActive(false);
        }

        // The price-down mark appears only for items not yet bought.
        if(!data.IsBuy && data.IsPriceDown) {
            _PriceDownObj.SetActive(true);
        } else {
            _PriceDownObj.SetActive(false);
        }

        SetVisitType(data.VisitType);

        var assetname = GetIconName(data.ContentType);
        var sprite = ResourceManager.GetSprite(assetname);
        _IconImage.sprite = sprite;
        // The next arrow and the bought ribbon are opposites, both keyed on IsBuy.
        _NextArrowImage.enabled = !data.IsBuy;

        _BuyRibbon.SetActive(data.IsBuy);

        // The sale mark and its text are both driven by IsEpisodeSale, which Convert takes from
        // the record's IsFullpack flag.
        _SaleObj.SetActive(data.IsEpisodeSale);
        _SaleText.enabled = data.IsEpisodeSale;

        _NewImage.enabled = data.IsNew;

        _Button.SetupAction(data.PushAction);
    }

    /// <summary>
    /// Visit types outside these three cases leave both marks as they were.
    /// </summary>
    void SetVisitType (UIDef.VisitationType type) {
        switch ( type ) {
            case UIDef.VisitationType.None:
                _FunnyObj.SetActive(false);
                _PureObj.SetActive(false);
                break;
            case UIDef.VisitationType.Funny:
                _FunnyObj.SetActive(true);
                _PureObj.SetActive(false);
                break;
            case UIDef.VisitationType.Pure:
                _FunnyObj.SetActive(false);
                _PureObj.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// The episode icon follows UIMan.CurrentChara rather than the row's Chara. Telephone has its
    /// own icon, and every other content type uses the visit icon.
    /// </summary>
    private string GetIconName(UIDef.ContentType type) {
        switch (type) {
            case UIDef.ContentType.Episode:
                var chara = UIMan.CurrentChara;
                return chara == UIDef.Chara.Haruto ? "T_ContentsIcon_EP" : "T_ContentsIcon_Ep_Aoi";
            case UIDef.ContentType.TelephoneEvent:
                return "T_ContentsIcon_Tel";
            default:
                return "T_ContentsIcon_Visit";
        }
    }
}
