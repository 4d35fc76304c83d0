/*
 * Shows one call in the gallery list and decides whether it can be chosen. SetTelephoneData binds
 * a table entry and takes the title from the shop item with the same ID. ChangeType then picks one
 * of three looks: Normal, Disabled with the coming-soon text, or Lock with a lock caption.
 * Choosing an item only records its ID as SelectID and plays a beep. Opening the call is left to
 * whatever reads that ID.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryTelephoneMenuItem : UIMonoBehaviour
    {
        private TelephoneTableMan.TelephoneTableData _data;

        private UIButton _button;
        private GameObject _buyIcon;
        private Text _title;
        private Image _newIcon;
        private Text _lockText;

        private enum Type
        {
            Normal,
            Disabled,
            Lock
        }

        private void Awake()
        {
            _button = GetComponent<UIButton>();
            _buyIcon = transform.FindChild("Icon_Buy").gameObject;
            _title = GetDeepChildComponent<Text>("Text");
            _newIcon = GetDeepChildComponent<Image>("Icon_New");
            _lockText = GetDeepChildComponent<Text>("Lock/Text");
        }

        public void SetTelephoneData(TelephoneTableMan.TelephoneTableData data)
        {
            // These resets come first because items are reused on every Open, and each branch
            // below turns on only what it needs.
            _newIcon.enabled = false;
            _buyIcon.SetActive(false);

            _data = data;

            var shopData = Singleton<ShopItemMan>.Ins.AllDataList.Find(i => i.EtcID == data.ID);
            _title.text = TextReplace.ReplaceStr(shopData.ContentName);

            var action = new System.Action(() =>
            {
                if (Singleton<FadeManager>.Ins.IsFadeActive)
                {
                    return;
                }
                Singleton<TelephoneEventMan>.Ins.SelectID = _data.ID;
                SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
            });
            _button.SetupAction(action);

            var setData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.ID);
            var isNew = Singleton<TelephoneTableMan>.Ins.IsNew(_data.ID);
            _lockText.text = localization.GetInstance().getKey("ctc_cs_UIGalleryTelephoneMenuItem_episode3");

            // A ProductID of "none" marks a call with no purchase of its own. Such a call is
            // either sold as part of another item's set or unlocked through play.
            if (setData.ProductID == "none")
            {
                if (data.IsSetSale)
                {
                    // Set-sale calls depend on the set's product. If the store has no local entry
                    // for it, the item shows as coming soon and cannot be pressed. Otherwise it is
                    // selectable and shows the buy icon while the set is unbought.
                    var setSaleData = Singleton<ShopItemMan>.Ins.GetDataFromEtcID(data.SetSaleVisitID);
                    var isExistLocalSetSale = Singleton<Purchase.Purchaser>.Ins.IsExistProductIDFromLocal(setSaleData.ProductID);
                    if (!isExistLocalSetSale)
                    {
                        ChangeType(Type.Disabled);
                        _button.SetInteractive(false);
                        return;
                    }

                    var isBuySetSale = Singleton<ShopItemMan>.Ins.IsBuy(setSaleData);
                    _buyIcon.SetActive(!isBuySetSale);
                    _button.SetInteractive(true);
                    _newIcon.enabled = isNew;
                    ChangeType(Type.Normal);
                    return;
                }

                // Calls earned through play stay locked until HaveList marks them owned.
                var lock_flag = !Singleton<TelephoneTableMan>.Ins.HaveList[_data.ID];
                if(lock_flag)
                {
                    ChangeType(Type.Lock);
                    _button.SetInteractive(false);

                    // The character at index 5 of the item ID picks the lock caption. Example: "0"
                    // gives the prologue key; "3" gives the episode key followed by "３", then the
                    // suffix key.
                    var num = setData.EtcID.Substring(5, 1);
                    var text = (num == "0" ? localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_prologue") : 
                                             localization.GetInstance().getKey("ctc_cs_sysyem_gallery_categoly_episode") + ConvNoStr(num));
                    _lockText.text = text + localization.GetInstance().getKey("ctc_cs_UIGalleryTelephoneMenuItem_episode3");

                }
                else
                {
                    _newIcon.enabled = isNew;
                    _button.SetInteractive(true);
                    ChangeType(Type.Normal);
                }
                return;
            }

            // Calls that are sold on their own become plain selectable items once bought.
            var isBuy = Singleton<ShopItemMan>.Ins.IsBuy(setData);
            if (isBuy)
            {
                _button.SetInteractive(true);

                _newIcon.enabled = isNew;
                ChangeType(Type.Normal);
                return;
            }

            // An unbought call is offered with the buy icon only if the store has its product
            // locally; otherwise it shows as coming soon.
            var isExistLocal = Singleton<Purchase.Purchaser>.Ins.IsExistProductIDFromLocal(setData.ProductID);
            if (!isExistLocal)
            {
                ChangeType(Type.Disabled);
                _button.SetInteractive(false);
                return;
            }

            _newIcon.enabled = isNew;
            _buyIcon.SetActive(!isBuy);
            _button.SetInteractive(true);
            ChangeType(Type.Normal);
        }

        /// <summary>
        /// Turns ASCII digits into their full-width forms, so "12" becomes "１２"; other characters
        /// pass through unchanged.
        /// </summary>
        private string ConvNoStr(string str)
        {
            var sb = new StringBuilder(str);

            sb.Replace("0", "０");
            sb.Replace("1", "１");
            sb.Replace("2", "２");
            sb.Replace("3", "３");
            sb.Replace("4", "４");
            sb.Replace("5", "５");
            sb.Replace("6", "６");
            sb.Replace("7", "７");
            sb.Replace("8", "８");
            sb.Replace("9", "９");

            return sb.ToString();
        }



        /// <summary>
        /// The Icon_New object stays active in every look; whether the new badge shows is set
        /// separately through _newIcon.enabled. Disabled and Lock dim the icon to half alpha, and
        /// Disabled also dims the coming-soon text.
        /// </summary>
        private void ChangeType(Type type)
        {
            var text = transform.FindChild("Text").gameObject;
            var icon_sale = transform.FindChild("Icon_New").gameObject;
            var comingSoon = transform.FindChild("Text_ComingSoon").gameObject;
            var lockTax = transform.FindChild("Lock").gameObject;
            var image = GetDeepChildComponent<Image>("Icon");
            var comingSoonText = GetDeepChildComponent<Text>("Text_ComingSoon");

            switch (type)
            {
                case Type.Normal:
                    text.SetActive(true);
                    icon_sale.SetActive(true);
                    comingSoon.SetActive(false);
                    lockTax.SetActive(false);
                    break;
                case Type.Disabled:
                    text.SetActive(false);
                    icon_sale.SetActive(true);
                    comingSoon.SetActive(true);
                    lockTax.SetActive(false);
                    AlphaChange(ref image, 0.5f);
                    Color tmp = comingSoonText.color;
                    tmp.a = 0.5f;
                    comingSoonText.color = tmp;
                    break;
                case Type.Lock:
                    text.SetActive(false);
                    icon_sale.SetActive(true);
                    comingSoon.SetActive(false);
                    lockTax.SetActive(true);
                    AlphaChange(ref image, 0.5f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the alpha changes; the image's RGB tint is kept.
        /// </summary>
        private void AlphaChange(ref Image image, float alpha)
        {
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }
