/*
 * Debug screen for visit scenes: Start reads two visit-ID lists from text assets, one per
 * character. OnGUI picks the character and one ID of its list; Change loads the in-game data,
 * sends the selected ID to VisitTableMan, then loads the scene at build index 5 behind a black fade.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NewVisitMenu : MonoBehaviour
{
    private List<string>[] VisitIDList;
    private int SelectIdx;
    private int SelectCharaNo;
    private Vector2 ScrollViewVector = Vector2.zero;
    private bool isChange;

    public void Awake()
    {
        var Common = GameObject.FindGameObjectWithTag("Common");
        if (Common == null)
        {
            var original = AB.AssetBundleManager.LoadAsset("Prefabs/Common") as GameObject;
            var obj = (GameObject)Instantiate(original);
            obj.name = "Common";
        }

        Application.targetFrameRate = 60;
    }

    void Start()
    {
        // Slot i is read from the asset whose name ends in i + 1, so slot 0 comes from
        // VisitList_menkai1 and slot 1 from VisitList_menkai2; every line, including an empty one,
        // becomes one entry.
        VisitIDList = new List<string>[2];

        for (int i = 0; i < 2; ++i)
        {
            VisitIDList[i] = new List<string>();
            var npcNo = i + 1;
            var stream = TextAssetUtility.OpenStream("Data/99Test/VisitList_menkai" + npcNo);
            using (StreamReader sr = new StreamReader(stream))
            {

                // 一行ずつ読み込んでいき、最後の行まで読み込んだら読み込みを終了する
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    VisitIDList[i].Add(line);
                }
            }
        }
    }

    void OnGUI()
    {
        // キャラを選び、面会IDを選んで開始する
        GUILayout.BeginArea(new Rect(0f, 0f, Screen.width * 0.9f, Screen.height * 0.9f));
        GUILayout.Space(25f);
        if (GUILayout.Button("ハルト", GUILayout.Width(150), GUILayout.MinHeight(30)))
        {
            SelectCharaNo = 0;
            SelectIdx = 0;
        }
        if (GUILayout.Button("アオイ", GUILayout.Width(150), GUILayout.MinHeight(30)))
        {
            SelectCharaNo = 1;
            SelectIdx = 0;
        }

        GUILayout.Label("再生する面会ID");
        ScrollViewVector = GUILayout.BeginScrollView(ScrollViewVector, GUILayout.Width(220), GUILayout.Height(300));
        SelectIdx = GUILayout.SelectionGrid(SelectIdx, VisitIDList[SelectCharaNo].ToArray(), 1,
            GUILayout.Width(180), GUILayout.Height(40 * VisitIDList[SelectCharaNo].Count));
        GUILayout.EndScrollView();

        // 開始は一度だけ
        if (GUILayout.Button("面会開始", GUILayout.Width(200), GUILayout.Height(40)) && !isChange)
        {
            isChange = true;
            StartCoroutine(Change());
        }
        GUILayout.EndArea();
    }

    IEnumerator Change()
    {
        // The visit writes its flags and accumulations and ends on the main menu, so the in-game
        // data is loaded first, as the other debug menus do.
        SaveDataManager.I.LoadInGameData();
        SaveDataManager.I.InitRate = 1.0f;
        Singleton<InGameInitializer>.Ins.Initialize();
        while (Singleton<InGameInitializer>.Ins.Rate != 1.0f)
        {
            yield return null;
        }

        Singleton<VisitTableMan>.Ins.SetVisitDebug(VisitIDList[SelectCharaNo][SelectIdx]);

        // The one-frame wait sits between setting the debug ID and recording the scene history and
        // starting the load.
        yield return null; //- IDの読込が必要なので、一行通過し、データ読込を待ちます！

        Singleton<MainSystem>.Ins.AddSceneHistory("NewVisitMenu");

        var async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(5);
        // With activation held, Unity's async load stops at 0.9 progress; the scene is activated
        // only after the fade to black has finished.
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
        {
            yield return null;
        }
        FadeManager.setBlackOut(0.5f,true);
        while (FadeManager.IsFade)
        {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
}
