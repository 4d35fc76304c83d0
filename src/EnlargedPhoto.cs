/*
 * The messenger's photo viewer on MSG_PhotoPanel: SetUp shows the photo sent in a message, and its
 * close button hides the panel and tells MessageSystem that the photo is closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnlargedPhoto : UIMonoBehaviour
{
    private Image _Photo;
    private UIButton _CloseButton;

    private void Awake()
    {
        _Photo = this.GetDeepChildComponent<Image>("Image");
        _CloseButton = this.GetDeepChildComponent<UIButton>("Button");
        _CloseButton.SetupAction(Close);
    }

    /// <summary>
    /// 写真を表示する
    /// </summary>
    public void SetUp(string filename)
    {
        _Photo.sprite = ResourceManager.GetSprite(filename);
    }

    private void Close()
    {
        gameObject.SetActive(false);
        GetComponentInParent<MessageSystem>().ClosePhoto();
    }
}
