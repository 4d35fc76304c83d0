/*
 * Runs a phone-style messenger screen as a state machine whose Update callbacks drive everything:
 * the live timeline, the topic and reply pickers, the log menu, the log timeline, and a hidden
 * mode that keeps conversations advancing. Awake looks up the child UI components and wires their
 * tap callbacks before the states are registered. The callbacks only record a selection
 * (_CurrentData or _CurrentReplyData, plus _SendType) and change state. PushSendButton then
 * consumes that selection and hands it to TopicTextMan, TopicMan and the MessageEventController.
 * Each state's begin and end callbacks switch panels, images and corner-button actions on and off,
 * so screen layout follows the current state rather than the caller.
 */
using Message;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// メッセージアプリ用のクラス
/// </summary>
public class MessageSystem : BaseSystem, ISceneDisableCansel
{
    #region Serialize

#pragma warning restore 0649

    /// <summary>
    /// Chosen by whichever list entry was tapped last; PushSendButton branches on it to either
    /// start a new topic or answer the running branch.
    /// </summary>
    private enum SendType
    {
        Topic,
        Reply
    }

    private enum State
    {
        Init ,        //未初期化
        TimeLine,     //通常タイムラインの場合の状態
        ChoiceTopic,  //トピック選択リストを表示する場合の状態
        ChoiceReply,  //返信選択リストを表示する場合の状態
        LogMenu,      //ログ閲覧メニューを表示している場合の状態
        LogTimeLine,  //ログ閲覧用のタイムラインを表示している場合の状態
        NonDispAndUpdateMsg,  //タイムラインとかを表示せずに、メッセージ更新だけ行う場合
    }

    #endregion

    [Serializable] class StateMachine : StateMachine<State> { }

    //各コンポーネント
    private UIMsgTimeLine    _MsgTimeLine;
    private UIMsgMsgArea     _MsgArea;
    private UIButton _MsgButton;
    private UIMsgMsgListPanel _MsgListPanel;
    private UIMsgPhotoPanel   _PhotoPanel;
    private UIMsgLogListPanel _LogListPanel;
    private Animator          _SlideAnimator;
    private Image             _Image00;
    private Image             _Image01;
    private Image             _Image02;

    private SendType         _SendType;              //送信内容種類
    /// <summary>
    /// Holds the reply last tapped in the reply list; PushSendButton passes it to RecvReply and
    /// GetTextReply shows its target text.
    /// </summary>
    private TopicTextMan.TopicTextData _CurrentReplyData = new TopicTextMan.TopicTextData();
    /// <summary>
    /// Holds the topic last tapped in the topic list; its ID is what LoadNewTopic starts when the
    /// send button is pressed.
    /// </summary>
    private TopicMan.SelectListData    _CurrentData      = new TopicMan.SelectListData();   //現在選択しているデータ

    /// <summary>
    /// Stays -1 until a topic entry is tapped; together with _SelectIndex it tells DeleteUsedTopic
    /// which entry to remove after sending.
    /// </summary>
    private int _SelectTabNum = -1;   //現在のタブ番号
    private int _SelectIndex  = -1;  //現在のインデックス番号

    //New処理を行う必要のあるタブ番号リスト(NewTouchで戻る際に変更するので、退避しておく)
    private List<int> _DeleteNewTabList = new List<int>();

    private StateMachine _StateMachine = new StateMachine();

    /// <summary>
    /// True in every state except NonDispAndUpdateMsg, including Init.
    /// </summary>
    public bool IsEnterMessage{ get { return _StateMachine.CurrentState != State.NonDispAndUpdateMsg; } }
    public bool IsChoiceTopic { get { return _StateMachine.CurrentState == State.ChoiceTopic; } }
    public bool IsTimeLine    { get { return _StateMachine.CurrentState == State.TimeLine;    } }
    public bool IsSenario;
    public bool IsWriting { get; private set; }
    /// <summary>
    /// Gates ChoiceReply in PushTextAreaButton; it is set through SetReplyButton and cleared after
    /// every send.
    /// </summary>
    public bool CanSendReply;

    public MessageEventController _MessageEventController { get; private set; }

    private EnlargedPhoto _EnlargedPhoto;

    private bool _IsOpenPhoto;

    /// <summary>
    /// Remembers which log tab (0 to 3) was open, so coming back from a log timeline reopens the
    /// same tab.
    /// </summary>
    private int _PreSelectLogList   = 0;

    /// <summary>
    /// Static, so it survives across instances; IsFromMap and the LogMenu begin read it to pick
    /// where the corner buttons lead.
    /// </summary>
    public static SABOT_OS.State RecentState = SABOT_OS.State.MainMenu;


