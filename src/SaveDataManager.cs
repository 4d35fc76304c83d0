#define DEFINE_RELEASE

using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SaveUtil;
using Save;
using Preference;
using System;
using System.IO;

public partial class SaveDataManager : Singleton<SaveDataManager>
{
    //--変数--
    // ブリッジとの共有変数
    public const string DEFAULT_SYSTEM_NAME = "System";
    //--

    // 各プラットフォームのストレージ上の保存ディレクトリで、同じディレクトリにインクリメントしながら一時的に移動する。
    private const string _BACKUP_WORKING_DIRECTORY_PREFIX = "_WK";

    List<Action> _FlushList = new List<Action>();

    Dictionary<System.Type, bool> _TypeIsSystemDictionary = new Dictionary<Type, bool>();

    SystemSaveDictionary _SystemSave;

    InGameSaveDictionary _InGameSave;

    bool _IsUpdate;
    bool _IsNowSaving;

    float _InitRate; // 初期化進捗度(真)
    public float InitRate
    {
        get
        {
            _InitRate = Mathf.Clamp01(_InitRate); // 最大でも終了する値で返す
            return _InitRate;
        }
        set
        {
            _InitRate = value;
        }
    }

    public bool __IsCheckProcess
    {
        get
        {
#if DEFINE_RELEASE
            return false;
#else
            return true;
#endif
        }
    }

    CheckProcessTime _Proc = new CheckProcessTime();

    #region プロパティ
    public static SaveDataManager I
    {
        get
        {
            if (Singleton<SaveDataManager>.Ins == null)
            {
                return null;
            }

            return Singleton<SaveDataManager>.Ins;
        }
    }
    #endregion

    void Awake()
    {
        // ※一つしか存在しない
        if (this != Singleton<SaveDataManager>.Ins)
        {
            Destroy(this);
            return;
        }

        SystemSaveDictionary dict = new SystemSaveDictionary(DEFAULT_SYSTEM_NAME);
        Init(dict);


        foreach (KeyValuePair<System.Type, SaveSet> set in dict.Dict)
        {
            _TypeIsSystemDictionary.
                AddOrUpdate(set.Key, true);
        }
        Load();
    }

    void Load()
    {
        // 処理時間計測 開始-------------------
        if (__IsCheckProcess)
        {
            _Proc.Begin();
        }

        if (_SystemSave != null)
        {
            foreach (KeyValuePair<System.Type, SaveSet> set in _SystemSave.Dict)
            {
                set.Value.Load();
            }
        }
        if (_InGameSave != null)
        {
            foreach (KeyValuePair<System.Type, SaveSet> set in _InGameSave.Dict)
            {
                set.Value.Load();
            }
        }

        // 処理時間計測 終了-------------------
        if (__IsCheckProcess)
        {
            _Proc.End("セーブデータロード時間", "white");
        }
    }

    public void Init(SaveDictionaryBase dict)
    {
        // 処理時間計測 開始-------------------
        if (__IsCheckProcess)
        {
            _Proc.Begin();
        }

        if (dict.GetType() == typeof(SystemSaveDictionary))
        {
            _SystemSave = (SystemSaveDictionary)dict;

            // 処理時間計測 終了-------------------
            if (__IsCheckProcess)
            {
                _Proc.End("システムセーブデータMng初期化時間", "white");
            }
        }
        else if (dict.GetType() == typeof(InGameSaveDictionary))
        {
            _InGameSave = (InGameSaveDictionary)dict;

            // 処理時間計測 終了-------------------
            if (__IsCheckProcess)
            {
                _Proc.End("インゲームセーブデータMng初期化時間", "white");
            }
        }
    }

    /// <summary>
    /// 保存可能か確認
    /// </summary>
    bool IsCheckTutorialSave()
    {
        //チュートリアルを終了していない。
        Tutorial tutorial = GetSaveData<Tutorial>();
        if (tutorial.IsTutorialSaveEnd == false)
        {
            return true;
        }

        // チュートリアルマネージャーがアクティブ
        if (Singleton<TutorialMan>.Ins.IsExecTutorialOperationType() == true)
        {
            return true;
        }

        return false;
    }

