/*
 * The common dialogs. CreateDialog opens a window for a dialog ID: its text is the ID's entry in
 * the localization table (the ID itself when the table has none), formatted with the given texts,
 * and it has a button for each event up to the last one given (at least one). The loading dialog
 * shows a progress bar over everything, with the message dialog opened just before it, and closes
 * that message with it. Dialogs stack; the latest one is in front.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogSystem : Singleton<DialogSystem>
{
    /// <summary>
    /// ボタンのイベント
    /// </summary>
    public struct ButtonEvents
    {
        public UnityAction button0event;
        public UnityAction button1event;
        public UnityAction button2event;
        public UnityAction button3event;
        public UnityAction buttonCancel;

        public ButtonEvents(UnityAction button0event = null, UnityAction button1event = null, UnityAction button2event = null, UnityAction button3event = null)
        {
            this.button0event = button0event;
            this.button1event = button1event;
            this.button2event = button2event;
            this.button3event = button3event;
            this.buttonCancel = null;
        }
    }

    List<DialogController> _DialogList = new List<DialogController>();

    /// <summary>
    /// The message dialog opened in the same frame as the loading dialog (dia_3000 and the like):
    /// it shows the loading dialog's message and closes with it.
    /// </summary>
    DialogController _LoadingMessage;
    int _LastCreatedFrame = -1;

    int _DefaultSortOrder;

    void Awake()
    {
        DestroyIfHaveInstance();
    }

    public void CreateDialog(string dialogID, ButtonEvents events = default(ButtonEvents), string iconID = "", params string[] formatTexts)
    {
        var message = Text(dialogID);
        if (formatTexts != null && formatTexts.Length > 0)
        {
            message = string.Format(message, formatTexts);
        }
        Open(dialogID, message, iconID, events);
    }

    /// <summary>
    /// 拡大表示のダイアログ
    /// </summary>
    public void CreateDialogLoupe(ButtonEvents events, string iconID, string[] texts)
    {
        Open("Loupe", string.Join("\n", texts), iconID, events);
    }

    void Open(string dialogID, string message, string iconID, ButtonEvents events)
    {
        var obj = new GameObject("Dialog_" + dialogID);
        obj.AddComponent<RectTransform>();
        obj.transform.SetParent(GetDeepChildObject("Window").transform, false);
        foreach (var name in new[] { "Text", "Icon", "Button0", "Button1", "Button2", "Button3" })
        {
            var child = new GameObject(name);
            child.AddComponent<RectTransform>();
            child.transform.SetParent(obj.transform, false);
        }
        obj.transform.FindChild("Text").gameObject.AddComponent<Text>();
        obj.transform.FindChild("Icon").gameObject.AddComponent<Image>();

        int buttonCount = events.button3event != null ? 4 : events.button2event != null ? 3 : events.button1event != null ? 2 : 1;
        for (int i = 0; i < 4; i++)
        {
            var button = obj.transform.FindChild("Button" + i).gameObject;
            if (i < buttonCount)
            {
                button.AddComponent<Image>();
                button.AddComponent<Button>();
            }
            else
            {
                button.SetActive(false);
            }
        }

        var controller = obj.AddComponent<DialogController>();
        controller.Setup(dialogID, message, iconID, buttonCount, events);
        _DialogList.Add(controller);
        _LastCreatedFrame = Time.frameCount;
    }

    static string Text(string dialogID)
    {
        // getKey leaves the previous result in mResult for an unknown key, so it is cleared first.
        var table = localization.GetInstance();
        table.mResult = null;
        var text = table.getKey(dialogID);
        return string.IsNullOrEmpty(text) ? dialogID : TextReplace.ReplaceStr(text);
    }

    public void Remove(DialogController controller)
    {
        _DialogList.Remove(controller);
    }

    public DialogController GetLatestDialogController()
    {
        _DialogList.RemoveAll(d => d == null);
        return _DialogList.Count == 0 ? null : _DialogList[_DialogList.Count - 1];
    }

    /// <summary>
    /// isProgress: the progress bar is shown (SetProgress fills it).
    /// </summary>
    public void OpenLoadingDialog(bool isProgress = true)
    {
        SetProgress(0f);
        _LoadingMessage = _LastCreatedFrame == Time.frameCount ? GetLatestDialogController() : null;
        GetDeepChildObject("LoadingDialog").SetActive(true);
        GetDeepChildObject("LoadingDialog/Progress").SetActive(isProgress);
    }

    public void CloseLoadingDialog()
    {
        GetDeepChildObject("LoadingDialog").SetActive(false);
        if (_LoadingMessage != null)
        {
            _LoadingMessage.Close();
        }
        _LoadingMessage = null;
    }

    public void SetProgress(float rate)
    {
        GetDeepChildComponent<Slider>("LoadingDialog/Progress").value = rate;
    }

    /// <summary>
    /// ダイアログを指定の描画順で前に出す
    /// </summary>
    public void BeginOverrideSortOrder(int sortOrder)
    {
        var canvas = GetComponent<Canvas>();
        _DefaultSortOrder = canvas.sortingOrder;
        canvas.overrideSorting = true;
        canvas.sortingOrder = sortOrder;
    }

    public void EndOverrideSortOrder()
    {
        var canvas = GetComponent<Canvas>();
        canvas.sortingOrder = _DefaultSortOrder;
        canvas.overrideSorting = false;
    }

    public void SetActiveRaycaster(bool isActive)
    {
        GetComponent<GraphicRaycaster>().enabled = isActive;
    }
}