    /// <summary>
    /// Order matters: SystemLogLoad writes into _MsgTimeLine, and the state callbacks use the
    /// components, so both must come after SetupComponentAndAction.
    /// </summary>
    private void Awake()
    {
        _MessageEventController = GetComponent<MessageEventController>();

        //各種情報取得・初期化
        SetupComponentAndAction();
        SetupState();
        SystemLogLoad();
    }

    // Use this for initialization
    private void Start ()
    {
        // Children start visible only if the OS is already on the messenger screen; otherwise
        // Activate(true) shows them later.
        bool active = SABOT_OS.Ins.CurrentState == SABOT_OS.State.Messenger;
        this.SetActiveChild(active);
        
        Debug.Log(StringExtensions.Orange("[MessageSystem]") + "[Start]");
        _IsOpenPhoto = false;

        _LogListPanel.gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update ()
    {
        _StateMachine.UpdateState();
    }

    #region BaseSystem

    /// <summary>
    /// Showing enters TimeLine, whose begin rebuilds the visible layout; hiding enters
    /// NonDispAndUpdateMsg, whose update still calls CheckMessageAutoStart, so a running
    /// conversation keeps advancing off-screen.
    /// </summary>
    public override void Activate(bool active)
    {
        if(active)
        {
            //必ずここで登録しないといけない
            MainSystem.Ins.AddSceneHistory("Message");

            this.SetActiveChild(true);
            this.SetEnableGraphicRaycaster(true);

            _StateMachine.SetState (State.TimeLine);
            if(Singleton<TutorialMan>.Ins.CheckInprogStartProc())
            {
                TutorialController.Ins.TutorialStart();
            }
        }
        else
        {
            this.SetActiveChild(false);
            this.SetEnableGraphicRaycaster(false);

            _StateMachine.SetState(State.NonDispAndUpdateMsg);

        }
    }

    #endregion

    public void SetIsScenario(bool value)
    {
        IsSenario = value;
    }

    /// <summary>
    /// While _IsOpenPhoto is true, a second call is ignored, and ReturnMainMenu and
    /// ReturnAdventureMap only unlock the corner buttons.
    /// </summary>
    public void ExpandPhoto(string filename)
    {
        if (_IsOpenPhoto) return;
        _IsOpenPhoto = true;
        _EnlargedPhoto.gameObject.SetActive(true);
        _EnlargedPhoto.SetUp(filename);
    }

    /// <summary>
    /// Resets the flag that blocks the return actions; a call while no photo is open does nothing.
    /// </summary>
    public void ClosePhoto()
    {
        if (!_IsOpenPhoto) return;
        _IsOpenPhoto = false;
    }

    /// <summary>
    /// Keeps the timeline, the text area and the IsWriting property in step.
    /// </summary>
    public void SetDispWriting(bool value)
    {
        _MsgTimeLine.SetWriting(value);
        _MsgArea.SetWriting(value);

        IsWriting = value;
    }

    /// <summary>
    /// Inverted: passing true turns the text area's writing display off; the timeline and IsWriting
    /// are left unchanged.
    /// </summary>
    public void SetMsgArea(bool value)
    {
        _MsgArea.SetWriting(!value);
    }

    /// <summary>
    /// The first corner action leads to the map when RecentState is AdvMap and to the main menu
    /// otherwise; the last one always returns to the main menu.
    /// </summary>
    public void SetCornerButton()
    {
        UISabotStatusBar.Open();
        UISabotStatusBar.Header.OpenTimeZone();

        var action  = GetAction(ReturnAdventureMap, ReturnMainMenu, IsFromMap);
        Singleton<CornerButton>.Ins.SetAction(action, OnTapLog, null, ReturnMainMenu);
    }

    private static Action GetAction(Action trueAction, Action falseAction, bool flag)
    {
        return flag ? trueAction : falseAction;
    }

    private bool IsFromMap => RecentState == SABOT_OS.State.AdvMap;

    public void SetButtonLock(bool value)
    {
        Singleton<CornerButton>.Ins.setButtonsLock(value);
    }

    public void SetReplyButton(bool isActive)
    {
        Debug.Log(StringExtensions.Formats("isReadyReply {0}", isActive).Cyan());
        CanSendReply = isActive;
    }



    public void AddMessage(MessageData data)
    {
        _MsgTimeLine.AddCurrentLog(data);
    }

    /// <summary>
    /// True only for the three live-conversation states; false in Init, both log states and the
    /// hidden state.
    /// </summary>
    public bool IsDispCurrentLog()
    {
        if(_StateMachine.CurrentState == State.TimeLine) return true;
        if(_StateMachine.CurrentState == State.ChoiceReply) return true;
        if ( _StateMachine.CurrentState == State.ChoiceTopic ) return true;
        return false;
    }

    /// <summary>
    /// プレハブの参照や、各アクションを取得する
    /// </summary>
    private void SetupComponentAndAction()
    {
        //タイムラインクラスの取得と、アクションの登録
        SetupTimeLine();
        SetupMsgArea();

        SetupMsgButton();
        SetupMsgListPanel();

        // _PhotoPanel and _EnlargedPhoto are both taken from the same MSG_PhotoPanel child.
        _PhotoPanel = this.AddDeepChildComponent<UIMsgPhotoPanel>("MSG_PhotoPanel");

        //ログ用のリストパネルの取得
        SetupLogList();

        _SlideAnimator = this.GetDeepChildComponent<Animator>("MesSystem");

        _Image00 = this.GetDeepChildComponent<Image>("MesSystem/Image00");
        _Image01 = this.GetDeepChildComponent<Image>("MesSystem/Image01");
        _Image02 = this.GetDeepChildComponent<Image>("MesSystem/Image02");

        _EnlargedPhoto = transform.FindChild("MSG_PhotoPanel").GetComponent<EnlargedPhoto>();
    }

    private void SetupTimeLine()
    {
        _MsgTimeLine = this.AddDeepChildComponent<UIMsgTimeLine> ("MesSystem/TimeLine");

        //タイムラインのタップイベントを登録しておく
        Action tapAction = () =>
        {
            // Taps are ignored during the tutorial and while a log is shown; otherwise returning
            // to TimeLine runs the end callback of an open picker, which closes it.
            if (UIMan.IsTutorial) return;

            if (_StateMachine.CurrentState == State.LogTimeLine) return;

            _StateMachine.SetState(State.TimeLine);
        };

        _MsgTimeLine.SetupTapAction(tapAction);
    }

    private void SetupMsgArea()
    {
        _MsgArea = this.GetDeepChildComponent<UIMsgMsgArea>("MesSystem/MSGUI");

        //タイムラインのタップイベントを登録しておく
        Action tapAction = () =>
        {
            PushTextAreaButton();
        };

        _MsgArea.SetupAction(tapAction);
    }

    /// <summary>
    /// With no topic running, a tap opens the topic picker. With a topic running, it opens the
    /// reply picker only while CanSendReply is set, and otherwise does nothing.
    /// </summary>
    private void PushTextAreaButton()
    {
        //片方が止まっている場合は何もしない
        if (Singleton<StillController>.Ins.IsDispStill) return;

        if (!Singleton<TopicTextMan>.Ins.IsTopicProgress)
        {
            _StateMachine.SetState(State.ChoiceTopic);
        }
        else
        {
            if (CanSendReply)
            {
               _StateMachine.SetState(State.ChoiceReply);
            }

            //分岐が終わっている場合は、何もしない
            return;
        }
    }

    private void SetupMsgButton()
    {
        _MsgButton = this.AddDeepChildComponent<UIButton>("MesSystem/MSGUI/MSGBtn");

        Action tapAction = () =>
        {
            //本文エリアに新しい文章を返す
            PushSendButton();
        };

        _MsgButton.SetupAction(tapAction);
    }

    /// <summary>
    /// The topic branch loads the topic before removing it from the list, using the tab and index
    /// saved by the list callback, then starts the controller. Entering TimeLine afterwards empties
    /// the text and disables the send button, so nothing is sent again until a new entry is chosen.
    /// </summary>
    private void PushSendButton()
    {
        //片方が止まっている場合は何もしない
        if (Singleton<StillController>.Ins.IsDispStill) return;

        if(_SendType == SendType.Topic)
        {
            //送信した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_MESSAGE_SENDRECEIVE);

            //送信処理
            Singleton<TopicTextMan>.Ins.LoadNewTopic(_CurrentData.ID);

            //このトピックを削除する
            Singleton<TopicMan>.Ins.DeleteUsedTopic(_SelectTabNum, _SelectIndex);

            _MessageEventController.Run();

            this.SetReplyButton(false);
            
            //スクロールビューを下げて終了
            _MsgTimeLine.DownScroll();
            _StateMachine.SetState (State.TimeLine);
        }
        else if(_SendType == SendType.Reply)
        {
            //送信した時の音を鳴らす
            SoundMan.RequestSE( SoundDefine.SEList.UI_MESSAGE_SENDRECEIVE );

            //フラグ更新
            _MessageEventController.RecvReply(_CurrentReplyData);

            this.SetReplyButton( false );
            _MsgTimeLine.DownScroll();
            _StateMachine.SetState( State.TimeLine );
        }
    }

    private void SetupMsgListPanel()
    {
        _MsgListPanel = this.AddDeepChildComponent<UIMsgMsgListPanel> ("MesSystem/MSGUI/MessageListPanel");

        SetupChoiceList();
        SetupTopicTab();
    }


    private void SetupChoiceList()
    {
        //トピック作成ボタンを押した際の処理
        Action<int, int, TopicMan.SelectListData> topicAction = (index, tabNum, data) =>
        {
            //片方が止まっている場合は何もしない
            if (Singleton<StillController>.Ins.IsDispStill) return;

            //押した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            _CurrentData = data;

            //送信ボタンを押せるようにする
            _MsgButton.SetInteractive(true);

            //本文を対応する文章にして表示してやる
            string text = GetTextTopicFirst(data);
            _MsgArea.SetText(text);

            _SendType = SendType.Topic;

            _SelectIndex = index;
            _SelectTabNum = tabNum;
        };

        _MsgListPanel.ChoiceList.SetupTopicAction(topicAction);

        //返信作成ボタンを押した際の処理
        Action<TopicTextMan.TopicTextData> replyAction = (data) =>
        {
            //片方が止まっている場合は何もしない
            if (Singleton<StillController>.Ins.IsDispStill) return;

            //押した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            _CurrentReplyData = data;

            //送信ボタンを押せるようにする
            _MsgButton.SetInteractive(true);

            //本文を対応する文章にして表示してやる
            string text = GetTextReply(data);
            _MsgArea.SetText(text);

            _SendType = SendType.Reply;
        };

        //返信内容を選んだ場合の条件
        Func<string, bool> selectPred = (id) =>
        {
            //分岐中ではない場合は、返信文を何度でも登場することが出来る
            if (!_MessageEventController.IsIntoBranchLoop)
                return false;

            //登場してもよい場合はぬける
            if (this.IsInteracableReply(id))
                return false;

            //登場してはいけないときは、戻り値で応答する
            return true;
        };

        //返信が確定してReplySelectの作成を行う時の処理
        _MsgListPanel.ChoiceList.SetupReplyAction(replyAction, selectPred);
    }

    private void SetupTopicTab()
    {
        // Each opened tab is added once to _DeleteNewTabList, so the New marks of every tab viewed
        // are cleared together when ChoiceTopic ends.
        Action<int> toggleTab = (tabIndex) =>
        {
            if (Singleton<StillController>.Ins.IsDispStill) return;

            //トピック作成に必要な情報のセット
            _MsgListPanel.ChoiceList.CreateTopics(tabIndex);

            _DeleteNewTabList.AddUnique(tabIndex);

            _MsgListPanel.TopicTab.SetNew();

            //押した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
        };

        _MsgListPanel.TopicTab.SetupToggle(toggleTab);
    }

    private void SetupLogList()
    {
        _LogListPanel = this.AddDeepChildComponent<UIMsgLogListPanel>("MSG_LogListPanel");

        //LogListのタイトルを押した場合に、対応したトピックのログを表示する
        Action<string> topicAction = (topicId) =>
        {
            //ID に対応したログを取得する
            TopicLogMan.TopicID topics = Singleton<TopicLogMan>.Ins.GetTopicLog(topicId);

            MessageDataList logDataOnTimeLine = new MessageDataList();

            topics.Count.ForEach((topicLog) =>
            {
                logDataOnTimeLine.AddPastLogs(topicId,topicLog.Term);
            });

            _MsgTimeLine.AddLog(logDataOnTimeLine.DataList.ToArray());
            _MsgTimeLine.SetLog();
            
            //各種表示設定
            _StateMachine.SetState (State.LogTimeLine);

            //ログ用のメニュー画面から、掲示板のアプリに切り変える
            _LogListPanel.UpdateRectVertical();  //ログメニューの垂直方向値を保持

            //押した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);
        };

        _LogListPanel.SetupButtonAction(topicAction);
        _LogListPanel.gameObject.SetActive(false);
    }


    /// <summary>
    /// Every state is registered before the first SetState; starting in NonDispAndUpdateMsg lets
    /// messages advance before the screen is first shown.
    /// </summary>
    private void SetupState()
    {
        _StateMachine.SetStateMachineName(this);

        //最初の状態
        SetupStateInit();

        //タイムライン状態
        SetupStateTimeLine();
        //トピック作成状態
        SetupStateChoiceTopic();
        //返信選択状態
        SetupStateChoiceReply();
        //ログ閲覧メニュー状態
        SetupStateLogMenu();
        //ログ閲覧画面を表示する状態
        SetupStateLogTimeLine();
        //何も表示せずにメッセージを更新する状態
        SetupStateNonDispAndUpdateMsg();

        //状態を初期化
        _StateMachine.SetState(State.NonDispAndUpdateMsg);
    }

    /// <summary>
    /// 初期だけの状態を作る
    /// </summary>
    private void SetupStateInit()
    {
        // Has no callbacks; the return actions switch to it so the current state's end runs before
        // leaving the app.
        Action<State> begin = null;
        Action update = null;
        Action<State> end = null;
        _StateMachine.Add(State.Init, begin, update, end);
    }

    /// <summary>
    /// タイムライン状態を作る
    /// </summary>
    private void SetupStateTimeLine()
    {
        // Resets the whole live layout; _Image02 belongs to the log timeline and is turned off
        // here.
        var state   = State.TimeLine;
        Action begin = () =>
        {
            _MsgArea.gameObject.SetActive(true);
            _MsgButton.gameObject.SetActive(true);

            _MsgTimeLine.gameObject.SetActive(true);

            //画像表示を行う
            _Image00.enabled = true;
            _Image01.enabled = true;
            _Image02.enabled = false;

            _MsgListPanel.gameObject.SetActive(true);

            _PhotoPanel.gameObject.SetActive(false);

            _LogListPanel.gameObject.SetActive(false);

            //トピック・返信リストをリセット
            _MsgListPanel.ChoiceList.ClearPanelList();
        
            //タイムラインを最新にする
            _MsgTimeLine.SetCurrent();

            //送信ボタンを無効にして、文章を空にする
            _MsgArea.SetEmptyText();
            _MsgButton.SetInteractive(false);

            //マップ画面以前
            var abuttonAction = GetAction(ReturnAdventureMap, ReturnMainMenu, IsFromMap);
            // When the player came from the map, the last corner action is null and only the first
            // one leads back to the map.
            var bbuttonAction = GetAction(null, ReturnMainMenu, IsFromMap);

            Singleton<CornerButton>.Ins.SetAction(abuttonAction, OnTapLog, null, bbuttonAction);

            //止めているキャラを戻す予防策処理
            Singleton<StillController>.Ins.SetFalseDispStillFlag();
            
            _IsOpenPhoto = false;
        };

        Action update = () =>
        {
            //メッセージ更新を行う
            CheckMessageAutoStart();
        };

        Action end = () => {};

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// トピック作成状態を作る
    /// </summary>
    private void SetupStateChoiceTopic()
    {
        var state = State.ChoiceTopic;

        //トピック作成状態では、10フレーム後に返信用のレイアウトにする
        int countTopic = 0;  //トピック作成状態が何フレーム経過して来ているか

        Action begin = () =>
        {
            _SlideAnimator.SetInteger("ListInt",1);

            //押した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            //トピック作成に必要な情報のセット
            _MsgListPanel.ChoiceList.CreateTopics(0);
            _MsgListPanel.TopicTab.SetToggleOn(0);

            // Matches the tab 0 that begin opens, and drops tabs left over from a previous visit.
            _DeleteNewTabList = new List<int> { 0 };

            _MsgListPanel.TopicTab.gameObject.SetActive(true);

            //画像を表示
            _Image00.enabled = true;

            //メニュー画面中はタイムラインのタップが出来ないようにする
            //そのためにも、一度カバーしている部分のレイキャスト情報をクリアする
            this.ClearGraphicRaycasterInfo();
            this.SetEnableGraphicRaycaster(true);

            countTopic = 0;

            _MsgArea.SetCanTap(false);

        };

        Action update = () =>
        {
            //10フレーム経過したら、行数がわかる状態を返す
            if (countTopic == 10)
            {
                _MsgTimeLine.SetReplyLayout();
            }

            countTopic++;
        };

        Action end = () =>
        {
            _SlideAnimator.SetInteger("ListInt",0);

            //タイムラインにかぶせてた画像を削除する
            _Image00.enabled = false;

            //タイムラインのレイアウトを元に戻す
            _MsgTimeLine.SetNormalLayout();


            //New判定を消す (Newを消しすぎるとはみ出るので、クリック判定でフラグを折る)
            Singleton<TopicMan>.Ins.DeleateIsNew(_DeleteNewTabList);
            _DeleteNewTabList.Clear();

            _MsgArea.SetCanTap(true);

        };

        _StateMachine.Add(state, begin, update, end);
    }
    /// <summary>
    /// 返信選択状態を作る
    /// </summary>
    private void SetupStateChoiceReply()
    {
        var state = State.ChoiceReply;

        //返信選択状態では、10フレーム後に返信用のレイアウトにする
        int countReply = 0;  //返信選択状態が何フレーム経過して来ているか

        Action begin = () =>
        {
            _SlideAnimator.SetInteger("ListInt",1);

            //押した時の音を鳴らす
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            //メニュー画面中はタイムラインのタップが出来ないようにする
            //そのためにも、一度カバーしている部分のレイキャスト情報をクリアする
            this.ClearGraphicRaycasterInfo();
            this.SetEnableGraphicRaycaster(true);

            countReply = 0;

            // The reply list comes from the controller's cached branch options; the shuffle flag
            // decides their order.
            List<TopicTextMan.TopicTextData> branchCache = _MessageEventController.BranchCacheList;
            bool IsShuffle = _MessageEventController.isShuffleReply;
            
            _MsgListPanel.ChoiceList.CreateReplys(branchCache, IsShuffle );

            _MsgListPanel.ChoiceList.SetToggleOff();
            _MsgListPanel.TopicTab.gameObject.SetActive(false);

            _MsgArea.SetCanTap(false);
        };

        Action update = () =>
        {
            //10フレーム後に行数がわかるようにする
            if (countReply == 10)
            {
                // Same 11th-update timing as in ChoiceTopic, and the timeline is also scrolled to
                // its latest line.
                _MsgTimeLine.SetReplyLayout();
                _MsgTimeLine.DownScroll();
            }
            countReply++;
        };

        Action end = () =>
        {
            _SlideAnimator.SetInteger("ListInt",0);

            //タイムラインのレイアウトを元に戻す
            _MsgTimeLine.SetNormalLayout();

            _MsgArea.SetCanTap(true);
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// ログ閲覧のためのメニュー画面を表示する状態を作る
    /// </summary>
    private void SetupStateLogMenu()
    {
        State state = State.LogMenu;

        // The previous state decides the restore: arriving from LogTimeline keeps the last tab and
        // scroll rate, while any other source resets to tab 0 at the top (1.0).
        Action<State> begin = ( pre ) =>
        {
            //タイムライン用のオブジェクトを非表示にする
            _MsgArea.gameObject.SetActive(false);
            _MsgButton.gameObject.SetActive(false);

            _MsgTimeLine.gameObject.SetActive(false);

            _Image00.enabled = false;
            _Image01.enabled = false;

            _MsgListPanel.gameObject.SetActive(false);

            //ログ用のメニュー画面を表示する
            _LogListPanel.gameObject.SetActive(true);
            UIMan.SaboHeaderTab.gameObject.SetActive(true);

            //ステート遷移前が、タイムラインだった場合は、ログのメニュー画面を更新しない
            if( pre != State.LogTimeLine )
            {
                //ログメニューのタイトルリストを作成する
                _LogListPanel.CreateTopicList(0);

                //ログタブを開く
                this.OpenAndSetupHeader(0);

                _LogListPanel.SetRectVertical(1.0f);	//ログメニューの上部を参照させる
                _PreSelectLogList = 0;                  //選択中のタブを「最新ログ」にする
            }
            //タイムラインからログ状態に変化した場合、現在参照を続行する
            else
            {
                _LogListPanel.CreateTopicList(_PreSelectLogList);

                //ログタブを開く
                this.OpenAndSetupHeader(_PreSelectLogList);

                _LogListPanel.SetRectVertical(UIMan.ScrollRectVerticalRateForMsgLog);
            }

            //マップ画面以前
            var action  = GetAction(ReturnMainMenu, null, RecentState == SABOT_OS.State.MainMenu);
            Singleton<CornerButton>.Ins.SetAction(ReturnTimeLine, null, null, action);
        };

        //特別な更新はなし
        Action update = () =>
        {
        };

        // Clears the topic panels so the next CreateTopicList builds its lists from scratch.
        Action<State> end = (next) =>
        {
            //タブを閉じる
            this.CloseHeader();

            //差分をなくすために 消去する。
            _LogListPanel.ClearTopicPanel();
            _LogListPanel.gameObject.SetActive(false);
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// Button order fixes the tab indices 0 to 3 that CreateTopicList and _PreSelectLogList use.
    /// Each tap resets the scroll to the top, and select only chooses which button starts
    /// highlighted.
    /// </summary>
    private void OpenAndSetupHeader(int select)
    {
        UIMan.SaboHeaderTab.Open();
        UIMan.SaboHeaderTab.Clear();
        UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_title_detail_stroy"), () =>
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            _LogListPanel.CreateTopicList(0);
            _PreSelectLogList     = 0;
            _LogListPanel.SetRectVertical(1.0f);
        });
        UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_mainmenu_message_list_normal"), () =>
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            _LogListPanel.CreateTopicList(1);
            _PreSelectLogList     = 1;
            _LogListPanel.SetRectVertical(1.0f);
        });
        UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_mainmenu_message_list_quest"), () =>
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            _LogListPanel.CreateTopicList(2);
            _PreSelectLogList     = 2;
            _LogListPanel.SetRectVertical(1.0f);
        });
        UIMan.SaboHeaderTab.CreateButton(localization.GetInstance().getKey("ctc_mainmenu_message_list_murmur"), () =>
        {
            SoundMan.RequestSE(SoundDefine.SEList.UI_TOPICLIST);

            _LogListPanel.CreateTopicList(3);
            _PreSelectLogList     = 3;
            _LogListPanel.SetRectVertical(1.0f);
        });

        UIMan.SaboHeaderTab.SelectButton(select);
    }

