/*
 * Keeps the Android back button inside the game: it arrives as KeyCode.Escape for the screens that
 * handle it (title, corner buttons) instead of leaving the app.
 */
using UnityEngine;

public class OverrideHardwareButton : Singleton<OverrideHardwareButton>
{
    void Awake()
    {
        // 重複したものが出来た場合は削除
        if (this != Singleton<OverrideHardwareButton>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }
        Input.backButtonLeavesApp = false;
    }
}
