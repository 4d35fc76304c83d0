/*
 * Switches the active player character between the two MainSystem.Character values, then has the
 * MainSystem object run ExcelInit through IExcelLoader.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using System.Linq;

public static class ExcelLoader {
    #region Haruto・Aoi切り替え
    public static void SwitchToHaruto() {
        SwitchChara(MainSystem.Character.First);
    }

    public static void SwitchToAoi() {
        SwitchChara(MainSystem.Character.Second);
    }

    private static void SwitchChara(MainSystem.Character Charactor) {

        GameObject MainSystemObj = GameObject.Find("Common/MainSystem");

        if (MainSystemObj == null) {
            // 目的の存在がなさそう。
            return;
        }

        var data = SaveDataManager.I.GetSaveData<Save.SystemData>();
        // 同じキャラクターのデータが存在していたらデータリセットを掛けない
        if (data == null || data.CharacterNoNow != (int)Charactor) {
            SaveDataManager.RefleshAllSaveData(false, true, true);
            Singleton<MainSystem>.Ins.CharacterNoNow = (int)Charactor;
        }
        ExecuteEvents.Execute<IExcelLoader>(MainSystemObj, null, (t, e) => { t.ExcelInit(); });
    }

    #endregion

}
