/// <summary>
/// Shows or hides an accessory preview panel and loads a sprite by id into its AccessoryImage
/// child, which is looked up once in Awake.
/// </summary>
public class UIShopInfoAccessory : UIMonoBehaviour {

    UnityEngine.UI.Image _image;


    void Awake () {
        _image = this.GetDeepChildComponent<UnityEngine.UI.Image>("AccessoryImage");
    }

    public void Open () {
        gameObject.SetActive(true);
    }

    public void Close () {
        gameObject.SetActive(false);
    }

    public void SetupImage (string id) {
        ResourceManager.SetSprite(ref _image, id );
    }
}
