/*
 * Shows one banner for a character and content pairing plus a matching telephone or visit icon by
 * toggling this object's direct children. Init caches the children in sibling order, and
 * SetupBanner hides them all before enabling the chosen two, so the hierarchy order must match the
 * Type values.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIShopInfoBanner : UIMonoBehaviour {
    GameObject[] _itemArray;
    bool IsEndInit = false;

    public void Open () {
        gameObject.SetActive(true);
    }

    public void Close () {
        gameObject.SetActive(false);
    }

    void Awake () {
        Init();
    }

    /// <summary>
    /// SetupBanner also calls this, so the array exists even if Awake has not run yet, as happens
    /// while the object starts inactive; the flag stops a second pass from rebuilding the array.
    /// </summary>
    void Init() {
        if ( IsEndInit ) {
            return;
        }

        _itemArray = new GameObject[this.transform.childCount];
        var index = 0;
        foreach (Transform child in this.transform) {
            _itemArray[index] = child.gameObject;
            index++;
        }

        IsEndInit = true;
    }
    
    /// <summary>
    /// Each value is the sibling index of its child object: 0 to 7 are banners and 8 and 9 are the
    /// icons.
    /// </summary>
    public enum Type
    {
        HARUTO_TELEPHONE = 0,
        AOI_TELEPHONE = 1,
        HARUTO_VISIT_EXTENSION = 2,
        HARUTO_VISIT_MEMORIAL = 3,
        HARUTO_VISIT_SPECIAL = 4,
        AOI_VISIT_EXTENSION = 5,
        AOI_VISIT_MEMORIAL = 6,
        AOI_VISIT_SPECIAL = 7,
        ICON_TELEPHONE = 8,
        ICON_VISIT = 9,
    }

    public void SetupBanner(UIDef.Chara chara, UIDef.ContentType content) {
        Init();
        var type = ToType(chara, content);

        for (int index = 0; index < _itemArray.Length; index++) {
            _itemArray[index].SetActive(false);
        }

        _itemArray[(int)type].SetActive(true);

        // Only the two telephone banners get the telephone icon; every other type gets the visit
        // icon.
        if (( type == Type.HARUTO_TELEPHONE ) 
            || ( type == Type.AOI_TELEPHONE )) {
            _itemArray[(int)Type.ICON_TELEPHONE].SetActive(true);
        } else {
            _itemArray[(int)Type.ICON_VISIT].SetActive(true);
        }
    }

    /// <summary>
    /// Ending shares the extension banner with ExtraVisitation for each character. Any unmatched
    /// pair returns ICON_TELEPHONE, so SetupBanner enables that child and, through its else branch,
    /// the visit icon as well.
    /// </summary>
    static Type ToType (UIDef.Chara chara, UIDef.ContentType content) {
        switch ( chara ) {
            case UIDef.Chara.Haruto:
                switch ( content ) {
                    case UIDef.ContentType.TelephoneEvent:
                        return Type.HARUTO_TELEPHONE;
                    case UIDef.ContentType.ExtraVisitation:
                        return Type.HARUTO_VISIT_EXTENSION;
                    case UIDef.ContentType.MemorialVisitation:
                        return Type.HARUTO_VISIT_MEMORIAL;
                    case UIDef.ContentType.SpecialVisitation:
                        return Type.HARUTO_VISIT_SPECIAL;
                    case UIDef.ContentType.Ending:
                        return Type.HARUTO_VISIT_EXTENSION;
                }
                break;
            case UIDef.Chara.Aoi:
                switch ( content ) {
                    case UIDef.ContentType.TelephoneEvent:
                        return Type.AOI_TELEPHONE;
                    case UIDef.ContentType.ExtraVisitation:
                        return Type.AOI_VISIT_EXTENSION;
                    case UIDef.ContentType.MemorialVisitation:
                        return Type.AOI_VISIT_MEMORIAL;
                    case UIDef.ContentType.SpecialVisitation:
                        return Type.AOI_VISIT_SPECIAL;
                    case UIDef.ContentType.Ending:
                        return Type.AOI_VISIT_EXTENSION;
                }
                break;
        }
        return Type.ICON_TELEPHONE;
    }
}
