/*
 * The photo in a player's photo message: SetImage shows the picture on the Button child, and a tap
 * on it opens the photo enlarged through MessageSystem.ExpandPhoto.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageAttachedImage : UIMonoBehaviour
{
    private string _FileName = string.Empty;

    /// <summary>
    /// 添付写真を設定する
    /// </summary>
    public void SetImage(string filename)
    {
        _FileName = filename;
        this.GetDeepChildComponent<Image>("Button").sprite = ResourceManager.GetSprite(filename);

        var button = this.GetDeepChildComponent<UIButton>("Button");
        button.SetupAction(() => GetComponentInParent<MessageSystem>().ExpandPhoto(_FileName));
    }
}
