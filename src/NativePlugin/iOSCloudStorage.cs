/*
 * Adapts the shared cloud storage interface to a native iOS bridge, whose calls start work and
 * whose status getters are polled for completion. Loads run in coroutines that wait frame by frame
 * for the bridge and then copy the returned bytes, a header followed by a body, into the caller's
 * NativeData. Saves join header and body into one buffer with the same layout. Callers poll the
 * isXFinished methods, which turn the bridge status into the base class status in mStatus.
 * Conflicts are handled in order: load the current version, then each conflicting version one per
 * poll, then resolve using the chosen version's entry and fileVersion handles.
 */
#define DEFINE_RELEASE
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using AOT;
using System.Security.Cryptography;
using UnityEngine;
using NativePlugin;
using NativePlugin.Cloud;
using Status = NativePlugin.Cloud.CloudStorage.STATUS;
namespace NativePlugin
{
    public class iOSCloudStorage : CloudStorage
    {
        /// <summary>
        /// Members are cast directly from the bridge's integer status, so their order must keep
        /// matching the native codes. Each isXFinished method maps only the codes that can arise
        /// for its own operation.
        /// </summary>
        public enum iOSCloudStatusCode
        {
            STATUS_OK = 0,                      ///< OK
            STATUS_CONFLICT,                    ///< At least one unresolved conflict detected.
            STATUS_CREATE_ERROR,                ///< Fail to create state data.
            STATUS_OPEN_ERROR,                  ///< Fail to open state data.
            STATUS_READ_ERROR,                  ///< Fail to read state data. ( Not connect server. etc.)
            STATUS_WRITE_ERROR,                 ///< Fail to write state data. ( Not connect server. etc.)
            STATUS_CLOSE_ERROR,                 ///< Fail to close state data.
            STATUS_REMOVE_ERROR,                ///< Fail to delete state data.
            STATUS_STATE_KEY_NOT_FOUND,         ///< The state data doesn't exist.
            STATUS_STATE_KEY_LIMIT_EXCEEDED,    ///< The state data size or number of entries limit has been exceeded.
        }

        /// <summary>
        /// Read back through initStatus; SUCCESS is zero and the others follow in declaration
        /// order, matching the integer the bridge returns.
        /// </summary>
        public enum iOSCloudInitResult:int
        {
            //~< 初期化処理が成功.
            SUCCESS =0,
            //~ iCloudのバージョンが古い
            OLD_VERSION ,
            //~ iCloudにサインインていない
            NOT_SIGNEDIN ,
            //~ その他.
            INTERNAL_ERROR
        };
        /**
         @brief Conflict解決リクエストの戻り値.
         */
        public enum iOSCloudResolveResult
        {
            //!< 初期値.
            NONE = 0,
            //!< 正常にConflict解決されました.
            OK,
            //!< すでにConflictは解決処理が進行中です.
            ALREADY,
            //!< Conflict解決を試みたバージョン情報が最新ではなかった為失敗しました. 再度バージョンリストを取得してください.
            ENTRY_UPDATE,
        };
        public override string       TAG
        {
            get
            {
                return "[ICS] "; 
            }
                
        }
        //!< 写本の状態が取得できます
        public iOSCloudStatusCode status       { get{ return (iOSCloudStatusCode )iOSCloudStorageBridge.getStatus();}}
        //!< 初期化の状態が取得できます
        public iOSCloudInitResult initStatus   { get { return (iOSCloudInitResult)iOSCloudStorageBridge.getInitStatus();} }
        //!< conflictの状態が取得できます
        public iOSCloudResolveResult resolveStatus { get{ return( iOSCloudResolveResult)iOSCloudStorageBridge.getResolveStatus(); } }
        