    SaveDictionaryBase GetSaveDataDictionary(System.Type t)
    {
        if (_TypeIsSystemDictionary.ContainsKey(t) == false)
        {
            Debug.LogError("SaveDataMng.cs: Key【" + t.ToString() + "】は登録されていません。");
            return null;
        }

        SaveDictionaryBase dict = null;

        if (_TypeIsSystemDictionary[t] == true)
        {
            dict = _SystemSave;
        }
        else
        {
            dict = _InGameSave;
        }

        return dict;
    }

    /// <summary>
    /// あいこ通信中にインゲームデータを読みなおす
    /// </summary>
    public void LoadInGameData()
    {
        InGameSaveDictionary dict = GetCharacterDictionary();
        Init(dict);

        foreach (KeyValuePair<System.Type, SaveSet> set in dict.Dict)
        {
            _TypeIsSystemDictionary.
                AddOrUpdate(set.Key, false);
        }
        Load();
    }

    /// <summary>
    /// あいこ通信中にシステムデータを読みなおす
    /// </summary>
    public void LoadSystemData()
    {
        SystemSaveDictionary dict = new SystemSaveDictionary(DEFAULT_SYSTEM_NAME);
        Init(dict);


        foreach (KeyValuePair<System.Type, SaveSet> set in dict.Dict)
        {
            _TypeIsSystemDictionary.
                AddOrUpdate(set.Key, true);
        }
        Load();
    }

    #region 動的にキャラクター指定で辞書オブジェクトを作成
    public InGameSaveDictionary GetCharacterDictionary()
    {
        var wSystemSave = GetSaveData<SystemData>();

        //数値が壊れた時に限界オブジェクトのタグが発動したのを、暫定対策
        int wSaveIndex = Mathf.Clamp(wSystemSave.CharacterNoNow, 0, 3);
        var wChara = (UIDef.Chara)wSaveIndex;

        //IndexからCharacterクラスで管理した文字列を取ってくる。
        string wName = wChara.ToString();

        var dict = new InGameSaveDictionary(wName);

        return dict;
    }
    #endregion

    /// <summary>
    /// 即時保存する
    /// 値を設定してからすぐに保存したい場合に使う
    /// </summary>
    void Flush()
    {
        // 処理時間計測 開始-------------------
        if (__IsCheckProcess)
        {
            _Proc.Begin();
        }

        for (var i = _FlushList.Count - 1; i >= 0; i--)
        {
            if (_FlushList[i] == null)
            {
                _FlushList.RemoveAt(i);
                continue;
            }
            _FlushList[i]();
        }

        // 処理時間計測 終了-------------------
        if (__IsCheckProcess)
        {
            _Proc.End("コールバック実行時間", "white");
        }
    }

    /// <summary>
    /// 一括でセーブを実行するためのコールバック関数を登録する
    /// </summary>
    public void RegistrationFlushAction(Action callback)
    {
        _FlushList.AddUnique(callback);
    }

    #region ゲッター & セッター
    /// <summary>
    /// データの取得
    /// </summary>
    public T GetSaveData<T>()
        where T : SaveDataBase
    {
        System.Type t = typeof(T);
        Dictionary<System.Type, SaveSet> dict = GetSaveDataDictionary(t).Dict;
        if (dict.ContainsKey(t) == false)
        {
            return null;
        }

        object data = dict[t].SaveData.Clone();
        return (T)data;
    }

    /// <summary>
    /// データの回復
    /// </summary>
    /// <param name="savedata">保存したいデータ</param>
    /// <param name="flush">すぐに保存する</param>
    /// <typeparam name="T">型</typeparam>
    public void RecoverySaveData<T>(SaveDataBase savedata, bool flush = false)
        where T : SaveDataBase
    {
        System.Type t = typeof(T);
        if (savedata.GetType() != t)
        {
            Debug.LogError("SaveDataManager.cs: 値の型と保存したい方が違います");
        }

        Dictionary<System.Type, SaveSet> dict = GetSaveDataDictionary(t).Dict;
        if (dict.ContainsKey(t) == false)
        {
            return;
        }

        dict[t].SaveData.IsUpdate = true;

        if (flush)
        {
            dict[t].Prefs.FlushWithRecovered(string.Empty);
        }
        else
        {
            dict[t].Prefs.SetRecovered();
        }
    }

