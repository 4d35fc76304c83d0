/*
 * Plays one phone-call script from the gallery as a state machine driven from Update. Open loads
 * the script, resets the cursor ID to "0000" and enters Alloc. Alloc looks up the entry with that
 * ID and switches to the state that matches its command. Each step state does its work, usually
 * stores the following entry's ID in _nextEventID, and returns to Alloc. _event, _nextEventID and
 * _isEndSe are the state these steps share. The call ends when an End entry is reached or the
 * player confirms the end dialog; both raise CallEndFlag for callers to poll.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGalleryTelephone : UIMonoBehaviour
    {
        /// <summary>
        /// The script entry now playing. NextEventID finds its successor by its position in the
        /// event list, so it must be the very object that list holds.
        /// </summary>
        private TelephoneEventMan.TelephoneEventData _event;

        /// <summary>
        /// ID of the entry Alloc will load next; "0000" is where every call starts.
        /// </summary>
        private string _nextEventID = "0000";
        /// <summary>
        /// Set by the SE completion callback; the ringing and SE states wait on it before moving
        /// on.
        /// </summary>
        private bool _isEndSe;

        /// <summary>
        /// True only while the settings panel is open; Update then stops stepping the script.
        /// </summary>
        private bool _isPause;

        private UIGalleryTelephoneCallingIcon _callingIcon;
        private UIGalleryTelephoneTextArea _textArea;

        private GameObject _settingPrefab;
        private GameObject _settingInstance;

        private enum State
        {
            None,
            Alloc,

            Talk,
            BranchPoint,
            BranchTarget,
            Junction,

            IncomingUI,
            CallingUI,

            BGM,
            SE,
            Wait,

            End,
        }

        [System.Serializable]
        private class StateMachine : global::StateMachine<State> { }
        private StateMachine _stateMachine = new StateMachine();
        
        /// <summary>
        /// True once the call has finished, either through an End entry or through the end dialog's
        /// first button; only Open clears it.
        /// </summary>
        public bool CallEndFlag { get; private set; }

        /// <summary>
        /// Wires the end and sound-setting buttons, loads the settings prefab and fills in a
        /// default caller name and face from the current character. It then registers every state
        /// and starts in None, so nothing plays until Open.
        /// </summary>
        private void Awake()
        {
            _callingIcon = GetDeepChildComponent<UIGalleryTelephoneCallingIcon>("Calling");
            _textArea = GetDeepChildComponent<UIGalleryTelephoneTextArea>("TextWindow_0");
            var btnEnd = GetDeepChildComponent<Button>("CallEnd_Button/DialogButton00");
            btnEnd.onClick.RemoveAllListeners();
            btnEnd.onClick.AddListener(CreateEndDialog);
            var btnSetting = GetDeepChildComponent<Button>("SoundSetting");
            btnSetting.onClick.RemoveAllListeners();
            btnSetting.onClick.AddListener(OpenSetting);
            _settingPrefab = AB.AssetBundleManager.LoadAsset("Prefabs/UI/SettingsUI_Multi") as GameObject;

            var charaID = Singleton<MainSystem>.Ins.CharacterNoNow;
            var charName = GetDeepChildComponent<Text>("HisName");
            var charIcon = GetDeepChildComponent<Image>("FaceImage");
            charName.text = charaID == 0 ? localization.GetInstance().getKey("ctc_cs_UIGalleryTelephone_Name1") : localization.GetInstance().getKey("ctc_cs_UIGalleryTelephone_Name2");

            // Example: character 1 gives the sprite name "T_MesFriend01". Only character 0 uses
            // the first name key.
            var folderName = "T_MesFriend0" + charaID.ToString();
            charIcon.sprite = ResourceManager.GetSprite(folderName);

            _nextEventID = "0000";

            // Every state must be registered before SetState targets it; Open relies on Alloc
            // being registered here.
            SetupStateNone();
            SetupStateAlloc();

            SetupStateTalk();
            SetupStateBranchPoint();
            SetupStateBranchTarget();
            SetupStateJunction();

            SetupStateIncomingUI();
            SetupStateCallingUI();

            SetupStateBGM();
            SetupStateSE();
            SetupStateWait();
            SetupStateEnd();

            _stateMachine.SetStateMachineName(this, string.Empty, true);
            _stateMachine.SetState(State.None, true, true);
        }

        /// <summary>
        /// Holding the machine during fades and while settings are open means no step, tap check or
        /// sound wait advances in those frames.
        /// </summary>
        private void Update()
        {
            if (FadeManager.IsFade)
            {
                return;
            }
            if (_isPause)
            {
                return;
            }

            _stateMachine.UpdateState();
        }

        /// <summary>
        /// Order matters here. The script must be loaded and the cursor reset before entering
        /// Alloc, because Alloc's enter handler looks up the first entry at once. The text window
        /// stays hidden until the first Talk entry shows it.
        /// </summary>
        public void Open(string id)
        {
            gameObject.SetActive(true);
            Singleton<TelephoneEventMan>.Ins.LoadTelephoneEvent(id);

            _nextEventID = "0000";
            UISabotStatusBar.Close();
            _textArea.gameObject.SetActive(false);
            CallEndFlag = false;

            Singleton<TelephoneTableMan>.Ins.ClearNew(id);

            _stateMachine.SetState(State.Alloc, true, true);

            var tableData = Singleton<TelephoneTableMan>.Ins.GetTableData(id);

            var charaID = Singleton<MainSystem>.Ins.CharacterNoNow;
            var charName = GetDeepChildComponent<Text>("HisName");
            var charIcon = GetDeepChildComponent<Image>("FaceImage");
            // Table data may override the caller name and face; otherwise the same character-based
            // defaults as Awake apply.
            if (tableData.CallName.HasValue())
            {
                charName.text = tableData.CallName;
            }
            else
            {
                charName.text = charaID == 0 ? localization.GetInstance().getKey("ctc_cs_UIGalleryTelephone_Name1") : localization.GetInstance().getKey("ctc_cs_UIGalleryTelephone_Name2");
            }

            if (tableData.CallSpriteID.HasValue())
            {
                charIcon.sprite = ResourceManager.GetSprite(tableData.CallSpriteID);
            }
            else
            {
                var folderName = "T_MesFriend0" + charaID.ToString();
                charIcon.sprite = ResourceManager.GetSprite(folderName);
            }
        }

        /// <summary>
        /// Restores the status bar that Open hid and cuts off any voice still playing from a Talk
        /// entry.
        /// </summary>
        public void Close()
        {
            UISabotStatusBar.Open();

            if (Singleton<SoundMan>.Ins.IsPlayVoice)
            {
                SoundMan.StopVoice();
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Idle state, with empty handlers. It is used before Open, after End, and for any command
        /// the mapping does not know, so the script stops there.
        /// </summary>
        private void SetupStateNone()
        {
            var onEnter = new System.Action(() => 
            {

            });
            var onUpdate = new System.Action(() =>
            {

            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.None, onEnter, onUpdate, onExit);
        }
        private void SetupStateAlloc()
        {
            // The lookup and the jump both happen on enter. A step that sets _nextEventID and
            // returns here therefore runs the next entry's enter handler in the same frame.
            var onEnter = new System.Action(() =>
            {
                _event = Singleton<TelephoneEventMan>.Ins.EventDataList.Find(n => n.ID == _nextEventID);
                _stateMachine.SetState(EventCommad_from_State(_event.Command), true, true);
            });
            var onUpdate = new System.Action(() =>
            {

            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.Alloc, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Shows the entry's speaker and text in the typewriter window and plays its voice if one
        /// is given; an empty voice ID plays nothing.
        /// </summary>
        private void SetupStateTalk()
        {
            var onEnter = new System.Action(() =>
            {
                if (!_textArea.gameObject.activeSelf)
                {
                    _textArea.gameObject.SetActive(true);
                }
                _textArea.Setup(_event.SpeakerName, _event.Text);

                if (_event.SoundVoiceID.Length != 0)
                {
                    SoundMan.RequestVoice(_event.SoundVoiceID);
                }
            });
            var onUpdate = new System.Action(() =>
            {
                // The text area raises IsTapWindow only after the whole text is shown, by a tap or
                // by auto-play. Setup clears it again for the next Talk.
                if (_textArea.IsTapWindow)
                {
                    _nextEventID = NextEventID();
                    _stateMachine.SetState(State.Alloc, true, true);
                }
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.Talk, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Chooses a branch from the player's traits. The entry right after the branch point tells
        /// which trait kind decides. The jump from the branch point is 1 plus the trait result cast
        /// to int. Example: a cast value of 0 takes the first entry after the branch point, 1 the
        /// second and 2 the third.
        /// </summary>
        private void SetupStateBranchPoint()
        {
            var onEnter = new System.Action(() =>
            {

            });
            var onUpdate = new System.Action(() =>
            {
                var nextEvent = Singleton<TelephoneEventMan>.Ins.EventDataList.Find(n => n.ID == NextEventID());
                // The three-way trait is checked first; the two-way one is checked only when the
                // three-way field is None.
                if (nextEvent.Accumulate3Kan != MainSystem.Persona3Kan.None)
                {
                    var top3kan = Singleton<MainSystem>.Ins.IsTop3Kan();
                    _nextEventID = NextEventID(1 + (int)top3kan);
                }
                else if (nextEvent.Accumulate2Kou != MainSystem.Persona2Kou.None)
                {
                    var top2kan = Singleton<MainSystem>.Ins.IsTop2Kou();
                    _nextEventID = NextEventID(1 + (int)top2kan);
                }

                _stateMachine.SetState(State.Alloc, true, true);
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.BranchPoint, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Jumps to the ID stored on the entry, which lets a branch skip past the entries of the
        /// other branches.
        /// </summary>
        private void SetupStateBranchTarget()
        {
            var onEnter = new System.Action(() =>
            {

            });
            var onUpdate = new System.Action(() =>
            {
                _nextEventID = _event.BranchTargetID;
                _stateMachine.SetState(State.Alloc, true, true);
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.BranchTarget, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Jumps to the entry's JunctionID, the same way BranchTarget uses BranchTargetID.
        /// </summary>
        private void SetupStateJunction()
        {
            var onEnter = new System.Action(() =>
            {

            });
            var onUpdate = new System.Action(() =>
            {
                _nextEventID = _event.JunctionID;
                _stateMachine.SetState(State.Alloc, true, true);
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.Junction, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Shows the incoming status and plays the ringing SE. Only when that SE reports it has
        /// finished does the icon switch to talking, a stop SE play and the script move to the
        /// following entry.
        /// </summary>
        private void SetupStateIncomingUI()
        {
            var onEnter = new System.Action(() =>
            {
                _callingIcon.Incoming();
                _isEndSe = false;
                // The sound system runs this callback when the SE ends; it sets the flag that
                // onUpdate polls.
                SoundMan.RequestSE(_event.SoundSEID, () => _isEndSe = true);
            });
            var onUpdate = new System.Action(() =>
            {
                if (_isEndSe)
                {
                    _callingIcon.Talking();
                    _nextEventID = NextEventID();
                    SoundMan.RequestSE(SoundDefine.SEList.SE_CALLPHONE_STOP);
                    _stateMachine.SetState(State.Alloc, true, true);
                }
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.IncomingUI, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Same flow as IncomingUI, but with the outgoing-call label.
        /// </summary>
        private void SetupStateCallingUI()
        {
            var onEnter = new System.Action(() =>
            {
                _callingIcon.Calling();
                _isEndSe = false;
                SoundMan.RequestSE(_event.SoundSEID, () => _isEndSe = true);
            });
            var onUpdate = new System.Action(() =>
            {
                if (_isEndSe)
                {
                    _callingIcon.Talking();
                    _nextEventID = NextEventID();
                    SoundMan.RequestSE(SoundDefine.SEList.SE_CALLPHONE_STOP);
                    _stateMachine.SetState(State.Alloc, true, true);
                }
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.CallingUI, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Requests the entry's BGM on the first update and goes on to the following entry at once,
        /// without waiting for the music.
        /// </summary>
        private void SetupStateBGM()
        {
            var onEnter = new System.Action(() =>
            {

            });
            var onUpdate = new System.Action(() =>
            {
                SoundMan.RequestBGM(_event.SoundBGMID, null);
                _nextEventID = NextEventID();
                _stateMachine.SetState(State.Alloc, true, true);
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.BGM, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Unlike BGM, this state waits for the SE to finish before taking the following entry.
        /// </summary>
        private void SetupStateSE()
        {
            var onEnter = new System.Action(() =>
            {
                _isEndSe = false;
                SoundMan.RequestSE(_event.SoundSEID, () => _isEndSe = true);
            });
            var onUpdate = new System.Action(() =>
            {
                if (_isEndSe)
                {
                    _nextEventID = NextEventID();
                    _stateMachine.SetState(State.Alloc, true, true);
                }
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.SE, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Goes on to the following entry on its first update.
        /// </summary>
        private void SetupStateWait()
        {
            var onEnter = new System.Action(() =>
            {

            });
            var onUpdate = new System.Action(() =>
            {
                _nextEventID = NextEventID();
                _stateMachine.SetState(State.Alloc, true, true);
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.Wait, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Raises CallEndFlag and parks the machine in None. The view stays open until its owner
        /// calls Close.
        /// </summary>
        private void SetupStateEnd()
        {
            var onEnter = new System.Action(() =>
            {

            });
            var onUpdate = new System.Action(() =>
            {
                CallEndFlag = true;
                _stateMachine.SetState(State.None, true, true);
            });
            var onExit = new System.Action(() =>
            {

            });
            _stateMachine.Add(State.End, onEnter, onUpdate, onExit);
        }

        /// <summary>
        /// Maps script commands to states one to one. Anything unrecognised becomes None, which
        /// stops playback.
        /// </summary>
        private State EventCommad_from_State(TelephoneEventMan.EventCommand command)
        {
            switch (command)
            {
                case TelephoneEventMan.EventCommand.Talk:
                    return State.Talk;
                case TelephoneEventMan.EventCommand.BranchPoint:
                    return State.BranchPoint;
                case TelephoneEventMan.EventCommand.BranchTarget:
                    return State.BranchTarget;
                case TelephoneEventMan.EventCommand.Junction:
                    return State.Junction;
                case TelephoneEventMan.EventCommand.IncomingUI:
                    return State.IncomingUI;
                case TelephoneEventMan.EventCommand.CallingUI:
                    return State.CallingUI;
                case TelephoneEventMan.EventCommand.BGM:
                    return State.BGM;
                case TelephoneEventMan.EventCommand.SE:
                    return State.SE;
                case TelephoneEventMan.EventCommand.Wait:
                    return State.Wait;
                case TelephoneEventMan.EventCommand.None:
                    return State.None;
                case TelephoneEventMan.EventCommand.End:
                    return State.End;
                default:
                    return State.None;
            }
        }

        /// <summary>
        /// Ignored during fades. Pauses the game while the confirm dialog is up. Both buttons
        /// resume, and only the first also raises CallEndFlag. The state machine keeps running,
        /// because _isPause is not set here.
        /// </summary>
        private void CreateEndDialog()
        {
            if (Singleton<FadeManager>.Ins.IsFadeActive)
            {
                return;
            }

            PauseManager.Pause();

            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);
            DialogSystem.ButtonEvents buttonEvents = new DialogSystem.ButtonEvents(
                () =>
                {
                    PauseManager.Resume();
                    CallEndFlag = true;
                },
                () =>
                {
                    PauseManager.Resume();
                },
                null,
                null);
            Singleton<DialogSystem>.Ins.CreateDialog("dia_2000", buttonEvents, string.Empty, new string[0]);
        }

        /// <summary>
        /// The settings panel is instantiated on first use and reused after that. The corner
        /// button's action is the only way back: it hides the panel, removes itself, resumes the
        /// game and clears _isPause so Update steps the script again.
        /// </summary>
        private void OpenSetting()
        {
            if (Singleton<FadeManager>.Ins.IsFadeActive)
            {
                return;
            }

            SoundMan.RequestSE(SoundDefine.SEList.UI_MENUBEEP);

            if (_settingInstance == null)
            {
                _settingInstance = Instantiate(_settingPrefab);
            }
            _settingInstance.SetActive(true);

            PauseManager.Pause();
            _isPause = true;
            Singleton<CornerButton>.Ins.SetAction(() =>
            {
                _settingInstance.SetActive(false);
                Singleton<CornerButton>.Ins.ClearAction();

                PauseManager.Resume();
                _isPause = false;
            }, null, null, null);
        }

        /// <summary>
        /// Returns the ID of the entry num places after _event in the event list, so list order
        /// defines what "next" means. Example: with _event at index 4, NextEventID() gives the ID
        /// at index 5 and NextEventID(3) the ID at index 7.
        /// </summary>
        private string NextEventID(int num = 1)
        {
            var nowIndex = Singleton<TelephoneEventMan>.Ins.EventDataList.IndexOf(_event);
            return Singleton<TelephoneEventMan>.Ins.EventDataList[nowIndex + num].ID;
        }
    }
