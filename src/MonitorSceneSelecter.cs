/*
 * Debug screen that ensures the Common object exists and offers Haruto and Aoi buttons. Each press
 * starts a coroutine that loads the in-game save data, runs the initializer and waits for Rate to
 * reach exactly 1.0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AB;

public class MonitorSceneSelecter : MonoBehaviour
{
    private int chara;
    private bool IsCorutineActive;

    private void Awake()
    {
        var Common = GameObject.FindGameObjectWithTag("Common");
        if (Common == null)
        {
            var original = AB.AssetBundleManager.LoadAsset("Prefabs/Common") as GameObject;
            var obj = (GameObject)Instantiate(original);
            obj.name = "Common";
        }
    }

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(50f, 50f, 240f, 580f));
        if (GUILayout.Button("ハルト編起動", GUILayout.Width(150), GUILayout.Height(40)))
        {
            chara = 0;
            LoadCharacterData();
        }
        if (GUILayout.Button("アオイ編起動", GUILayout.Width(150), GUILayout.Height(40)))
        {
            chara = 1;
            LoadCharacterData();
        }

        GUILayout.EndArea();
    }

    private void LoadCharacterData()
    {
        StartCoroutine(LoadSceneCorutine());
    }

    private IEnumerator LoadSceneCorutine()
    {
        // IsCorutineActive lets only one load run at a time: a press during loading ends the new
        // coroutine at once, and the flag is cleared after the wait finishes.
        if (IsCorutineActive) yield break;

        IsCorutineActive = true;

        SaveDataManager.I.LoadInGameData();
        SaveDataManager.I.InitRate = 1.0f;
        Singleton<InGameInitializer>.Ins.Initialize();

        while (Singleton<InGameInitializer>.Ins.Rate != 1.0f)
        {
            yield return null;
        }

        IsCorutineActive = false;
    }
}