    private void CloseHeader()
    {
        UIMan.SaboHeaderTab.Close();
    }

    /// <summary>
    /// ログ閲覧画面を表示する状態を作る
    /// </summary>
    private void SetupStateLogTimeLine()
    {
        State state = State.LogTimeLine;

        // The first corner action goes to ReturnLogMenu, so LogMenu begins with pre equal to
        // LogTimeLine and restores the previous tab and scroll.
        Action begin = () =>
        {
            //背後の部分の画像を有効にする
            _Image01.enabled = true;
            _Image02.enabled = true;

            //ログ閲覧用の画面を表示する
            _MsgTimeLine.gameObject.SetActive(true);

            //ログ閲覧を始めたときは、下の部分をスクロールさせて始める
            _MsgTimeLine.DownScroll();

            _LogListPanel.gameObject.SetActive(false);

            //マップ画面以前
            Singleton<CornerButton>.Ins.SetAction(ReturnLogMenu, null, null, ReturnMainMenu);
        };

        Action update = () =>
        {
        };

        Action end = () =>
        {
            //背後の部分の画像を無効にする
            _Image02.enabled = false;
        };

        _StateMachine.Add(state, begin, update, end);
    }

    /// <summary>
    /// 何も表示せずにメッセージを更新する状態を作る
    /// </summary>
    private void SetupStateNonDispAndUpdateMsg()
    {
        State state = State.NonDispAndUpdateMsg;

        Action begin =  () =>
        {
            //なにもしない
        };

        // Keeps conversations moving while the screen is hidden.
        Action update = () =>
        {
            //メッセージ更新を行う
            CheckMessageAutoStart();
        };

        Action end = () => {};

        _StateMachine.Add(state, begin, update, end);
    }