        /// <summary>
        /// クラウドからの読み込みが完了したか
        /// </summary>
        public bool isReadFinished { get { return iOSCloudStorageBridge.isReadFinished(); } }
        /// <summary>
        /// クラウドへの書き込みが完了したか
        /// </summary>
        public bool isWriteFinished { get { return iOSCloudStorageBridge.isWriteFinished(); } }
        /// <summary>
        /// クラウドからの削除が完了したか
        /// </summary>
        public bool isRemoveFinished { get { return iOSCloudStorageBridge.isRemoveFinished(); } }
        /// <summary>
        /// クラウドからの切り替え情報読み込みが完了したか
        /// </summary>
        public bool isReadVersionFinished{ get{ return iOSCloudStorageBridge.isReadVersionFinished(); } }
        /// <summary>
        /// Stays true for the whole life of a load coroutine, including the copy made after the
        /// bridge reports done. The finished checks test it, so a caller never sees completion
        /// while the managed data is still being filled. All three coroutines share this one flag,
        /// so only one load should run at a time.
        /// </summary>
        private bool IsLoading = false;
        public iOSCloudStorage()
        {
        }
        /// <summary>
        /// Loads the current version into the targets carried by Data. The bridge fills entry and
        /// fileVersion through ref, the coroutine polls once per frame until the version read is
        /// done, and then it copies the version's bytes into Data.NativeData.
        /// isLoadConflictVersionsFinished waits for IsLoading to drop before it queues the
        /// conflicting versions.
        /// </summary>
        IEnumerator iOSLoadCurrentVersion(RequestLoadVersionData Data)
        {
            IsLoading = true;
            IntPtr   Dummy1 = IntPtr.Zero;
            int       Dummy2 = 0;

            // Cleared before the call so that a zero after the wait means the bridge left that
            // handle unset.
            Data.NativeVersion.entry       = IntPtr.Zero;
            Data.NativeVersion.fileVersion = IntPtr.Zero;

            Debug.Log("[iOSCloudStorage]readCurrentVersion");
            iOSCloudStorageBridge.readCurrentVersion(Data.stateKey,
                                        ref Data.NativeVersion.entry,
                                        ref Data.NativeVersion.fileVersion,
                                        ref Dummy1,
                                        ref Dummy2);
            
            // At least one frame passes before the bridge is first polled.
            yield return new WaitForEndOfFrame();
            
            while (! iOSCloudStorageBridge.isReadVersionFinished ())
            {
                yield return new WaitForEndOfFrame();
            }


            // A missing handle is only logged; the copy below still runs, and a later resolve
            // using this version would pass the zero handles on.
            if( Data.NativeVersion.entry == IntPtr.Zero || Data.NativeVersion.fileVersion == IntPtr.Zero )
            {
                Debug.Log("[iOSCloudStorage]current versionのentry fileversion が　null");
            }

            // If the bridge reports zero bytes, syncVersionData returns without touching
            // NativeData.
            syncVersionData(Data.stateKey, Data.NativeData);
            IsLoading = false;
        }

        /// <summary>
        /// Same flow as iOSLoadCurrentVersion, but for the conflicting version at Data.index.
        /// isLoadConflictVersionsFinished queues these one at a time.
        /// </summary>
        IEnumerator iOSLoadConflictVersionData(RequestLoadConflictVersionData Data)
        {
            IsLoading = true;
            IntPtr Dummy1 = IntPtr.Zero;
            int Dummy2 = 0;


            Debug.Log("[iOSCloudStorage]readConflictVersion index= "+Data.index);
            iOSCloudStorageBridge.readConflictVersion(Data.stateKey,
                                            Data.index,
                                            ref Data.NativeVersion.entry ,
                                            ref Data.NativeVersion.fileVersion ,
                                            ref Dummy1,
                                            ref Dummy2) ;
            
            yield return new WaitForEndOfFrame();
            
            // クラウド処理中待ち
            while ( ! iOSCloudStorageBridge.isReadVersionFinished ())
            {
                yield return new WaitForEndOfFrame();
            }


            if( Data.NativeVersion.entry == IntPtr.Zero || Data.NativeVersion.fileVersion == IntPtr.Zero )
            {
                Debug.Log("[iOSCloudStorage]conflict versionのentry fileversion が　null");
            }


            syncVersionData(Data.stateKey , Data.NativeData );
            IsLoading = false;
        }


