/*
 * Extends UIButton with a new badge, found in Awake after base setup and toggled by SetNew, and an
 * Icon child whose sprite SetIcon replaces.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopTopButton : UIButton {

    Image _NewImage = null;

    protected override void Awake() {
        base.Awake();

        _NewImage = this.GetDeepChildComponent<Image>("Image00");
    }

    public void SetNew(bool isNew) {
        _NewImage.gameObject.SetActive(isNew);
    }

    public void SetIcon(string spriteName) {
        var image = this.GetDeepChildComponent<Image>("Icon");
        image.sprite = ResourceManager.GetSprite(spriteName);
    }
}
