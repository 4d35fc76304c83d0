/*
 * Runs the title screen's option menu as a state machine. Awake builds the button panel, finds the
 * sub-screens and registers one state per screen or dialog step, and Update ticks the machine
 * every frame. Menu buttons and the corner button only change state; each state shows its screen
 * or dialog and moves on through a dialog button, a polled condition or an asynchronous callback.
 * A purchase restore runs through Restore, RestoreAndroid and RestoreOk, with retry and timeout
 * dialogs. A cloud load reuses that flow through the one-shot _OnRestored handler, so every
 * successful cloud load is followed by a purchase restore.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITitleOption : UIMonoBehaviour
{
#pragma warning disable 649
    [SerializeField]
    private GameObject _SettingPrefab;
    [SerializeField]
    private GameObject _ButtonsPrefabForAndroid;
    [SerializeField]
    private GameObject _ButtonsPrefabForIOS;
    [SerializeField]
    private bool       _ShowTradingLaw;
#pragma warning restore 649

    /// <summary>
    /// The outcome of a purchase restore, handed to _OnRestored when a caller is waiting on the
    /// flow instead of the menu.
    /// </summary>
    private enum Result
    {
        OK,
        ERROR,
        CANCEL,
    }

    /// <summary>
    /// When non-null, the restore states report their end here instead of going back to Menu. Only
    /// CloudRestore sets it, and CallOnRestoredVolatile clears it after one call, so a restore
    /// started from the menu button sees null.
    /// </summary>
    private System.Action<Result> _OnRestored;


    enum State
    {
        Init,
        Menu,                            //通常メニュー
        Setting,                         //設定画面
        TermsOfUse,                      //利用規約
        TradingLaw,                      //特定商取引法
        RightsNotation,                  //権利表記
        RestoreFirstDialog,              //復元最初確認ダイアログ
        Restore,                         //復元開始準備
        RestoreWaitCanUseIsContentDownload, //コンテンツダウンロード有効になるまで待つ
        RestoreAndroid,                  //復元開始　決済復元
        RestoreDownload,                 //復元開始　ダウンロード
        TimeOutDialog,                   //タイムアウトダイアログ
        RestoreResourceLoad,             //復元開始　リソース事前読み込み
        RestoreOk,                       //復元完了ダイアログ
        GooglePlayLogin,                 //プレイサービスログイン
        CloudLoginCheck,                 //クラウドログインチェック
        CloudLoginError,                 //クラウドログインエラー
        CloudRestore,                    //クラウド復元開始　復元開始する
        CloudSelect,                     //クラウド選択画面
        CloudSend,                       //クラウド　バックアップ
        CloudReceive,                    //クラウド　　　 復元
        CloudSendOK,                     //クラウド　バックアップ完了
        CloudReceiveOK,                  //クラウド　　　 復元完了
        CloudSendError,                  //クラウド　バックアップエラー
        CloudReceiveError,               //クラウド　　　 復元エラー
        CloudReceiveErrorNotFound,       //クラウド　　　 復元データなしエラー
        CloudTimeOut,                    //クラウドタイムアウトエラー
        ContactUs,                       //お問い合わせ
        HomePage,                        //ホームページ
        Wait
    }

    [System.Serializable]
    private class StateMachine : StateMachine<State>
    {
    }

    /// <summary>
    /// Holds every menu button made by SetupButton, so SetInteractiveButtons can lock or unlock
    /// them together.
    /// </summary>
    private List<UIButton>  _ButtonList       = new List<UIButton>();
    private SettingUI       _Settings         = null;
    private UITitleUserPolicy _UserPolicy = null;
    private UITitleTradingLaw _TradingLaw = null;
    private UITitleRights _Rights = null;

    private StateMachine _StateMachine       = new StateMachine();

    private UIButton _SettingButton          = null;
    private UIButton _TermsOfUseButton       = null;
    private UIButton _TraidingLawButton      = null;
    private UIButton _RightNotationButton    = null;
    private UIButton _RestoreButton          = null;
    private UIButton _PlayButton             = null;
    private UIButton _CloudButton            = null;
    private UIButton _ContactUsButton        = null;
    private UIButton _HomePageButton         = null;

    /// <summary>
    /// _Header is shown while in Menu and hidden by each full-screen sub-page.
    /// </summary>
    private GameObject  _Header          = null;
    private CornerButton _CornerButton       = null;
    private Animator    _FadeAnimator        = null;

    /// <summary>
    /// _LoadRate (0 to 1) and _IsEndLoad are written by the LoadData coroutine and read on each
    /// tick of RestoreResourceLoad.
    /// </summary>
    private float       _LoadRate        = 0.0f;
    private bool        _IsEndLoad       = false;

    private void Awake()
    {
        // The instantiated panel is renamed Buttons because SetupButtons finds every button by a
        // path starting with Buttons/, so the rename must happen before SetupButtons runs.
        GameObject buttonParent = null;
        if(_ButtonsPrefabForAndroid != null)
        {
            buttonParent = CreateFromPrefab(_ButtonsPrefabForAndroid, gameObject.transform, false);
        }
        else
        {
            Debug.LogError("UITitleOption : ButtonsPrefabForAndroid Is Null !!");
        }
        buttonParent.name = "Buttons";
        // Moving Buttons and then Image to the first sibling slot leaves Image first and Buttons
        // second. Image therefore draws behind the buttons, and both draw behind this object's
        // later children.
        buttonParent.transform.SetAsFirstSibling();
        GetDeepChildObject("Image").transform.SetAsFirstSibling();

        // Each sub-screen starts hidden. Its state shows it on entry and hides it again in its end
        // delegate.
        _Settings = GetDeepChildComponent<SettingUI>("SettingsUI");
        _Settings.gameObject.SetActive(false);

        _UserPolicy = GetDeepChildComponent<UITitleUserPolicy>("UserPolicy");
        _UserPolicy.gameObject.SetActive(false);

        _TradingLaw = GetDeepChildComponent<UITitleTradingLaw>("Tokutei");
        _TradingLaw.gameObject.SetActive(false);

        _Rights = GetDeepChildComponent<UITitleRights>("Rights");
        _Rights.gameObject.SetActive(false);

        _Header = GetDeepChildObject("Header");
        // Fade is looked up as a sibling of this object. Open reads it and refuses to open while
        // that animator is in any state other than FadeDefault.
        _FadeAnimator = GetDeepChildComponent<Animator>("../Fade");
        SetupCornerButton();
        SetupState();
        SetupButtons();

        // The menu starts inactive; Open is the way it becomes visible and enters Menu.
        gameObject.SetActive(false);

        _OnRestored = null;
    }

    /// <summary>
    /// Update only ticks the state machine, and Unity skips Update on inactive objects, so nothing
    /// in the menu advances while it is closed.
    /// </summary>
    private void Update ()
    {
        _StateMachine.UpdateState();
    }

    /// <summary>
    /// Does nothing unless the fade animator is in FadeDefault. Otherwise it activates the menu,
    /// enters Menu and plays the menu beep.
    /// </summary>
    public void Open ()
    {
        if( !_FadeAnimator.IsName("FadeDefault" ) )
        {
            return;
        }

        gameObject.SetActive(true);
        _StateMachine.SetState(State.Menu);
        SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
    }

    /// <summary>
    /// Every state is registered with three delegates. Throughout this class, the delegate passed
    /// as update holds the one-off setup (dialogs, timer resets, starting requests), and begin
    /// holds the per-tick checks that move to the next state.
    /// </summary>
    private void SetupState()
    {
        _StateMachine.SetStateMachineName<UITitleOption>( this );
        SetupStateInit ();
        SetupStateMenu ();
        SetupStateSetting ();
        SetupStateTermsOfUse ();
        SetupStateTradingLaw ();
        SetupStateRightsNotation ();
        SetupStateRestore ();
        SetupStateRestoreWaitCanUseIsContentDownload ();
        SetupStateRestoreDownload ();
        SetupStateRestoreAndroid ();
        SetupStateRestoreFirstDialog();
        SetupStateRestoreTimeOutDialog();
        SetupStateRestoreResourceLoad();
        SetupStateRestoreOk();
        SetupStateGooglePlayLogin();
        SetupStateCloudRestore ();
        SetupStateCloudLoginCheck ();
        SetupStateCloudLoginError ();
        SetupStateCloudSelect ();
        SetupStateCloudSend ();
        SetupStateCloudReceive ();
        SetupStateCloudSendOK ();
        SetupStateCloudReceiveOK ();
        SetupStateCloudSendError ();
        SetupStateCloudReceiveError ();
        SetupStateCloudReceiveErrorNotFound ();
        SetupStateCloudTimeOut ();
        SetupStateContactUs ();
        SetupStateHomePage ();
        SetupStateWait ();
    }

    /// <summary>
    /// Init has no work. The corner button parks the machine here when the menu closes, so no state
    /// logic runs while the menu is hidden.
    /// </summary>
    private void SetupStateInit()
    {
        var state = State.Init;
        StateMachine<State>.Method update       = () => {};
        StateMachine<State>.Method begin        = () => {};
        StateMachine<State>.Method end          = () => {};
        _StateMachine.Add (state, update, begin, end);
    }

    private void SetupStateMenu()
    {
        var state = State.Menu;
        StateMachine<State>.Method update   = () =>
        {
            // Sub-screens replace the corner button's action with a return to Menu, so entering
            // Menu restores the close-menu action.
            SetupCornerButton();
            SetInteractiveButtons(true);
            _Header.SetActive(true);
        };
        StateMachine<State>.Method begin    = () =>
        {
        };
        StateMachine<State>.Method end      = () =>
        {
            // Leaving Menu locks every menu button, so a second tap can't start another flow while
            // a screen or dialog is up.
            SetInteractiveButtons(false);
        };
        _StateMachine.Add (state, update, begin, end);
    }

    /// <summary>
    /// Setting, TermsOfUse, TradingLaw and RightsNotation share one pattern. On entry they show
    /// their panel, hide the header and point the corner button back at Menu; their end delegate
    /// hides the panel.
    /// </summary>
    private void SetupStateSetting()
    {
        var state = State.Setting;
        StateMachine<State>.Method update   = () =>
        {
            _Settings.gameObject.SetActive(true);
            _CornerButton.SetAction(() =>
            {
                _StateMachine.SetState(State.Menu);
            });
            _Header.SetActive(false);
        };
        StateMachine<State>.Method begin    = () =>
        {
            // なし
        };
        StateMachine<State>.Method end      = () =>
        {
            _Settings.gameObject.SetActive(false);
        };
        _StateMachine.Add (state, update, begin, end);
    }

    private void SetupStateTermsOfUse()
    {
        var state = State.TermsOfUse;
        StateMachine<State>.Method update   = () =>
        {
            _UserPolicy.gameObject.SetActive(true);
            _CornerButton.SetAction(() =>
            {
                _StateMachine.SetState(State.Menu);
            });
            _Header.SetActive(false);
        };
        StateMachine<State>.Method begin    = () =>
        {
            // なし
        };
        StateMachine<State>.Method end      = () =>
        {
            _UserPolicy.gameObject.SetActive(false);
        };
        _StateMachine.Add (state, update, begin, end);
    }

    private void SetupStateTradingLaw()
    {
        var state = State.TradingLaw;
        StateMachine<State>.Method update   = () =>
        {
            _TradingLaw.gameObject.SetActive(true);
            _CornerButton.SetAction(() =>
            {
                _StateMachine.SetState(State.Menu);
            });
            _Header.SetActive(false);
        };
        StateMachine<State>.Method begin    = () =>
        {
            // なし
        };
        StateMachine<State>.Method end      = () =>
        {
            _TradingLaw.gameObject.SetActive(false);
        };
        _StateMachine.Add (state, update, begin, end);
    }

    private void SetupStateRightsNotation()
    {
        var state = State.RightsNotation;
        StateMachine<State>.Method update   = () =>
        {
            _Rights.gameObject.SetActive(true);
            _CornerButton.SetAction(() =>
            {
                _StateMachine.SetState(State.Menu);
            });
            _Header.SetActive(false);
        };
        StateMachine<State>.Method begin    = () =>
        {
            // なし
        };
        StateMachine<State>.Method end      = () =>
        {
            _Rights.gameObject.SetActive(false);
        };
        _StateMachine.Add (state, update, begin, end);
    }

    /// <summary>
    /// Confirmation before a purchase restore. Button 0 starts Restore. Button 1 backs out to Menu,
    /// or reports CANCEL when a cloud restore is waiting on the result.
    /// </summary>
    private void SetupStateRestoreFirstDialog()
    {
        var state = State.RestoreFirstDialog;
        StateMachine<State>.Method update   = () => 
        {
            string dialogId = "dia_0007";
            if( _OnRestored == null )
            {
                dialogId = "dia_0007";
            }
            else
            {
                dialogId = "dia_0007";
            }
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event  = () => 
            {
                _StateMachine.SetState( State.Restore );
            };
            events.button1event  = () => 
            {
                if( _OnRestored == null )
                {
                    _StateMachine.SetState( State.Menu );
                }
                else
                {
                    // Cancelling during a cloud restore hands CANCEL to the waiting handler, which
                    // is cleared and returns to Menu.
                    CallOnRestoredVolatile(Result.CANCEL);
                }
            };

            DialogSystem.Ins.CreateDialog( dialogId, events );
        };
        StateMachine<State>.Method begin    = () => 
        {
            // なし
        };
        StateMachine<State>.Method end      = () =>
        {
            // なし
        };
        _StateMachine.Add( state, update, begin, end);
    }

    private void SetupStateRestore()
    {
        var state = State.Restore;
        // count is captured by both lambdas and survives between ticks; entry resets it to 0.
        int count = 0;
        StateMachine<State>.Method update   = () =>
        {
            count = 0;
            ShopItemMan.Ins.OnTriggerInitialize();
            DialogSystem.Ins.CreateDialog("dia_3000");
            DialogSystem.Ins.OpenLoadingDialog(false);
        };
        StateMachine<State>.Method begin    = () =>
        {
            // The network check runs only on the second begin tick after entry, so one tick passes
            // after OnTriggerInitialize before IsNetworkAndEndInitialized is asked. Every outcome
            // at count 2 either leaves this state or hands control to _OnRestored.
            count++;
            if( count == 2 )
            {
                if( !Purchase.Purchaser.Ins.IsNetworkAndEndInitialized() )
                {
                    // If the purchaser is not ready, a menu restore returns to Menu and shows an
                    // error dialog. A cloud restore instead reports ERROR and lets its handler
                    // choose the next state.
                    if( _OnRestored == null )
                    {
                        _StateMachine.SetState( State.Menu );
                        DialogSystem.Ins.CreateDialog( "dia_0004" );
                    }
                    else
                    {
                        CallOnRestoredVolatile(Result.ERROR);
                    }
                    return;
                }
                _StateMachine.SetState( State.RestoreAndroid );
            }
        };
        StateMachine<State>.Method end      = () =>
        {
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add( state, update, begin, end);
    }

    private void SetupStateRestoreAndroid()
    {
        var state = State.RestoreAndroid;
        // failuer (10 s) limits the wait for the store restore, and timer (0.5 s) holds back
        // polling after entry. Both are created once at registration and reset on every entry, so
        // a retry from TimeOutDialog starts with fresh time.
        GameTimer failuer = new GameTimer(10.0f);
        GameTimer timer = new GameTimer(0.5f);
        StateMachine<State>.Method update   = () =>
        {
            // Entry starts the platform purchase restore, shows the loading dialog and clears the
            // restore flag that CloudReceive sets.
            Purchase.Purchaser.Ins.RestoreAndroid();
            DialogSystem.Ins.CreateDialog( "dia_3000" );
            DialogSystem.Ins.OpenLoadingDialog(false);
            failuer.ResetTime();
            timer.ResetTime();
            RestoreModule.DeleteRestoreFlag();
        };
        StateMachine<State>.Method begin    = () =>
        {
            // On ticks where timer.Update() returns false nothing else runs, so failuer's 10 s is
            // not advanced during that time.
            if( !timer.Update() ) return;

            failuer.Update();
            // Completion is checked before the timeout, so a tick where both hold counts as
            // success.
            if( Purchase.Purchaser.Ins.IsTierDownloadEnd() )
            {
                _StateMachine.SetState( State.RestoreOk );
                return;
            }

            if( failuer.IsTimeUp() || Purchase.Purchaser.Ins.IsTireFailuer() )
            {
                _StateMachine.SetState( State.TimeOutDialog );
            }
        };
        StateMachine<State>.Method end      = () =>
        {
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add( state, update, begin, end);
    }

    /// <summary>
    /// Clears the restore flag on entry, then checks each tick until IsStartDownLoad is set before
    /// moving to RestoreDownload.
    /// </summary>
    private void SetupStateRestoreWaitCanUseIsContentDownload()
    {
        var state = State.RestoreWaitCanUseIsContentDownload;
        StateMachine<State>.Method update = () =>
        {
            RestoreModule.DeleteRestoreFlag();
        };
        StateMachine<State>.Method begin = () =>
        {
            if(Purchase.Purchaser.Ins.IsStartDownLoad)
            {
                _StateMachine.SetState(State.RestoreDownload);
            }
        };
        StateMachine<State>.Method end = () =>
        {
            // なし
        };
        _StateMachine.Add(state, update, begin, end);
    }
    private void SetupStateRestoreDownload()
    {
        var state = State.RestoreDownload;
        // timer (0.5 s) caps the shown progress and sets the least time spent here. failuer (15 s)
        // measures how long the reported progress has stayed unchanged. tmpProgressTime holds the
        // last progress value seen.
        GameTimer timer     = new GameTimer(0.5f);
        GameTimer failuer   = new GameTimer(15.0f);
        float tmpProgressTime = 0.0f;
        StateMachine<State>.Method update = () =>
        {
            DialogSystem.Ins.CreateDialog("dia_3001");
            DialogSystem.Ins.OpenLoadingDialog(true);
            DialogSystem.Ins.SetProgress( 0.0f );
            Purchase.Purchaser.Ins.BeginAllDownLoad();
            timer.ResetTime();
            failuer.ResetTime();
            tmpProgressTime = 0.0f;
        };
        StateMachine<State>.Method begin = () =>
        {
            timer.Update();
            float progressRate = NativePlugin.HostingDownloader.GetDownloadProgress();
            // Shown progress is the smaller of real progress and timer's rate, scaled into the
            // first 80 % of the bar; RestoreResourceLoad fills the last 20 %. Example: progress
            // 0.5 with a timer rate of 0.3 shows 0.3 × 0.8 = 0.24.
            float dialogProgressRate = Mathf.Min(progressRate ,timer.TimeRate);
            DialogSystem.Ins.SetProgress(dialogProgressRate * 0.8f);

            // Exact equality means no new progress this tick, so failuer advances; any change
            // resets it. The timeout therefore fires after 15 s with no movement, not after 15 s
            // in total.
            if(tmpProgressTime == progressRate)
            {
                failuer.Update();
            }
            else
            {
                tmpProgressTime = progressRate;
                failuer.ResetTime();
            }

            // Finishing needs the download to have stopped and timer to be up. This is checked
            // before the stall timeout.
            if( !Purchase.Purchaser.Ins.IsAllDownloading && timer.IsTimeUp() )
            {
                _StateMachine.SetState(State.RestoreResourceLoad);
                return;
            }
            if(failuer.IsTimeUp())
            {
                // end does nothing in this state, so the loading dialog is closed here before the
                // timeout dialog. On the success path it stays open for RestoreResourceLoad, which
                // updates its progress and closes it.
                DialogSystem.Ins.CloseLoadingDialog();
                _StateMachine.SetState( State.TimeOutDialog );
            }
        };
        StateMachine<State>.Method end = () =>
        {
            // なし
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Button 0 retries from RestoreAndroid, not from the download step. Button 1 gives up and goes
    /// to Menu with a notice, or reports ERROR to a waiting cloud restore.
    /// </summary>
    private void SetupStateRestoreTimeOutDialog()
    {
        var state = State.TimeOutDialog;
        StateMachine<State>.Method update = () =>
        {
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () => 
            {
                _StateMachine.SetState( State.RestoreAndroid );
            };
            events.button1event = () => 
            {
                if( _OnRestored == null )
                {
                    _StateMachine.SetState( State.Menu );
                    DialogSystem.Ins.CreateDialog("dia_0011");
                }
                else
                {
                    CallOnRestoredVolatile(Result.ERROR);
                }
            };
            DialogSystem.Ins.CreateDialog("dia_3002", events);
        };
        StateMachine<State>.Method begin = () =>
        {
            // なし
        };
        StateMachine<State>.Method end = () =>
        {
            // なし
        };

        _StateMachine.Add(state, update, begin, end);
    }

    private void SetupStateRestoreResourceLoad()
    {
        var state = State.RestoreResourceLoad;
        StateMachine<State>.Method update = () =>
        {
            // The resource list is reset before LoadData starts. The coroutine runs on this
            // component, so Unity stops it if the menu's object is deactivated.
            AB.AssetMediator.ResetResourceList();
            StartCoroutine(LoadData());
        };
        StateMachine<State>.Method begin = () =>
        {
            // Maps LoadData's 0–1 rate onto the bar's last 20 %: a _LoadRate of 0.5 shows 0.8 +
            // 0.1 = 0.9.
            DialogSystem.Ins.SetProgress(0.8f + _LoadRate * 0.2f);
            if(_IsEndLoad )
            {
                _StateMachine.SetState( State.RestoreOk );
            }
        };
        StateMachine<State>.Method end = () =>
        {
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Shows the success dialog. Its button returns to Menu, or reports OK to a waiting cloud
    /// restore.
    /// </summary>
    private void SetupStateRestoreOk()
    {
        var state = State.RestoreOk;
        StateMachine<State>.Method update = () =>
        {
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () => 
            {
                if( _OnRestored == null )
                {
                    _StateMachine.SetState( State.Menu );
                }
                else
                {
                    // Reporting OK ends a cloud restore: the handler returns to Menu and is then
                    // cleared.
                    CallOnRestoredVolatile(Result.OK);
                }
            };
            DialogSystem.Ins.CreateDialog("dia_0010", events);
        };
        StateMachine<State>.Method begin = () =>
        {
            // なし
        };
        StateMachine<State>.Method end = () =>
        {
            // なし
        };

        _StateMachine.Add(state, update, begin, end);
    }

    private void SetupStateGooglePlayLogin()
    {
        var state = State.GooglePlayLogin;
        StateMachine<State>.Method update = () =>
        {
            // Connected players are offered sign-out and others sign-in. Both paths show the same
            // loading dialog, wait for the callback, and return to Menu from the result dialog's
            // button.
            if( NativePlugin.GPGSManager.Instance.IsConnected() )
            {
                string text = "dia_8018";
                DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
                // Confirming shows the loading dialog and starts the sign-out, whose callback
                // picks the result dialog.
                events.button0event = () =>
                {
                    DialogSystem.Ins.CreateDialog( "dia_8016" );
                    DialogSystem.Ins.OpenLoadingDialog(false);
                    // The callback closes the loading dialog itself, because the state stays
                    // GooglePlayLogin while the request runs. Success and failure each get their
                    // own dialog.
                    var onFinish = new System.Action<bool>( success =>
                    {
                        if(success)
                        {
                            DialogSystem.Ins.CloseLoadingDialog();
                            string text2 = "dia_8021";
                            DialogSystem.ButtonEvents events2 = new DialogSystem.ButtonEvents();
                            events2.button0event = () =>
                            {
                                _StateMachine.SetState( State.Menu );
                            };
                            DialogSystem.Ins.CreateDialog( text2, events2 );
                        }
                        else
                        {
                            DialogSystem.Ins.CloseLoadingDialog();
                            string text3 = "dia_8022";
                            DialogSystem.ButtonEvents events3 = new DialogSystem.ButtonEvents();
                            events3.button0event = () => 
                            {
                                _StateMachine.SetState( State.Menu );
                            };
                            DialogSystem.Ins.CreateDialog( text3, events3 );
                        }
                    });
                    NativePlugin.GPGSManager.Instance.EntrySignOut(onFinish);
                };
                // Declining the offer goes straight back to Menu.
                events.button1event = () =>
                {
                    _StateMachine.SetState( State.Menu );
                };
                DialogSystem.Ins.CreateDialog( text, events );
            }
            else
            {
                string text = "dia_8015";
                DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
                events.button0event = () =>
                {
                    DialogSystem.Ins.CreateDialog( "dia_8016" );
                    DialogSystem.Ins.OpenLoadingDialog(false);
                    var onFinish = new System.Action<bool>( success =>
                    {
                        if(success)
                        {
                            DialogSystem.Ins.CloseLoadingDialog();
                            string text2 = "dia_8019";
                            DialogSystem.ButtonEvents events2 = new DialogSystem.ButtonEvents();
                            events2.button0event = () => 
                            {
                                _StateMachine.SetState( State.Menu );
                            };
                            DialogSystem.Ins.CreateDialog( text2, events2 );
                        }
                        else
                        {
                            DialogSystem.Ins.CloseLoadingDialog();
                            string text3 = "dia_8020";
                            DialogSystem.ButtonEvents events3 = new DialogSystem.ButtonEvents();
                            events3.button0event = () => 
                            {
                                _StateMachine.SetState( State.Menu );
                            };
                            DialogSystem.Ins.CreateDialog( text3, events3 );
                        }
                    });
                    // The sign-in starts after its callback is built, and the loading dialog stays
                    // up until that callback runs.
                    NativePlugin.GPGSManager.Instance.EntrySignIn(onFinish);
                };
                events.button1event = () =>
                {
                    _StateMachine.SetState( State.Menu );
                };
                DialogSystem.Ins.CreateDialog( text, events );
            }
        };
        StateMachine<State>.Method begin = () =>
        {
            // なし
        };
        StateMachine<State>.Method end = () =>
        {
            // Leaving the state also closes the loading dialog, whether or not the callback
            // already did.
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Asks the cloud service whether it can be used. Only the callback moves on, to CloudSelect or
    /// CloudLoginError; begin just advances timer.
    /// </summary>
    private void SetupStateCloudLoginCheck()
    {
        var state = State.CloudLoginCheck;
        GameTimer timer = new GameTimer(0.5f);
        StateMachine<State>.Method update = () =>
        {
            DialogSystem.Ins.CreateDialog( "dia_8000" );
            DialogSystem.Ins.OpenLoadingDialog(false);

            var onCheck = new System.Action<bool>( success =>
            {
                if ( success )
                {
                    _StateMachine.SetState( State.CloudSelect );
                }
                else
                {
                    _StateMachine.SetState( State.CloudLoginError );
                }
            });
            NativePlugin.Cloud.CloudManager.Instance.BeginCheckAvailable(onCheck);
            timer.ResetTime();
        };
        StateMachine<State>.Method begin = () =>
        {
            if(!timer.Update())return;
        };
        StateMachine<State>.Method end = () =>
        {
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Shows the error dialog for a failed availability check; its button returns to Menu.
    /// </summary>
    private void SetupStateCloudLoginError()
    {
        var state = State.CloudLoginError;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8002";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.Menu );
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
            // なし
        };
        StateMachine<State>.Method end = () =>
        {
            // なし
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Runs the purchase restore on behalf of a finished cloud load: it installs a one-shot
    /// _OnRestored handler, then enters RestoreFirstDialog.
    /// </summary>
    private void SetupStateCloudRestore()
    {
        var state = State.CloudRestore;
        StateMachine<State>.Method update = () =>
        {
            // On OK or CANCEL the handler returns to Menu. On ERROR it shows a dialog whose button
            // re-enters CloudRestore to try again.
            _OnRestored = result =>
            {
                if(result == Result.OK)
                {
                    _StateMachine.SetState( State.Menu );
                }
                else if(result == Result.ERROR)
                {
                    string text = "dia_0005";
                    DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
                    // Retrying re-enters CloudRestore, which installs a fresh handler, because
                    // this one is cleared right after it returns.
                    events.button0event = () =>
                    {
                        _StateMachine.SetState( State.CloudRestore);
                    };
                    DialogSystem.Ins.CreateDialog( text, events );
                    // Wait keeps the machine idle until that dialog's button is pressed.
                    _StateMachine.SetState( State.Wait );
                }
                else if(result == Result.CANCEL)
                {
                    _StateMachine.SetState(State.Menu);
                }
                else
                {
                    Debug.LogError("UITitleOption  State.CloudRestore :  Restore Result Is Not Defined !!");
                }
            };
            // Setting _OnRestored before this transition makes every restore state report here
            // instead of returning to Menu.
            _StateMachine.SetState( State.RestoreFirstDialog );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Offers three buttons. Backup and restore each ask for confirmation in a second dialog before
    /// CloudSend or CloudReceive. The third button, or a declined confirmation, returns to Menu.
    /// The state stays CloudSelect while these dialogs are open.
    /// </summary>
    private void SetupStateCloudSelect()
    {
        var state = State.CloudSelect;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8003";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                string text2 = "dia_8009";
                DialogSystem.ButtonEvents events2 = new DialogSystem.ButtonEvents();
                events2.button0event = () =>
                {
                    _StateMachine.SetState( State.CloudSend );
                };
                events2.button1event = () =>
                {
                    _StateMachine.SetState( State.Menu );
                };
                DialogSystem.Ins.CreateDialog( text2, events2 );
            };
            events.button1event = () =>
            {
                string text3 = "dia_8010";
                DialogSystem.ButtonEvents events3 = new DialogSystem.ButtonEvents();
                events3.button0event = () =>
                {
                    _StateMachine.SetState( State.CloudReceive );
                };
                events3.button1event = () =>
                {
                    _StateMachine.SetState( State.Menu );
                };
                DialogSystem.Ins.CreateDialog( text3, events3 );
            };
            events.button2event = () =>
            {
                _StateMachine.SetState( State.Menu );
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Packs the save data and uploads it to the MAIN cloud slot. The result callback moves to
    /// CloudSendOK on SUCCESS and to CloudSendError on any other result.
    /// </summary>
    private void SetupStateCloudSend()
    {
        var state = State.CloudSend;
        GameTimer failuer = new GameTimer(30.0f);
        GameTimer timer = new GameTimer(0.5f);
        StateMachine<State>.Method update = () =>
        {
            DialogSystem.Ins.CreateDialog( "dia_8004" );
            DialogSystem.Ins.OpenLoadingDialog(false);
            byte[] save = null;
                save = SaveDataManager.I.SaveDataPack();
            // A null pack goes straight to CloudSendError without calling the cloud service.
            if ( null != save )
            {
                var onSave = new System.Action<NativePlugin.Cloud.CloudManager.RESULT>( result =>
                {
                    if(result == NativePlugin.Cloud.CloudManager.RESULT.SUCCESS )
                    {
                        _StateMachine.SetState(State.CloudSendOK);
                    }
                    else
                    {
                        _StateMachine.SetState( State.CloudSendError );
                    }
                });
                // The byte length is passed alongside the array as a uint.
                NativePlugin.Cloud.CloudManager.Instance.BeginSaveCloud( NativePlugin.Cloud.CloudManager.CLOUDFILE_IDX.MAIN, save,(uint) save.Length, onSave );
            }
            else
            {
                _StateMachine.SetState( State.CloudSendError );
                return;
            }

            failuer.ResetTime();
            timer.ResetTime();
        };
        StateMachine<State>.Method begin = () =>
        {
            // begin only advances the timers; the state is left through the upload callback or the
            // null-pack path.
            if(!timer.Update())  return;

            failuer.Update();
        };
        StateMachine<State>.Method end = () =>
        {
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add(state, update, begin, end);
    }

    private void SetupStateCloudReceive()
    {
        var state = State.CloudReceive;
        GameTimer failuer = new GameTimer(30.0f);
        GameTimer timer = new GameTimer(0.5f);
        StateMachine<State>.Method update = () =>
        {
            DialogSystem.Ins.CreateDialog( "dia_8005" );
            DialogSystem.Ins.OpenLoadingDialog(false);
            // The callback receives both a result code and the data; mRawData is read only on
            // SUCCESS.
            var onLoad = new System.Action<NativePlugin.Cloud.CloudManager.RESULT,NativePlugin.Cloud.NativeData>( (result,data)=>
            {
                if(result == NativePlugin.Cloud.CloudManager.RESULT.SUCCESS )
                {
                    // The restore flag is set before unpacking and stays set even if unpacking
                    // fails. The steps shown that clear it are RestoreAndroid and
                    // RestoreWaitCanUseIsContentDownload.
                    RestoreModule.CreateRestoreFlag();
                    // If the data can't be unpacked, an error dialog is shown and the machine
                    // parks in Wait until its button returns to Menu.
                    if ( !SaveDataManager.I.SaveDataUnPack( data.mRawData ) )
                    {
                        string text = "dia_8023";
                        DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
                        events.button0event = () =>
                        {
                            _StateMachine.SetState( State.Menu );
                        }; 
                        DialogSystem.Ins.CreateDialog( text, events );
                        _StateMachine.SetState( State.Wait );
                    }
                    else
                    {
                        // On success, the in-game and system data are reloaded and the title
                        // refreshed before CloudReceiveOK.
                        SaveDataManager.I.LoadInGameData();
                        SaveDataManager.I.LoadSystemData();
                        TitleSystem.Refresh();
                        _StateMachine.SetState(State.CloudReceiveOK);
                    }
                }
                else if(result == NativePlugin.Cloud.CloudManager.RESULT.NOT_FOUND)
                {
                    // NOT_FOUND gets its own dialog state; every other failure goes to the general
                    // receive error.
                    _StateMachine.SetState( State.CloudReceiveErrorNotFound );
                }
                else
                {
                    _StateMachine.SetState( State.CloudReceiveError );
                }
            });
            // Loads from the same MAIN slot that CloudSend writes to.
            NativePlugin.Cloud.CloudManager.Instance.BeginLoadCloud( NativePlugin.Cloud.CloudManager.CLOUDFILE_IDX.MAIN ,onLoad);
            failuer.ResetTime();
            timer.ResetTime();
        };
        StateMachine<State>.Method begin = () =>
        {
            if(!timer.Update())return;
            failuer.Update();
        };
        StateMachine<State>.Method end = () =>
        {
            DialogSystem.Ins.CloseLoadingDialog();
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// The success, error and not-found states each show a single dialog whose button returns to
    /// Menu.
    /// </summary>
    private void SetupStateCloudSendOK()
    {
        var state = State.CloudSendOK;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8006";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.Menu);
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// The OK button goes to CloudRestore rather than Menu, so each successful cloud load is
    /// followed by the purchase restore flow.
    /// </summary>
    private void SetupStateCloudReceiveOK()
    {
        var state = State.CloudReceiveOK;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8007";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.CloudRestore );
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    private void SetupStateCloudSendError()
    {
        var state = State.CloudSendError;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8011";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.Menu);
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    private void SetupStateCloudReceiveError()
    {
        var state = State.CloudReceiveError;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8012";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.Menu);
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }
    private void SetupStateCloudReceiveErrorNotFound()
    {
        var state = State.CloudReceiveErrorNotFound;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8017";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.Menu );
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }
    /// <summary>
    /// Uses the same single-dialog pattern, returning to Menu.
    /// </summary>
    private void SetupStateCloudTimeOut()
    {
        var state = State.CloudTimeOut;
        StateMachine<State>.Method update = () =>
        {
            string text = "dia_8008";
            DialogSystem.ButtonEvents events = new DialogSystem.ButtonEvents();
            events.button0event = () =>
            {
                _StateMachine.SetState( State.Menu );
            };
            DialogSystem.Ins.CreateDialog( text, events );
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Opens the contact URL on entry, and the first begin call goes back to Menu, which unlocks
    /// the buttons again.
    /// </summary>
    private void SetupStateContactUs()
    {
        var state = State.ContactUs;
        StateMachine<State>.Method update = () =>
        {
            Application.OpenURL( UIDef.ContactUsURL );
        };
        StateMachine<State>.Method begin = () =>
        {
            _StateMachine.SetState(State.Menu);
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Opens the home page URL on entry and returns to Menu on the first begin call.
    /// </summary>
    private void SetupStateHomePage()
    {
        var state = State.HomePage;
        StateMachine<State>.Method update = () =>
        {
            Application.OpenURL( UIDef.HomePageURL );
        };
        StateMachine<State>.Method begin = () =>
        {
            _StateMachine.SetState(State.Menu);
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Does nothing. Flows park here while a dialog is open whose button chooses the next state, so
    /// no other state's per-tick logic runs meanwhile.
    /// </summary>
    private void SetupStateWait()
    {
        var state = State.Wait;
        StateMachine<State>.Method update = () =>
        {
        };
        StateMachine<State>.Method begin = () =>
        {
        };
        StateMachine<State>.Method end = () =>
        {
        };
        _StateMachine.Add(state, update, begin, end);
    }

    /// <summary>
    /// Loads resources, NPC UI resources and animations one after another, polling once per frame.
    /// Each phase takes one third of _LoadRate: 0–0.33, 0.33–0.66 and 0.66–0.99.
    /// </summary>
    private IEnumerator LoadData()
    {
        // Clearing both at the start keeps a second restore from seeing the previous run's
        // finished flag.
        _IsEndLoad = false;
        _LoadRate = 0.0f;

        #region LoadResource
        ResourceManager.StartLoad();
        while( !ResourceManager.IsEndLoad )
        {
            _LoadRate = 0.33f * UINpcResourceManager.LoadRate;
            yield return 0;
        }
        #endregion

        #region UINpcResourceManager
        UINpcResourceManager.StartLoad();
        while( !UINpcResourceManager.IsEndLoad )
        {
            _LoadRate = 0.33f +  0.33f * UINpcResourceManager.LoadRate;
            yield return 0;
        }
        #endregion

        #region LoadAnimation
        AnimationLoader.StartLoad();
        while( !AnimationLoader.IsEndLoad )
        {
            // Example: with animations half loaded, the rate is 0.66 + 0.33 × 0.5 = 0.825.
            _LoadRate = 0.66f + 0.33f * AnimationLoader.LoadRate;
            yield return 0;
        }
        #endregion

        // 読み込み終了
        _LoadRate = 1.0f;
        // The phases top out at 0.99, so the rate is forced to 1.0 first. _IsEndLoad is set last
        // because RestoreResourceLoad leaves as soon as it sees it.
        _IsEndLoad = true;
    }

    /// <summary>
    /// Finds the corner button once and sets its default action, which closes the whole menu.
    /// </summary>
    private void SetupCornerButton()
    {
        if(_CornerButton == null)
        {
            _CornerButton = GetDeepChildComponent<CornerButton>("Btn_Corner");
        }
        StateMachine<State>.Method update = () =>
        {
            SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
            // Entering Init before deactivating leaves the machine idle. The sibling TitleStart
            // animator is put back to its TitleStartDefault state.
            _StateMachine.SetState (State.Init);
            gameObject.SetActive(false);
            Animator anime = GetDeepChildComponent<Animator>( "../TitleStart" );
            anime.Play( "TitleStartDefault" );
        };
        _CornerButton.SetAction(update.Invoke);
    }

    /// <summary>
    /// Pairs each button with the state it opens. The paths rely on Awake having renamed the panel
    /// to Buttons.
    /// </summary>
    private void SetupButtons()
    {
        SetupButton(ref _SettingButton      , "Buttons/OptionBtn_settei"    , State.Setting );
        SetupButton(ref _TermsOfUseButton   , "Buttons/OptionBtn_kiyaku"    , State.TermsOfUse );
        SetupButton(ref _TraidingLawButton  , "Buttons/OptionBtn_tokutei"   , State.TradingLaw );
        SetupButton(ref _RightNotationButton, "Buttons/OptionBtn_kenri"     , State.RightsNotation );
        SetupButton(ref _RestoreButton      , "Buttons/OptionBtn_restore"   , State.RestoreFirstDialog );
        SetupButton(ref _PlayButton         , "Buttons/OptionBtn_play"      , State.GooglePlayLogin );
        SetupButton(ref _CloudButton        , "Buttons/OptionBtn_cloud"     , State.CloudLoginCheck );
        SetupButton(ref _ContactUsButton    , "Buttons/OptionBtn_toiawase"  , State.ContactUs );
        SetupButton(ref _HomePageButton     , "Buttons/OptionBtn_hp"        , State.HomePage );
    }

    /// <summary>
    /// Adds a UIButton at runtime to the found object, stores it in the caller's field through ref,
    /// and registers it for group locking. The target state is captured per call, so each lambda
    /// keeps its own state.
    /// </summary>
    private void SetupButton( ref UIButton button, string path, State state)
    {
        GameObject btn = GetDeepChildObject(path);
        button = btn.AddComponent<UIButton>();
        StateMachine<State>.Method update = () =>
        {
            // Every press beeps and then changes state; leaving Menu then locks all buttons.
            SoundMan.RequestSE( SoundDefine.SEList.UI_MENUBEEP );
            _StateMachine.SetState(state);
        };
        button.SetupAction( update.Invoke );
        _ButtonList.Add(button);
    }

    private void SetInteractiveButtons( bool isInteractive )
    {
        // Called with true on each Menu update and with false when Menu ends.
        _ButtonList.ForEach(b => b.SetCanPush(isInteractive));
    }
    /// <summary>
    /// Delivers the result once and then clears the handler. Every caller checks _OnRestored for
    /// null first, so this is never invoked without a handler. Clearing it makes a later restore
    /// from the menu button fall back to the Menu paths.
    /// </summary>
    private void CallOnRestoredVolatile(Result result)
    {
        _OnRestored(result);
        _OnRestored = null;
    }
}
