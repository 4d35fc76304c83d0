/*
 * Drives the Canvas/Dialog_1_3 window under a given GameObject. Init binds the OK button to the
 * caller's action, resets the window with Close, and fills title and body from localization keys
 * picked by Type. Open and Close only play animator states. Every instance looks up the same child
 * paths, so whichever Init ran last decides the shown text and the OK action.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Dialog_1_3
{
    public enum Type
    {
        Permission,
        Reclaim,
        Confirmation,
        Error,
    }

    Animator _animator;

    public void Init(GameObject obj, Action action, Type type)
    {
        // objから、パス定めて取得するよ
        var button = obj.GetDeepChildComponent<Button>("Canvas/Dialog_1_3/Window/ButtonSet_1/DialogButton1_OK");
        // Clearing old listeners keeps exactly one action on the button, since the same window is
        // re-initialised for several purposes.
        button.onClick.RemoveAllListeners();
        // デリゲートを追加
        button.onClick.AddListener(()=> 
        {
            // actionを実行
            action();
        });

        // The animator must be found before the Close call below, which leaves a freshly
        // initialised window closed until Open.
        _animator = obj.GetDeepChildComponent<Animator>("Canvas/Dialog_1_3/Window");

        // 1_3を非表示
        Close();

        // テキストの用意
        Text titleText = obj.GetDeepChildComponent<Text>("Canvas/Dialog_1_3/Window/Title/Text00");
        Text bodyText = obj.GetDeepChildComponent<Text>("Canvas/Dialog_1_3/Window/TextAreaSet_1/Text_1");

        // Body lines are joined with "\n": Permission, Confirmation and Error get three lines,
        // Reclaim gets two.
        switch (type)
        {
            case Type.Permission:
                titleText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_permission_text1");
                bodyText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_permission_text2") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_permission_text3") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_permission_text4");
                break;
            case Type.Reclaim:
                titleText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Reclaim_text1");
                bodyText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Reclaim_text2") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Reclaim_text3");
                break;
            case Type.Confirmation:
                titleText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Confirmation_text1");
                bodyText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Confirmation_text2") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Confirmation_text3") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Confirmation_text4");
                break;
            case Type.Error:
                titleText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Error_text1");
                bodyText.text = localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Error_text2") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Error_text3") + "\n";
                bodyText.text += localization.GetInstance().getKey("ctc_cs_OBBLoadSystem_Error_text4");
                break;
        }
    }

    public void Open()
    {
        // Plays from time 0 on layer 0, so reopening always restarts the show animation.
        _animator.Play("CheckDialog",0,0f);
    }

    public void Close()
    {
        _animator.Play("CheckDialogNorm", 0, 0f);
    }
}
