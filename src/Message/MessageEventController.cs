/*
 * Runs the conversation of the topic under way, row by row, on the messenger's object. The
 * player's lines are posted at once; a partner's line waits for MessageTimer: first the read delay
 * of its row (the player's bubbles stay unread), then the typing indicator, then the line. At a
 * reply branch it keeps the choices in BranchCacheList and waits for RecvReply; a loop branch comes
 * back until every reply was used, and the used ones are kept in BranchLoopFlags. The row reached
 * is saved through TopicTextMan after every step, so Resume goes on from there; a topic's end writes
 * the save files (SaveMessageEnd).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Message
{
    /// <summary>
    /// Drives a topic's rows with a five-state machine that Update ticks. Command runs
    /// ExecuteCommand, which walks CommandList from NowData.Index until a row needs waiting; each
    /// wait state hands control back to Command when it is done. A partner's Talk row goes to Read,
    /// or straight to Writing when the last posted line was also the partner's. Branch rows park
    /// the machine in Reply until RecvReply moves the index to the chosen reply's target. The row
    /// position, the command list and the topic log live in TopicTextMan, so this class keeps only
    /// the branch choices, the loop flags and who spoke last.
    /// </summary>
    public class MessageEventController : MonoBehaviour
    {
        /// <summary>相手の入力中表示の秒数</summary>
        private const float WritingTime = 1.0f;

        private enum State
        {
            Idle,       // トピックなし
            Command,    // 行を実行する
            Read,       // 相手が読むのを待つ
            Writing,    // 相手が入力中
            Reply,      // プレイヤーの返信待ち
        }

        private class StateMachine : StateMachine<State> { }

        private StateMachine _StateMachine = new StateMachine();

        private MessageSystem _MessageSystem;

        /// <summary>直前のメッセージが相手のものか (続けて届く場合は既読待ちをしない)</summary>
        private bool _IsPartnerLast;

        /// <summary>分岐の選択肢</summary>
        public List<TopicTextMan.TopicTextData> BranchCacheList { get; private set; }

        /// <summary>
        /// Set by StartBranch; true only when the branch row in progress is a BranchShuffle, false
        /// for Branch and BranchLoop.
        /// </summary>
        public bool isShuffleReply { get; private set; }

        /// <summary>ループ分岐で選んだ返信</summary>
        public Dictionary<string, bool> BranchLoopFlags { get; private set; }

        /// <summary>
        /// LoopIndex holds the row of the BranchLoop being repeated; -1 means no loop, which
        /// StartBranch sets again when the loop is left.
        /// </summary>
        public bool IsIntoBranchLoop { get { return NowData.LoopIndex >= 0; } }

        private TopicTextMan.TopicNowData NowData { get { return Singleton<TopicTextMan>.Ins.NowData; } }

        private List<TopicTextMan.TopicTextData> CommandList { get { return Singleton<TopicTextMan>.Ins.TextCommandList; } }

        private void Awake()
        {
            _MessageSystem = GetComponent<MessageSystem>();
            BranchCacheList = new List<TopicTextMan.TopicTextData>();
            BranchLoopFlags = new Dictionary<string, bool>();
            SetupState();
        }

        private void Update()
        {
            _StateMachine.UpdateState();
        }

        public bool IsRunning()
        {
            // True from Run or Resume until an End row returns the machine to Idle; waiting in
            // Read, Writing or Reply counts as running.
            return _StateMachine.CurrentState != State.Idle;
        }

        /// <summary>
        /// 読み込んだトピックを最初から実行する
        /// </summary>
        public void Run()
        {
            // Only a fresh run forgets who spoke last; Resume keeps the current value.
            _IsPartnerLast = false;
            Resume();
        }

        /// <summary>
        /// 進行中のトピックを保存された行から実行する
        /// </summary>
        public void Resume()
        {
            // Rebuilt from the saved used-reply list, so a loop branch resumed after loading still
            // knows which replies were already chosen.
            BranchLoopFlags = NowData.UsedReplyIDList.ToDictionary(id => id, id => true);
            _StateMachine.SetState(State.Command);
        }

        /// <summary>
        /// 選んだ返信の文章から続ける
        /// </summary>
        public void RecvReply(TopicTextMan.TopicTextData reply)
        {
            // Only replies chosen inside a BranchLoop are marked used, both in memory and in
            // NowData for saving.
            if (IsIntoBranchLoop)
            {
                BranchLoopFlags[reply.ID] = true;
                NowData.UsedReplyIDList.Add(reply.ID);
            }
            NowData.Index = IDToIndex(reply.BranchTargetID);
            _StateMachine.SetState(State.Command);
        }

        public int IDToIndex(string id)
        {
            // List.FindIndex gives -1 when no row has the ID.
            return CommandList.FindIndex(data => data.ID == id);
        }

        /// <summary>
        /// 最初の文章の候補から、プレイヤーが送るものを選ぶ
        /// </summary>
        public TopicTextMan.TopicTextData GetFirstData(TopicTextMan.TopicTextData[] datas)
        {
            // With no candidate sent by the player, the first candidate is used.
            return datas.FirstOrDefault(data => _MessageSystem.IsPlayer(data.Sender)) ?? datas[0];
        }

        private void SetupState()
        {
            _StateMachine.SetStateMachineName(this);

            _StateMachine.Add(State.Idle, null, null, null);
            _StateMachine.Add(State.Command, null, (System.Action)ExecuteCommand, null);
            SetupStateRead();
            SetupStateWriting();
            _StateMachine.Add(State.Reply, null, null, null);

            // Starting in Idle keeps IsRunning false until Run or Resume.
            _StateMachine.SetState(State.Idle);
        }

        private void SetupStateRead()
        {
            System.Action begin = () =>
            {
                // The row at NowData.Index is the partner's Talk row that ExecuteCommand stopped
                // on; its Wait is the read delay that MessageTimer counts.
                Singleton<MessageTimer>.Ins.SetCount(CommandList[NowData.Index].Wait);
                Singleton<MessageTimer>.Ins.IsMobileMotion = true;
            };
            System.Action update = () =>
            {
                if (Singleton<MessageTimer>.Ins.IsWriting(false))
                {
                    _StateMachine.SetState(State.Writing);
                }
            };
            _StateMachine.Add(State.Read, begin, update, null);
        }

        private void SetupStateWriting()
        {
            System.Action begin = () =>
            {
                _MessageSystem.SetDispWriting(true);
                Singleton<MessageTimer>.Ins.SetCount(WritingTime);
                Singleton<MessageTimer>.Ins.IsMobileMotion = true;
            };
            System.Action update = () =>
            {
                if (!Singleton<MessageTimer>.Ins.IsCountOK) return;

                Singleton<MessageTimer>.Ins.MessageSendOK();
                _MessageSystem.SetDispWriting(false);

                // Index still points at the Talk row that sent the machine here, so its text is
                // posted before moving one row on.
                Post(MessageData.MessageType.PartnerMessage, CommandList[NowData.Index].Text, MessageData.PartnerName);
                _IsPartnerLast = true;
                NowData.Index++;
                _StateMachine.SetState(State.Command);
            };
            _StateMachine.Add(State.Writing, begin, update, null);
        }

        /// <summary>
        /// 待ちが必要な行まで実行する
        /// </summary>
        private void ExecuteCommand()
        {
            string topicID = NowData.TopicID;
            // Runs rows within one frame until a case changes the state to Read, Writing, Reply or
            // Idle.
            while (_StateMachine.CurrentState == State.Command)
            {
                var data = CommandList[NowData.Index];
                switch (data.Command)
                {
                    case TopicTextMan.Command.Start:
                        var firstList = Singleton<TopicTextMan>.Ins.GetFirstTopicTextData(topicID);
                        var first = GetFirstData(firstList.ToArray());
                        PostMine(MessageData.MessageType.MyMessage, first);
                        // Steps over every first-line candidate at once: a Start row at index 0
                        // with three candidates leaves Index at 3.
                        NowData.Index += firstList.Count;
                        break;

                    case TopicTextMan.Command.Talk:
                        if (!_MessageSystem.IsPlayer(data.Sender))
                        {
                            // The index is not advanced here; Writing posts this row and steps
                            // past it.
                            _StateMachine.SetState(_IsPartnerLast ? State.Writing : State.Read);
                            break;
                        }
                        PostMine(MessageData.MessageType.MyMessage, data);
                        NowData.Index++;
                        break;

                    case TopicTextMan.Command.Photo:
                        PostMine(MessageData.MessageType.MyPhoto, data);
                        NowData.Index++;
                        break;

                    case TopicTextMan.Command.Branch:
                    case TopicTextMan.Command.BranchShuffle:
                    case TopicTextMan.Command.BranchLoop:
                        StartBranch(data);
                        break;

                    case TopicTextMan.Command.Jump:
                        NowData.Index = IDToIndex(data.BranchTargetID);
                        break;

                    case TopicTextMan.Command.LoopEnd:
                        // Going back to the BranchLoop row makes StartBranch collect the choices
                        // again and check whether all were used.
                        NowData.Index = NowData.LoopIndex;
                        break;

                    case TopicTextMan.Command.QuestClear:
                        // QuestClear passes GetHasStillReward's value as the message ID.
                        Post(MessageData.MessageType.QuestClear, data.Text, string.Empty, _MessageSystem.GetHasStillReward(topicID));
                        NowData.Index++;
                        break;

                    case TopicTextMan.Command.End:
                        Post(MessageData.MessageType.EndLine, _MessageSystem.GetTopicTitle(topicID), string.Empty);
                        Post(MessageData.MessageType.Patting, string.Empty, string.Empty);
                        Singleton<MessageTimer>.Ins.TimerReset();
                        Singleton<MessageTimer>.Ins.IsMobileMotion = false;
                        BranchLoopFlags.Clear();
                        Singleton<TopicTextMan>.Ins.EndTopic();
                        SaveDataManager.I.SaveMessageEnd();
                        // Leaving Command ends the while loop; the Save below still runs after
                        // EndTopic.
                        _StateMachine.SetState(State.Idle);
                        break;

                    // Any other command, Reply rows included, is stepped over.
                    default:
                        NowData.Index++;
                        break;
                }
            }
            // Saving once when the loop stops stores the row reached, which Resume starts from.
            Singleton<TopicTextMan>.Ins.Save();
        }

        /// <summary>
        /// 分岐の選択肢を集めて返信を待つ。ループ分岐で全部選んだ後は BranchTargetID へ抜ける
        /// </summary>
        private void StartBranch(TopicTextMan.TopicTextData data)
        {
            // Takes only the Reply rows directly after the branch row: a Branch at row 10 with
            // Reply rows 11 and 12 and a Talk at 13 gives two choices.
            BranchCacheList = CommandList.Skip(NowData.Index + 1)
                .TakeWhile(row => row.Command == TopicTextMan.Command.Reply)
                .ToList();
            isShuffleReply = data.Command == TopicTextMan.Command.BranchShuffle;

            if (data.Command == TopicTextMan.Command.BranchLoop)
            {
                // Set before the check so that LoopEnd can come back to this row.
                NowData.LoopIndex = NowData.Index;
                // With no Reply rows, All is true and the loop is left at once.
                if (BranchCacheList.All(reply => BranchLoopFlags.ContainsKey(reply.ID)))
                {
                    // Leaving the loop clears the saved and in-memory used replies and continues
                    // at BranchTargetID's row in the same frame, without waiting.
                    NowData.LoopIndex = -1;
                    NowData.UsedReplyIDList.Clear();
                    BranchLoopFlags.Clear();
                    NowData.Index = IDToIndex(data.BranchTargetID);
                    return;
                }
            }

            _MessageSystem.SetReplyButton(true);
            _StateMachine.SetState(State.Reply);
        }

        private void PostMine(MessageData.MessageType type, TopicTextMan.TopicTextData data)
        {
            Post(type, data.Text, data.Sender);
            // A player post resets the flag, so the next partner line waits out its read delay.
            _IsPartnerLast = false;
        }

        /// <summary>
        /// タイムラインに出して記録する
        /// </summary>
        private void Post(MessageData.MessageType type, string text, string senderName, string id = "")
        {
            // Each post goes both to the messenger view and into TopicTextMan's log of the topic
            // under way.
            var message = new MessageData() { MsgType = type, Text = text, SenderName = senderName, ID = id };
            _MessageSystem.AddMessage(message);
            Singleton<TopicTextMan>.Ins.AddNowLog(message);
        }
    }
}
