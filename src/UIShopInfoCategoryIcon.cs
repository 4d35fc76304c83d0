/*
 * Fills a shop detail's price and marker row by toggling direct children held in sibling order.
 * Children 0 and 1 are short and long price boxes, each with a Text descendant, child 2 is the
 * price-down marker, and children 3 and 4 are the category marks. SetupCategory hides them all,
 * then enables the ones that apply.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopInfoCategoryIcon : MonoBehaviour {
    GameObject[] _itemArray;
    Text[] _textArray;
    private bool _isEndInit = false;

    /// <summary>
    /// Values are sibling indices; NONE is never used as an index.
    /// </summary>
    public enum Type
    {
        FUNNY = 3,
        PURE = 4,
        NONE = 5,
    }

    void Awake () {
        Init();
    }

    public void Open () {
        gameObject.SetActive(true);
    }

    public void Close () {
        gameObject.SetActive(false);
    }
    
    public void SetupCategory(string money, Type category, bool IsPriceDown) {
        Debug.Log("[ErrorFix][UIShopInfoIcon][0]");
        Init();
        Debug.Log("[ErrorFix][UIShopInfoIcon][1]");
        for ( int index = 0; index < _itemArray.Length; index++ ) {
            _itemArray[index].SetActive(false);
        }
        Debug.Log("[ErrorFix][UIShopInfoIcon][2]");
        if ( money.IsNullOrEmpty() ) {
            Debug.Log("[ErrorFix][UIShopInfoIcon][2-1]");
        } else {
            // The price length picks the box: a four-character string goes to child 0, five or
            // more characters go to child 1, and a shorter non-empty string shows no price.
            if ( money.Length == 4 ) {
                _itemArray[0].SetActive(true);
                _textArray[0].text = money;
                Debug.Log("[ErrorFix][UIShopInfoIcon][3]");
            } else if ( money.Length >= 5 ) {
                _itemArray[1].SetActive(true);
                _textArray[1].text = money;
                Debug.Log("[ErrorFix][UIShopInfoIcon][4]");
            } 
        }
        
        if ( IsPriceDown ) {
            _itemArray[2].SetActive(true);
        } else {
            _itemArray[2].SetActive(false);
        }

        if ( category != Type.NONE ) {
            _itemArray[(int)category].SetActive(true);
            Debug.Log("[ErrorFix][UIShopInfoIcon][5]");
        }
        Debug.Log("[ErrorFix][UIShopInfoIcon][6]");
    }

    /// <summary>
    /// SetupCategory also calls this, so the arrays exist even if Awake has not yet run.
    /// </summary>
    void Init() {
        if ( _isEndInit ) {
            return;
        }

        _itemArray = new GameObject[this.transform.childCount];
        var index = 0;
        foreach (Transform child in this.transform) {
            _itemArray[index] = child.gameObject;
            index++;
        }

        _textArray = new Text[2];
        _textArray[0] = _itemArray[0].GetDeepChildComponent<Text>("Text");
        _textArray[1] = _itemArray[1].GetDeepChildComponent<Text>("Text");
        _isEndInit = true;
    }
}
