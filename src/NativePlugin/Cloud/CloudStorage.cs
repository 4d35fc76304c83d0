using System;
using UnityEngine;

namespace NativePlugin.Cloud
{
    public abstract class CloudStorage : MonoBehaviour
    {
        #region STATUS
        public enum STATUS
        {
            OK = 0,
            CONFLICT,
            DATA_NOT_EXIST,                     // In Load: file not found
            LOAD_SIZE_EXCEEDED,
            SAVE_SIZE_EXCEEDED,

            STATE_KEY_LIMIT_EXCEEDED,

            NETWORK_ERROR,

            INTERNAL_ERROR,
            TIMED_OUT,
            GOOGLE_DRIVE_ERROR,

            UNKNOWN_ERROR = 10,
            SUCCEED = OK, CONFLICTED = CONFLICT, NOT_FOUND = DATA_NOT_EXIST, OVER_QUOTA = SAVE_SIZE_EXCEEDED, SERVER_ERROR = INTERNAL_ERROR, STORAGE_ERROR = GOOGLE_DRIVE_ERROR, TIMEOUT = TIMED_OUT, NOT_IMPLEMENTED = UNKNOWN_ERROR, STATE_KEY_NOT_FOUND = DATA_NOT_EXIST,
        };
        #endregion

        #region ModuleVersion
        public const uint   SYSTEM_VERSION = 0;
        #endregion

        #region Function

        private static CloudStorage _Instance = null;
        public virtual string   TAG { get { return "[CloudStorage] "; } }


        public static AndroidCloudStorage    ACS
        {
            get { return (AndroidCloudStorage)_Instance; }
        }
        public static iOSCloudStorage    ICS
        {
            get { throw new InvalidOperationException("[CloudStorage] ICS only works on iOS."); }
        }

        public static CloudStorage Instance
        {
            get
            {
                return _Instance;
            }
        }
        public static bool IsReady
        {
            get
            {
                if (Instance == null) return false;
                return true;
            }
        }

        private static bool _IsSetup;

        protected uint      mAppVersion;
        protected uint      mStateKey;
        protected uint      mStatus;

        private void Awake()
        {
            if (_IsSetup)
            {
                UnityEngine.Object.Destroy(this);
                return;
            }
            _IsSetup    = true;
            _Instance = this;
            DontDestroyOnLoad(this);
        }
        protected virtual void OnDestroy()
        {
            if (_Instance == this)
            {
                _IsSetup    = false;
                _Instance = null;
            }
        }

        public uint getSystemVersion()
        {
            return CloudStorage.SYSTEM_VERSION;
        }

        public uint AppVersion
        {
            get { return mAppVersion; }
            set { mAppVersion = value; }
        }

        public uint StateKey
        {
            get { return mStateKey; }
            set { mStateKey = value; }
        }

        public uint getStatus()
        {
            return mStatus;
        }

        public virtual void RequestLoad(CloudData pCloudData)
        {
        }

        public virtual void RequestSave(CloudData pCloudData)
        {
#if UNITY_ANDROID
            var header  = pCloudData.getHeader();
            header.systemVersion    = SYSTEM_VERSION;
            header.appVersion = mAppVersion;
            header.lastModifiedTime = System.DateTime.Now.ToString("yy/MM/dd HH:mm:ss");
            header.model    = SystemInfo.deviceModel;
            pCloudData.mNativeData.mHeader  = header;
#endif
        }

        public virtual void Begin()
        {
        }

        public virtual void End()
        {
        }

        public virtual void BeginInitialize()
        {
            Log("Start.");
            mAppVersion = 0;
            mStatus     = (uint)STATUS.OK;
            mStateKey   = 0;

            initialize();
        }

        public abstract bool isLoadFinished();
        public abstract bool isSaveFinished();

        public abstract void RequestLoadConflictVersions(CloudVersions pCloudVersions);

        public abstract bool isLoadConflictVersionsFinished();

        public abstract void ResolveConflict(CloudVersion pCloudVersion);

        public abstract bool isResolveConflictFinished();

        public abstract bool isResolveConflictFailed();

        public void Log(string message)
        {
            Debug.Log(TAG + message);
        }
        public void LogError(string message)
        {
            Debug.LogError(TAG + message);
        }

        public abstract void initialize();
        public abstract bool isInitialized();
        public abstract bool isAvailable();
        #endregion
    }
}
