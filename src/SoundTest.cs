/*
 * Editor test component that forwards the typed BGM ID, SE ID or voice names to the matching
 * SoundMan request; each Button attribute on a placeholder field names the method it triggers.
 */
using UnityEngine;

public class SoundTest : MonoBehaviour
{
    [Header("ＢＧＭのＩＤ")]
    public int BGMID;
    [Button("func0", "BGM再生")]
    public int _dummy0;

    [Header("ＳＥのＩＤ")]
    public int SEID;
    [Button("func1", "SE再生")]
    public int _dummy1;

    [Header("ボイスの名前を入力")]
    public string[] VoiceNames;
    [Button("func2", "Voice再生")]
    public int _dummy2;

    public void func0()
    {
        SoundMan.RequestBGM(
            id:BGMID
            );
    }

    public void func1()
    {
        SoundMan.RequestSE(
            id: SEID
            );
    }

    public void func2()
    {
        SoundMan.RequestVoice(
            voicelist: VoiceNames
            );
    }
}