    /* レイキャスト操作 */

    /// <summary>
    /// RayCastComponentの有効化と、一度だけ確認を行い有効かどうか判定する
    /// </summary>
    /// <param name="active">RayCast有効かどうか</param>
    private void SetEnableGraphicRaycaster(bool active)
    {
        GraphicRaycaster rayCaster = GetComponent<GraphicRaycaster>();

        //メッセージアプリがRayCast持って内場合は、そのまま終了
        if (rayCaster == null)
            return;

        rayCaster.enabled = active;
    }

    /// <summary>
    /// メッセージアプリのレイキャスト情報(触れているゲームオブジェクトなど)を削除する
    /// </summary>
    private void ClearGraphicRaycasterInfo()
        {
            GraphicRaycaster rayCaster = GetComponent<GraphicRaycaster>();

            //メッセージアプリがRayCast持って内場合は、そのまま終了
            if (rayCaster == null)
                return;

            //選択情報を空にしてやる
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            var pointer     = new UnityEngine.EventSystems.PointerEventData(null);
            var results     = new List<UnityEngine.EventSystems.RaycastResult>();

            //触れている情報を上書きしてやる
            rayCaster.Raycast(pointer, results);
    }


    //メッセージ自動起動を行う処理
    private void CheckMessageAutoStart()
    {
        //状態確認
        if (!Singleton<TopicTextMan>.Ins.IsTopicProgress) return;
        if (_MessageEventController.IsRunning() ) return;

        _MessageEventController.Resume();

        //THANKSトピック開始フラグを下ろす
        if( TopicMan.Ins.StartThanksTopic )
        {
            TopicMan.Ins.StartThanksTopic = false;
        }
    }

