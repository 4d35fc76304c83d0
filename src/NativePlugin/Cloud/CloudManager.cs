/*
 * Runs cloud save and load as a per-frame state machine in one singleton component. The public
 * Begin methods record the slot, data and callback and set a starting status. Update then calls
 * the handler that matches mStatus every frame, and each handler moves the machine on with
 * ChangeState. The base class handles only start-up and the availability check: it waits for the
 * CloudStorage singleton to exist and finish initializing, then settles in IDLE. Save, load,
 * conflict and select steps are abstract or empty virtual hooks that platform subclasses fill in.
 * Dialog texts are parsed lazily from a comma-separated data file into a table keyed by
 * ALERTVIEWTAG, and results come back through callbacks that fire once and are then cleared.
 */
#define DEFINE_RELEASE
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace NativePlugin.Cloud
{
    public abstract class CloudManager : MonoBehaviour
    {
        #region ENUM

        /// <summary>
        /// Numbered in blocks so each phase has its own range; members without a value count up
        /// from the block start, so SAVE_CHECK_EXIST is 101 and LOAD_DOWNLOAD is 201.
        /// </summary>
        protected enum STATUS
        {
            NONE = 0,

            INITIALIZE_START = 1,
            INITIALIZING,
            INITIALIZED,
            CHECKFILE,

            IDLE = 10,
            SELECTACTION = 20,

            CHECK_AVAILABLE = 40,

            SAVE_START = 100,
            SAVE_CHECK_EXIST,
            SAVE_OPEN,
            SAVE_WRITE,
            SAVE_CLOSE,
            SAVE_VIEW_SUCCESS,
            SAVE_VIEW_ERROR,
            SAVE_VIEW_WAIT,

            LOAD_START = 200,
            LOAD_DOWNLOAD,
            LOAD_READ,
            LOAD_CLOSE,
            LOAD_VIEW_SUCCESS,
            LOAD_VIEW_ERROR_FILENOTFOUND,
            LOAD_VIEW_ERROR_ETC,
            LOAD_VIEW_WAIT,

            CONFLICT_START = 300,
            CONFLICT_RESOLVE,
            CONFLICT_WAIT,
            CONFLICT_RESOLVING,
            CONFLICT_FINISH,
            CONFLICT_VIEW_ERROR,
            CONFLICT_VIEW_WAIT,

            STOP = 1024,
        };

        /// <summary>
        /// Indexes cloud save slots; MAX equals the number of real slots (one here) and is not
        /// itself a slot, and CLOUDFILE_NAME holds one name per slot in the same order.
        /// </summary>
        public enum CLOUDFILE_IDX
        {
            MAIN = 0,

            MAX,
        };

        /// <summary>
        /// Outcome of the last operation, kept in mResult and passed to the save and load
        /// callbacks.
        /// </summary>
        public enum RESULT
        {
            OK = 0,
            NOT_FOUND,
            ERROR,
            CONFLICT_ERROR,
            SUCCESS = OK,
        };

        public enum SELECTACTION
        {
            NONE = 0,

            START,
            UPLOAD,
            DOWNLOAD,
        };

        /// <summary>
        /// The player's choice from the select-action dialog; NONE means no choice yet, which is
        /// what isFinishedSelectAction tests.
        /// </summary>
        public enum ACTION
        {
            NONE = 0,

            CANCEL,
            UPLOAD,
            DOWNLOAD,
        };

        /// <summary>
        /// NONE is set well apart from the button values so it cannot be mistaken for a pressed
        /// button.
        /// </summary>
        public enum SELECT : int
        {
            CANCEL = 0,
            OTHER1,
            OTHER2,

            NONE = 0x270F,
        };

        /// <summary>
        /// Keys the dialog text table; a data-file row must name a member exactly, and GetMessage
        /// throws for any member that has no row.
        /// </summary>
        public enum ALERTVIEWTAG
        {
            NONE = 0,

            GUIDE_SIGNIN,

            CONNECT_FAILED_TIMEDOUT,
            CONNECT_FAILED_INVALID_ACCOUNT,
            CONNECT_FAILED_NETWORK_ERROR,
            CONNECT_FAILED_SERVICE_UPDATE_REQUIRED,
            CONNECT_FAILED_SERVICE_DISABLED,
            CONNECT_FAILED_SERVICE_MISSING,
            CONNECT_FAILED_ETC,

            CLOUD_UNAVAILABLE,

            SELECTACTION,
            BEFORE_UL,
            BEFORE_DL,
            AFTER_UL_SUCCESS,
            AFTER_DL_SUCCESS,
            AFTER_UL_ERROR,
            AFTER_DL_ERROR_FILENOTFOUND,
            AFTER_DL_ERROR_ETC,

            CONFLICT,
            CONFLICT_ERROR,

            GOOGLEDRIVE_UNAVAILABLE,
            FATAL_ERROR,
        };

        protected enum CONFLICT_TYPE
        {
            SAVE,
            LOAD,
        };

        /// <summary>
        /// NONE is -1 so the three locations count from 0 and NUM (3) gives their count.
        /// </summary>
        protected enum CONFLICT_LOCATION
        {
            NONE = -1,
            LOCAL_00,
            SERVER,
            LOCAL_01,
            NUM,
        };

        #endregion

        #region Alert Data
        /// <summary>
        /// Opened through TextAssetUtility.OpenStream; the file is comma-separated text whose first
        /// row names the columns.
        /// </summary>
        private const string _ResourcePath = "Data/80Native/CloudDialog_Alert_Android.bytes";

        /// <summary>
        /// Fields are filled by reflection from the header row, so a column title must equal a
        /// field name here exactly.
        /// </summary>
        public struct AlertText
        {
            public string   title;
            public string   message;
            public string   positive;
            public string   negative;
            public string   other1;
            public string   other2;

        }
        /// <summary>
        /// Null until the first GetMessage call builds it; it is never rebuilt afterwards.
        /// </summary>
        private Dictionary<ALERTVIEWTAG, AlertText>  _TextDataBase;
        #endregion

        #region Variables
        public const uint   MAXNUM_ALERTVIEWTAG = 20;

        /// <summary>
        /// Changed only through ChangeState, so every transition is logged.
        /// </summary>
        protected STATUS                mStatus;
        protected CONFLICT_TYPE         mConflictType;
        protected CONFLICT_LOCATION     mConflictLocation;
        protected CLOUDFILE_IDX         mCloudFileIndex;
        protected CloudData             mCloudData;
        protected CloudVersions         mCloudVersions;

        protected RESULT                mResult;
        protected float                 mDownloadTime;

        protected SELECTACTION          mSelectActionStatus;

        /// <summary>
        /// Reset to NONE by BeginSelectAction; isFinishedSelectAction reports a choice once this is
        /// set to anything else.
        /// </summary>
        protected ACTION                mUserSelectAction;
        protected uint                  mButtonIndex;

        /// <summary>
        /// Stored by the Begin methods and fired once by OnCheckedAvailability, OnSaved and
        /// OnLoaded, which clear them afterwards.
        /// </summary>
        protected Action<bool>          mOnCheckedAvailabilityCallback;
        protected Action<RESULT>        mOnSavedCallback;
        protected Action<RESULT, NativeData> mOnLoadedCallback;
        #endregion

        #region State
        /// <summary>
        /// Subclasses supply the first step of the select, save, load and conflict flows; the base
        /// class only enters these states.
        /// </summary>
        protected abstract void StateSelectAction();
        protected abstract void StateSaveStart();
        protected abstract void StateLoadStart();
        protected abstract void StateConflictStart();
        #endregion

        #region Function

        /// <summary>
        /// Filled by the first instance's Awake; _IsSetup makes any later instance destroy itself.
        /// </summary>
        private static CloudManager     _Instance  = null;
        private static bool             _IsSetup = false;
        protected static readonly string[]    CLOUDFILE_NAME = {
            "palm.dat"
        };

        #region AlertData

        /// <summary>
        /// Builds _TextDataBase from the data file. The first line lists column titles; every later
        /// line is one dialog whose first column is an ALERTVIEWTAG name and whose other columns
        /// fill the AlertText field named by the title in the same column.
        /// </summary>
        private void    InitializeDataBase()
        {
            // Returns at once if the table exists, so the file is parsed at most once.
            if (_TextDataBase != null)
            {
                Log("DataBase already initialized.");
                return;
            }
            _TextDataBase = new Dictionary<ALERTVIEWTAG, AlertText>();

            var file    = TextAssetUtility.OpenStream(_ResourcePath);
            using (StreamReader reader = new StreamReader(file))
            {
                // Header row: titles[0] matches the tag column, and titles[1] onward name
                // AlertText fields.
                string line = reader.ReadLine();
                var titles = line.Split(',');

                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    var tokens = line.Split(',');
                    // First tokens item should be tag name.
                    var tagName = tokens[0];
                    ALERTVIEWTAG    tag;
                    // Enum.Parse is case-sensitive and throws on unknown names; such rows are
                    // logged and skipped so one bad row does not stop the load.
                    try
                    {
                        tag = (ALERTVIEWTAG)Enum.Parse(typeof(ALERTVIEWTAG), tagName);
                    }
                    catch
                    {
                        LogError("Undefined id \"" + tagName + "\" detected in CloudDialog_Alert.bytes!! entry skipped.");
                        continue;
                    }
                    // AlertText is a struct, so it is boxed once and every SetValue writes into
                    // that same box; setting fields on an unboxed struct through reflection would
                    // change only a temporary copy.
                    object  box = new AlertText();
                    for (int i = 1, num = titles.Length; i < num; ++i)
                    {
                        // An empty title cell leaves that column unused.
                        if (string.IsNullOrEmpty(titles[i]))
                        {
                            continue;
                        }
                        var field = typeof(AlertText).GetField(titles[i]);
                        // Escape text becomes real line breaks; \\r\\n is replaced first, because
                        // replacing \\n first would leave a stray \\r in front of each break.
                        field.SetValue(
                            box, tokens[i]
                            .Replace("\\r\\n", Environment.NewLine)
                            .Replace("\\n", Environment.NewLine)
                            .Replace("/n", Environment.NewLine)
                        );
                    }
                    AlertText   entry = (AlertText)box;
                    // Dictionary.Add throws on a duplicate tag, so each tag may appear on only one
                    // row.
                    _TextDataBase.Add(tag, entry);
                }
            }
        }
        /// <summary>
        /// Builds the table on first use, then throws InvalidOperationException if the file had no
        /// row for the tag.
        /// </summary>
        protected AlertText GetMessage(ALERTVIEWTAG tag)
        {
            if (_TextDataBase == null)
            {
                InitializeDataBase();
            }
            AlertText   text;
            if (!_TextDataBase.TryGetValue(tag, out text))
            {
                throw new InvalidOperationException("The id \"" + tag + "\" doesnt exist in CloudDialog_Alert.bytes!");
            }
            return text;
        }
        #endregion

        #region Public funtion
        public virtual string   TAG { get { return "[CloudManager] "; } }

        public static CloudManager Instance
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

        /// <summary>
        /// Only the first instance registers itself, survives scene loads and runs ctor; any later
        /// instance removes its own component at once.
        /// </summary>
        private void Awake()
        {
            if (_IsSetup)
            {
                UnityEngine.Object.Destroy(this);
                return;
            }
            _IsSetup = true;
            _Instance = this;
            DontDestroyOnLoad(this);

            ctor();
        }
        /// <summary>
        /// Clears the singleton only when this is the registered instance, so destroying a
        /// duplicate does not reset it.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_Instance == this)
            {
                _IsSetup = false;
                _Instance = null;
            }
        }

        #region Get Properties

        public RESULT   Result
        {
            get { return mResult; }
        }

        /// <summary>
        /// Writes are ignored unless the machine is IDLE, so the slot cannot change mid-operation;
        /// BeginSaveCloud and BeginLoadCloud set the field directly instead.
        /// </summary>
        public CLOUDFILE_IDX    CloudFileIndex
        {
            get { return mCloudFileIndex; }
            set { if (mStatus == STATUS.IDLE) { mCloudFileIndex = value; } }
        }
        #endregion

        #region Log
        protected void  Log(string message)
        {
            Debug.Log(TAG + message);
        }
        protected void    LogError(string message)
        {
            Debug.LogError(TAG + message);
        }
        #endregion

        #region Constructor / Update
        /// <summary>
        /// Used in place of a constructor, since Unity creates the component; it is called from
        /// Awake and leaves mStatus at NONE, so nothing runs until BeginInitialize.
        /// </summary>
        protected virtual void ctor()
        {
            mStatus = STATUS.NONE;
            mResult = RESULT.OK;
            mCloudFileIndex = CLOUDFILE_IDX.MAIN;
            mConflictType = CONFLICT_TYPE.SAVE;
            mSelectActionStatus = SELECTACTION.NONE;
            mCloudData = new CloudData();
            mCloudVersions = new CloudVersions();
            mOnSavedCallback    = null;
            mOnLoadedCallback   = null;
        }

        /// <summary>
        /// Called by Unity every frame, so a state handler runs again each frame until it calls
        /// ChangeState.
        /// </summary>
        protected void    Update()
        {
            UpdateState();
        }
        #endregion

        #region State-machine
        /// <summary>
        /// Runs one handler per call, so after a ChangeState the new state's handler first runs on
        /// the next frame.
        /// </summary>
        protected void UpdateState()
        {
            switch (mStatus)
            {
            case STATUS.NONE:
                break;

            case STATUS.INITIALIZE_START:
                StateInitializeStart();
                break;

            case STATUS.INITIALIZING:
                StateInitializing();
                break;

            case STATUS.INITIALIZED:
                StateInitialized();
                break;

            case STATUS.CHECKFILE:
                StateCheckFile();
                break;

            case STATUS.IDLE:
                StateIdle();
                break;

            case STATUS.SELECTACTION:
                StateSelectAction();
                break;

            case STATUS.CHECK_AVAILABLE:
                StateCheckAvailable();
                break;

            case STATUS.SAVE_START:
                StateSaveStart();
                break;

            case STATUS.SAVE_CHECK_EXIST:
                StateSaveExist();
                break;

            case STATUS.SAVE_OPEN:
                StateSaveOpen();
                break;

            case STATUS.SAVE_CLOSE:
                StateSaveClose();
                break;

            case STATUS.SAVE_WRITE:
                StateSaveWrite();
                break;

            case STATUS.SAVE_VIEW_SUCCESS:
                StateSaveViewSuccess();
                break;

            case STATUS.SAVE_VIEW_ERROR:
                StateSaveViewError();
                break;

            case STATUS.SAVE_VIEW_WAIT:
                StateSaveViewWait();
                break;

            case STATUS.LOAD_START:
                StateLoadStart();
                break;

            case STATUS.LOAD_DOWNLOAD:
                StateLoadDownLoad();
                break;

            case STATUS.LOAD_CLOSE:
                StateLoadClose();
                break;

            case STATUS.LOAD_READ:
                StateLoadRead();
                break;

            case STATUS.LOAD_VIEW_SUCCESS:
                StateLoadViewSuccess();
                break;

            case STATUS.LOAD_VIEW_ERROR_FILENOTFOUND:
                StateLoadViewErrorFileNotFound();
                break;

            case STATUS.LOAD_VIEW_ERROR_ETC:
                StateLoadViewErrorEtc();
                break;

            case STATUS.LOAD_VIEW_WAIT:
                StateLoadViewWait();
                break;

            case STATUS.CONFLICT_START:
                StateConflictStart();
                break;

            case STATUS.CONFLICT_RESOLVE:
                StateConflictResolve();
                break;

            case STATUS.CONFLICT_WAIT:
                StateConflictWait();
                break;

            case STATUS.CONFLICT_RESOLVING:
                StateConflictResolving();
                break;

            case STATUS.CONFLICT_FINISH:
                StateConflictFinish();
                break;

            case STATUS.CONFLICT_VIEW_ERROR:
                StateConflictViewError();
                break;

            case STATUS.CONFLICT_VIEW_WAIT:
                StateConflictViewWait();
                break;

            case STATUS.STOP:
                StateStop();
                break;

            // Reached only when mStatus holds a value that is not a STATUS member, such as one
            // produced by a cast.
            default:
                Log("update : impossible status.");
                break;

            }
        }
        protected void ChangeState(STATUS state)
        {
            Log("Change State : " + mStatus.ToString() + " -> " + state.ToString());
            mStatus = state;
        }
        /// <summary>
        /// True if the current state equals any of the arguments; false when called with none.
        /// </summary>
        protected bool CheckStateIs(params STATUS[] state)
        {
            foreach (var s in state)
            {
                if (mStatus == s) return true;
            }
            return false;
        }

        #region State Loop by Status
        /// <summary>
        /// Start-up takes one step per frame: wait for a CloudStorage instance, then for it to
        /// report initialized, then pass through INITIALIZED and CHECKFILE to IDLE.
        /// </summary>
        protected virtual void StateInitializeStart()
        {
            if (CloudStorage.Instance != null)
            {
                ChangeState(STATUS.INITIALIZING);
            }
        }

        protected virtual void StateInitializing()
        {
            if (CloudStorage.Instance.isInitialized())
            {
                ChangeState(STATUS.INITIALIZED);
            }
        }

        /// <summary>
        /// Clears any earlier result as start-up completes.
        /// </summary>
        protected virtual void StateInitialized()
        {
            ChangeState(STATUS.CHECKFILE);
            mResult = RESULT.OK;
        }
        protected virtual void StateCheckFile()
        {
            ChangeState(STATUS.IDLE);
        }

        protected virtual void StateIdle()
        {
        }

        /// <summary>
        /// The base returns to IDLE without firing mOnCheckedAvailabilityCallback; subclass
        /// overrides do the check and report the outcome.
        /// </summary>
        protected virtual void StateCheckAvailable()
        {
            ChangeState(STATUS.IDLE);
        }

        /// <summary>
        /// Empty hooks: the base enters these states, but only subclass overrides move the machine
        /// on, so without an override it stays in that state.
        /// </summary>
        protected virtual void StateSaveExist()
        {
        }

        protected virtual void StateSaveOpen()
        {
        }

        protected virtual void StateSaveClose()
        {
        }

        protected virtual void StateSaveWrite()
        {
        }

        protected virtual void StateSaveViewSuccess()
        {
        }

        protected virtual void StateSaveViewError()
        {
        }

        protected virtual void StateSaveViewWait()
        {
        }

        protected virtual void StateLoadDownLoad()
        {
        }

        protected virtual void StateLoadClose()
        {
        }

        protected virtual void StateLoadRead()
        {
        }

        protected virtual void StateLoadViewSuccess()
        {
        }

        protected virtual void StateLoadViewErrorFileNotFound()
        {
        }
        protected virtual void StateLoadViewErrorEtc()
        {
        }

        protected virtual void StateLoadViewWait()
        {
        }


        protected virtual void StateConflictResolve()
        {
        }

        protected virtual void StateConflictWait()
        {
        }

        protected virtual void StateConflictResolving()
        {
        }

        protected virtual void StateConflictFinish()
        {
        }
        protected virtual void StateConflictViewError()
        {
        }

        protected virtual void StateConflictViewWait()
        {
        }

        protected virtual void StateStop()
        {
        }
        #endregion

        #endregion

        /// <summary>
        /// StateInitializing polls CloudStorage, so the storage must also be initialized before
        /// this chain can reach IDLE.
        /// </summary>
        public virtual void BeginInitialize()
        {
            ChangeState(STATUS.INITIALIZE_START);
        }

        /// <summary>
        /// True only after start-up has finished and no operation is running; expects the
        /// CloudStorage singleton to exist.
        /// </summary>
        public bool isIdle()
        {
            return CloudStorage.Instance.isInitialized() && CheckStateIs(STATUS.IDLE);
        }
        public bool isCloudAvailable()
        {
            return CloudStorage.Instance.isAvailable();
        }
        /// <summary>
        /// Replaces any callback that has not fired yet.
        /// </summary>
        public virtual void BeginCheckAvailable(System.Action<bool> ev = null)
        {
            mOnCheckedAvailabilityCallback  = ev;
            ChangeState(STATUS.CHECK_AVAILABLE);
        }

        /// <summary>
        /// Passes size bytes of data to mCloudData, then enters SAVE_START; any save callback that
        /// has not fired yet is replaced.
        /// </summary>
        public virtual void BeginSaveCloud(CLOUDFILE_IDX idx, byte[] data, uint size,
                                            System.Action<RESULT> ev = null)
        {
            mCloudFileIndex = idx;
            mCloudData.allocBuffer(size);
            mCloudData.setData(data, size);
            mOnSavedCallback    = ev;
            ChangeState(STATUS.SAVE_START);
        }

        /// <summary>
        /// The callback receives the result and the loaded NativeData.
        /// </summary>
        public virtual void BeginLoadCloud(CLOUDFILE_IDX idx,
                                            Action<RESULT, NativeData> ev = null)
        {
            mCloudFileIndex = idx;
            mOnLoadedCallback   = ev;
            ChangeState(STATUS.LOAD_START);
        }

        /// <summary>
        /// Resets the button index and the previous choice before the dialog opens, so
        /// isFinishedSelectAction stays false until the player picks again.
        /// </summary>
        public void BeginSelectAction()
        {
            ResetButtonIndex();
            ResetUserSelectedAction();
            CallAlertView(ALERTVIEWTAG.SELECTACTION);
            ChangeState(STATUS.SELECTACTION);
            mSelectActionStatus = SELECTACTION.START;
        }


        /// <summary>
        /// Shows the dialog directly without a state change; the other CallView methods only switch
        /// to a view state whose subclass handler does the showing.
        /// </summary>
        public virtual void CallView_CloudUnavailable()
        {
            CallAlertView(ALERTVIEWTAG.CLOUD_UNAVAILABLE);
        }
        public virtual void CallView_SaveSuccess()
        {
            ChangeState(STATUS.SAVE_VIEW_SUCCESS);
        }
        public virtual void CallView_SaveError()
        {
            ChangeState(STATUS.SAVE_VIEW_ERROR);
        }
        public virtual void CallView_LoadSuccess()
        {
            ChangeState(STATUS.LOAD_VIEW_SUCCESS);
        }
        public virtual void CallView_LoadErrorFileNotFound()
        {
            ChangeState(STATUS.LOAD_VIEW_ERROR_FILENOTFOUND);
        }
        public virtual void CallView_LoadErrorEtc()
        {
            ChangeState(STATUS.LOAD_VIEW_ERROR_ETC);
        }

        public virtual void CallView_ConflictError()
        {
            ChangeState(STATUS.CONFLICT_VIEW_ERROR);
        }

        /// <summary>
        /// The base always reports no dialog as showing; subclasses that have real dialogs override
        /// both overloads.
        /// </summary>
        public virtual bool isAlertViewActive(ALERTVIEWTAG tag)
        {
            return false;
        }
        public virtual bool isAlertViewActive()
        {
            return false;
        }

        public bool isFinishedSelectAction() { return mUserSelectAction != ACTION.NONE; }

        public ACTION GetUserSelectAction() { return mUserSelectAction; }
        public void ResetUserSelectedAction() { mUserSelectAction = ACTION.NONE; }


        public abstract void CallAlertView(ALERTVIEWTAG tag);
        public abstract uint    GetButtonIndex();

        public abstract void ResetButtonIndex();
        #endregion

        #region Event
        /// <summary>
        /// Clears the callback as it fires, so each BeginSaveCloud reports at most once; the
        /// field is cleared before Invoke, so a callback may start another save with a new one.
        /// </summary>
        protected virtual void OnSaved(RESULT result)
        {
            if (null != mOnSavedCallback)
            {
                var callback = mOnSavedCallback;
                mOnSavedCallback    = null;
                callback.Invoke(result);
            }
        }

        protected virtual void OnLoaded(RESULT result , NativeData native)
        {
            if (null != mOnLoadedCallback)
            {
                var callback = mOnLoadedCallback;
                mOnLoadedCallback   = null;
                callback.Invoke(result, native);
            }
        }
        protected virtual void OnCheckedAvailability(bool result)
        {
            if (null != mOnCheckedAvailabilityCallback)
            {
                mOnCheckedAvailabilityCallback.Invoke(result);
                mOnCheckedAvailabilityCallback  = null;
            }
        }
        #endregion

        #endregion
    }
}
