/*
 * Shows the episode label of one character by enabling one direct child and hiding the rest. The
 * children are cached in Awake in sibling order, so SetupEpsode relies on Awake having run.
 */
using UnityEngine;


public class UIShopInfoEpsode : MonoBehaviour {
    GameObject[] _itemArray;

    public enum Type
    {
        HARUTO = 0,
        AOI = 1,
    }

    void Awake () {
        _itemArray = new GameObject[this.transform.childCount];
        var index = 0;
        foreach (Transform child in this.transform) {
            _itemArray[index] = child.gameObject;
            index++;
        }
    }

    public void Open () {
        gameObject.SetActive(true);
    }

    public void Close () {
        gameObject.SetActive(false);
    }
    
    public void SetupEpsode(UIDef.Chara chara) {
        Type type = ToTyoe(chara);

        for ( int index = 0; index < _itemArray.Length; index++ ) {
            _itemArray[index].SetActive(false);
        }

        _itemArray[(int)type].SetActive(true);
    }

    /// <summary>
    /// Type values are the child indices; a character other than Haruto or Aoi falls back to
    /// HARUTO, index 0.
    /// </summary>
    private Type ToTyoe(UIDef.Chara chara) {
        switch ( chara ) {
            case UIDef.Chara.Haruto:
                return Type.HARUTO;
            case UIDef.Chara.Aoi:
                return Type.AOI;
        }
        return Type.HARUTO;
    }
}
