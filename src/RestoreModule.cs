/*
 * Drives purchase restoration as a state machine that advances once per frame from Update.
 * Restore() stores the request type and callbacks and opens a confirmation dialog; accepting leads
 * to Restore, which waits for the purchaser to initialize, then RestoreAndroid, which asks for the
 * restore and polls for its result, and finally RestoreOk, whose button calls the success
 * callback. Cancelling, a failed network check or giving up at a timeout dialog calls the error
 * callback, and every path ends back in Init. The download and resource-load states share one
 * progress bar: the download fills 0 to 0.8, and the LoadData coroutine fills the rest. An empty
 * flag file under the prefs path marks a pending restore, and the Android and download-wait states
 * delete it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Preference;
using AB;
using NativePlugin;

/// <summary>
/// 復元モジュール.
/// </summary>
public class RestoreModule : MonoBehaviour
{
    /// <summary>
    /// 状態.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Idle state with empty handlers; every ending returns here, and Restore() can leave it at
        /// any time.
        /// </summary>
        Init,                               /// 初期化.

        RestoreFirstDialog,                 /// 復元ダイアログ表示.
        Restore,                            /// 復元.
        RestoreWaitCanUseIsContentDownload, /// IsContentDownloadが呼び出し可能になるの待ち.
        RestoreAndroid,                     /// 復元処理(Android).
        RestoreDownload,                    /// 復元ダウンロード待ち.
        TimeOutDialog,                      /// タイムアウトダイアログ.

        RestoreResourceLoad,                /// 復元リソース読込待ち.

        RestoreOk,                          /// 復元

        /// <summary>
        /// Does nothing and so holds the machine while the retry dialog opened by the Restore state
        /// is shown, until its button re-enters Restore.
        /// </summary>
        Wait,                               /// 待機.
    }

    /// <summary>
    /// リクエスト
    /// </summary>
    public enum RequestType
    {
        OK,
        OK_CANCEL,
        DEFAULT,
    }

    //==================================================================

    [System.SerializableAttribute()]
    private class StateMachine : global::StateMachine<State> { }                   ///!< ステートマシン.
    /// <summary>
    /// Built and filled in Awake. Each Setup method's lambdas capture their own locals (counters,
    /// timers), which therefore outlive a single visit and are reset in that state's enter handler.
    /// </summary>
    private StateMachine _StateMachine;                                            ///!< ステートマシン.

    /// <summary>
    /// 復元フラグのファイル名.
    /// </summary>
    private const string HAVE_TO_RESTORE_FILE_NAME = "haveToRestore.flag";

    /// <summary>
    /// Written by the LoadData coroutine in the range 0 to 1 and read every frame by the
    /// resource-load state; _IsEndLoad becomes true only when the coroutine finishes.
    /// </summary>
    private float _LoadRate;
    private bool _IsEndLoad;

    /// <summary>
    /// 復元フラグ（仮）のファイル名.
    /// </summary>
    public static string HaveToRestoreFileName { get { return HAVE_TO_RESTORE_FILE_NAME; } }

    /// <summary>
    /// 復元フラグ（仮）のパス.
    /// </summary>
    public static string HaveToRestoreFilePath { get { return FastPrefs._Path + "/" + HAVE_TO_RESTORE_FILE_NAME; } }

    private RequestType _RequestType;
    /// <summary>
    /// Either callback may be null; each call site checks first.
    /// </summary>
    private System.Action _OnRestoreSuccess;
    private System.Action _OnRestoreError;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        _OnRestoreSuccess = null;
        _OnRestoreError = null;
        _LoadRate = 0.0f;
        _IsEndLoad = false;

        // Every state is registered before the first SetState call.
        _StateMachine = new StateMachine();
        SetupStateInit();
        SetupStateRestore();
        SetupStateRestoreWaitCanUseIsContentDownload();
        SetupStateRestoreDownload();
        SetupStateRestoreAndroid();
        SetupStateRestoreFirstDialog();
        SetupStateRestoreTimeOutDialog();
        SetupStateRestoreResourceLoad();
        SetupStateRestoreOk();
        SetupStateWait();

        _StateMachine.SetStateMachineName<RestoreModule>(this, string.Empty, true);
        _StateMachine.SetState(State.Init, true, true);
    }

    /// <summary>
    /// 毎フレーム更新.
    /// </summary>
    private void Update()
    {
        _StateMachine.UpdateState();
    }

    /// <summary>
    /// 復元開始.
    /// </summary>
    public void Restore(RequestType type, System.Action success, System.Action error)
    {
        // SetState runs whatever the current state is, so a second call in mid-flow replaces the
        // callbacks and starts again at the first dialog.
        _RequestType = type;
        _OnRestoreSuccess = success;
        _OnRestoreError = error;
        _StateMachine.SetState(State.RestoreFirstDialog, true, true);
    }

    /// <summary>
    /// 復元状態にする
    /// </summary>
    public static void CreateRestoreFlag()
    {
        // File.CreateText creates or truncates the file, and the writer is closed at once, so only
        // the file's existence carries meaning.
        StreamWriter writer = File.CreateText(HaveToRestoreFilePath);
        writer.Close();
    }

    /// <summary>
    /// 復元状態を解除する
    /// </summary>
    public static void DeleteRestoreFlag()
    {
        // The existence check makes this a no-op when no flag file is present.
        if (File.Exists(HaveToRestoreFilePath))
        {
            File.Delete(HaveToRestoreFilePath);
        }
    }

    //==================================================================

    /// <summary>
    /// 状態：初期化.
    /// </summary>
    private void SetupStateInit()
    {
        var state = State.Init;

        System.Action enter = () =>
        {
        };
        System.Action update = () =>
        {
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：復元ダイアログ表示.
    /// </summary>
    private void SetupStateRestoreFirstDialog()
    {
        State state = State.RestoreFirstDialog;

        System.Action enter = () =>
        {
            Debug.Log ("RestoreModule : RestoreFirstDialog");
            // OK and DEFAULT pick one dialog and OK_CANCEL another; an unknown value only logs and
            // keeps the initial id.
            string dialogId = "dia_0006";
            switch (_RequestType)
            {
                case RequestType.OK:
                    dialogId = "dia_0007";
                    break;
                case RequestType.OK_CANCEL:
                    dialogId = "dia_0006";
                    break;
                case RequestType.DEFAULT:
                    dialogId = "dia_0007";
                    break;
                default:
                    Debug.Log ("RestoreModule : Request Type Has Not Been Set !!");
                    break;
            }
            DialogSystem.ButtonEvents bevent = new DialogSystem.ButtonEvents ();
            // The first button moves on to the actual restore; the second reports an error and
            // returns to Init.
            bevent.button0event = () =>
            {
                _StateMachine.SetState(State.Restore, true, true);
            };
            bevent.button1event = () =>
            {
                if (_OnRestoreError != null)
                {
                    _OnRestoreError();
                }
                _StateMachine.SetState(State.Init, true, true);
            };
            Singleton<DialogSystem>.Ins.CreateDialog (dialogId, bevent);
        };
        System.Action update = () =>
        {
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：復元.
    /// </summary>
    private void SetupStateRestore()
    {
        State state = State.Restore;

        // Captured by the lambdas below and reset in enter, so coming back from the retry dialog
        // starts a fresh wait.
        int count = 0;
        bool requested = false;
        GameTimer failuer = new GameTimer (15.0f);

        System.Action enter = () =>
        {
            Debug.Log("RestoreModule : Restore");
            count = 0;
            requested = false;
            Singleton<ShopItemMan>.Ins.OnTriggerInitialize ();
            Singleton<DialogSystem>.Ins.CreateDialog ("dia_3000");
            Singleton<DialogSystem>.Ins.OpenLoadingDialog ();
            // The loading dialog opened here is closed by this state's exit handler, whichever
            // state follows.
            failuer.ResetTime ();
        };
        System.Action update = () =>
        {
            ++count;
            // count delays the check until the second update after enter at the earliest (first
            // update: count 1, skipped), and requested makes sure only one decision is made per
            // visit.
            if (count >= 2 && Singleton<Purchase.Purchaser>.Ins.IsInitialized () && !requested)
            {
                requested = true;
                Debug.Log ("RestoreModule : Restore Requested !!");
                if (!Singleton<Purchase.Purchaser>.Ins.IsNetworkAndEndInitialized ())
                {
                    if (_OnRestoreError != null)
                    {
                        _OnRestoreError ();
                    }
                    _StateMachine.SetState (State.Init, true, true);
                }
                else
                {
                    /// 復元実行
                    _StateMachine.SetState (State.RestoreAndroid, true, true);
                }
                // Returning here skips the timeout check in the frame the decision is made.
                return;
            }

            // failuer advances by 1 each update while waiting; if it runs out before a request was
            // made, a one-button retry dialog appears and the machine parks in Wait until that
            // button re-enters Restore.
            failuer.Update (1f);
            if (failuer.IsTimeUp () && !requested)
            {
                Debug.Log ("RestoreModule : Restore Request Time Out !!");
                string dialogId = "dia_0005";
                DialogSystem.ButtonEvents bevent = new DialogSystem.ButtonEvents ();
                bevent.button0event = () =>
                {
                    _StateMachine.SetState (State.Restore, true, true);
                    
                };
                Singleton<DialogSystem>.Ins.CreateDialog (dialogId, bevent);
                _StateMachine.SetState (State.Wait, true, true);
            }
        };
        System.Action exit = () =>
        {
            Singleton<DialogSystem>.Ins.CloseLoadingDialog ();
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：IsContentDownloadが呼び出し可能になるの待ち.
    /// </summary>
    private void SetupStateRestoreWaitCanUseIsContentDownload()
    {
        State state = State.RestoreWaitCanUseIsContentDownload;

        System.Action enter = () =>
        {
            Debug.Log ("RestoreModule : RestoreWaitCanUseIsContentDownload");
            // The pending-restore flag file is removed as soon as this state is entered.
            DeleteRestoreFlag();
        };
        System.Action update = () =>
        {
            if (Singleton<Purchase.Purchaser>.Ins.IsStartDownLoad)
            {
                _StateMachine.SetState(State.RestoreDownload, true, true);
            }
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：復元ダウンロード待ち.
    /// </summary>
    private void SetupStateRestoreDownload()
    {
        State state = State.RestoreDownload;

        // timer sets a minimum stay: it caps the shown progress and must be up before leaving.
        // failuer measures only how long the reported progress has stayed unchanged.
        GameTimer timer = new GameTimer (0.5f);
        GameTimer failuer = new GameTimer (15.0f);

        float tmpProgressTime = 0;

        System.Action enter = () =>
        {
            Singleton<DialogSystem>.Ins.CreateDialog ("dia_3001");
            Singleton<DialogSystem>.Ins.OpenLoadingDialog (true);
            Singleton<DialogSystem>.Ins.SetProgress (0.0f);
            Singleton<Purchase.Purchaser>.Ins.BeginAllDownLoad ();
            timer.ResetTime ();
            failuer.ResetTime ();
            tmpProgressTime = 0;
        };
        System.Action update = () =>
        {
            timer.Update (1f);

            float tmpNowTime = HostingDownloader.GetDownloadProgress ();
            // The bar shows the lower of download progress and timer rate, scaled into 0 to 0.8;
            // for example progress 0.9 with timer rate 0.5 shows 0.4.
            float rate = Mathf.Min(tmpNowTime, timer.TimeRate);

            Singleton<DialogSystem>.Ins.SetProgress (rate * 0.8f);

            // Exact equality: any change in reported progress restarts failuer, so a timeout needs
            // the progress to stay exactly unchanged.
            if (tmpProgressTime == tmpNowTime)
            {
                failuer.Update (1f);
            }
            else
            {
                tmpProgressTime = tmpNowTime;
                failuer.ResetTime ();
            }
            // Completion needs both the purchaser to have stopped downloading and the minimum time
            // to have passed; it is checked before the timeout, so completion wins if both hold in
            // the same frame.
            if (!Singleton<Purchase.Purchaser>.Ins.IsAllDownloading && timer.IsTimeUp ())
            {
                _StateMachine.SetState(State.RestoreResourceLoad, true, true);
            }
            else if (failuer.IsTimeUp ())
            {
                // The loading dialog is closed here because this state's exit handler is empty.
                Singleton<DialogSystem>.Ins.CloseLoadingDialog (); 
                _StateMachine.SetState (State.TimeOutDialog, true, true);
            }
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：タイムアウトダイアログ表示
    /// </summary>
    private void SetupStateRestoreTimeOutDialog()
    {
        State state = State.TimeOutDialog;

        System.Action enter = () =>
        {
            DialogSystem.ButtonEvents bevent = new DialogSystem.ButtonEvents();
            // Retry goes straight back to RestoreAndroid rather than to the first dialog; the
            // other button reports an error and ends in Init.
            bevent.button0event = () =>
            {
                _StateMachine.SetState(State.RestoreAndroid, true, true);
            };
            bevent.button1event = () =>
            {
                if (_OnRestoreError != null)
                {
                    _OnRestoreError();
                }
                _StateMachine.SetState(State.Init, true, true);
            };
            Singleton<DialogSystem>.Ins.CreateDialog("dia_3002", bevent);
        };
        System.Action update = () =>
        {
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：復元処理(Android)
    /// </summary>
    private void SetupStateRestoreAndroid()
    {
        State state = State.RestoreAndroid;

        // While timer.Update(1f) returns false the update handler returns early, so failuer
        // advances and the purchaser is polled only on updates that pass this gate.
        GameTimer failuer = new GameTimer (10.0f);
        GameTimer timer = new GameTimer(0.5f);

        System.Action enter = () =>
        {
            Debug.Log ("RestoreModule : RestoreAndroid");
            // The restore request is sent once on entry, before the loading dialog opens; the flag
            // file is deleted here as well.
            Singleton<Purchase.Purchaser>.Ins.RestoreAndroid ();
            Singleton<DialogSystem>.Ins.CreateDialog ("dia_3000");
            Singleton<DialogSystem>.Ins.OpenLoadingDialog ();
            failuer.ResetTime ();
            timer.ResetTime();
            DeleteRestoreFlag();
        };
        System.Action update = () =>
        {
            if (!timer.Update(1f))
            {
                return;
            }

            failuer.Update (1f);
            // Success is checked first, so a finished download wins over a timeout or a reported
            // failure in the same update.
            if (Singleton<Purchase.Purchaser>.Ins.IsTierDownloadEnd ())
            {
                _StateMachine.SetState (State.RestoreOk, true, true);
            }
            else if (failuer.IsTimeUp () || Singleton<Purchase.Purchaser>.Ins.IsTireFailuer ())
            {
                _StateMachine.SetState (State.TimeOutDialog, true, true);
            }
        };
        System.Action exit = () =>
        {
            Singleton<DialogSystem>.Ins.CloseLoadingDialog ();
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：復元リソース読込待ち.
    /// </summary>
    private void SetupStateRestoreResourceLoad()
    {
        State state = State.RestoreResourceLoad;

        System.Action enter = () =>
        {
            // The resource list is reset before the loaders start; the coroutine runs on this
            // component.
            AssetMediator.ResetResourceList();

            StartCoroutine(LoadData());
        };
        System.Action update = () =>
        {
            // Maps load progress into the last fifth of the bar, e.g. _LoadRate 0.5 shows 0.9.
            Singleton<DialogSystem>.Ins.SetProgress (0.8f + _LoadRate * 0.2f);
            if (_IsEndLoad)
            {
                _StateMachine.SetState(State.RestoreOk, true, true);
            }
        };
        System.Action exit = () =>
        {
            Singleton<DialogSystem>.Ins.CloseLoadingDialog ();
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：復元
    /// </summary>
    private void SetupStateRestoreOk()
    {
        State state = State.RestoreOk;

        System.Action enter = () =>
        {
            DialogSystem.ButtonEvents bevent = new DialogSystem.ButtonEvents();
            bevent.button0event = () =>
            {
                if (_OnRestoreSuccess != null)
                {
                    _OnRestoreSuccess();
                }
                _StateMachine.SetState(State.Init, true, true);
            };
            Singleton<DialogSystem>.Ins.CreateDialog ("dia_0010", bevent);
        };
        System.Action update = () =>
        {
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    /// <summary>
    /// 状態：待機
    /// </summary>
    private void SetupStateWait()
    {
        State state = State.Wait;

        System.Action enter = () =>
        {
        };
        System.Action update = () =>
        {
        };
        System.Action exit = () =>
        {
        };

        _StateMachine.Add(state, enter, update, exit);
    }

    private IEnumerator LoadData()
    {
        // Both are reset first so a finished flag from an earlier run cannot end this one early.
        _IsEndLoad = false;
        _LoadRate = 0;

        // The three loaders run strictly one after another, each started only after the previous
        // reports IsEndLoad.
        ResourceManager.StartLoad();

        while (!ResourceManager.IsEndLoad)
        {
            // The stages fill 0 to 0.33, 0.33 to 0.66 and 0.66 to 0.99; e.g. halfway through the
            // second stage gives 0.33 + 0.165 = 0.495. yield return 0 waits one frame.
            _LoadRate = 0.33f * UINpcResourceManager.LoadRate;
            yield return 0;
        }

        UINpcResourceManager.StartLoad();

        while (!UINpcResourceManager.IsEndLoad)
        {
            _LoadRate = 0.33f + 0.33f * UINpcResourceManager.LoadRate;
            yield return 0;
        }

        AnimationLoader.StartLoad();

        while (!AnimationLoader.IsEndLoad)
        {
            _LoadRate = 0.66f + 0.33f * AnimationLoader.LoadRate;
            yield return 0;
        }

        // Set to exactly 1 after the last stage, then the end flag lets the resource-load state
        // move on.
        _LoadRate = 1.0f;
        _IsEndLoad = true;
    }
}
