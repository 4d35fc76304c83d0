/*
 * Expands dialogue placeholders into the player's names, the chosen nicknames for two characters,
 * an earring word and Unity rich-text colour tags. It also keeps those name choices in the
 * PlayerTag save data. The static Replace helpers go through the singleton instance, whose fields
 * hold the current names, and TxtReplace reads those fields on every call. LoadNameForSaveData
 * runs on initialize and fills the fields from the save, while the Set methods write each choice
 * to the save and to the fields together. Nicknames are stored as command strings such as "PL_H_4"
 * or "harutoN_2" and are turned into localized text only when they are applied.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// テキストを置き換えるスクリプト.
/// </summary>
public class TextReplace : InitSingleton<TextReplace>
{
    /// <summary>
    /// Flag keys that GetEar looks up in PlayerMan.PlayerFlags; both must be present before the
    /// earring wording changes.
    /// </summary>
    private const string EarRingFlag = "fwo2_0100";
    private const string PierceFlag = "fwo2_0101";
    private const string DefaultNameH = "ハルトさん";
    private const string DefaultNameA = "アオイさん";

    /// <summary>プレイヤーの名前（名字）</summary>
    public string Reg_PL_M = string.Empty;

    /// <summary>プレイヤーの名前（名前）</summary>
    public string Reg_PL_N = string.Empty;

    /// <summary>プレイヤーの名前（呼び名）</summary>
    public string Reg_PL_H = string.Empty;

    /// <summary>キャラクター1の名前（呼び名）</summary>
    public string Reg_Chara1 = "晴人先生";

    /// <summary>キャラクター2の名前（呼び名）</summary>
    public string Reg_Chara2 = "葵先生";

    private static Dictionary<string, int> Table;
    private static Dictionary<string, int> ScenarioTable;
    private static Dictionary<string, int> ConfessionTable;

    /// <summary>
    /// テキストを置き換える.
    /// </summary>
    /// <param name="str">文字列.</param>
    /// <returns>置き換え後の文字列.</returns>
    public static StringBuilder Replace(string str)
    {
        // Returns the builder itself, so a caller can keep editing it before converting;
        // ReplaceStr is the string form.
        return Singleton<TextReplace>.Ins.TxtReplace(str);
    }

    /// <summary>
    /// テキストを置き換えて、String型で返す.
    /// </summary>
    /// <param name="str">文字列.</param>
    /// <returns>置き換え後の文字列.</returns>
    public static string ReplaceStr(string str)
    {
        return Replace(str).ToString();
    }

    /// <summary>
    /// 余計な改行タグを削除する.
    /// </summary>
    /// <param name="str">文字列.</param>
    /// <returns>String型で返す.</returns>
    public static string DelecteNewLine(string str)
    {
        // Unlike Replace, which turns the literal two-character "/n" token into a real line break,
        // this strips the token out entirely.
        return Singleton<TextReplace>.Ins.DelNewLine(str).ToString();
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Names are loaded from the save when the singleton's initialize trigger fires, not in Start.
    /// </summary>
    public override void OnTriggerInitialize()
    {
        LoadNameForSaveData();
    }

    /// <summary>
    /// セーブデータから情報を読み込んでくる
    /// </summary>
    public void LoadNameForSaveData()
    {
        var data = SaveDataManager.I.GetSaveData<Save.PlayerTag>();
        // An empty saved name leaves the current field as it is, so a fresh save keeps both fields
        // empty.
        if (!string.IsNullOrEmpty(data.LastName))
        {
            Reg_PL_M = data.LastName;
        }

        if (!string.IsNullOrEmpty(data.FirstName))
        {
            Reg_PL_N = data.FirstName;
        }

        // The nickname is built last because SetPlayerNameH reads Reg_PL_M and Reg_PL_N, which
        // must already hold the saved names.
        SetPlayerNameH(data.PlayerCommandString);
        SetHisNameForSaveData(data.HisCommandString);
    }

    /// <summary>
    /// ハルトの呼び方を変えて保存する
    /// </summary>
    /// <param name="commandString"></param>
    public void SetHarutoName(string commandString)
    {
        // During a gallery visit the call does nothing, leaving both the field and the save
        // unchanged.
        if (UIMan.IsGalleryVisit) return;
        if (!commandString.HasValue()) return;
        // An unlisted string falls to the first nickname option inside GetHisNameTagH; the raw
        // command string, not the resolved text, is what gets saved.
        var hisNameH = GetHisNameTagH(commandString);
        Reg_Chara1 = hisNameH;
        var saveData = SaveDataManager.I.GetSaveData<Save.PlayerTag>();
        saveData.HisCommandString = commandString;
        SaveDataManager.I.SetSaveData(saveData);
    }

    /// <summary>
    /// アオイ先生の呼び方を変えて保存する
    /// </summary>
    /// <param name="commandString"></param>
    public void SetAoiName(string commandString)
    {
        if (UIMan.IsGalleryVisit) return;
        if (!commandString.HasValue()) return;
        // Like SetHarutoName, this writes into the single HisCommandString slot, so the save holds
        // one nickname command string at a time, and its prefix decides which character it applies
        // to on load.
        var hisNameA = GetHisNameTagA(commandString);
        Reg_Chara2 = hisNameA;
        var saveData = SaveDataManager.I.GetSaveData<Save.PlayerTag>();
        saveData.HisCommandString = commandString;
        SaveDataManager.I.SetSaveData(saveData);
    }

    /// <summary>
    /// プレイヤーの名字と名前を初期化してセーブ
    /// </summary>
    public void SetPlayerNameFirst(string strM, string strN)
    {
        Reg_PL_M = strM;
        Reg_PL_N = strN;
        var saveData = SaveDataManager.I.GetSaveData<Save.PlayerTag>();
        saveData.LastName = Reg_PL_M;
        saveData.FirstName = Reg_PL_N;
        SaveDataManager.I.SetSaveData(saveData);
        // The nickname is recomputed from the stored command string so Reg_PL_H picks up the new
        // names; for example, with command "PL_H_1" and strN "X", Reg_PL_H becomes "X".
        var commandString = saveData.PlayerCommandString;
        SetPlayerNameH(commandString);
    }

    /// <summary>
    /// プレイヤーの名前を初期化してセーブ
    /// </summary>
    public void SetAndSavePlayerNameH(string commandstring = "")
    {
        if (UIMan.IsGalleryVisit) return;
        //セーブデータを代入して保存し、代入して初期化する
        var savedata = SaveDataManager.I.GetSaveData<Save.PlayerTag>();
        // The command string is saved first and then applied; the empty default resolves through
        // the default branch of SetPlayerNameH to the surname plus the "_san" suffix.
        savedata.PlayerCommandString = commandstring;
        SaveDataManager.I.SetSaveData(savedata);
        SetPlayerNameH(commandstring);
    }

    /// <summary>
    /// プレイヤーの名前を初期化（コマンドストリング使用）
    /// </summary>
    /// <param name="commandstring">呼び方のコマンド文字列</param>
    public void SetPlayerNameH(string commandstring = "")
    {
        // PL_H_n and PL_A_n pick the same option, since <PL_H> and <PL_A> both expand to Reg_PL_H.
        // Any other string, including empty or null, takes the default branch shared with option
        // 2. Example: with given name "X", "PL_A_4" gives "X" followed by the "_san" key text, and
        // "PL_H_3" gives the "_jam" key text followed by "X".
        switch (commandstring)
        {
            // 名前
            case "PL_H_1":
            case "PL_A_1":
                Reg_PL_H = Reg_PL_N;
                break;
            // 苗字
            default:
            case "PL_H_2":
            case "PL_A_2":
                Reg_PL_H = Reg_PL_M + localization.GetInstance().getKey("ctc_cs_TextReplace_san");
                break;
            // ジャム
            case "PL_H_3":
            case "PL_A_3":
                Reg_PL_H = localization.GetInstance().getKey("ctc_cs_TextReplace_jam") + Reg_PL_N;
                break;
            // さん付け
            case "PL_H_4":
            case "PL_A_4":
                Reg_PL_H = Reg_PL_N + localization.GetInstance().getKey("ctc_cs_TextReplace_san");
                break;
        }
    }

    /// <summary>
    /// テキストのタグを置き換える.
    /// </summary>
    /// <param name="str">文字列.</param>
    /// <returns>変換後の文字列.</returns>
    public StringBuilder TxtReplace(string str)
    {
        // Order matters: "/n" becomes a newline first, then names are inserted, then colour tags
        // are expanded.
        var strString = new StringBuilder(str);
        strString.Replace("/n", "\n");
        strString.Replace("<PL_M>", Reg_PL_M);
        strString.Replace("<PL_N>", Reg_PL_N);
        strString.Replace("<PL_H>", Reg_PL_H);
        // <PL_A> is an alias of <PL_H>; both yield the chosen nickname.
        strString.Replace("<PL_A>", Reg_PL_H);
        strString.Replace("<haruto>", Reg_Chara1);
        strString.Replace("<aoi>", Reg_Chara2);
        // <ear> is expanded only while character 1 is current; for any other character the tag
        // stays in the text unchanged.
        if (Singleton<MainSystem>.Ins.CharacterNoNow == 1)
        {
            strString.Replace("<ear>", GetEar());
        }

        // Colours are read on every call, so a change in ColorMan shows in the next replaced text.
        var colorDialog = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_00);
        var colorKeyword = ColorMan.GetStringHEX(ColorDefine.Define.UI_Text_00);
        var colorBoy = ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_00);
        var colorPlayer = ColorMan.GetStringHEX(ColorDefine.Define.UI_Window_01);
        var colorCon = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_01);
        var colorTopic = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_02);
        var colorItem = ColorMan.GetStringHEX(ColorDefine.Define.UI_Dialog_03);

        // Each opening tag becomes a <color="#hex"> tag and each closing tag becomes </color>; for
        // example, if GetStringHEX returns "AABBCC", "<red>x</red>" becomes
        // <color="#AABBCC">x</color>. The tag name does not decide the colour: <red> takes
        // UI_Dialog_00.
        strString.Replace("<red>", "<color=\"#" + colorDialog + "\">");
        strString.Replace("</red>", "</color>");

        strString.Replace("<key>", "<color=\"#" + colorKeyword + "\">");
        strString.Replace("</key>", "</color>");

        strString.Replace("<c_boy>", "<color=\"#" + colorBoy + "\">");
        strString.Replace("</c_boy>", "</color>");

        strString.Replace("<c_pl>", "<color=\"#" + colorPlayer + "\">");
        strString.Replace("</c_pl>", "</color>");

        strString.Replace("<d_con>", "<color=\"#" + colorCon + "\">");
        strString.Replace("</d_con>", "</color>");

        strString.Replace("<d_topic>", "<color=\"#" + colorTopic + "\">");
        strString.Replace("</d_topic>", "</color>");

        strString.Replace("<d_item>", "<color=\"#" + colorItem + "\">");
        strString.Replace("</d_item>", "</color>");

        return strString;
    }

    /// <summary>
    /// 余計な改行タグを削除する。
    /// </summary>
    /// <param name="str">文字列.</param>
    /// <returns>String型で返す.</returns>
    public StringBuilder DelNewLine(string str)
    {
        var strString = new StringBuilder(str);
        strString.Replace("/n", string.Empty);
        return strString;
    }

    //- 置き換え文字で使われているかどうか判定する
    public static bool IsPlayerTag(string RawName)
    {
        // Only an exact whole-string match counts; a name that merely contains a tag returns
        // false, and <haruto> and <aoi> are not player tags.
        if (RawName == "<PL_M>") return true;
        if (RawName == "<PL_N>") return true;
        if (RawName == "<PL_H>") return true;
        if (RawName == "<PL_A>") return true;
        return false;
    }

    /// <summary>
    /// 名前を強制的に初期化
    /// </summary>
    public void NameDefine()
    {
        // Overwrites both saved names with fixed values, then reloads through the singleton so
        // every field is rebuilt from the save, including the nickname derived from the saved
        // command string.
        var saveData = SaveDataManager.I.GetSaveData<Save.PlayerTag>();
        saveData.LastName = "内平野";
        saveData.FirstName = "カプ子";
        SaveDataManager.I.SetSaveData(saveData);
        Singleton<TextReplace>.Ins.LoadNameForSaveData();
    }

    /// <summary>
    /// セーブデータの呼び方データを反映する
    /// </summary>
    /// <param name="commandString">呼び方のコマンド文字列</param>
    void SetHisNameForSaveData(string commandString)
    {
        // Both nicknames start at their first option, and only the one whose prefix matches the
        // saved string is changed; for example, "aoiN_3" sets Reg_Chara2 to the third aoi text and
        // leaves Reg_Chara1 at the first haruto text.
        var hisNameH = localization.GetInstance().getKey("ctc_cs_textReplace_haruto1");
        var hisNameA = localization.GetInstance().getKey("ctc_cs_textReplace_aoi1");
        // ハルト用
        if (commandString.StartsWith("haruto"))
        {
            hisNameH = GetHisNameTagH(commandString);
        }

        // アオイ先生用
        if (commandString.StartsWith("aoi"))
        {
            hisNameA = GetHisNameTagA(commandString);
        }

        Reg_Chara1 = hisNameH;
        Reg_Chara2 = hisNameA;
    }

    private string GetEar()
    {
        //早期リターン処理として、ピアス穴を開けているかどうか判定する

        if (Singleton<PlayerMan>.Ins == null) return "ear";
        // Without PlayerMan or either flag, the literal "ear" is returned; once both flags exist,
        // the boolean stored under PierceFlag chooses between the pierce text and the earring
        // text.
        if (!Singleton<PlayerMan>.Ins.PlayerFlags.ContainsKey(EarRingFlag)) return "ear";
        if (!Singleton<PlayerMan>.Ins.PlayerFlags.ContainsKey(PierceFlag)) return "ear";
        var key1 = localization.GetInstance().getKey("ctc_cs_textReplace_EarRingFlag");
        return (Singleton<PlayerMan>.Ins.PlayerFlags[PierceFlag])
            ? (localization.GetInstance().getKey("ctc_cs_textReplace_PierceFlag"))
            : key1;
    }

    /// <summary>
    /// コマンド文字列からハルトの呼び方を返す。
    /// </summary>
    /// <param name="commandString">呼び方のコマンド文字列.</param>
    /// <returns>呼び方の文字列.</returns>
    private string GetHisNameTagH(string commandString)
    {
        switch (commandString)
        {
            // Default shares the first case, so an unlisted string such as "harutoN_9" yields the
            // first option.
            default:
            case "harutoN_1":
                return localization.GetInstance().getKey("ctc_cs_textReplace_haruto1");
            case "harutoN_2":
                return localization.GetInstance().getKey("ctc_cs_textReplace_haruto2");
            case "harutoN_3":
                return localization.GetInstance().getKey("ctc_cs_textReplace_haruto3");
            case "harutoN_4":
                return localization.GetInstance().getKey("ctc_cs_textReplace_haruto4");
            case "harutoN_5":
                return localization.GetInstance().getKey("ctc_cs_textReplace_haruto5");
            case "harutoN_6":
                return localization.GetInstance().getKey("ctc_cs_textReplace_haruto6");
        }
    }

    /// <summary>
    /// コマンド文字列からアオイ先生の呼び方を返す。
    /// </summary>
    /// <param name="commandString">呼び方のコマンド文字列.</param>
    /// <returns>呼び方の文字列.</returns>
    private string GetHisNameTagA(string commandString)
    {
        switch (commandString)
        {
            // As for Haruto, anything outside aoiN_1 to aoiN_5 falls back to the first option.
            default:
            case "aoiN_1":
                return localization.GetInstance().getKey("ctc_cs_textReplace_aoi1");
            case "aoiN_2":
                return localization.GetInstance().getKey("ctc_cs_textReplace_aoi2");
            case "aoiN_3":
                return localization.GetInstance().getKey("ctc_cs_textReplace_aoi3");
            case "aoiN_4":
                return localization.GetInstance().getKey("ctc_cs_textReplace_aoi4");
            case "aoiN_5":
                return localization.GetInstance().getKey("ctc_cs_textReplace_aoi5");
        }
    }
}
