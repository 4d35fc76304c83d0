/*
 * Runs the Android start-up flow as states of one StateMachine. The FENNEFEN logo fades in, then
 * the storage permission is checked and requested when needed. Next the player confirms the extra
 * OBB data, it is fetched, and a failed fetch shows an error dialog whose button retries. Awake
 * registers every state before Start enters FENNEFEN, and Update advances the current state once
 * per frame. A state leaves only by calling SetState, from its per-frame delegate or from a dialog
 * or loader callback, and every successful path ends in Uninit, which loads scene index 1.
 */
using AB;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OBBLoadSystem : UIMonoBehaviour
{
    /// <summary>
    /// Maps the logo timer's clamped progress to the logo's alpha, so this curve alone shapes the
    /// fade.
    /// </summary>
    [SerializeField]
    AnimationCurve _animCurve = new AnimationCurve();
    /// <summary>
    /// Receives Text and IsFlag from LoadEpisode2Symbol; Ver is never copied into it.
    /// </summary>
    Data _Data = new Data();
    /// <summary>
    /// Shared by the permission, reclaim and download-confirmation dialogs; each Init rebinds its
    /// text and OK action.
    /// </summary>
    Dialog_1_3 _checkDialog = new Dialog_1_3();
    Dialog_1_3 _errorDialog = new Dialog_1_3();
    Dialog_Loading _loadingDialog = new Dialog_Loading();
    StateMachine _stateMachine = new StateMachine();

    /// <summary>
    /// All states are registered here, before Start runs, so every SetState target already exists
    /// when the flow begins.
    /// </summary>
    private void Awake()
    {
        // それぞれの状態を取得
        // FENNEFEN
        SetupStateFENNEFEN();
        SetupStateCheckPermission();
        SetupStateDialogPermission();
        SetupStatePermission();
        SetupStateReclaimPermission();
        // OBBのチェック
        SetupStateCheckOBB();
        // ダイアログ表示
        SetupStateDialog();
        // ロード
        SetupStateLoad();
        // エラー画面
        SetupStateError();
        // OBBロード破棄
        SetupStateUninit();

        // 状態機械名を設定
        _stateMachine.SetStateMachineName<OBBLoadSystem>(this, string.Empty, true);
    }

    void Start()
    {
        _stateMachine.SetState(State.FENNEFEN, true, true);
    }

    private void Update()
    {
        // stateをUpdate
        _stateMachine.UpdateState();
    }

    /// <summary>
    /// Downloads text from UIDef.StylishMotokuru at low thread priority; only text that contains
    /// all of "Ver", "Text" and "IsFlag" is parsed, and only IsFlag and Text are kept.
    /// </summary>
    IEnumerator LoadEpisode2Symbol()
    {
        // wwwに関して
        // URLの初期化
        using (var www = new WWW(UIDef.StylishMotokuru))
        {
            // スレッドの優先度付け
            www.threadPriority = ThreadPriority.Low;
            // wwwの処理を待機
            yield return www;
            var json = www.text;
            // Ver,Text,IsFlagがあるか確認
            if (json.Contains("Ver")
                && json.Contains("Text")
                && json.Contains("IsFlag"))
            {
                var data = JsonUtility.FromJson<Data>(json);
                _Data.IsFlag = data.IsFlag;
                _Data.Text = data.Text;
            }
        }
    }

    void SetupStateFENNEFEN()
    {
        var fennefenLogo = GetDeepChildComponent<SpriteRenderer>("title_fennefen_0");
        var timer = new GameTimer(4.0f);

        // The logo stays white and only its alpha changes each frame; once the 4.0 timer reports
        // IsTimeUp the flow moves on to CheckPermission.
        _stateMachine.Add(
            State.FENNEFEN,
            () => { },
            () =>
            {
                Color c = Color.white;
                c.a = _animCurve.Evaluate(timer.ClampTimeRate);
                fennefenLogo.color = c;

                if (timer.IsTimeUp())
                {
                    _stateMachine.SetState(State.CheckPermission);
                }
                timer.Update();
            },
            () => { });
    }

    void SetupStateCheckPermission()
    {
        // Asks only when IsMarshmallow is true and external storage is not yet granted; in every
        // other case the flow goes straight to CheckOBB.
        _stateMachine.Add(
            State.CheckPermission,
            () => { },
            () =>
            {
                // Permissionが切れてないかと、取得できてるか確認
                var isAndroidM = NativePlugin.AndroidPermissionBridge.IsMarshmallow();
                var per = NativePlugin.AndroidPermissionBridge.Permission.EXTERNAL_STORAGE;
                var isPermission = NativePlugin.AndroidPermissionBridge.HasPermission(per);
                if (isAndroidM && !isPermission)
                {
                    _stateMachine.SetState(State.DialogPermission);
                }
                else
                {
                    // ロードに移行する
                    _stateMachine.SetState(State.CheckOBB);
                }
            },
            () => { });
    }

    void SetupStateDialogPermission()
    {
        _stateMachine.Add(
            State.DialogPermission,
            (pre) =>
            {
                Action act = () =>
                {
                    // PermissionのOKが押されたからリクエストする処理に行く
                    _stateMachine.SetState(State.Permission);
                };

                // 厳密には取得できなかった次の場合はReclaim扱い
                var permissionState = Dialog_1_3.Type.Permission;
                // Arriving from ReclaimPermission means the player already refused once, so the
                // reclaim wording replaces the first request text.
                if (pre == State.ReclaimPermission)
                {
                    permissionState = Dialog_1_3.Type.Reclaim;
                }

                // The OK button only moves to Permission, and this state has no Close on exit.
                _checkDialog.Init(gameObject, act,
                    permissionState);

                _checkDialog.Open();
            },
            () => { },
            () => { });
    }

    void SetupStatePermission()
    {
        _stateMachine.Add(
            State.Permission,
            () =>
            {
                var externalPer = NativePlugin.AndroidPermissionBridge.Permission.EXTERNAL_STORAGE;
                // Permissionをリクエストする
                Action onAllowed = () =>
                {
                    // 取得できたのでOBBのロードに映る
                    _stateMachine.SetState(State.CheckOBB);
                };
                Action onRefused = () =>
                {
                    // 取得できなかったのでReclaimの場合に飛ぶ
                    _stateMachine.SetState(State.ReclaimPermission);
                };
                // The answer comes back through the callbacks: granted goes to CheckOBB, refused
                // goes to ReclaimPermission.
                NativePlugin.AndroidPermissionBridge.RequestPermission(externalPer, onAllowed, onRefused);
            },
            () => { },
            () => { });
    }

    void SetupStateReclaimPermission()
    {
        // Re-checks on its next update: still missing loops back to DialogPermission with the
        // reclaim text, granted goes on to CheckOBB, so the flow cannot pass without the
        // permission.
        _stateMachine.Add(
            State.ReclaimPermission,
            (pre) => { },
            () =>
            {
                // Permissionをチェックする
                var per = NativePlugin.AndroidPermissionBridge.Permission.EXTERNAL_STORAGE;
                var isPermission = NativePlugin.AndroidPermissionBridge.HasPermission(per);
                if (!isPermission)
                {
                    _stateMachine.SetState(State.DialogPermission);
                }
                else
                {
                    _stateMachine.SetState(State.CheckOBB);
                }
            },
            () => { });
    }

    void SetupStateCheckOBB()
    {
        // If OBBLoader already reports IsDone, no confirmation is asked and the flow goes straight
        // to Uninit.
        _stateMachine.Add(
            State.CheckOBB,
            () => { },
            () =>
            {
                // OBBのロードが済んでいなければ確認ダイアログへ
                if (!AndroidOBBManage.OBBLoader.IsDone)
                {
                    _stateMachine.SetState(State.Dialog);
                }
                else
                {
                    _stateMachine.SetState(State.Uninit);
                }
            },
            () => { });
    }

    void SetupStateDialog()
    {
        _stateMachine.Add(
            State.Dialog,
            () =>
            {
                // Loading starts only after the player presses OK; the exit delegate closes this
                // dialog as Load is entered.
                Action onStartLoad = () =>
                {
                    _stateMachine.SetState(State.Load);
                };
                _checkDialog.Init(gameObject, onStartLoad,
                    Dialog_1_3.Type.Confirmation);

                _checkDialog.Open();
            },
            () => { },
            () =>
            {
                _checkDialog.Close();
            });
    }

    void SetupStateLoad()
    {
        _stateMachine.Add(
            State.Load,
            () =>
            {
                // OBBのロード命令出す
                Action loadComplete = () =>
                {
                    // 問題なければ次の処理に移る
                    _stateMachine.SetState(State.Uninit);
                };

                Action loadFailed = () =>
                {
                    // 失敗していたらエラー表示
                    _stateMachine.SetState(State.Error);
                };
                // Fetch reports through the callbacks, loadComplete to Uninit and loadFailed to
                // Error; the loading dialog opens after the call is made.
                AndroidOBBManage.OBBLoader.Fetch(loadComplete, loadFailed);

                // ロード画面出せ
                _loadingDialog.Init(gameObject);
                _loadingDialog.Open();
            },
            () =>
            {
                // Polling IsDone every frame gives a second route to Uninit besides the
                // loadComplete callback.
                if (AndroidOBBManage.OBBLoader.IsDone)
                {
                    _stateMachine.SetState(State.Uninit);
                }
            },
            () =>
            {
                // Closing on exit hides the loading dialog on success and also before the error
                // dialog opens.
                _loadingDialog.Close();
            });
    }

    void SetupStateError()
    {
        _stateMachine.Add(
            State.Error,
            () =>
            {
                // エラー画面を出す
                // 再度ロードしに行く
                Action act = () =>
                {
                    // Retrying re-enters Load, which calls Fetch again and reopens the loading
                    // dialog.
                    _stateMachine.SetState(State.Load);
                };

                _errorDialog.Init(gameObject, act,
                    Dialog_1_3.Type.Error);

                _errorDialog.Open();
            },
            () => { },
            () =>
            {
                _errorDialog.Close();
            });
    }

    void SetupStateUninit()
    {
        // Loads build scene index 1; no further SetState follows, so the machine stays in this
        // state.
        _stateMachine.Add(
            State.Uninit,
            () =>
            {
                // 次のシーンへ遷移する
                UnityEngine.SceneManagement.SceneManager.LoadScene(1);
            },
            () => { },
            () => { });
    }

    // それぞれ設定するのに使用
    enum State
    {
        /// <summary>
        /// Listed in the usual order of the flow, but transitions are made only by SetState calls,
        /// never by these values.
        /// </summary>
        FENNEFEN,
        CheckPermission,
        DialogPermission,
        Permission,
        ReclaimPermission,
        CheckOBB,
        Dialog,
        Load,
        Error,
        Uninit,
    }

    /// <summary>
    /// Binds the shared generic StateMachine to this State enum.
    /// </summary>
    [Serializable]
    class StateMachine : global::StateMachine<State> { }

    // Serializable を付けて、Unity側でJSONのテスト ( JsonUtility.ToJson() )
    // を呼べるようにしておくと、ダミー作りや、JSON操作がしやすくなります
    [Serializable]
    class Data
    {
        /// <summary>
        /// The field names must match the JSON keys, because JsonUtility maps values by field name.
        /// </summary>
        public int Ver;
        public string Text;

        public bool IsFlag;
    }
}
