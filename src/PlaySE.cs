/*
 * On each click of the Button on this object, plays SetSE once through the AudioSource found on
 * SoundObj's object, doing nothing when no clip is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaySE : MonoBehaviour
{
    public AudioClip SetSE;
    public Component SoundObj;
    float timer = 0.0f;
    // Use this for initialization
    void Start()
    {
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);

    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnClick()
    {
        if (SetSE == null)
            return;
        if ((null) != (SoundObj))
        {
            (SoundObj.GetComponent<AudioSource>()).PlayOneShot(SetSE);
            return;
        }
        else
        {
            // With no SoundObj, an AudioSource is added here and stored, so later clicks reuse it.
            SoundObj = gameObject.AddComponent<AudioSource>();
            (SoundObj.GetComponent<AudioSource>()).PlayOneShot(SetSE);
        }

    }

}