    /// <summary>
    /// データのセット
    /// </summary>
    /// <param name="savedata">保存したいデータ</param>
    /// <typeparam name="T">型</typeparam>
    public void SetSaveData<T>(T savedata)
        where T : SaveDataBase
    {
        System.Type t = typeof(T);
        if (savedata.GetType() != t)
        {
            Debug.LogError("SaveDataManager.cs: 値の型と保存したい方が違います");
        }

        Dictionary<System.Type, SaveSet> dict = GetSaveDataDictionary(t).Dict;
        if (dict.ContainsKey(t) == false)
        {
            return;
        }
        dict[t].SaveData = savedata;
        dict[t].SaveData.IsUpdate = true;
        _IsUpdate = true;
    }

    #endregion

    /// <summary>
    /// SaveDataPackを使用する際に、対象となるPrefsのパスを取得
    /// 複数回呼ばれる可能性があるため、キャッシュ推奨
    /// </summary>
    List<string> GetExpectDataForPack()
    {
        var ret = new List<string>();
        if (_SystemSave != null)
        {
            _SystemSave.Dict.
                Values.
                Where(x => x.Prefs.SecurityPass != null).
                ToList().
                ForEach(x =>
                {
                    ret.Add(x.Prefs.PreferenceNameWithExtension);
                });
        }
        if (_InGameSave != null)
        {
            _InGameSave.Dict.
                Values.
                Where(x => x.Prefs.SecurityPass != null).
                ToList().
                ForEach(x =>
                {
                    ret.Add(x.Prefs.PreferenceNameWithExtension);
                });
        }
        ret.Add(RestoreModule.HaveToRestoreFileName);
        return ret;
    }

    #region セーブ＆ロード

    public void SaveMainMenu()
    {
        if (IsCheckTutorialSave() == true)
        {
            return;
        }
        SaveAll();
    }

    public void SaveTimeZoneChange()
    {
        if (IsCheckTutorialSave() == true)
        {
            return;
        }
        SaveAll();
    }

    public void SaveMessageEnd()
    {
        if (IsCheckTutorialSave() == true)
        {
            return;
        }
        SaveAll();
    }

    public void SaveDream()
    {
        SaveAll();
    }

    public void SaveNextNotice()
    {
        SaveAll();
    }

    public void SaveStartWaitOrEndlessMode()
    {
        SaveAll();
    }

    public void SaveScenarioChange()
    {
        SaveAll();
    }

    public void Save<T>(string path = "")
        where T : SaveDataBase
    {
        System.Type t = typeof(T);
        Save(t, path);
    }

    void Save(System.Type t, string path = "")
    {
        var dict = GetSaveDataDictionary(t).Dict;
        if (dict.ContainsKey(t) == false)
        {
            return;
        }
        // 処理時間計測 開始-------------------
        if (__IsCheckProcess)
        {
            _Proc.Begin();
        }

        if (string.IsNullOrEmpty(path))
        {
            dict[t].Save();
        }
        else
        {
            dict[t].BackUp(path);
        }
        // 処理時間計測 終了-------------------
        if (__IsCheckProcess)
        {
            _Proc.End("【" + t.ToString() + "】セーブ時間", "white");
        }
    }

