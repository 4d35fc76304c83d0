/*
 * The rest of SaveDataManager: building the in-game save records of a new game. RefleshAllSaveData
 * starts InitializeLoadCoroutine for the current character; InGameInitializer waits for InitRate to
 * reach 1 before the managers read those records.
 */
using System.Collections;
using System.Collections.Generic;
using SaveUtil;

public partial class SaveDataManager
{
    /// <summary>
    /// 現在のキャラクターのインゲームデータを新規データで作り直す
    /// Every record starts from its defaults, and none is read from its file. With isFileSave each
    /// record is written to its file, one a frame; InitRate goes from 0 to 1 as the records are
    /// done, so it reaches 1 only after the last of them.
    /// </summary>
    IEnumerator InitializeLoadCoroutine(bool isFileSave)
    {
        InitRate = 0.0f;

        InGameSaveDictionary dict = GetCharacterDictionary();
        Init(dict);
        foreach (KeyValuePair<System.Type, SaveSet> set in dict.Dict)
        {
            _TypeIsSystemDictionary.AddOrUpdate(set.Key, false);
        }

        int count = 0;
        foreach (KeyValuePair<System.Type, SaveSet> set in dict.Dict)
        {
            set.Value.SaveData.IsUpdate = true;
            if (isFileSave)
            {
                set.Value.Save();
            }

            count++;
            InitRate = count / (float)dict.Dict.Count;
            yield return null;
        }
    }
}
