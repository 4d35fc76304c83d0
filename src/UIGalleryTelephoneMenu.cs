/*
 * Builds and fills the gallery's call list. Awake clones the List_02 template so there is one item
 * per telephone table entry. Open passes each entry to the item at the same index and clears the
 * current selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIGalleryTelephoneMenu : UIMonoBehaviour
    {
        private ScrollRect _scrollRect;

        private List<UIGalleryTelephoneMenuItem> _menuItems = new List<UIGalleryTelephoneMenuItem>();

        private void Awake()
        {
            _menuItems.Clear();

            var item = transform.FindChild("ListPanel/List_02").gameObject;
            _menuItems.Add(item.GetComponent<UIGalleryTelephoneMenuItem>());

            var listTransform = transform.FindChild("ListPanel");
            // Starts at 1 because the template itself serves as the first item.
            for (int i = 1; i < Singleton<TelephoneTableMan>.Ins.TableDataList.Count; i++)
            {
                GameObject clone = Instantiate(item);
                clone.transform.SetParent(listTransform, false);
                _menuItems.Add(clone.GetComponent<UIGalleryTelephoneMenuItem>());
            }

            SetupScrollList(listTransform);
            _scrollRect = GetComponent<ScrollRect>();
        }

        public void Open()
        {
            gameObject.SetActive(true);
            Singleton<TelephoneEventMan>.Ins.SelectID = string.Empty;

            for (int i = 0; i < _menuItems.Count; i++)
            {
                _menuItems[i].SetTelephoneData(Singleton<TelephoneTableMan>.Ins.TableDataList[i]);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Zeroing the velocity stops leftover scroll inertia from moving the list after the jump.
        /// A rate of 1 is the top and 0 the bottom.
        /// </summary>
        public void SetScrollVertical(float rate)
        {
            _scrollRect.verticalNormalizedPosition = rate;
            _scrollRect.velocity = Vector2.zero;
        }

        /// <summary>
        /// Sizes the content height so the list scrolls past the first six items. Example: with 10
        /// items the height is (10 - 6) × 240 = 960; with exactly six items it is 0.
        /// </summary>
        private void SetupScrollList(Transform list)
        {
            const float itemHeight = 240;
            var size = list.gameObject.GetComponent<RectTransform>();
            var range = (list.childCount - 6) * itemHeight;
            size.sizeDelta = new Vector2(size.sizeDelta.x, range);
        }
    }
