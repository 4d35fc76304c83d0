/*
 * Connects the game's cloud-save layer to a Java SaveGame object on Android through Unity's JNI
 * wrappers. initialize must run first: it starts NativeGooglePlay, builds the Java client from the
 * activity and the Google API client, and copies dialog text from a resource into Java fields.
 * Loads and saves each take two steps: a Request call starts the Java work, and a polled
 * is...Finished call reads the Java status into the shared status field and turns it into the base
 * class's mStatus. Conflicts come back as a local copy and a server copy. The dialog methods open
 * native UI, and their results are polled through Java fields.
 */
using UnityEngine;
using System.IO;

using System;

namespace NativePlugin.Cloud
{
    public class AndroidCloudStorage : CloudStorage
    {
        /// <summary>
        /// Resource read by InitializeNativeMessage; each line holds a Java field name and its
        /// text, separated by a comma.
        /// </summary>
        private const string _NativeMessageResourcePath = "Data/80Native/CloudMessage_Android.bytes";
        
        /// <summary>
        /// Last Java status code. isReadSavedGamesFinished or isWriteSavedGamesFinished writes it,
        /// and isLoadFinished or isSaveFinished translates it. Load and save share this field, so a
        /// read and a write polled at the same time would overwrite each other's result.
        /// </summary>
        private STATUS_CODE status;
        private AndroidJavaClass SaveGameClientClass;  /* ネイティブメソッドを呼び出すためのクラス */
        /// <summary>
        /// Java client used by every other member; it stays null until initialize succeeds, and
        /// isInitialized tests exactly that. Only InitializeNativeMessage checks it for null before
        /// use.
        /// </summary>
        private AndroidJavaObject SaveGameClient;
        /// <summary>
        /// Destination set by readSavedGames. When a read ends with OK, the local version is
        /// unpacked into it, and getLoadedData returns it.
        /// </summary>
        private NativeData DestNativeData;
        
        /// <summary>
        /// -1 means the size has not been fetched yet; isAvailable fills it on the first check that
        /// finds a connection.
        /// </summary>
        private int mMaxDataSize;
        /// <summary>
        /// Flag that ResolveConflict passes to resolveSavedGamesConflict; initialize resets it to
        /// false and UseServerVersion exposes it as 1 or 0.
        /// </summary>
        private bool mUseServerVersion;
        
        public AndroidCloudStorage() : base() {}

        /// <summary>
        /// Androidダイアログにあるメッセージを作成
        /// </summary>
        private void InitializeNativeMessage()
        {
            // The Java client must exist first because every record is written into one of its
            // fields; initialize calls this only after creating it.
            if(SaveGameClient == null)
            {
                LogError("InitializeNativeMessage : SaveGameClient is null.");
                return;
            }
            
            Stream stream = TextAssetUtility.OpenStream(_NativeMessageResourcePath);
            
            using (var reader = new StreamReader(stream))
            {
                // １行ごと読み取って設定
                while (reader.EndOfStream == false)
                {
                    string line = reader.ReadLine();
                    // The line is split on every comma, but only the first two pieces are used, so
                    // a message that itself contains a comma is cut at it. Lines with no comma or
                    // an empty field name are logged and skipped.
                    string[] text = line.Split(',');
                    if(text.Length < 2 || string.IsNullOrEmpty(text[0]))
                    {
                        LogError("InitializeNativeMessage : Incorrect record detected -> " + line);
                        continue;
                    }
                    // Escaped line breaks in the text become real ones. The pair backslash-r
                    // backslash-n is replaced first, so A, that pair, B yields A, newline, B.
                    // Replacing backslash-n first would leave a stray backslash-r before the
                    // newline.
                    SaveGameClient.Set(text[0], text[1].Replace("\\r\\n", System.Environment.NewLine).Replace("\\n", System.Environment.NewLine).Replace("/n", System.Environment.NewLine));
                }
            }
        }

        public override string TAG
        {
            get { return "[ACS] "; }
        }

