/*
 * Debug screen that picks a character, loads that character's game data and resources, then lists
 * event IDs grouped by sheet for selection. A three-state machine drives it. CharaSelect starts
 * the loads and polls IsLoadEnd, switching to EventSelect when loading is done. EventSelect's init
 * builds the parallel lists AdvIDList and AdvSheetList with SetData, and its GUI reads them
 * through SelectSheet and SelectIdx. InGame's exit unloads a scene and fades in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdventureMenu : MonoBehaviour
{
    [System.Serializable]
    private class StateMachine : global::StateMachine<State> { }
    enum State
    {
        CharaSelect,      ///< キャラ選択.
        EventSelect,      ///< イベント選択.
        InGame,           ///< ゲーム中.
    }

    /// <summary>
    /// AdvIDList[i] holds the IDs for the sheet named AdvSheetList[i]; SetData fills the two lists
    /// in step, so they must stay the same length.
    /// </summary>
    private List<List<string>> AdvIDList;
    private List<string> AdvSheetList;

    private int CurrentChara;
    private GUISkin Skin;
    private int SelectSheet;
    private int SelectIdx;
    private Vector2 ScrollViewVector = Vector2.zero;
    private Vector2 ScrollSheetVector = Vector2.zero;
    private StateMachine _StateMachine = new StateMachine();

    public void Awake()
    {
        // Creates the Common object from the asset bundle only when no object tagged Common
        // exists, so a single instance is present whether or not an earlier scene made it.
        var Common = GameObject.FindGameObjectWithTag("Common");
        if (Common == null)
        {
            var original = AB.AssetBundleManager.LoadAsset("Prefabs/Common") as GameObject;
            var obj = (GameObject)Instantiate(original);
            obj.name = "Common";
        }
        
        SetupStateMachine();
    }

    private void OnGUI()
    {
        _StateMachine.UpdateState();
    }

    private void LoadCharacterData(int chara)
    {
        SaveDataManager.I.LoadInGameData();
        // InitRate is set to 1.0 before Initialize; IsLoadEnd later waits for
        // InGameInitializer.Rate to reach exactly 1.0.
        SaveDataManager.I.InitRate = 1.0f;
        Singleton<InGameInitializer>.Ins.Initialize();
        CurrentChara = chara;
    }

    private void LoadResources()
    {
        ResourceManager.StartLoad();
        UINpcResourceManager.StartLoad();
        // Must run after LoadCharacterData, since CurrentChara picks which character's resources
        // load.
        CharaResourceManager.StartLoad((UIDef.Chara)CurrentChara);
    }

    private bool IsLoadEnd()
    {
        // These are exact comparisons: loading counts as finished only when the rate is exactly
        // 1.0 and both resource managers report that they have finished.
        if (Singleton<InGameInitializer>.Ins.Rate != 1.0f)
            return false;
        if (ResourceManager.IsEndLoad == false)
            return false;
        if (UINpcResourceManager.IsEndLoad == false)
            return false;

        return true;
    }

    private void SetData()
    {
        AdvIDList = new List<List<string>>();
        AdvSheetList = new List<string>();
        // idx is the next free slot in both lists and is carried through all four sections, so IDs
        // land in the list whose name was just added. Slots 0 to 18 come from the AdventureMan
        // sheet tables named by SheetNameArea, and slot 19 is subEvent. One slot per ScenarioMan
        // data list follows, and the visit list comes last; with two scenario lists that gives 23
        // slots, with the visit list at 22.
        int idx = 0;
        // アドベンチャー登録
        for (; idx < 19; ++idx)
        {
            AdvIDList.Add(new List<string>());
            foreach (var data in Singleton<AdventureMan>.Ins.TableDataList[idx])
            {
                AdvIDList[idx].Add(data.EventID);
            }

            var list = (AdventureMan.SheetNameArea)idx;
            AdvSheetList.Add(list.ToString());
        }
        AdvIDList.Add(new List<string>());
        foreach (var data in Singleton<AdventureMan>.Ins.TableSubDataList)
        {
            AdvIDList[idx].Add(data.EventID);
        }
        AdvSheetList.Add("subEvent");
        ++idx;
        //- ここまで

        // シナリオ登録
        foreach (var scenario in Singleton<ScenarioMan>.Ins.DataList)
        {
            AdvIDList.Add(new List<string>());
            foreach (var data in scenario)
            {
                AdvIDList[idx].Add(data.EventID);
            }
            AdvSheetList.Add("scenarioEvent");
            ++idx;
        }
        //- ここまで

        // 訪問イベント登録
        AdvIDList.Add(new List<string>());
        foreach (var data in Singleton<VisitTableMan>.Ins.TableDataList)
        {
            // A visit row adds its before and after IDs only when HasValue is true, so each row
            // contributes zero, one or two IDs.
            if (data.BeforeID.HasValue())
            {
                AdvIDList[idx].Add(data.BeforeID);
            }
            if (data.AfterID.HasValue())
            {
                AdvIDList[idx].Add(data.AfterID);
            }
        }
        AdvSheetList.Add("VisitationEvent");
        ++idx;
        // ここまで
    }
    private Rect GetRect()
    {
        return new Rect(0f, 0f, Screen.width * 0.9f, Screen.height * 0.9f);
    }

    private void SetupStateMachine()
    {
        SetupStateCharaSelect();
        SetupStateEventSelect();
        SetupStateInGame();

        _StateMachine.SetState(State.CharaSelect, true, true);
    }

    private void SetupStateCharaSelect()
    {
        var state = State.CharaSelect;

        // Captured by both lambdas and reset by init, so entering the state again shows the
        // buttons instead of the loading label.
        bool isSelected = false;

        System.Action init = () =>
        {
            isSelected = false;
        };

        System.Action update = () =>
        {
            // UIの設定
            GUILayout.BeginArea(GetRect());
            // After a button press, each update polls IsLoadEnd and keeps showing the loading
            // label until it returns true.
            if (isSelected)
            {
                GUILayout.Space(25f);
                GUILayout.Label("ロード中");
                GUILayout.EndArea();
                if (IsLoadEnd())
                {
                    _StateMachine.SetState(State.EventSelect, true, true);
                }
                return;
            }

            GUILayout.Space(25f);
            GUILayout.Label("キャラクターを選択");
            GUILayout.Space(5f);

            if (GUILayout.Button("ハルト", GUILayout.Width(150), GUILayout.MinHeight(30)))
            {
                // Haruto is character 0 and Aoi is 1; LoadCharacterData sets CurrentChara before
                // LoadResources reads it.
                LoadCharacterData(0);
                LoadResources();
                isSelected = true;
            }

            if (GUILayout.Button("アオイ", GUILayout.Width(150), GUILayout.MinHeight(30)))
            {
                LoadCharacterData(1);
                LoadResources();
                isSelected = true;
            }

            GUILayout.EndArea();
        };

        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, init, update, exit);
    }

    private void SetupStateEventSelect()
    {
        var state = State.EventSelect;

        System.Action init = () =>
        {
            // The lists are rebuilt on every entry to this state, which happens only after
            // loading, from the AdventureMan, ScenarioMan and VisitTableMan tables.
            SetData();
        };

        System.Action update = () =>
        {
            var isEvent = false;
            var isReturn = false;
            GUILayout.BeginArea(GetRect());
            GUILayout.Space(25f);
            GUILayout.Label(StringExtensions.Formats("現在選択中のキャラ：{0}", (CurrentChara == 0) ? "ハルト" : "アオイ"));
            GUILayout.Space(5f);
            GUILayout.Label("再生するイベントID");
            ScrollViewVector = GUILayout.BeginScrollView(ScrollViewVector, GUILayout.Width(220), GUILayout.Height(300));

            // Each ID row is 40 pixels high, so the grid's height grows with the sheet's ID count
            // inside the 300-pixel scroll view.
            SelectIdx = GUILayout.SelectionGrid(SelectIdx, AdvIDList[SelectSheet].ToArray(), 1,
                GUILayout.Width(180), GUILayout.Height(40 * AdvIDList[SelectSheet].Count));

            GUILayout.EndScrollView();

            GUILayout.Space(10f);
            GUILayout.Label("シート選択", GUILayout.Width(200), GUILayout.Height(40));

            ScrollSheetVector = GUILayout.BeginScrollView(ScrollSheetVector, GUILayout.Width(220), GUILayout.Height(100));

            var idx = GUILayout.SelectionGrid(SelectSheet, AdvSheetList.ToArray(), 1,
                GUILayout.Width(180), GUILayout.Height(30 * AdvSheetList.Count));

            // Switching sheet resets SelectIdx to 0 before the Box below reads
            // AdvIDList[SelectSheet][SelectIdx], so the old index is not applied to a shorter
            // list.
            if (idx != SelectSheet)
            {
                SelectIdx = 0;
                SelectSheet = idx;
            }

            GUILayout.EndScrollView();

            GUILayout.Space(20f);

            GUILayout.Box(SelectIdx < AdvIDList[SelectSheet].Count ? AdvIDList[SelectSheet][SelectIdx] : string.Empty, GUILayout.Width(200));
            if (GUILayout.Button("イベント再生", GUILayout.Width(200), GUILayout.Height(40)))
            {
                isEvent = true;
            }
            if (GUILayout.Button("キャラ選択に戻る", GUILayout.Width(200), GUILayout.Height(40)))
            {
                isReturn = true;
            }
            GUILayout.EndArea();

            if (isEvent)
            {
                SceneManager.LoadScene(4, LoadSceneMode.Additive);
                _StateMachine.SetState(State.InGame, true, true);
            }
            else if (isReturn)
            {
                _StateMachine.SetState(State.CharaSelect, true, true);
            }
        };

        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, init, update, exit);
    }

    private void SetupStateInGame()
    {
        var state = State.InGame;

        System.Action init = () =>
        {
        };

        System.Action update = () =>
        {
            var isReturnEvent = false;
            // UIの設定
            GUILayout.BeginArea(GetRect());
            if (GUILayout.Button("イベント終了", GUILayout.Width(200), GUILayout.Height(40)))
            {
                isReturnEvent = true;
            }

            GUILayout.EndArea();

            if (isReturnEvent)
            {
                _StateMachine.SetState(State.EventSelect, true, true);
            }
        };

        System.Action exit = () =>
        {
            // Leaving the in-game state unloads the scene at build index 4 and calls the black
            // fade-in with 0.0f.
            SceneManager.UnloadScene(4);
            FadeManager.setBlackIn(0.0f, true);
        };

        _StateMachine.Add(state, init, update, exit);
    }
}
