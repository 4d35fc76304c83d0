/*
 * Drives the messenger app on a new game. Topics are picked from tabs and sent, and branch replies
 * are found by their text. The partner's replies come on a real-time clock, so Wait sleeps real
 * seconds between bursts of frames. Most tests start from Messenger, which opens the app and reads
 * its tutorial step, then advance with SendTopic and Wait. Assertions check the screen dump, the
 * topic managers, the board's panels and the save.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MessageTests
    {
        const string Msg = "MainMenu/Message/MesSystem/";
        const string UI = Msg + "MSGUI/";
        const string Input = "tap " + UI + "MSGArea/MSGInputArea";
        const string Send = "tap " + UI + "MSGBtn";
        /// <summary>
        /// Rows in a list share one name, and "#n" picks the n-th counting from 0, so
        /// Topic(Clone)#1 is the second topic.
        /// </summary>
        const string List = UI + "MessageListPanel/ChoicesList/ListPanel/";
        const string Board = Msg + "TimeLine/MessageBoard/";
        const string Corner = "Common/CommonCanvas/Btn_Corner(Clone)/";
        /// <summary>
        /// Ends with '#' so that a tab index can follow, as in LogTabs + "1" for the second tab.
        /// </summary>
        const string LogTabs = "Common/CommonCanvas/OS_Footer_and_Header(Clone)/Header/Tab/LayoutGroup_Text/Null_Btn(Clone)#";
        const string LogList = "MainMenu/Message/MSG_LogListPanel/MessageList/ListPanel/";

        /// <summary>A new game's home screen (Haruto), or the one continued from <paramref name="savePath"/>.</summary>
        static Run Home(string savePath = null)
        {
            // A new game taps the user policy footer first; continuing from a save goes straight
            // to the title's Continue.
            return savePath == null
                ? new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300", "send Title/Canvas OnNewGame", "frames 400")
                : new Run(savePath).Boot().Do("frames 300", "send Title/Canvas OnContinue", "frames 400");
        }

        /// <summary>The messenger opened from the home menu on a new game, its tutorial step read.</summary>
        static Run Messenger()
        {
            return Home().Do("tap MainMenu/MainMenuSystem/Menu/Btn_Message", "frames 30",
                "tap Common/MainSystem(Clone)/TutorialCanvas/Panel/NextButton", "frames 5");
        }

        /// <summary>Opens the topic list, picks topic <paramref name="index"/> of tab <paramref name="tab"/> and sends it.</summary>
        static Run SendTopic(Run run, int tab, int index)
        {
            // Input opens the list and "TopicTab0" plus the tab index gives TopicTab00 to
            // TopicTab02. The topic is picked by position and Send sends it, with two frames after
            // each step for it to apply.
            return run.Do(Input, "frames 15", "tap " + UI + "MessageListPanel/TopicTabs/TopicTab0" + tab, "frames 2",
                "tap " + List + "Topic(Clone)#" + index, "frames 2", Send, "frames 2");
        }

        /// <summary>MessageTimer counts real seconds (DateTime.Now): each step of the partner's, reading
        /// and then typing, takes one. Waits them out one by one, each followed by a few frames.</summary>
        static Run Wait(Run run, int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                // Sleeping 1050 ms rather than 1000 leaves a margin, so the one-second step has
                // passed when the frames run; Wait(run, 3) sleeps about 3.15 s.
                Thread.Sleep(1050);
                run.Do("frames 3");
            }
            return run;
        }

        /// <summary>The reply of the list (shuffled where the branch says) that reads <paramref name="text"/>.</summary>
        static string Reply(string text)
        {
            // Scans Reply(Clone)#0, #1 and onward until a row's Text00 reads the text, so the row
            // is found whatever order the shuffle gave.
            int i = 0;
            while (Host.Find(List + "Reply(Clone)#" + i + "/Text00").GetComponent<Text>().text != text) i++;
            return List + "Reply(Clone)#" + i;
        }

        /// <summary>
        /// A tab's New badge counts as shown when its Image component is enabled.
        /// </summary>
        static bool NewBadge(int tab) { return Host.Find(UI + "MessageListPanel/TopicTabs/TopicTab0" + tab + "/New").GetComponent<Image>().enabled; }

        /// <summary>
        /// Looked up again on every use from the messenger's root object.
        /// </summary>
        static Message.MessageEventController Controller { get { return Host.Find("MainMenu/Message").GetComponent<Message.MessageEventController>(); } }

        [Fact]
        public void ATopicPickedFromItsTabIsSentLeavesTheListAndStartsTheConversation()
        {
            var run = Messenger().Do(Input, "frames 15");
            // Both tabs start with a New badge; the list shows topic titles, and Send stays
            // disabled until one is picked.
            Assert.True(NewBadge(0));
            Assert.True(NewBadge(1));
            Assert.Contains("[Text \"The new room\"]", run.Screen);
            Assert.Contains("MSGBtn [Button disabled]", run.Screen);

            // Picking the second topic fills the input with its line and enables Send.
            run.Do("tap " + List + "Topic(Clone)#1", "frames 2");
            Assert.Contains("Text [Text \"What are you doing tomorrow?\"]", run.Screen);
            Assert.Contains("MSGBtn [Button]", run.Screen);

            run.Do(Send, "frames 2");
            // Sending loads tp0002, starts the controller, drops the topic from tab 0's select
            // list and marks it Complete. The topic's line is posted on the board as the player's
            // own panel.
            Assert.Equal("tp0002", Singleton<TopicTextMan>.Ins.NowData.TopicID);
            Assert.True(Controller.IsRunning());
            Assert.DoesNotContain(Singleton<TopicMan>.Ins.GetSelectList(0), data => data.ID == "tp0002");
            Assert.Equal(TopicMan.TopicState.Complete, Singleton<TopicMan>.Ins.TopicFlags[0]["tp0002"]);
            Assert.Equal("What are you doing tomorrow?", Host.Find(Board + "t_MSG_MyPanel(Clone)/Image/Text00").GetComponent<Text>().text);
            Assert.DoesNotContain("Topic(Clone)", run.Screen);
            // The tab viewed loses its New mark; the others keep theirs.
            Assert.False(Singleton<TopicMan>.Ins.IsNewTopic(0));
            Assert.True(Singleton<TopicMan>.Ins.IsNewTopic(1));
        }

        [Fact]
        public void AtTheBranchTheReplyListOpensAndTheChosenReplySendsItsBranchsLine()
        {
            // Tab 0's first topic is sent; three one-second steps bring the partner's question.
            var run = Wait(SendTopic(Messenger(), 0, 0), 3);
            Assert.Contains("[Text \"What should I do first?\"]", run.Screen);

            run.Do(Input, "frames 15");
            // The question's branch offers two replies.
            Assert.Equal(2, Controller.BranchCacheList.Count);
            run.Do("tap " + Reply("Take a nap"), "frames 2");
            Assert.Contains("Text [Text \"Why not take a nap first?\"]", run.Screen);

            run.Do(Send, "frames 2");
            // The player's second panel, #1, holds the reply; the first panel holds the topic's
            // line.
            Assert.Equal("Why not take a nap first?", Host.Find(Board + "t_MSG_MyPanel(Clone)#1/Image/Text00").GetComponent<Text>().text);
            Assert.DoesNotContain("Reply(Clone)", run.Screen);
            Assert.DoesNotContain("unpacking", run.Screen);
        }

        [Fact]
        public void ThePartnerReadsAndTypesInRealSecondsAndGoesOnWhileTheMessengerIsClosed()
        {
            // Ten frames after sending, the message is Unread and the partner has written nothing.
            var run = SendTopic(Messenger(), 0, 1).Do("frames 10");
            Assert.Contains("[Text \"Unread\"]", run.Screen);
            Assert.DoesNotContain("t_MSG_NPC", run.Screen);

            // One second later the partner has read it, and the writing panel shows.
            Wait(run, 1);
            Assert.Contains("t_MSG_NPCWritingPanel(Clone)", run.Screen);
            Assert.DoesNotContain("Unread", run.Screen);

            // The messenger is left for home while another second passes. On return, the partner's
            // reply and the topic's end line are both there, and the topic is finished.
            run.Do("tap " + Corner + "Btn_Home", "frames 5");
            Wait(run, 1).Do("tap MainMenu/MainMenuSystem/Menu/Btn_Message", "frames 5");
            Assert.Contains("[Text \"I want to read all day.\"]", run.Screen);
            Assert.Contains("[Text \"「Plans for tomorrow」/End\"]", run.Screen);
            Assert.DoesNotContain("t_MSG_NPCWritingPanel", run.Screen);
            Assert.False(Singleton<TopicTextMan>.Ins.IsTopicProgress);
        }

        [Fact]
        public void TheQuestClearStampUnlocksItsStillIntoTheGallerySaveAndShowsIt()
        {
            var run = Messenger();
            // The Quest tab holds Haruto's own memorial topic only.
            Assert.Equal(new[] { "tp4001" }, Singleton<TopicMan>.Ins.GetSelectList(2).Select(t => t.ID).Where(id => Singleton<TopicMan>.Ins.GetTopicData(id).Sheet == 4));
            // Tab 2 is Quest; two steps bring the clear stamp.
            Wait(SendTopic(run, 2, 0), 2);
            Assert.Contains("[Text \"Get the picture\"]", run.Screen);

            // Tapping the stamp flags st0201 in StillMan and in the save.
            run.Do("tap " + Board + "t_MSG_Clear(Clone)/Button", "frames 5");
            Assert.True(Singleton<StillMan>.Ins.StillFlags["st0201"]);
            // The still's row index in StillMan's table is the bit position set in Haruto's
            // StillFlag.
            int row = Singleton<StillMan>.Ins.TableDataListIdx["st0201"];
            Assert.True(SaveDataManager.I.GetSaveData<Save.GalleryData>().Haruto.StillFlag.GetFlag(row));
            // The stamp also opens the viewer on the still.
            Assert.True(Singleton<StillController>.Ins.IsDispStill);
            Assert.Contains("StillController", run.Screen);
            Assert.Contains("[Text \"Show the picture\"]", run.Screen);
        }

        [Fact]
        public void AfterARestartTheLogListsTheFinishedTopicByTabShowsItAndBackKeepsTheTab()
        {
            // Tab 1's first topic is played to its end, and only its save path is kept for the
            // restart.
            var save = Wait(SendTopic(Messenger(), 1, 0), 2).SavePath;
            var run = Home(save).Do("tap MainMenu/MainMenuSystem/Menu/Btn_Message", "frames 30", "tap " + Corner + "Btn_Log", "frames 10");
            // The log opens on the first tab, which does not list this topic.
            Assert.DoesNotContain("The park", run.Screen);

            run.Do("tap " + LogTabs + "1", "frames 5");
            Assert.Contains("[Text \"Park\"]", run.Screen);
            // Opening the finished topic shows both sides of its conversation.
            run.Do("tap " + LogList + "Topic(Clone)", "frames 5");
            Assert.Contains("[Text \"Did you go to the park today?\"]", run.Screen);
            Assert.Contains("[Text \"Yes. The flowers were out.\"]", run.Screen);

            // Back returns to the list with the second tab still on and the first off.
            run.Do("tap " + Corner + "Btn_Back", "frames 5");
            Assert.True(Host.Find(LogTabs + "1").GetComponent<Toggle>().isOn);
            Assert.False(Host.Find(LogTabs + "0").GetComponent<Toggle>().isOn);
            Assert.Contains("[Text \"The park\"]", run.Screen);
        }

        [Fact]
        public void SendAndTheListsStayShutWithNothingToSend()
        {
            // Send with no topic picked starts nothing, and tab 0 still lists both of its topics.
            var run = Messenger().Do(Input, "frames 15", Send, "frames 2");
            Assert.False(Singleton<TopicTextMan>.Ins.IsTopicProgress);
            Assert.Equal(2, Singleton<TopicMan>.Ins.GetSelectList(0).Count);

            // While the partner has not asked anything, the input area opens no list.
            SendTopic(run, 0, 0).Do(Input, "frames 15");
            Assert.DoesNotContain("Reply(Clone)", run.Screen);
            Assert.DoesNotContain("Topic(Clone)", run.Screen);
            Assert.Contains("MSGBtn [Button disabled]", run.Screen);
        }

        [Fact]
        public void ALoopBranchDisablesTheRepliesUsedAndLeavesOnceAllAreUsed()
        {
            var run = Messenger();
            var text = Singleton<TopicTextMan>.Ins;
            // Loads tp0001 directly and moves it to row tx0013, the branch this test loops on,
            // with tx0014 already marked used.
            text.LoadNewTopic("tp0001");
            text.NowData.Index = text.TextCommandList.FindIndex(row => row.ID == "tx0013");
            text.NowData.UsedReplyIDList.Add("tx0014");
            run.Do("frames 3", Input, "frames 15");
            // The used reply is listed as a disabled toggle, and "The window" is the one disabled.
            Assert.Contains("Reply(Clone) [Toggle off disabled]", run.Screen);
            Assert.False(Host.Find(Reply("The window")).GetComponent<Toggle>().interactable);

            // The last unused reply is picked and sent; three steps later the partner answers and
            // thanks the player.
            run.Do("tap " + Reply("The desk"), "frames 2", Send, "frames 2");
            Wait(run, 3);
            Assert.Contains("[Text \"It fits all my books.\"]", run.Screen);
            Assert.Contains("[Text \"Thanks for asking!\"]", run.Screen);
            // With every reply used the loop is left: LoopIndex is back to −1, and the topic is no
            // longer in progress.
            Assert.Equal(-1, text.NowData.LoopIndex);
            Assert.False(text.IsTopicProgress);
        }

        [Fact]
        public void TheTimelineKeepsTheLastFiveTopics()
        {
            var run = Messenger();
            var messenger = Host.Find("MainMenu/Message").GetComponent<MessageSystem>();
            // Six topics are ended, each with an EndLine message followed by a Patting message.
            for (int i = 0; i < 6; i++)
            {
                messenger.AddMessage(new MessageData { MsgType = MessageData.MessageType.EndLine, Text = "topic" + i });
                messenger.AddMessage(new MessageData { MsgType = MessageData.MessageType.Patting });
            }
            run.Do("frames 1");
            var ends = run.Screen.Split('\n').Where(line => line.Contains("t_MSG_EndLine(Clone)")).Count();
            // Five end lines remain: topic0, the oldest of the six, is dropped, and topic1 to
            // topic5 stay.
            Assert.Equal(5, ends);
            Assert.DoesNotContain("topic0", run.Screen);
            Assert.Contains("topic5", run.Screen);
        }
    }
}