    //全ファイル保存
    public void SaveAll()
    {
        if (_IsUpdate == false)
        {
            return;
        }

        _IsNowSaving = true;
        foreach (KeyValuePair<System.Type, SaveSet> set in _SystemSave.Dict)
        {
            Save(set.Key);
        }
        if (_InGameSave != null)
        {
            foreach (KeyValuePair<System.Type, SaveSet> set in _InGameSave.Dict)
            {
                Save(set.Key);
            }
        }
        _IsNowSaving = false;

        Debug.Log("SaveDataManager.cs".Cyan() + ":" + "Save Complete".Cyan());

        _IsUpdate = false;
    }
    #endregion
    #region データパック作成
    public byte[] SaveDataPack()
    {
        SaveDataPackModule pack = new SaveDataPackModule(GetExpectDataForPack());
        return pack.Pack();
    }
    #endregion

    #region 作業用ディレクトリ操作
    string GetBackupWorkDirectory(UIDef.Episode ep, UIDef.Chara chara)
    {
        string path = GetBackupDirectoryByEpisode(ep, chara);
        return GetBackupWorkDirectory(path);
    }
    string GetBackupWorkDirectory(string path)
    {
        return _BACKUP_WORKING_DIRECTORY_PREFIX + path;
    }

    bool IsExistBackupWorkDirectory(UIDef.Episode ep, UIDef.Chara chara)
    {
        string path = GetBackupDirectoryByEpisode(ep, chara);
        return IsExistBackupWorkDirectory(path);
    }
    bool IsExistBackupWorkDirectory(string path)
    {
        path = GetBackupWorkDirectory(path);
        return FastPrefs.IsExistDirectory(path);
    }

    bool CheckValidityBackupWorkDirectory(string path, UIDef.Chara chara)
    {
        // 作業用ディレクトリが無い
        if (IsExistBackupWorkDirectory(path) == false)
        {
            Debug.LogWarning("SaveDataManager DeleteBakcupWorkDirectory : Work directory is not found.");
            return false;
        }

        string workDir = GetBackupWorkDirectory(path);
        return CheckValidityBackupDirectory(workDir, chara);
    }

    bool RestoreBackupWorkDirectory(UIDef.Episode ep, UIDef.Chara chara)
    {
        // 作業用ディレクトリが無い
        if (IsExistBackupWorkDirectory(ep, chara) == false)
        {
            Debug.LogWarning("SaveDataManager RestoreBackupWorkDirectory : Work directory is not found.");
            return false;
        }

        // 作業用ディレクトリに問題があれば削除する。
        string path = GetBackupDirectoryByEpisode(ep, chara);
        if (CheckValidityBackupWorkDirectory(path, chara) == false)
        {
            Debug.LogError("SaveDataManager RestoreBackupWorkDirectory : Restore failed!! Work is broken -> " + path);
            DeleteBackupWorkDirectory(ep, chara);
            return false;
        }

        FastPrefs.DeleteDirectory(path);
        string workDir = GetBackupWorkDirectory(path);
        FastPrefs.RenameDirectory(workDir, path, string.Empty);

        return true;
    }

    void RestoreBackupWorkDirectoryIfNeeded(UIDef.Episode ep, UIDef.Chara chara)
    {
        string path = GetBackupDirectoryByEpisode(ep, chara);
        if (IsExistBackupWorkDirectory(path) == true)
        {
            if (CheckValidityBackupWorkDirectory(path, chara) == true)
            {
                Debug.Log("SaveDataManager RestoreBackupWorkDirectoryIfNeeded : Back up is broken. Trying to restore from work directory...");
                RestoreBackupWorkDirectory(ep, chara);
            }
            else
            {
                Debug.Log("SaveDataManager RestoreBackupWorkDirectoryIfNeeded : Work is broken. Trying to delete work...");
                DeleteBackupWorkDirectory(ep, chara);
            }

            Debug.Log("SaveDataManager RestoreBackupWorkDirectoryIfNeeded : Done.");
        }
    }

    bool DeleteBackupWorkDirectory(UIDef.Episode ep, UIDef.Chara chara)
    {
        // 作業用ディレクトリが無い
        if (IsExistBackupWorkDirectory(ep, chara) == false)
        {
            Debug.Log("SaveDataManager DeleteBakcupWorkDirectory : Work directory is not found.");
            return false;
        }

        // 作業用ディレクトリを削除する
        string path = GetBackupWorkDirectory(ep, chara);
        FastPrefs.DeleteDirectory(path);

        return true;
    }
    #endregion


