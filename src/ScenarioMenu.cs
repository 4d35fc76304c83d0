/*
 * Collects keys from ScenarioMan table 0 (Haruto) whose scenario number is above 1 and whose
 * chapter is 01.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenarioMenu : MonoBehaviour
{
    private List<string> ScenarioIDList;
    private int SelectIdx;
    private Vector2 ScrollViewVector = Vector2.zero;

    void Start()
    {
        ScenarioIDList = new List<string>();
        // ハルトのテーブル分ループ
        foreach (var idcs in Singleton<ScenarioMan>.Ins.TableDataListIdx[0])
        {
            // The last four characters hold a two-digit scenario number and a two-digit chapter
            // number: a key ending "0301" is kept, "0101" is skipped by its scenario number and
            // "0302" by its chapter.
            var scenarioNo = idcs.Key.Substring(idcs.Key.Length - 4, 2);
            if (Utility.ParseInt(scenarioNo) <= 1)
            {
                continue;
            }
            var chapterNo = idcs.Key.Substring(idcs.Key.Length - 2, 2);
            if (chapterNo == "01")
            {
                ScenarioIDList.Add(idcs.Key);
            }
        }
    }
}
