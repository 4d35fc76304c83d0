/*
 * Drives one cell of the still-image grid. A cell is either blank and locked, or shows a still's
 * sprite with an optional New badge. Tapping a filled cell opens the still in StillController,
 * updates StillMan's new state for that ID and hides the badge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StillItem : UIMonoBehaviour
{
    private UIButton _Button;
    private GameObject _LockIconObj;
    private Image _StillImage;
    private Image _NewImage;

    private void Awake()
    {
        _Button = GetComponent<UIButton>();
        _LockIconObj = GetDeepChildObject("LockIcon");
        _StillImage = GetDeepChildComponent<Image>("ImageLine");
        _NewImage = GetDeepChildComponent<Image>("Image00");
    }

    /// <summary>
    /// Used for slots without a still: the button is disabled, the lock icon is shown, and the
    /// image and New badge are hidden.
    /// </summary>
    public void SetBlank()
    {
        _Button.SetInteractive(false);
        _LockIconObj.SetActive(true);
        _StillImage.enabled = false;
        _NewImage.gameObject.SetActive(false);
    }
    public void SetStill(string StillID, bool isNew)
    {
        // The ID is first mapped through TableDataListIdx to a position, and that position is then
        // read from TableDataList.
        var stillData = StillMan.Ins.TableDataList[StillMan.Ins.TableDataListIdx[StillID]];
        Sprite sprite = ResourceManager.GetSprite(stillData.Path);

        _StillImage.overrideSprite = sprite;
        _NewImage.gameObject.SetActive(isNew);

        Action buttonPush = () =>{
            // Taps are ignored while a still is already displayed.
            if (Singleton<StillController>.Ins.IsDispStill) return;

            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            Singleton<StillController>.Ins.OpenStill(stillData);
            StillMan.Ins.SetNew(stillData.ID);

            _NewImage.gameObject.SetActive(false);
        };

        _Button.SetupAction(buttonPush);
    }
}
