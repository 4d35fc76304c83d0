/*
 * One dialog window made by DialogSystem: its message Text, its Icon and its buttons. A button
 * runs its event and closes the window (a dialog given only a cancel event runs that from its
 * button); Cancel (the back key, on a dialog given a cancel event) runs the cancel event and
 * closes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogController : UIMonoBehaviour
{
    DialogSystem.ButtonEvents _Events;

    /// <summary>
    /// 表示中
    /// </summary>
    public bool isActive
    {
        get { return this != null && gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// メッセージIDの表示
    /// </summary>
    public string DialogID { get; private set; }

    public void Setup(string dialogID, string message, string iconID, int buttonCount, DialogSystem.ButtonEvents events)
    {
        DialogID = dialogID;
        _Events = events;
        GetDeepChildComponent<Text>("Text").text = message;
        if (!string.IsNullOrEmpty(iconID))
        {
            GetDeepChildComponent<Image>("Icon").sprite = AB.AssetBundleManager.LoadAsset<Sprite>("Textures/Images/Icon/" + iconID);
        }

        var actions = new UnityAction[] { events.button0event, events.button1event, events.button2event, events.button3event };
        if (buttonCount == 1 && actions[0] == null)
        {
            actions[0] = events.buttonCancel;
        }
        for (int i = 0; i < buttonCount; i++)
        {
            var action = actions[i];
            var button = GetDeepChildComponent<Button>("Button" + i);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => Push(action));
        }
    }

    void Push(UnityAction action)
    {
        Close();
        if (action != null)
        {
            action();
        }
    }

    public void Cancel()
    {
        Push(_Events.buttonCancel);
    }

    public void Close()
    {
        Singleton<DialogSystem>.Ins.Remove(this);
        Destroy(gameObject);
    }

    void Update()
    {
        // 最前面のダイアログだけがバックキーを受け付ける
        if (_Events.buttonCancel != null && Input.GetKeyDown(KeyCode.Escape) && Singleton<DialogSystem>.Ins.GetLatestDialogController() == this)
        {
            Cancel();
        }
    }
}