        /// <summary>
        /// Reads the document for mStateKey. Once the bridge reports the read finished, it copies
        /// the document into the NativeData of the CloudData given to RequestLoad. On any status
        /// other than STATUS_OK the target is left unchanged, and isLoadFinished reports the error.
        /// </summary>
        IEnumerator iOSLoadCloudData()
        {
            IsLoading = true;
            CloudData c = mCurrentLoadCoundData;
            readDocument(mStateKey, c.mNativeData);

            yield return new WaitForEndOfFrame();
            
            // クラウド処理中待ち
            while ( ! isReadFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            if (status == iOSCloudStatusCode.STATUS_OK)
            {
                syncDocument(mStateKey, c.mNativeData);
            }

            IsLoading = false;


        }
        /// <summary>
        /// クラウドデータがビジーでないか
        /// </summary>
        /// <param name="stateKey">State key.</param>
        public bool isDocumentAvailable(uint stateKey)
        {
            return !isDocumentBusy(stateKey);
        }

        /// <summary>
        /// セーブデータの読み込みをリクエストする
        /// </summary>
        /// <param name="pCloudData">P cloud data.</param>
        public override void RequestLoad( CloudData pCloudData  )
        {
            base.RequestLoad(pCloudData);
            // Stored before the coroutine starts, because iOSLoadCloudData takes its target from
            // this field rather than from a parameter.
            mCurrentLoadCoundData = pCloudData;
            
            StartCoroutine(  iOSLoadCloudData() );
        }


        CloudData CloudDataTmp ;
        CloudData mCurrentLoadCoundData ; // 読み込み先
        /// <summary>
        /// 読み込みが完了しているか
        /// </summary>
        /// <returns><c>true</c>, if load finished was ised, <c>false</c> otherwise.</returns>
        public override bool isLoadFinished()
        {
            // Both checks are needed: the bridge can report the read finished before the coroutine
            // has resumed and copied the data.
            if (!isReadFinished) return false;
            if (IsLoading) return false;
            
            
            // Maps the bridge status onto the base Status in mStatus. Example: STATUS_READ_ERROR
            // becomes Status.STORAGE_ERROR. A code not listed here, such as STATUS_WRITE_ERROR, is
            // logged and leaves mStatus as it was, yet the method still returns true.
            var s = status;
            switch ((iOSCloudStatusCode)s)
            {
            case iOSCloudStatusCode.STATUS_OK:
                mStatus = (uint) Status.OK;
                break;
            case iOSCloudStatusCode.STATUS_CONFLICT:
                mStatus = (uint) Status.CONFLICT;
                break;
            case iOSCloudStatusCode.STATUS_STATE_KEY_NOT_FOUND:
                mStatus = (uint) Status.STATE_KEY_NOT_FOUND;
                break;
            case iOSCloudStatusCode.STATUS_STATE_KEY_LIMIT_EXCEEDED:
                mStatus = (uint) Status.STATE_KEY_LIMIT_EXCEEDED;
                break;
            case iOSCloudStatusCode.STATUS_OPEN_ERROR:
            case iOSCloudStatusCode.STATUS_READ_ERROR:
            case iOSCloudStatusCode.STATUS_CLOSE_ERROR:
                mStatus = (uint) Status.STORAGE_ERROR;
                break;
            default:
                LogError("Impossible read status");
                break;
            }
            return true;
        }
        /// <summary>
        /// セーブデータの書き込みをリクエストする
        /// </summary>
        /// <returns>The save.</returns>
        /// <param name="pCloudData">P cloud data.</param>
        public override void RequestSave( CloudData pCloudData  )
        {
            base.RequestSave(pCloudData);
            // Sends header and body together; completion and result are then polled through
            // isSaveFinished.
            writeDocument(mStateKey, pCloudData.mNativeData);

            return ;
        }
        /// <summary>
        /// 書き込み完了しているか
        /// </summary>
        /// <returns><c>true</c>, if save finished was ised, <c>false</c> otherwise.</returns>
        public override bool isSaveFinished()
        {
            // There is no IsLoading check here because a save runs no coroutine.
            if (!isWriteFinished) return false;
            
            // Only STATUS_OK, STATUS_STATE_KEY_LIMIT_EXCEEDED, STATUS_WRITE_ERROR and
            // STATUS_CLOSE_ERROR are mapped. Any other code, STATUS_CONFLICT included, leaves
            // mStatus unchanged.
            var s = status;
            switch ((iOSCloudStatusCode)s)
            {
            case iOSCloudStatusCode.STATUS_OK:
                mStatus = (uint) Status.OK;
                break;
            case iOSCloudStatusCode.STATUS_STATE_KEY_LIMIT_EXCEEDED:
                mStatus = (uint) Status.STATE_KEY_LIMIT_EXCEEDED;
                break;
            case iOSCloudStatusCode.STATUS_WRITE_ERROR:
            case iOSCloudStatusCode.STATUS_CLOSE_ERROR:
                mStatus = (uint) Status.STORAGE_ERROR;
                break;
            default:
                break;
            }
            return true;
        }

        // コンフリクトが発生しているバージョン一覧を取得する

        CloudVersions mpDestCloudVersions;
        /// <summary>
        /// Index of the next conflicting version to queue; isLoadConflictVersionsFinished advances
        /// it.
        /// </summary>
        uint mNextLoadedConflictVersionIndex;   // ロードを行うバージョンのインデックス
        /// <summary>
        /// Taken from the bridge once per RequestLoadConflictVersions. Conflict indices run from
        /// zero up to this value minus one.
        /// </summary>
        uint mNumOfConflictVersions;            // ロードを行うバージョンの数
        /// <summary>
        /// コンフリクトが起きているバージョンのリストを読み込むリクエストをかける
        /// </summary>
        /// <param name="pCloudVersions">P cloud versions.</param>
        public override void RequestLoadConflictVersions(CloudVersions pCloudVersions)
        {
            // Kept so that later polls can append each conflicting version to this same list.
            mpDestCloudVersions = pCloudVersions;
            pCloudVersions.StateKey = mStateKey;

            mNextLoadedConflictVersionIndex = 0;
            mNumOfConflictVersions = countConflictVersions(mStateKey); // コンフリクトのバージョンをカウント

            // カレントバージョンはコンフリクトバージョンからは取得できない
            // カレントバージョンのロードを先に行う
            var cloudVersion = new CloudVersion(mStateKey);
            cloudVersion.mCloudData = new CloudData();
            cloudVersion.mNativeVersion = new NativeVersion();
            // The current version is always the first element; conflicting versions follow in
            // index order.
            pCloudVersions.Add(cloudVersion);

            RequestLoadVersionData Data = new RequestLoadVersionData();
            Data.stateKey                     =mStateKey;
            Data.NativeData                   = cloudVersion.mCloudData.mNativeData ;
            Data.NativeVersion                = cloudVersion.mNativeVersion ;

            // Started by method name so that Data is passed as the coroutine's single argument.
            StartCoroutine("iOSLoadCurrentVersion", Data);

        }

        /// <summary>
        /// Carries the key and the targets for one version-load coroutine; the conflict variant
        /// adds the index to read.
        /// </summary>
        public class RequestLoadVersionData : UnityEngine.Object
        {
            public uint stateKey;
            public NativeVersion NativeVersion;
            public NativeData NativeData ;
        } ;
        public class RequestLoadConflictVersionData : RequestLoadVersionData
        {
            public uint index ;
        } ;

        /// <summary>
        /// コンフリクトバージョンの読み込みが完了しているか
        /// </summary>
        /// <returns><c>true</c>, if load conflict versions finished was ised, <c>false</c> otherwise.</returns>
        public override bool isLoadConflictVersionsFinished()
        {

            // This method drives the conflict load and must be polled until it returns true. Each
            // poll made while no read or coroutine is running and the status is STATUS_OK queues
            // the next conflict index and returns false. Example: with two conflicts, the first
            // idle poll after the current version starts index 0, the next starts index 1, and the
            // third returns true with three entries in the list.
            if (! isReadVersionFinished) return false;
            if (IsLoading) return false;


            switch (status)
            {
                case iOSCloudStatusCode.STATUS_OK:
                    mStatus = (uint)Status.OK;
                    if (mNextLoadedConflictVersionIndex < mNumOfConflictVersions)
                    {
                        var cloudVersion = new CloudVersion(mStateKey);
                        cloudVersion.mCloudData = new CloudData();
                        cloudVersion.mNativeVersion = new NativeVersion();
                        mpDestCloudVersions.Add(cloudVersion);

                        RequestLoadConflictVersionData Data = new RequestLoadConflictVersionData();
                        Data.stateKey = mStateKey;
                        Data.NativeData = cloudVersion.mCloudData.mNativeData;
                        Data.NativeVersion = cloudVersion.mNativeVersion;
                        Data.index = mNextLoadedConflictVersionIndex;

                        StartCoroutine("iOSLoadConflictVersionData", Data);
                        mNextLoadedConflictVersionIndex++;
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                // Any error status ends the load with an error; any other status keeps the
                // method returning false.
                case iOSCloudStatusCode.STATUS_STATE_KEY_NOT_FOUND:
                    mStatus = (uint)Status.STATE_KEY_NOT_FOUND;
                    return true;
                case iOSCloudStatusCode.STATUS_STATE_KEY_LIMIT_EXCEEDED:
                    mStatus = (uint)Status.STATE_KEY_LIMIT_EXCEEDED;
                    return true;
                case iOSCloudStatusCode.STATUS_CREATE_ERROR:
                case iOSCloudStatusCode.STATUS_OPEN_ERROR:
                case iOSCloudStatusCode.STATUS_READ_ERROR:
                case iOSCloudStatusCode.STATUS_WRITE_ERROR:
                case iOSCloudStatusCode.STATUS_CLOSE_ERROR:
                case iOSCloudStatusCode.STATUS_REMOVE_ERROR:
                    mStatus = (uint)Status.STORAGE_ERROR;
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// コンフリクトの解決をリクエストする
        /// </summary>
        /// <param name="pCloudVersion">P cloud version.</param>
        public override void ResolveConflict (CloudVersion pCloudVersion)
        {
            // The version's entry and fileVersion handles come from an earlier
            // RequestLoadConflictVersions, so that load has to finish first. The outcome is polled
            // through isResolveConflictFinished.
            resolveConflict(pCloudVersion.mStateKey , pCloudVersion.mNativeVersion);
        }
        /// <summary>
        /// コンフリクトの解決ができたか
        /// </summary>
        public override bool isResolveConflictFinished()
        {
            // Any result other than NONE counts as finished and sets Status.OK, including ALREADY
            // and ENTRY_UPDATE. Callers that need to tell these apart can read resolveStatus.
            var rs = iOSCloudStorageBridge.getResolveStatus();
            
            if (rs == (uint)iOSCloudResolveResult.NONE) // 未終了
                return false;

            mStatus = (uint)Status.OK;
            return true;
        }
        /// <summary>
        /// コンフリクトの解決ができなかった時の判定
        /// </summary>
        public override bool isResolveConflictFailed()
        {
            // iOSの場合、解決できなかったなどの判定が無くので対応しません。
            // コールバックで処理を変えて、処理を行う必要があります。
            return false;
        }


        /// <summary>
        /// 書き込み、読み込みの結果を取得
        /// </summary>
        public iOSCloudStatusCode getStatus()
        {
            return (iOSCloudStatusCode)iOSCloudStorageBridge.getStatus();
        }

        public override void initialize()
        {
            iOSCloudStorageBridge.initialize();
        }
        
        public override bool isInitialized()
        {
            return iOSCloudStorageBridge.isInitialized();
        }

        public override bool isAvailable()
        {
            return iOSCloudStorageBridge.isAvailable();
        }

        public override void Begin()
        {
            iOSCloudStorageBridge.begin();
        }


        public override void End()
        {
            iOSCloudStorageBridge.end();
        }

        /// <summary>
        /// stateKeyに対応するデータが使用可能か。
        /// </summary>
        /// <returns><c>true</c>, if document busy was ised, <c>false</c> otherwise.</returns>
        /// <param name="stateKey">State key.</param>
        public bool isDocumentBusy(uint stateKey)
        {
            return iOSCloudStorageBridge.isDocumentBusy(stateKey);
        }

        /// <summary>
        /// クラウドからのドキュメントの読込
        /// </summary>
        /// <param name="stateKey">State key.</param>
        /// <param name="NativeData">Native data.</param>
        public void readDocument(uint stateKey, NativeData NativeData)
        {
            // The bridge gets zeroed ref slots. The bytes are fetched afterwards through
            // syncDocument, once isReadFinished is true.
            IntPtr dummy1 = IntPtr.Zero;
            int dummy2 = 0;
            iOSCloudStorageBridge.readDocument(stateKey, ref dummy1, ref dummy2);
        }
        /// <summary>
        /// クラウドからのデータの読込後、NVに保存する
        /// </summary>
        /// <param name="stateKey">State key.</param>
        /// <param name="NativeData">Native data.</param>
        public void syncDocument(uint stateKey, NativeData NativeData)
        {

            // The native buffer is the header, whose length is Marshal.SizeOf of mHeader, followed
            // by the body; writeDocument builds the same layout. Example: 1040 bytes with a
            // 16-byte header give a 1024-byte body for write and 16 bytes for ToHeader.
            IntPtr bytes = IntPtr.Zero;
            int size = 0;

            iOSCloudStorageBridge.syncByteData(ref bytes, ref size);
            // Zero size means there is nothing to copy, and NativeData keeps its previous
            // contents.
            if (size == 0)
            { return; }
            Debug.Log("DataSize = "+size);
            byte[] managedArray = new byte[size];
            // The bridge's buffer is copied into managed memory at once; the pointer itself is not
            // kept.
            Marshal.Copy(bytes, managedArray, 0, size);
            
            int headsize = Marshal.SizeOf(NativeData.mHeader);
            int datasize = size - headsize; 
            
            IntPtr PBody = Marshal.AllocHGlobal(datasize);
            
            IntPtr pHeader = Marshal.AllocHGlobal(headsize);
            
            Marshal.Copy(managedArray, 0, pHeader, headsize);
            Marshal.Copy(managedArray, headsize, PBody, datasize);
            
            byte[] bodyarray =  new byte[datasize];
            byte[] headarray =  new byte[headsize];
            Marshal.Copy(PBody, bodyarray, 0, datasize);
            Marshal.Copy(pHeader, headarray, 0, headsize); 
            Marshal.FreeHGlobal(PBody);
            Marshal.FreeHGlobal(pHeader);

            NativeData.write(bodyarray);
            NativeData.mHeader = NativeData.ToHeader(headarray);
        }
        /// <summary>
        /// Same header and body split as syncDocument, but used after a version read instead of a
        /// document read.
        /// </summary>
        public void syncVersionData(uint stateKey, NativeData NativeData)
        {
            
            IntPtr bytes = IntPtr.Zero;
            int size = 0;
            
            iOSCloudStorageBridge.syncVersionData(ref bytes, ref size);
            if (size == 0)
            { return; }
            Debug.Log("DataSize = "+size);
            byte[] managedArray = new byte[size];
            Marshal.Copy(bytes, managedArray, 0, size);
            
            int headsize = Marshal.SizeOf(NativeData.mHeader);
            int datasize = size - headsize; 
            
            IntPtr PBody = Marshal.AllocHGlobal(datasize);
            
            IntPtr pHeader = Marshal.AllocHGlobal(headsize);
            
            Marshal.Copy(managedArray, 0, pHeader, headsize);
            Marshal.Copy(managedArray, headsize, PBody, datasize);
            
            byte[] bodyarray =  new byte[datasize];
            byte[] headarray =  new byte[headsize];
            Marshal.Copy(PBody, bodyarray, 0, datasize);
            Marshal.Copy(pHeader, headarray, 0, headsize); 
            Marshal.FreeHGlobal(PBody);
            Marshal.FreeHGlobal(pHeader);
            
            NativeData.write(bodyarray);
            NativeData.mHeader = NativeData.ToHeader(headarray);
        }
        /// <summary>
        /// NVからNCにデータを書き込む
        /// </summary>
        /// <param name="stateKey">State key.</param>
        /// <param name="NativeData">Native data.</param>
        public void writeDocument(uint stateKey, NativeData NativeData)
        {
            // Builds the buffer that syncDocument expects: the header bytes from HeaderToBytes,
            // then mRawData. Example: mRawDataSize 1024 with a 16-byte header sends 1040 bytes.
            // The copy uses the computed size, so the header bytes and mRawData together must be
            // at least that long.
            int size = (int)NativeData.mRawDataSize;
            int headsize = Marshal.SizeOf(NativeData.mHeader);
            size = size + headsize;
            
            byte[] rawdata = (byte[]) NativeData.mRawData;
            byte[] header = (byte[]) NativeData.HeaderToBytes();
            
            byte[] fulldata = ( header.Concat( (byte[])rawdata)).ToArray();
            
            IntPtr pfulldata = Marshal.AllocHGlobal(size);
            Marshal.Copy(fulldata, 0, pfulldata, size);
            // Completion of this write is polled through isWriteFinished.
            iOSCloudStorageBridge.writeDocument(stateKey, ref pfulldata, ref size);
        }
        /// <summary>
        /// クラウドに保存されているドキュメントの削除
        /// </summary>
        /// <param name="stateKey">State key.</param>
        public void removeDocument(uint stateKey)
        {
        }


        /// <summary>
        /// クラウドから現在のバージョンの詳細を取得する
        /// </summary>
        public void readCurrentVersion(uint stateKey,
                                       NativeVersion nativeVersion,
                                       NativeData nativeData)
        {
            // Starts the same native read as iOSLoadCurrentVersion but neither waits nor copies
            // bytes. Poll isReadVersionFinished, then call syncVersionData afterwards.
            IntPtr dummy1 = IntPtr.Zero;
            int dummy2 = 0;
            iOSCloudStorageBridge.readCurrentVersion(stateKey,
                                        ref nativeVersion.entry,
                                        ref nativeVersion.fileVersion,
                                        ref dummy1,
                                        ref dummy2);
        }
        /// <summary>
        /// クラウドからコンフリクトしているデータの数を取得する
        /// </summary>
        public uint countConflictVersions(uint stateKey)
        {
            return iOSCloudStorageBridge.countConflictVersions(stateKey);
        }
        /// <summary>
        /// このインデックスのコンフリクトしているバージョンを取得する
        /// </summary>
        public void readconflictVersion(uint stateKey,
                                        uint index,
                                        NativeVersion nativeVersion,
                                        NativeData nativeData)
        {
            // Non-waiting form of the read in iOSLoadConflictVersionData; index counts from zero
            // up to the value of countConflictVersions.
            IntPtr dummy1 = IntPtr.Zero;
            int dummy2 = 0;
            iOSCloudStorageBridge.readConflictVersion(stateKey,
                                            index,
                                            ref nativeVersion.entry,
                                            ref nativeVersion.fileVersion,
                                            ref dummy1,
                                            ref dummy2);
        }

        // 選択したバージョンのデータで書き込みする

        public void resolveConflict(uint stateKey, NativeVersion nativeVersion)
        {
            iOSCloudStorageBridge.resolveConflict(stateKey,
                                              nativeVersion.entry,
                                              nativeVersion.fileVersion);
        }

        // デバイスの名称を取得する
        public string getDeviceName()
        {
            return SystemInfo.deviceName;
        }

        // デバイスのモデル名を取得する
        public string getDeviceModel()
        {
            return SystemInfo.deviceModel;
        }

        private void debugLogStatusCode()
        {
        }

    } // class iOSCloudStorage
} // namespace NativePlugin
