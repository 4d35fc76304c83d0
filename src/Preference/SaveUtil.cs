/*
 * Packs every file under FastPrefs._Path, except excluded file names, into one JSON dictionary
 * that maps each relative path to the file's first line, returned as UTF-8 bytes, and writes such
 * a pack back to disk. UnPack first checks that every key stays inside the root. It then has
 * createBackup copy the current files into a work directory, guarded by a marker file, and delete
 * the originals. Only then does it write the packed files. The work directory is removed only
 * after every write succeeds. At Awake, SaveDataValidityChecker handles a work directory left by
 * an interrupted unpack: with the marker present it discards it, and without the marker it copies
 * it back.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Debug = UnityEngine.Debug;

namespace Preference {
    /// <summary>
    /// セーブデータのディレクトリ直下の保存対象のファイルをJSON化し、バイナリデータに変換する
    /// バイナリデータからセーブデータの復元を行うことも可能
    /// </summary>
    public class SaveDataPackModule {
        /// <summary>
        /// The work directory lives inside the save root itself, next to the save files.
        /// </summary>
        private const string _WORK_DIRECTORY_NAME = "_packwork_";
        private const string _WORKING_FILE_NAME = "_pack_working.work";
        /// <summary>
        /// Holds bare file names, not paths, so a name is excluded in every subdirectory.
        /// </summary>
        private List<string> _ExceptFileName = null;

        /// <summary>
        /// Passing null gives an empty list, so nothing is excluded.
        /// </summary>
        public SaveDataPackModule(List<string> expect = null) {
            if (expect != null) {
                _ExceptFileName = expect;
            } else {
                _ExceptFileName = new List<string>();
            }
        }

        public static string WorkDirectoryPath {
            get {
                return FastPrefs._Path + "/" + _WORK_DIRECTORY_NAME;
            }
        }

        public static string WorkingFileName{ get { return _WORKING_FILE_NAME; } }

        /// <summary>
        /// Pack化する処理
        /// 
        /// 引数で_ExceptFileNameを設定した場合は除外するファイルを指定可能
        /// </summary>
        /// <returns></returns>
        public byte[] Pack() {
            // Snapshot of every file in the root and all subdirectories, taken before any
            // filtering.
            string[] filePaths = Directory.GetFiles(FastPrefs._Path, "*", SearchOption.AllDirectories);
            string absrootpath = FastPrefs._Path;

            // 対象ファイルを絶対パスから相対パスに変換したファイル名をKeyにして、内容をValueにして保持しておく。
            StreamReader sr = null;
            JsonDictionary<string, string> data = new JsonDictionary<string, string>();
            foreach (string filePath in filePaths) {
                if (isExceptFile(filePath)) continue;

                using (sr = new StreamReader(filePath)) {
                    string relativeName = AbsolutePathToRelativePath(filePath, absrootpath);
                    // Only the first line of each file is read, so a file's content must fit on
                    // one line to survive a round trip.
                    data.Add(relativeName, sr.ReadLine());
                    sr.Close();
                }
            }

            // The returned bytes are the plain UTF-8 JSON text produced by Unity's JsonUtility.
            string result = UnityEngine.JsonUtility.ToJson(data);
            byte[] zipCompressData = System.Text.Encoding.UTF8.GetBytes(result);

            // サイズのログ出力
            Debug.Log("SaveDataPackModule Pack : BYTE SIZE :: " + zipCompressData.Length);

            return zipCompressData;
        }

        /// <summary>
        /// 復元処理
        /// </summary>
        /// <returns></returns>
        public bool UnPack(byte[] data) {
            // サイズのログ出力
            Debug.Log("SaveDataPackModule UnPack : BYTE SIZE :: " + data.Length);

            string absrootpath = FastPrefs._Path;

            String plainText = System.Text.Encoding.UTF8.GetString(data);
            JsonDictionary<string, string> result = null;
            try {
                result = UnityEngine.JsonUtility.FromJson<JsonDictionary<string, string>>(plainText);
            } catch (ArgumentException e) {
                Debug.LogError("SaveDataPackModule UnPack : FromJson Failed !! : " + e);
                // Every parse or validation failure clears the restore flag and returns before
                // anything on disk changes.
                RestoreModule.DeleteRestoreFlag();
                return false;
            } catch (Exception e) {
                Debug.LogError("SaveDataPackModule UnPack : Json Failed !! : " + e);
                RestoreModule.DeleteRestoreFlag();
                return false;
            }
            if (result == null) {
                Debug.LogError("SaveDataPackModule UnPack : Dictionary Is Null !!");
                RestoreModule.DeleteRestoreFlag();
                return false;
            }

            // All keys are checked before any write, so a single key that escapes the root, such
            // as "../x", rejects the whole pack.
            foreach (string key in result.Keys) {
                if (!IsInsideDirectory(absrootpath, key)) {
                    Debug.LogError("SaveDataPackModule UnPack : Invalid File Name !! : " + key);
                    RestoreModule.DeleteRestoreFlag();
                    return false;
                }
            }

            string workDir = absrootpath + "/" + _WORK_DIRECTORY_NAME;

            // Becomes true only after every file is written. The finally block deletes the backup
            // only in that case, so any earlier return or exception leaves the backup for
            // SaveDataValidityChecker.
            bool IsNeedRollback = false;

            try {
                // バックアップを作成
                if (!createBackup(absrootpath)) {
                    Debug.LogError("SaveDataPackModule UnPack : Backup Failed !!");
                    return false;
                }

                // 復元処理
                StreamWriter sr = null;
                foreach (string key in result.Keys) {
                    // ディレクトリ作成
                    string dirname = absrootpath + "/" + Path.GetDirectoryName(key);
                    if (!Directory.Exists(dirname)) {
                        Directory.CreateDirectory(dirname);
                    }

                    // ファイル作成
                    using (sr = File.CreateText(absrootpath + "/" + key)) {
                        if (sr == null) {
                            Debug.LogError("SaveDataPackModule UnPack : File creation failed!!");
                            return false;
                        }
                        // WriteLine appends a line break, so each restored file ends with a
                        // newline.
                        sr.WriteLine(result[key]);
                        sr.Close();
                    }
                }
                Debug.Log("unpack file create finish !!");

                // ここまでエラーがなくたどり着いていたら復元処理に失敗していないため、
                // バックアップを削除するためのフラグを立てる。
                IsNeedRollback = true;
            } catch (Exception e) {
                // ファイル作成中のエラーなら失敗として返す
                Debug.LogError("SaveDataPackModule UnPack : " + e);
                // Unlike the validation failures, this path leaves the restore flag in place.
                return false;
            } finally {
                // Rollbackを行わないで良いのであれば、バックアップディレクトリを削除する
                if (IsNeedRollback) {
                    if (Directory.Exists(workDir)) {
                        Directory.Delete(workDir, true);
                    }
                }
            }
            Debug.Log("SaveDataPackModule UnPack : Finish !! ");
            return true;
        }

        /// <summary>
        /// 絶対パスから相対パスへ変更
        /// 
        /// C# の Path の片方の文字列を相対パスに変换する メソッドは、OS の違いにより \ と / が混同して使われているのに対応できていないため、
        /// Unity では文字列置換での対応とする
        /// </summary>
        /// <param name="abs"></param>
        /// <returns></returns>
        private string AbsolutePathToRelativePath(string abs, string current) {
            // Slashes are normalized before the root prefix is removed. For example,
            // "C:\save\a\b.txt" with current "C:/save" becomes "C:/save/a/b.txt" and then
            // "a/b.txt". The prefix only matches when current already uses "/".
            string tmpPath = abs.Replace("\\", "/");
            tmpPath = tmpPath.Replace(current + "/", string.Empty);

            return tmpPath;
        }

        /// <summary>
        /// 相対パスがルートディレクトリ配下を指しているかを判定する
        /// </summary>
        private static bool IsInsideDirectory(string root, string relative) {
            if (string.IsNullOrEmpty(relative)) return false;
            try {
                // The root is normalized to end in exactly one separator so that a sibling such as
                // "/data/saveX" does not pass as inside "/data/save". Any exception from path
                // resolution counts as outside.
                string rootFull = Path.GetFullPath(root + "/").TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                string targetFull = Path.GetFullPath(root + "/" + relative);
                // Ordinal comparison is case-sensitive, so the key must resolve with the same
                // casing as the root.
                return targetFull.StartsWith(rootFull, StringComparison.Ordinal);
            } catch (Exception) {
                return false;
            }
        }


        /// <summary>
        /// 指定されたパスのファイルの名前が除外対象かを判定する
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        private bool isExceptFile(string filepath) {
            foreach (string exceptName in _ExceptFileName) {
                // Only the final file name is compared, so callers may pass either a full or a
                // relative path.
                if (Path.GetFileName(filepath) == exceptName) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 指定されたディレクトリ内と同階層にワーキング用のディレクトリを作成して処理失敗時に戻せるようにする
        /// </summary>
        /// <param name="path"></param>
        private bool createBackup(string path) {
            // ファイルパス一覧の取得
            string[] filePathsFull = Directory.GetFiles(path, "*", SearchOption.AllDirectories);

            // ワーキング用ディレクトリを作成する
            string workDir = WorkDirectoryPath;
            // The file list above is taken before this directory exists, so it does not include
            // the marker created below.
            if (!Directory.Exists(workDir)) {
                Directory.CreateDirectory(workDir);
            }

            // 既にワーキング用のファイルが存在していればReturn
            if (File.Exists(workDir + "/" + _WORKING_FILE_NAME)) {
                // An existing marker means an earlier backup never finished, so the backup is
                // refused.
                Debug.LogError("SaveDataPackModule UnPack : Work Files Already Exist!!");
                return false;
            }

            // ワーキング用ファイルの作成
            StreamWriter sr = File.CreateText(workDir + "/" + _WORKING_FILE_NAME);
            // The marker exists for the whole copy phase. Its presence tells
            // SaveDataValidityChecker that the work directory is incomplete and the originals are
            // still intact.
            sr.Close();

            // ワーキングファイルのバックアップ
            foreach (string filePath in filePathsFull) {
                // 相対パスに直す
                string relativeName = AbsolutePathToRelativePath(filePath, path);
                if (isExceptFile(relativeName)) continue;

                if (!Directory.Exists(workDir + "/" + Path.GetDirectoryName(relativeName))) {
                    Directory.CreateDirectory(workDir + "/" + Path.GetDirectoryName(relativeName));
                }

                // Any file already in the backup aborts with the marker still present.
                if (File.Exists(workDir + "/" + relativeName)) {
                    Debug.LogError("SaveDataPackModule UnPack : Work Files Already Exist!!");
                    return false;
                }
                File.Copy(path + "/" + relativeName, workDir + "/" + relativeName);
            }

            // ワーキング用ファイルの削除
            if (File.Exists(workDir + "/" + _WORKING_FILE_NAME)) {
                // Removing the marker only after every copy succeeds marks the work directory as a
                // complete backup.
                File.Delete(workDir + "/" + _WORKING_FILE_NAME);
            }

            // 復元前ファイルの削除
            foreach (string filePath in filePathsFull) {
                // 相対パスに直す
                string relativeName = AbsolutePathToRelativePath(filePath, path);
                // Originals are deleted only after the marker is gone, so each file exists either
                // in the root or in a complete backup.
                if (isExceptFile(relativeName)) continue;

                if (File.Exists(path + "/" + relativeName)) {
                    File.Delete(path + "/" + relativeName);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// SaveDataの整合性をGameObject.Awake()時にチェックするクラス
    /// 
    /// SaveDataPackModuleでパックをした場合は、SaveDataの復元でSaveDataPackModuleの展開と
    /// SaveDataの上書きに失敗した場合に、SaveDataが構造が想定外になるのを防ぐ
    /// </summary>
    public class SaveDataValidityChecker : UnityEngine.MonoBehaviour {
        /// <summary>
        /// A missing work directory means no unpack was left unfinished, so there is nothing to do.
        /// </summary>
        void Awake() {
            string workDir = SaveDataPackModule.WorkDirectoryPath;
            string Ignorefile = SaveDataPackModule.WorkingFileName;
            string currentDir = FastPrefs._Path;

            if (!Directory.Exists(workDir)) {
                Debug.Log("SaveDataValidityChecker : Check OK !!!");
                return;
            }

            string Workingfile = workDir + "/" + Ignorefile;

            // The marker still being present means the backup was cut off before any originals
            // were deleted, so dropping the work directory loses nothing.
            if (File.Exists(Workingfile)) {
                Debug.LogError("SaveDataValidityChecker : Delete Working Directory !!!");
                Directory.Delete(workDir, true);
            } else {
                // Without the marker the backup is complete but the unpack did not finish, so
                // every backed-up file is copied back over the save directory.
                string[] filePathsFull = Directory.GetFiles(workDir, "*", SearchOption.AllDirectories);

                // ファイルの復元
                foreach (string filePath in filePathsFull) {
                    string relativeName = filePath.Replace("\\", "/");
                    // Stripping the prefix yields the path relative to the work directory only
                    // when WorkDirectoryPath matches the slash-normalized text.
                    relativeName = relativeName.Replace(workDir + "/", string.Empty);

                    var dirnane = currentDir + "/" + Path.GetDirectoryName(relativeName);
                    if (!Directory.Exists(dirnane)) {
                        Directory.CreateDirectory(dirnane);
                    }

                    // Overwriting replaces any file the interrupted unpack had already written.
                    File.Copy(workDir + "/" + relativeName, currentDir + "/" + relativeName, overwrite: true);
                }
                Debug.LogError("SaveDataValidityChecker : Restore SaveData From Working Directory !!!");
                Directory.Delete(workDir, true); // 削除
            }
        }
    }
}
