/*
 * Debug screen with one button per character. Each button loads game data, waits until
 * InGameInitializer.Rate reaches exactly 1.0, marks every DreamMan stage Cleared, then loads the
 * Dream scene.
 */
using UnityEngine;
using System.Collections;

public class DreamTestMenu : MonoBehaviour
{
    private int _chara;
    private void OnGUI()
    {
        GUIPalm.Button("ハルト", 500f, 40f, 20f, () =>
        {
            _chara = 0;
            StartCoroutine(Corutine());
        });

        GUIPalm.Button("アオイ", 500f, 40f, 20f, () =>
        {
            _chara = 1;
            StartCoroutine(Corutine());
        });
    }

    private IEnumerator Corutine()
    {
        SaveDataManager.I.LoadInGameData();
        SaveDataManager.I.InitRate = 1.0f;
        Singleton<InGameInitializer>.Ins.Initialize();
        while (Singleton<InGameInitializer>.Ins.Rate != 1.0f)
        {
            yield return null;
        }

        // Stage states are changed only after the initializer's wait loop ends, and the scene
        // change follows once every table entry has been set.
        foreach (var data in Singleton<DreamMan>.Ins.TableDataList)
        {
            Singleton<DreamMan>.Ins.ChangeStageState(data.ID, DreamMan.StageState.Cleared);
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene("Dream");
    }
}