    /// <summary>
    /// 指定したエピソードから最新のバックアップファイル群のディレクトリ名を取得
    /// </summary>
    public string GetBackupDirectoryByEpisode(UIDef.Episode episode, UIDef.Chara chara)
    {
        string episodeStr = episode.ToString();
        string charaStr = chara.ToString();
        return "_" + charaStr + "_" + episodeStr + "_";
    }

    /// <summary>
    /// バッグアップ保存可能かどうかを確認する。
    /// </summary>
    bool CheckValidityBackupDirectory(string directory, UIDef.Chara chara)
    {
        // ディレクトリが無い
        if (FastPrefs.IsExistDirectory(directory) == false)
        {
            Debug.Log("SaveDataManager CheckValidityBackupDirectory : Directory not found -> " + directory);
            return false;
        }

        string saveFolerPath = SaveDictionaryBase.GetSaveFolderPath(chara.ToString());

        // ゲーム内データファイルが欠けている
        foreach (string name in InGameSaveDictionary.ClassNames)
        {
            string file = FastPrefs.GetFileNameWithExtension(saveFolerPath + name);
            if (FastPrefs.IsExistFile(file, directory) == false)
            {
                Debug.LogWarning("SaveDataManager CheckValidityBackupDirectory : File not found -> " + Path.Combine(directory, file));
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// バッグアップデータを作成するための前処理を行う。
    /// </summary>
    public void BeginBackupCreating(string path, UIDef.Chara chara)
    {
        _IsNowSaving = true;
        string backupWorkDirectory = GetBackupWorkDirectory(path);

        // バックアップ作成用の作業ディレクトリが残っている
        if (IsExistBackupWorkDirectory(path) == true)
        {
            // 正常だったらバックアップフォルダが正常に作成されていない。
            // => 作業ディレクトリを削除する
            // 異常だったら処理途中できれた可能性がある。
            // => 異常だったらバックアップフォルダもコピー中の途中で終わっているはず。
            if (CheckValidityBackupWorkDirectory(path, chara) == false)
            {
                FastPrefs.DeleteDirectory(backupWorkDirectory);
            }
            // 正常なら終了
            else
            {
                FastPrefs.DeleteDirectory(path);
                return;
            }
        }

        // バックアップ作成済み(上書き)
        if (FastPrefs.IsExistDirectory(path) == true)
        {
            FastPrefs.RenameDirectory(path, backupWorkDirectory, string.Empty);
        }
        // バックアップ未作成(新規)
        else
        {
            FastPrefs.CreateDirectory(backupWorkDirectory);
        }
    }

    /// <summary>
    /// バッグアップデータを作成するための後処理を行う。
    /// </summary>
    public void EndBackupCreating(string path)
    {
        string backupWorkDirectory = GetBackupWorkDirectory(path);
        FastPrefs.DeleteDirectory(backupWorkDirectory);
        _IsNowSaving = false;
    }

    /// <summary>
    /// エピソード毎に別フォルダになるように保存されます（≠レッツらーん）
    /// </summary>
    public void CreateEpisodeBackup()
    {
        UIDef.Chara chara = (UIDef.Chara)Singleton<MainSystem>.Ins.CharacterNoNow;
        string folderName = GetBackupDirectoryByEpisode(Singleton<MainSystem>.Ins.GetCurrentEpisode(), chara);
        BeginBackupCreating(folderName, chara);
        foreach (KeyValuePair<System.Type, SaveSet> set in _InGameSave.Dict)
        {
            Save(set.Key, folderName);
        }
        EndBackupCreating(folderName);
        Debug.Log("SaveDataManager.cs".Cyan() + ":" + "Save Complete".Cyan());
    }

    /// <summary>
    /// エピソード毎に別フォルダになるように保存された物を復帰
    /// </summary>
    public bool RestoreFromBackup(BackUpData backup)
    {
        if (backup == null)
        {
            Debug.LogError("SaveDataManager RestoreFromBackup : Reference data is invalid!!");
            return false;
        }
        return RestoreFromBackup(backup.EpisodeInfo, backup.CharacterInfo);
    }

    /// <summary>
    /// エピソード毎に別フォルダになるように保存された物を復帰
    /// </summary>
    bool RestoreFromBackup(UIDef.Episode ep, UIDef.Chara chara)
    {
        string path = GetBackupDirectoryByEpisode(ep, chara);

        RestoreBackupWorkDirectoryIfNeeded(ep, chara);

        // 正常なバックアップファイルが作られていない。
        if (CheckValidityBackupDirectory(path, chara) == false)
        {
            Debug.LogError("SaveDataManager RestoreFromBackup : Restore failed!!");
            return false;
        }

        // InGameSaveはスタブの為
        // ファイル名からキャラクター名は取れないのでここで取得
        string charaName = chara.ToString();
        string targetPath = SaveDictionaryBase.GetSaveFolderPath(charaName);
        string[] tmps = InGameSaveDictionary.ClassNames;
        string[] names = tmps.Select(x => targetPath + FastPrefs.GetFileNameWithExtension(x)).ToArray();
        foreach (var id in names)
        {
            FastPrefs.CopyFile(id, id, path, string.Empty, true);
        }

        Debug.Log("SaveDataManager RestoreFromBackup : Done.");
        return true;
    }

    /// <summary>
    /// エピソードブックの取得
    /// </summary>
    public BackUpData GetBackUp(UIDef.Episode ep, UIDef.Chara chara)
    {
        string path = GetBackupDirectoryByEpisode(ep, chara);

        RestoreBackupWorkDirectoryIfNeeded(ep, chara);

        if (CheckValidityBackupDirectory(path, chara) == false)
        {
            return null;
        }

        string storage = FastPrefs.GetStoragePath(path);
        var date = Directory.GetLastWriteTime(storage);

        return new BackUpData(ep, chara, storage, date);
    }

    /// <summary>
    /// エピソード毎に別フォルダになるように保存された物を復帰
    /// 既存のすべて
    /// </summary>
    public BackUpData[] GetBackUpList(UIDef.Chara chara)
    {
        List<BackUpData> retList = new List<BackUpData>();
        for (var i = UIDef.Episode.EP0; (int)i < 7; i++)
        {
            var backup = GetBackUp(i, chara);
            if (backup != null)
            {
                retList.Add(backup);
            }
        }
        return retList.ToArray();
    }

    /// <summary>
    /// 任意のバックアップが存在しているか確認
    /// </summary>
    public bool IsExistAnyBackUp(UIDef.Chara charaNum)
    {
        return GetBackUpList(charaNum).Length > 0;
    }

    /// <summary>
    /// エェソードバックアップの削除
    /// </summary>
    public bool DeleteEpisodeBackup(BackUpData backup)
    {
        if (backup == null)
        {
            Debug.LogError("SaveDataManager DeleteEpisodeBackup : Reference data is invalid!!");
            return false;
        }
        return DeleteEpisodeBackup(backup.EpisodeInfo, backup.CharacterInfo);
    }

    /// <summary>
    /// エェソードバックアップの削除
    /// </summary>
    public bool DeleteEpisodeBackup(UIDef.Episode ep, UIDef.Chara chara)
    {
        string path = GetBackupDirectoryByEpisode(ep, chara);

        if (FastPrefs.DeleteDirectory(path) == false)
        {
            Debug.LogWarning("SaveDataManager DeleteEpisodeBackup : Failed to delete backup. -> " + path);
        }

        // ゴミがあれば削除しておく
        DeleteBackupWorkDirectory(ep, chara);

        Debug.Log("SaveDataManager DeleteEpisodeBackup : Done.");
        return true;
    }

    /// <summary>
    /// その後のエピソードのバックアップを削除
    /// </summary>
    public bool DeleteEpisodeBackupLaterThan(BackUpData backup)
    {
        if (backup == null)
        {
            Debug.LogError("SaveDataManager DeleteEpisodeBackupLaterThan : Reference data is invalid!!");
            return false;
        }
        return DeleteEpisodeBackupLaterThan(backup.EpisodeInfo, backup.CharacterInfo);
    }

    /// <summary>
    /// その後のエピソードのバックアップを削除
    /// </summary>
    public bool DeleteEpisodeBackupLaterThan(UIDef.Episode ep, UIDef.Chara chara)
    {
        for (var i = ep + 1; i < UIDef.Episode.None; i++)
        {
            DeleteEpisodeBackup(i, chara);
        }

        Debug.Log("SaveDataManager DeleteEpisodeBackupLaterThan : Done.");
        return true;
    }

    public bool DeleteEpisodeBackupOrLater(BackUpData backup)
    {
        if (backup == null)
        {
            Debug.LogError("SaveDataManager DeleteEpisodeBackupOrLater : Reference data is invalid!!");
            return false;
        }
        return DeleteEpisodeBackupOrLater(backup.EpisodeInfo, backup.CharacterInfo);
    }

    public bool DeleteEpisodeBackupOrLater(UIDef.Episode ep, UIDef.Chara chara)
    {
        for (var i = ep; i < UIDef.Episode.None; i++)
        {
            DeleteEpisodeBackup(i, chara);
        }

        Debug.Log("SaveDataManager DeleteEpisodeBackupOrLater : Done.");
        return true;
    }

    public bool DeleteEpisodeBackupAll()
    {
        for (var i = UIDef.Chara.Haruto; i < UIDef.Chara.Num; i++)
        {
            DeleteEpisodeBackupOrLater(UIDef.Episode.EP0, i);
        }
        return true;
    }
    #region データパック解凍
    public bool SaveDataUnPack(byte[] data)
    {
        SaveDataPackModule pack = new SaveDataPackModule(GetExpectDataForPack());
        return pack.UnPack(data);
    }
    #endregion


    #region 汎用的な処理
    public static void RefleshAllSaveData(bool isSystem, bool isInGame, bool isFileSave = true)
    {
        if (Singleton<SaveDataManager>.Ins != null)
        {
            Singleton<SaveDataManager>.Ins.ResetRate();
        }

        if (isSystem)
        {
            var dict = new SystemSaveDictionary(DEFAULT_SYSTEM_NAME);
            var proc = new CheckProcessTime();
            foreach (KeyValuePair<System.Type, SaveSet> set in dict.Dict)
            {
                // 処理時間計測 開始-------------------
                if (Singleton<SaveDataManager>.Ins != null && Singleton<SaveDataManager>.Ins.__IsCheckProcess)
                {
                    proc.Begin();
                }

                set.Value.SaveData.IsUpdate = true;
                set.Value.Save();

                // 処理時間計測 終了-------------------
                if (Singleton<SaveDataManager>.Ins != null && Singleton<SaveDataManager>.Ins.__IsCheckProcess)
                {
                    proc.End("【" + set.Key.ToString() + "】セーブ時間", "white");
                }
            }


            if (Singleton<SaveDataManager>.Ins != null)
            {
                Singleton<SaveDataManager>.Ins.Init(dict);
            }
        }

        if (isInGame)
        {
            if (Singleton<SaveDataManager>.Ins != null)
            {
                Singleton<SaveDataManager>.Ins.StartCoroutine(Singleton<SaveDataManager>.Ins.InitializeLoadCoroutine(isFileSave));
            }
        }

        if (Singleton<SaveDataManager>.Ins != null)
        {
            Singleton<SaveDataManager>.Ins.Flush();
        }
    }

    public void ResetRate()
    {
        InitRate = 0.0f;
    }

    /// <summary>
    /// 初期化流してFinish System
    /// </summary>
    public void FinishInit()
    {
        InitRate = 1.0f;
        Singleton<SaveDataManager>.Ins.LoadInGameData();
    }
    #endregion
}
