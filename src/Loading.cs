/*
 * The loading screen shown during scene changes: isActive shows or hides it, progress (0 to 1)
 * fills its Gauge image and writes the percentage into its Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loading : UIMonoBehaviour
{
    float _Progress;

    public bool isActive
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public float progress
    {
        get { return _Progress; }
        set
        {
            _Progress = Mathf.Clamp01(value);
            GetDeepChildComponent<Image>("Gauge").fillAmount = _Progress;
            GetDeepChildComponent<Text>("Text").text = Mathf.FloorToInt(_Progress * 100f) + "%";
        }
    }
}
