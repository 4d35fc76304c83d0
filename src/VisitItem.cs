/*
 * Sets up one row of the visit list from a visit's table data and any shop item linked to its ID.
 * A row with no link, or linked as an episode, always shows as playable. A row linked to extra
 * visitation rights is playable and shows the visit-purchase icon until bought. Other linked
 * content stays disabled unless it has been bought or its product ID exists locally.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Purchase;

public class VisitItem : UIMonoBehaviour
{
    private VisitTableMan.VisitTableData _Data;

    private UIButton _Button;
    private Text _VisitNameText;
    private Image _NewIcon;
    private GameObject _BuyIcon;
    private GameObject _BuyVisitIcon;

    private GameObject _ComingObject;

    private GameObject _FunnyObj;
    private GameObject _PureObj;

    private Animator _Anim;

    private void Awake()
    {
        _Button = GetComponent<UIButton>();
        _VisitNameText = GetDeepChildComponent<Text>("Text");
        _NewIcon = GetDeepChildComponent<Image>("Icon_New");
        _BuyIcon = GetDeepChildObject("Icon_Buy/Icon_Buy");
        _BuyVisitIcon = GetDeepChildObject("Icon_Buy/Icon_BuyVisitTime");

        _ComingObject = GetDeepChildObject("Text_ComingSoon");

        _FunnyObj = GetDeepChildObject("CategoryICon/Icon_Funny");
        _PureObj = GetDeepChildObject("CategoryICon/Icon_Pure");

        _Anim = GetComponent<Animator>();
    }

    public void SetupAction(System.Action act)
    {
        _Button.SetupAction(act);
    }
    /// <summary>
    /// SetData has to run after Awake, because CheckFlag uses the child references that Awake looks
    /// up.
    /// </summary>
    public void SetData(VisitTableMan.VisitTableData data)
    {
        CheckFlag(data);
    }

    private void CheckFlag(VisitTableMan.VisitTableData data)
    {
        _VisitNameText.text = data.Name;


        //結んでる商品情報を取得
        ShopItemMan.Data itemInfo = ShopItemMan.Ins.GetDataFromEtcID(data.ID);

        //結んでいるデータがないなら、通常表示にする
        if (itemInfo == null || itemInfo.Content == UIDef.ContentType.Episode)
        {
            _NewIcon.enabled = GalleryVisitMan.Ins.IsNew(data.ID);
            _ComingObject.SetActive(false);
            _Button.SetInteractive(true);

            _VisitNameText.text = data.Name;
            _BuyVisitIcon.SetActive(false);
            _BuyIcon.SetActive(false);

            _FunnyObj.SetActive(data.Trend == VisitTableMan.Trend.Funny);
            _PureObj.SetActive(data.Trend == VisitTableMan.Trend.Pure);
            return;
        }

        // isBuy reflects ownership; the local product check is what lets unbought paid content
        // still be shown in colour with a buy icon.
        var isBuy = ShopItemMan.Ins.IsBuy(itemInfo);
        var isLoclPriceFromProid = Purchaser.Ins.IsExistProductIDFromLocal(itemInfo.ProductID);

        //閲覧権で結んでいるなら、色を塗り
        if (itemInfo.Content == UIDef.ContentType.ExtraVisitation)
        {
            // Extra visitation keeps the button usable even when unbought; only the visit-purchase
            // icon shows that it is locked.
            _NewIcon.enabled = GalleryVisitMan.Ins.IsNew(data.ID);
            _FunnyObj.SetActive(data.Trend == VisitTableMan.Trend.Funny);
            _PureObj.SetActive(data.Trend == VisitTableMan.Trend.Pure);

            _Button.SetInteractive(true);
            _BuyVisitIcon.SetActive(!isBuy);
            _BuyIcon.SetActive(false);
        }
        else
        {
            //ボイス購入してないか、情報入手してないなら、色を塗らない
            if (isBuy == false && !isLoclPriceFromProid)
            {
                _Anim.Play("Disabled");
                _FunnyObj.SetActive(false);
                _PureObj.SetActive(false);

                _Button.SetInteractive(false);
                _BuyVisitIcon.SetActive(false);
                _BuyIcon.SetActive(false);
                _NewIcon.enabled = false;
                return;
            }

            //ボイス購入しているか情報入手しているなら、色を塗る
            _NewIcon.enabled = GalleryVisitMan.Ins.IsNew(data.ID);
            // Bought or locally priced content plays Normal, which reverses the Disabled animation
            // if the row had shown it before.
            _Anim.Play("Normal");
            _FunnyObj.SetActive(data.Trend == VisitTableMan.Trend.Funny);
            _PureObj.SetActive(data.Trend == VisitTableMan.Trend.Pure);

            _Button.SetInteractive(true);
            _BuyVisitIcon.SetActive(false);
            _BuyIcon.SetActive(!isBuy);
        }
    }
}