    //事前に作成しているシステム用のファイルを読み込む
    private void SystemLogLoad()
    {
        MessageDataList data = new MessageDataList();

        data.LoadLogsFromSystem();

        _MsgTimeLine.AddCurrentSystemLog(data.DataList.ToArray());
    }

    /// <summary>
    /// Affects direct children only; grandchildren keep their own active flags.
    /// </summary>
    private void SetActiveChild( bool active )
    {
        foreach( Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }

    /* ユーティリティ機能 */

    /// <summary>
    /// トピック返信にユーザ側が登場できるか
    /// </summary>
    private bool IsInteracableReply(string ID)
    {
        if( _MessageEventController.BranchLoopFlags == null ) return true;

        if (_MessageEventController.BranchLoopFlags.ContainsKey(ID) == false) return true;

        return (!_MessageEventController.BranchLoopFlags[ID]);
    }


    /// <summary>
    /// 返信メッセージを本文の文章にして表示する
    /// </summary>
    private string GetTextReply(TopicTextMan.TopicTextData data)
    {
        int index = _MessageEventController.IDToIndex(data.BranchTargetID);
        return TextReplace.ReplaceStr(TopicTextMan.Ins.TextCommandList[index].Text);
    }

    /// <summary>
    /// トピックの最初のメッセージを本文の文章にして表示する
    /// </summary>
    private string GetTextTopicFirst(TopicMan.SelectListData data)
    {
        //入ってきたのは開始の前に答える返信文なので、存在する
        string topicID = data.ID;

        List<TopicTextMan.TopicTextData> topicTextDataList = TopicTextMan.Ins.GetFirstTopicTextData(topicID);

        if ( Deque.isEmpty( topicTextDataList ) ) return string.Empty;

        if ( topicTextDataList.Count == 1 ) return TextReplace.ReplaceStr( topicTextDataList[0].Text );

        //存在している場合は、参加者をチェックして、表示できる人なら、その表示できる

        var retData = _MessageEventController.GetFirstData(topicTextDataList.ToArray());

        return TextReplace.ReplaceStr(retData.Text);
    }

    /// <summary>
    /// 指定したトピックIDからトピック名称を探す
    /// </summary>
    public string GetTopicTitle(string topicID)
    {
        // idが "bo" で始まる場合はインカム
        if( topicID.StartsWith("bo") )
        {
            return TopicMan.Ins.GetIncomeTableData(topicID).Name;
        }
        return TopicMan.Ins.GetTopicData(topicID).Name;
    }

    public string GetQuestID(string topicID)
    {
        if (topicID.StartsWith("bo"))
        {
            return TopicMan.Ins.GetIncomeTableData(topicID).OnMonitorID;
        }
        return TopicMan.Ins.GetTopicData(topicID).SetMonitorEventID;
    }

    public string GetHasStillReward(string topicID)
    {
        if (topicID.StartsWith("bo"))
        {
            return TopicMan.Ins.GetIncomeTableData(topicID).OnStillID;
        }
        return TopicMan.Ins.GetTopicData(topicID).SetStillID;
    }

    /// <summary>
    /// False for an empty name; true only for the three listed tags.
    /// </summary>
    public bool IsPlayer(string name)
    {
        if (!name.HasValue()) return false;
        if (name.IsAny("<PL_N>", "<PL_M>", "<PL_H>")) return true;
        return false;
    }


    /// <summary>
    /// While a photo is open the move is refused and the corner buttons are unlocked again.
    /// Otherwise Init is entered first so the current state's end runs before the OS switches
    /// screens.
    /// </summary>
    public void ReturnMainMenu()
    {
        //写真表示中は触らせない
        if(_IsOpenPhoto)
        {
            Singleton<CornerButton>.Ins.setButtonsLock(false);
            return;
        }

        _StateMachine.SetState (State.Init);

        SABOT_OS.Ins.ReturnMainMenu();
    }

    public void ReturnAdventureMap()
    {
        //写真表示中は触らせない
        if(_IsOpenPhoto)
        {
            Singleton<CornerButton>.Ins.setButtonsLock(false);
            return;
        }

        _StateMachine.SetState (State.Init);
        SABOT_OS.Ins.ChangeState(SABOT_OS.State.AdvMap);
    }

    public void ReturnTimeLine()
    {
        _StateMachine.SetState (State.TimeLine);
    }

    public void ReturnLogMenu()
    {
        _StateMachine.SetState (State.LogMenu);
    }

    /// <summary>
    /// Same transition as ReturnLogMenu. Arriving from TimeLine, the log menu opens on tab 0 at the
    /// top.
    /// </summary>
    public void OnTapLog()
    {
        _StateMachine.SetState (State.LogMenu);
    }

}
