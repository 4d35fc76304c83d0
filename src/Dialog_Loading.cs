/*
 * Shows or hides Canvas/Dialog_Loading/Window with the same animator states as Dialog_1_3; Init
 * also closes it.
 */
using UnityEngine;

public class Dialog_Loading
{
    Animator _animator;

    public void Init(GameObject obj)
    {
        _animator = obj.GetDeepChildComponent<Animator>("Canvas/Dialog_Loading/Window");

        Close();
    }

    public void Open()
    {
        _animator.Play("CheckDialog",0,0f);
    }

    public void Close()
    {
        _animator.Play("CheckDialogNorm",0,0f);
    }
}