        /// <summary>
        /// 保存可能なデータの最大容量
        /// </summary>
        public int MaxDataSize
        {
            get
            {
                return mMaxDataSize;
            }
        }

        /// <summary>
        /// クラウド上のデータを使用するかどうか
        /// </summary>
        public int UseServerVersion
        {
            get
            {
                return mUseServerVersion ? 1 : 0;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void initialize()
        {
            Log("Begin initialize.");

            // Reset before anything can fail, so an early return still leaves the size unfetched
            // at -1 and the server-version flag off.
            mMaxDataSize = -1;
            mUseServerVersion = false;

            // NativeGooglePlay has to be running before the Java client can be built, because the
            // Google API client comes from its GameHelper.
            NativeGooglePlay.Initialize();
            if(!NativeGooglePlay.isInitialized())
            {
                LogError("ACS::initialize : NativeGooglePlay.Initialize failed.");
                return;
            }

            AndroidJavaObject activity = AndroidPluginHelper.GetActivity();
            AndroidJavaObject googleApiClient = NativeGooglePlay.GameHelper.Call<AndroidJavaObject>("getApiClient");
            if (googleApiClient == null) {
                LogError("ACS::initialize : GoogleApiClient == null");
                return;
            }

            // Both the Java class and an instance of it are created, and the instance is built
            // from the current activity and the API client. On a first call, any early return
            // above leaves SaveGameClient null, so isInitialized stays false.
            SaveGameClientClass = new AndroidJavaClass("jp.co.fennefen.savegame.SaveGame");
            SaveGameClient = new AndroidJavaObject("jp.co.fennefen.savegame.SaveGame", new object[]{activity, googleApiClient});
            if (SaveGameClient == null)
            {
                LogError("ACS::initialize : SaveGameClient == null");
                return;
            }

            InitializeNativeMessage();

            NativeGooglePlay.NewGlobalRef(SaveGameClientClass);
            NativeGooglePlay.NewGlobalRef(SaveGameClient);

            Log("End initialize.");
        }

        /// <summary>
        /// 初期化されたか？
        /// </summary>
        public override bool isInitialized()
        {
            return (SaveGameClient != null) ? true : false;
        }

        /// <summary>
        /// SaveGameClientに接続されているが
        /// </summary>
        public override bool isAvailable()
        {
            // Java is asked about the connection on every call, but the maximum size is fetched
            // only once. With mMaxDataSize at -1, the first connected call caches the Java value,
            // say 1048576, and later calls keep it; MaxDataSize reads -1 until then.
            bool available = isConnected();
            if(available && (mMaxDataSize < 0f))
            {
                mMaxDataSize = getMaxDataSize();
            }
            return available;
        }

        /// <summary>
        /// RequestLoad実行
        /// </summary>
        /// <param name="pCloudData">読み込んだ時に保存するクラウドデータ</param>
        public override void RequestLoad(CloudData pCloudData)
        {
            // Only starts the read; the result of the Java call is ignored, and the outcome is
            // picked up by polling isLoadFinished. The loaded data lands in pCloudData.mNativeData
            // itself, because that object becomes DestNativeData.
            readSavedGames(mStateKey, pCloudData.mNativeData);
        }

        /// <summary>
        /// Loadが終了したか
        /// </summary>
        public override bool isLoadFinished()
        {
            // Returns false while the read is still running; once it has ended, status holds the
            // Java code, which is mapped to a base STATUS below.
            if(!isReadSavedGamesFinished())
            {
                return false;
            }

            // OK, conflict and not-found pass straight through. Network and commit failures become
            // NETWORK_ERROR, internal and creation failures become SERVER_ERROR, and unavailable
            // contents or folder become STORAGE_ERROR. isSaveFinished keeps an identical table, so
            // any change here belongs there too.
            switch(status)
            {
                case STATUS_CODE.OK:
                    mStatus = (uint)STATUS.SUCCEED;
                    break;
                case STATUS_CODE.SNAPSHOT_CONFLICT:
                    mStatus = (uint)STATUS.CONFLICTED;
                    break;
                case STATUS_CODE.SNAPSHOT_NOT_FOUND:
                    mStatus = (uint)STATUS.NOT_FOUND;
                    break;
                case STATUS_CODE.NETWORK_ERROR_STALE_DATA:
                case STATUS_CODE.NETWORK_ERROR_NO_DATA:
                case STATUS_CODE.NETWORK_ERROR_OPERATION_DEFERRED:
                case STATUS_CODE.NETWORK_ERROR_OPERATION_FAILED:
                case STATUS_CODE.SNAPSHOT_COMMIT_FAILED:
                    mStatus = (uint)STATUS.NETWORK_ERROR;
                    break;
                // The client is asked to reconnect, but this load still ends as SERVER_ERROR; the
                // load itself is not retried here.
                case STATUS_CODE.CLIENT_RECONNECT_REQUIRED:
                    NativeGooglePlay.ReconnectClient();
                    mStatus = (uint)STATUS.SERVER_ERROR;
                    break;
                case STATUS_CODE.INTERNAL_ERROR:
                case STATUS_CODE.SNAPSHOT_CREATION_FAILED:
                case STATUS_CODE.SNAPSHOT_CONFLICT_MISSING:
                    mStatus = (uint)STATUS.SERVER_ERROR;
                    break;
                case STATUS_CODE.SNAPSHOT_CONTENTS_UNAVAILABLE:
                case STATUS_CODE.SNAPSHOT_FOLDER_UNAVAILABLE:
                    mStatus = (uint)STATUS.STORAGE_ERROR;
                    break;
                case STATUS_CODE.TIMEOUT:
                    mStatus = (uint)STATUS.TIMEOUT;
                    break;
                // Any code not listed ends as NOT_IMPLEMENTED, with an error log.
                default:
                    LogError("CloudStorage::isLoadFinished : Impossible status -> "+status);
                    mStatus = (uint)STATUS.NOT_IMPLEMENTED;
                    break;
            }

            Log("Load finished state is : " +status);
            return true;
        }

        /// <summary>
        /// セーブの要求
        /// </summary>
        /// <param name="pCloudData">セーブするクラウドデータ</param>
        public override void RequestSave(CloudData pCloudData)
        {
            // The size is checked against a fresh Java query rather than the cached mMaxDataSize,
            // and it is the header's dataSize that is compared. For 2000000 bytes against a
            // 1048576 limit, the status becomes OVER_QUOTA and neither base.RequestSave nor the
            // write runs.
            if((int)pCloudData.getDataSize() > getMaxDataSize())
            {
                mStatus = (uint)STATUS.OVER_QUOTA;
                LogError("ACS::RequestSave : Data size capacity over!! Max size is "+ getMaxDataSize() +"[byte] but requested "+ (int)pCloudData.getDataSize() +"[byte].");
                return;
            }

            // The base request runs before the write starts, and only when the size check has
            // passed.
            base.RequestSave(pCloudData);
            
            uint writeSize = pCloudData.getHeader().dataSize;
            // The whole NativeData is packed and sent by writeSavedGames; completion is polled
            // with isSaveFinished.
            writeSavedGames(mStateKey, pCloudData.mNativeData, writeSize);
        }
        
        /// <summary>
        /// セーブが終了したか
        /// </summary>
        public override bool isSaveFinished()
        {
            // Same polling and mapping as isLoadFinished, applied to the write; returns false
            // while the write is running.
            if(!isWriteSavedGamesFinished())
            {
                return false;
            }
            
            switch(status)
            {
                case STATUS_CODE.OK:
                    mStatus = (uint)STATUS.SUCCEED;
                    break;
                case STATUS_CODE.SNAPSHOT_CONFLICT:
                    mStatus = (uint)STATUS.CONFLICTED;
                    break;
                case STATUS_CODE.SNAPSHOT_NOT_FOUND:
                    mStatus = (uint)STATUS.NOT_FOUND;
                    break;
                case STATUS_CODE.NETWORK_ERROR_STALE_DATA:
                case STATUS_CODE.NETWORK_ERROR_NO_DATA:
                case STATUS_CODE.NETWORK_ERROR_OPERATION_DEFERRED:
                case STATUS_CODE.NETWORK_ERROR_OPERATION_FAILED:
                case STATUS_CODE.SNAPSHOT_COMMIT_FAILED:
                    mStatus = (uint)STATUS.NETWORK_ERROR;
                    break;
                case STATUS_CODE.CLIENT_RECONNECT_REQUIRED:
                    NativeGooglePlay.ReconnectClient();
                    mStatus = (uint)STATUS.SERVER_ERROR;
                    break;
                case STATUS_CODE.INTERNAL_ERROR:
                case STATUS_CODE.SNAPSHOT_CREATION_FAILED:
                case STATUS_CODE.SNAPSHOT_CONFLICT_MISSING:
                    mStatus = (uint)STATUS.SERVER_ERROR;
                    break;
                case STATUS_CODE.SNAPSHOT_CONTENTS_UNAVAILABLE:
                case STATUS_CODE.SNAPSHOT_FOLDER_UNAVAILABLE:
                    mStatus = (uint)STATUS.STORAGE_ERROR;
                    break;
                case STATUS_CODE.TIMEOUT:
                    mStatus = (uint)STATUS.TIMEOUT;
                    break;
                default:
                    LogError("ACS::isSaveFinished : Impossible status -> "+status);
                    mStatus = (uint)STATUS.NOT_IMPLEMENTED;
                    break;
            }
            
            return true;
        }
        
        /// <summary>
        /// Conflictを発生させたクラウドストレージデータを読み込んでリストに格納する処理
        /// </summary>
        /// <param name="pCloudVersions">比較するクラウドストレージデータ</param>
        public override void RequestLoadConflictVersions(CloudVersions pCloudVersions)
        {
            // Reads the Java conflict flag; with no conflict, the list is left untouched and
            // nothing is fetched.
            if(!isConflict())
            {
                Log("No conflicts exist.");
                return;
            }
            
            // Two entries are appended in a fixed order, both under the current mStateKey: the
            // first holds the local copy and the second the server copy. If Java returns null for
            // one side, that entry keeps its empty CloudData and no error is set.
            CloudVersion pCloudVersion = new CloudVersion(mStateKey);
            pCloudVersions.Add(pCloudVersion);
            getLocalVersion(pCloudVersion.mCloudData.mNativeData);
            
            pCloudVersion = new CloudVersion(mStateKey);
            pCloudVersions.Add(pCloudVersion);
            getServerVersion(pCloudVersion.mCloudData.mNativeData);
        }
        
        /// <summary>
        /// Conflictを発生させたクラウドストレージデータの読み込みが終了したか
        /// </summary>
        public override bool isLoadConflictVersionsFinished()
        {
            // Both copies were fetched synchronously in RequestLoadConflictVersions, so this
            // always reports SUCCEED and returns true at once.
            mStatus = (uint)STATUS.SUCCEED;
            return true;
        }
        
        /// <summary>
        /// HOMEで選択したクラウドストレージデータでConflictを解消する
        /// </summary>
        /// <param name="pCloudVersion">上書きするこちらの情報</param>
        public override void ResolveConflict(CloudVersion pCloudVersion)
        {
            // Passes the chosen version's state key and the C# flag mUseServerVersion. That flag
            // is set by setUseServerVersion along with the Java-side value.
            resolveSavedGamesConflict(pCloudVersion.mStateKey, mUseServerVersion);
        }
        
        /// <summary>
        /// isResolveConflictの処理が終了したか
        /// </summary>
        public override bool isResolveConflictFinished()
        {
            // Always finishes at once with SUCCEED; a failure on the Java side shows only through
            // isResolveConflictFailed.
            mStatus = (uint)STATUS.SUCCEED;
            return true;
        }
        
        /// <summary>
        /// isResolveConflictの処理に失敗したか
        /// </summary>
        public override bool isResolveConflictFailed()
        {
            return isResolveingConflictFailed();
        }
        
        /// <summary>
        /// SavedGameに接続されているか
        /// </summary>
        /// <return>接続されているか</return>
        private bool isConnected()
        {
            return SaveGameClient.Call<bool>("isConnected");
        }
        
        /// <summary>
        /// 保存可能な一時データの最大容量を取得
        /// </summary>
        /// <return>保存可能な一時データの最大容量</return>
        private int getMaxDataSize()
        {
            return SaveGameClient.Call<int>("getMaxDataSize");
        }
        
        /// <summary>
        /// クラウドストレージからデータを読み込む
        /// </summary>
        /// <param name="stateKey">クラウドストレージへの保存先</param>
        private bool readSavedGames(uint stateKey, NativeData nativeData)
        {
            Log("Begin reading");
            // The destination is stored before the read starts, because isReadSavedGamesFinished
            // unpacks into it later. The key is cast to int, so a uint above int.MaxValue wraps:
            // 4294967295 reaches Java as -1.
            DestNativeData = nativeData;
            return SaveGameClient.Call<bool>("readSavedGames", (int)stateKey);
        }
        
        /// <summary>
        /// クラウドストレージからのデータ読み込みが終了しているかどうか
        /// </summary>
        private bool isReadSavedGamesFinished()
        {
            // Completion is taken from the Java isWaiting result: until it returns true, this
            // reports false and changes nothing else.
            bool waiting = SaveGameClient.Call<bool>("isWaiting");
            if(!waiting) {
                return false;
            }
            
            Log("End reading");
            
            // Conflict is checked before the status code, so a conflicted read is reported as
            // SNAPSHOT_CONFLICT whatever getStatusCode would say, and nothing is unpacked.
            bool conflictFlag = SaveGameClient.Call<bool>("isConflict");
            if(conflictFlag) {
                Log("Snapshot conflicted.");
                status = STATUS_CODE.SNAPSHOT_CONFLICT;
                return true;
            }
            
            status = (STATUS_CODE)SaveGameClient.Call<int>("getStatusCode");
            
            if(status != STATUS_CODE.OK) {
                Log("Loaded Status is : " + status);
                return true;
            }
            
            // The local version is unpacked into DestNativeData only on OK; on any other code, the
            // destination keeps its previous contents.
            getLocalVersion(DestNativeData);
            Debug.Log(DestNativeData.mRawData.Length + " Loaded data is : " + System.Text.Encoding.UTF8.GetString(DestNativeData.mRawData));
            
            return true;
        }
        
        /// <summary>
        /// ネイティブのメンバ変数から文字列をもらう。
        /// データの取得に失敗している可能性もあるため、返り値はnullが帰ってくる可能性があります。
        /// </summary>
        /// <return>クラウドストレージから読み込んだデータ</return>
        public NativeData getLoadedData()
        {
            // Returns the same object passed to the last RequestLoad, so it is null before any
            // load, and its contents change only when a read finishes with OK.
            return DestNativeData;
        }
        
        /// <summary>
        /// クラウドストレージにデータを保存する
        /// </summary>
        /// <param name="stateKey">クラウドストレージへの保存先</param>
        /// <param name="nativeData">保存するデータ</param>
        private bool writeSavedGames(uint stateKey, NativeData nativeData, uint writeSize)
        {
            Log("Begin writing");
            
            // A NativeData with no raw buffer is refused before any JNI work, and false is
            // returned without starting a write.
            if(nativeData.mRawData == null) {
                LogError("ACS::writeSavedGames : tried to write null.");
                return false;
            }
            
            // The packed bytes are copied into a Java array and passed through raw JNI. Slot 0
            // carries the key as an int, with the same wrap as in readSavedGames, and slot 1
            // carries the array reference.
            IntPtr conv = AndroidJNIHelper.ConvertToJNIArray(nativeData.Pack());
            
            jvalue[] args = new jvalue[2];
            args[0].i = (int)stateKey;
            args[1].l = conv;
            
            // The method is looked up by name on the client's class on every call; the boolean
            // result goes back to RequestSave, which ignores it.
            IntPtr methodID = AndroidJNIHelper.GetMethodID(SaveGameClient.GetRawClass(), "writeSavedGames");
            bool writeResult = AndroidJNI.CallBooleanMethod(SaveGameClient.GetRawObject(), methodID, args);
            return writeResult;
        }
        
        /// <summary>
        /// クラウドストレージへのデータ書き込みが終了しているかどうか
        /// </summary>
        private bool isWriteSavedGamesFinished()
        {
            // Same waiting rule as isReadSavedGamesFinished: false until Java isWaiting returns
            // true.
            bool waiting = SaveGameClient.Call<bool>("isWaiting");
            if(!waiting) {
                return false;
            }
            
            Log("End writing");
            
            // Conflict again wins over the status code. Unlike the read path, the code comes from
            // the Java field mStatusCode rather than from getStatusCode, and nothing is unpacked.
            if(isConflict()) {
                Log("Snapshot conflicted.");
                status = STATUS_CODE.SNAPSHOT_CONFLICT;
                return true;
            }
            
            status = (STATUS_CODE)SaveGameClient.Get<int>("mStatusCode");
            return true;
        }
        
        /// <summary>
        /// Conflictを検出したか
        /// </summary>
        /// <return>Conflictを検出したか</return>
        private bool isConflict()
        {
            // Reads the Java field directly; used by both the write poll and
            // RequestLoadConflictVersions.
            return SaveGameClient.Get<bool>("mIsConflict");
        }
        
        /// <summary>
        /// Conflictの解消に失敗したか
        /// </summary>
        /// <return>Conflictの解消に失敗したか</return>
        private bool isResolveingConflictFailed()
        {
            return SaveGameClient.Call<bool>("isResolveConflictFailed");
        }
        
        /// <summary>
        /// Conflictを解消する
        /// </summary>
        /// <param name="stateKey">クラウドストレージへのバージョン</param>
        private bool resolveSavedGamesConflict(uint stateKey, bool useServerVersion)
        {
            // The key is cast to int like the read and write keys; ResolveConflict ignores the
            // boolean result.
            return SaveGameClient.Call<bool>("resolveConflict", (int)stateKey, useServerVersion);
        }
        
        /// <summary>
        /// クラウド上のデータを使用するかどうかを設定
        /// </summary>
        public void setUseServerVersion(bool f)
        {
            mUseServerVersion = f;
            SaveGameClient.Call("setUseServerVersion", f);
        }
        
        /// <summary>
        /// クラウドストレージからデータを読み込む
        /// </summary>
        private void getLocalVersion(NativeData nativeData)
        {
            // A null array means Java has no copy: the method returns quietly, leaves nativeData
            // as it was and sets no error status. Otherwise Unpack rebuilds nativeData from the
            // bytes.
            byte[] readed = SaveGameClient.Call<byte[]>("getLocalVersion");
            if(readed == null) {
                Log("data is empty");
                /* ロード失敗、ごめんなさいの看板は立てない。 */
                return;
            }
            nativeData.Unpack(readed);
        }
        
        /// <summary>
        /// クラウドストレージからデータを読み込む
        /// </summary>
        private void getServerVersion(NativeData nativeData)
        {
            // Same as getLocalVersion but for the server copy; only RequestLoadConflictVersions
            // calls it.
            byte[] readed = SaveGameClient.Call<byte[]>("getServerVersion");
            if(readed == null) {
                Log("data is empty");
                /* ロード失敗、ごめんなさいの看板は立てない。 */
                return;
            }
            nativeData.Unpack(readed);
        }
        
        /// <summary>
        /// Androidのダイアログ用文字列設定（Javaへの受け渡し用）
        /// </summary>
        /// <param name="category">文字列の種類</param>
        /// <param name="str">受け渡したい文字列</param>
        private void SetString(UI category, string str)
        {
            // Only the four scalar categories map to Java fields; array categories and unknown
            // values are logged, and nothing is written.
            string itemstr = string.Empty;
            switch(category)
            {
                case UI.Title:
                    itemstr = "mUITitle";
                    break;
                case UI.Message:
                    itemstr = "mUIMessage";
                    break;
                case UI.Ok:
                    itemstr = "mUIOk";
                    break;
                case UI.Cancel:
                    itemstr = "mUICancel";
                    break;
                case UI.Items:
                case UI.SubItems:
                    LogError("SetString : str is not array but selected category is "+category+".");
                    return;
                default:
                    LogError("SetString : Undefined category.");
                    return;
            }
            
            SaveGameClient.Set(itemstr, str);
        }
        
        /// <summary>
        /// Androidのダイアログ用文字列設定（Javaへの受け渡し用）
        /// </summary>
        /// <param name="category">文字列の種類</param>
        /// <param name="str">受け渡したい文字列</param>
        private void SetString(UI category, string[] str)
        {
            // Items and SubItems map to their Java array fields, and the strings are converted to
            // a Java object first; an unknown category is logged and returns without writing.
            string itemstr = string.Empty;
            switch(category)
            {
                case UI.Title:
                case UI.Message:
                case UI.Ok:
                case UI.Cancel:
                    LogError("SetString : str is array but selected category is "+category+".");
                    break;
                case UI.Items:
                    itemstr = "mUIItems";
                    break;
                case UI.SubItems:
                    itemstr = "mUISubItems";
                    break;
                default:
                    LogError("SetString : Undefined category.");
                    return;
            }
            
            SaveGameClient.Set(itemstr, AndroidPluginHelper.straryToJObj(str));
        }
        
        /// <summary>
        /// SavedGame画面を表示
        /// </summary>
        public void showSavedGame()
        {
            SaveGameClient.Call("showSavedGamesUI");
        }
        
        /// <summary>
        /// 進捗ダイアログを表示
        /// </summary>
        public void showProgressDialog(string message)
        {
            // The dialog methods only start native UI. Results are read later by polling the
            // matching isDissmissed flag and then its result getter.
            SaveGameClient.Call("showProgressDialogBinding", message);
        }
        
        /// <summary>
        /// 進捗ダイアログを非表示
        /// </summary>
        public void dissmissProgressDialog()
        {
            SaveGameClient.Call("dissmissProgressDialog");
        }
        
        /// <summary>
        /// 情報ダイアログを表示
        /// </summary>
        public void showInfoDialog(string message, string title, string ok)
        {
            SaveGameClient.Call("showInfoDialog", message, title, ok);
        }
        
        /// <summary>
        /// 情報ダイアログを受け取ってるか？
        /// </summary>
        public bool isDissmissedInfoDialog()
        {
            return SaveGameClient.Get<bool>("mIsDissmissedInfoDialog");
        }
        
        /// <summary>
        /// 確認ダイアログを表示
        /// </summary>
        public void showConfirmDialog(string message, string title, string ok, string cancel)
        {
            SaveGameClient.Call("showConfirmDialog", message, title, ok, cancel);
        }
        
        /// <summary>
        /// 確認ダイアログを受け取ってるか？
        /// </summary>
        public bool isDissmissedConfirmDialog()
        {
            // Polled until true; then getConfirmResult tells whether OK was pressed, and
            // isCanceledConfirmDialog reports a cancel through a separate field.
            return SaveGameClient.Get<bool>("mIsDissmissedConfirmDialog");
        }
        
        /// <summary>
        /// 確認ダイアログでOKが押されたか？
        /// </summary>
        public bool getConfirmResult()
        {
            return SaveGameClient.Get<bool>("mConfirmedResult");
        }
        
        /// <summary>
        /// 選択ダイアログを表示
        /// </summary>
        public void showSelectDialog(string title, string ok, string[] items, uint num)
        {
            // num only gates the call: 0 shows nothing and leaves every result flag as it was;
            // otherwise the whole items array is sent, whatever num says. Once
            // isDissmissedSelectDialog turns true, getSelectedNum reads the choice.
            if(num == 0)
            {
                return;
            }
            
            SaveGameClient.Call("showSelectDialog", title, ok, AndroidPluginHelper.straryToJObj(items));
        }
        
        /// <summary>
        /// 選択ダイアログを実行したか？
        /// </summary>
        public bool isDissmissedSelectDialog()
        {
            return SaveGameClient.Get<bool>("mIsDissmissedSelectDialog");
        }
        
        /// <summary>
        /// 選択番号を取得
        /// </summary>
        public int getSelectedNum()
        {
            return SaveGameClient.Get<int>("mSelectedNum");
        }
        
        /// <summary>
        /// キャンセルボタンが付いた選択ダイアログを表示
        /// </summary>
        public void showSelectCancelableDialog(string title, string ok, string cancel, string[] items, uint num)
        {
            if(num == 0)
            {
                return;
            }
            
            // Unlike showSelectDialog, the strings travel through Java fields set by SetString, so
            // all of them are set before the no-argument Java call reads them. Results come from
            // isDissmissedSelectCancelableDialog, the selected-index getter and the pressed-button
            // getter.
            SetString(UI.Title, title);
            SetString(UI.Ok, ok);
            SetString(UI.Cancel, cancel);
            SetString(UI.Items, items);
            SaveGameClient.Call("showSelectCancelableDialog");
        }
        
        /// <summary>
        /// キャンセル可能な選択ダイアログを実行したか？
        /// </summary>
        public bool isDissmissedSelectCancelableDialog()
        {
            return SaveGameClient.Get<bool>("mIsDissmissedSelectCancelableDialog");
        }
        
        /// <summary>
        /// 選択番号を取得
        /// </summary>
        public int getSelectCancelableSelectedNum()
        {
            return SaveGameClient.Get<int>("mSelectCancelableSelectedNum");
        }
        
        /// <summary>
        /// 押されたボタンを取得
        /// </summary>
        public int getSelectCancelableSelectedButton()
        {
            return SaveGameClient.Get<int>("mSelectCancelableSelectedButton");
        }
        
        /// <summary>
        /// 確認ダイアログがキャンセルされたか？
        /// </summary>
        public bool isCanceledConfirmDialog()
        {
            return SaveGameClient.Get<bool>("mIsCanceledConfirmDialog");
        }
        
        /// <summary>
        /// リスト選択ダイアログを表示
        /// </summary>
        public void showListViewDialog(string title, string ok, string[] items, string[] subitems, uint num)
        {
            // Same zero check as showSelectDialog. items and subitems are sent as two separate
            // arrays, and getListViewSelectedNum reads the chosen index once
            // isDissmissedListViewDialog turns true.
            if(num == 0)
            {
                return;
            }
            
            SaveGameClient.Call("showListViewDialog", title, ok, AndroidPluginHelper.straryToJObj(items), AndroidPluginHelper.straryToJObj(subitems));
        }
        
        /// <summary>
        /// リスト選択ダイアログを実行したか？
        /// </summary>
        public bool isDissmissedListViewDialog()
        {
            return SaveGameClient.Get<bool>("mIsDissmissedListViewDialog");
        }
        
        /// <summary>
        /// リスト選択ダイアログでのアイテム選択番号を取得
        /// </summary>
        public int getListViewSelectedNum()
        {
            return SaveGameClient.Get<int>("mListViewSelectedNum");
        }
    }
}
