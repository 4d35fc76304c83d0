// The gallery of the home screen: its top menu, stills and the still viewer, held items, visit
// records with their replay, and the phone calls, reached from the home menu as the player does.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GalleryTests
    {
        /// <summary>
        /// Root of the gallery's scene objects. The section, still, call and dialog paths below
        /// build on it, and each tap command is "tap " plus a path.
        /// </summary>
        const string Gallery = "MainMenu/Gallery/";
        /// <summary>
        /// Ends one digit short, and callers append the section index. Top + "1" taps Button01
        /// (stills), Top + "3" taps Button03 (items), Top + "0" the visit records and Top + "2" the
        /// calls, which are the same buttons IsNew inspects.
        /// </summary>
        const string Top = "tap " + Gallery + "SelectContentsUI(Clone)/panel/Button0";
        /// <summary>
        /// Prefix of a still row; appending a still ID such as "still1_001" gives that row's button
        /// path.
        /// </summary>
        const string Stills = Gallery + "StillPanelUI(Clone)/StillList/Panel/ListPanel00/";
        /// <summary>
        /// The detail window that visit records and calls share; its Button/PlayButton starts the
        /// replay or the call.
        /// </summary>
        const string Window = "Common/CommonCanvas/AboutItem(Clone)/Window/";
        const string Call = Gallery + "TelephoneEvent(Clone)/";
        /// <summary>
        /// Tapping the call's text cursor asks for the next line, so each such tap is paired with
        /// enough frames for the following line to type out.
        /// </summary>
        const string NextLine = "tap " + Call + "TextWindow_0/TextCursor";
        const string Back = "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Back";
        /// <summary>
        /// Followed by a dialog ID and a button, as in Dialog + "dia_2000/Button0" to confirm
        /// ending a call, while Button1 of the same dialog keeps the call going.
        /// </summary>
        const string Dialog = "Common/CommonCanvas/Dialog(Clone)/Window/Dialog_";

        /// <summary>A new game at the home screen, with the messenger's tutorial step read, so the menus save.</summary>
        static Run Home()
        {
            // Boots, taps the user policy footer, starts a new game, opens the messenger, reads
            // its tutorial step and goes home. The frame counts give each screen time to load
            // before the next tap.
            return new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300",
                "send Title/Canvas OnNewGame", "frames 400", "tap MainMenu/MainMenuSystem/Menu/Btn_Message", "frames 60",
                "tap Common/MainSystem(Clone)/TutorialCanvas/Panel/NextButton", "frames 10",
                "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Home", "frames 60");
        }

        /// <summary>The gallery's top menu; its own tutorial step, shown on the first visit, is read.</summary>
        static Run OpenGallery(Run run)
        {
            run.Do("tap MainMenu/MainMenuSystem/Menu/Btn_Gallery", "frames 60");
            // The panel appears only on the first visit, so the screen dump is checked and the tap
            // is skipped when a test reopens the gallery.
            if (run.Screen.Contains("TutorialCanvas\n      Panel")) run.Do("tap Common/MainSystem(Clone)/TutorialCanvas/Panel/NextButton", "frames 10");
            return run;
        }

        /// <summary>
        /// A section's top button counts as new when its Image00 child is found; a null from
        /// Host.Find means the mark is absent.
        /// </summary>
        static bool IsNew(string topButton)
        {
            return Host.Find(Gallery + "SelectContentsUI(Clone)/panel/" + topButton + "/Image00") != null;
        }

        /// <summary>The end of a visit of the scenario, as VisitController records it: completed and flagged in the gallery.</summary>
        static void Visited(string visitID)
        {
            // The visit is requested first and the end processing runs after it, so the end step
            // has a visit to complete and record.
            Singleton<VisitTableMan>.Ins.RequestVisit(visitID);
            Singleton<VisitTableMan>.Ins.CheckVisitEndProc();
        }

        /// <summary>The prologue's bonus call, flagged in the gallery save as the prologue's trailer does.</summary>
        static void OwnBonusCall()
        {
            // A get, change and set round trip: the flag is set on the returned GalleryData, and
            // the object is handed back with SetSaveData, as HomeTests does with MonitorGiftData.
            var data = SaveDataManager.I.GetSaveData<Save.GalleryData>();
            data.GetCharacterInfo().TelephoneFlag["tel1_001"] = true;
            SaveDataManager.I.SetSaveData<Save.GalleryData>(data);
        }

        [Fact]
        public void TheTopMenuMarksEachSectionWithNewThingsFromItsManager()
        {
            var run = OpenGallery(Home());
            // On a fresh game no section starts marked.
            Assert.False(IsNew("Button00") || IsNew("Button01") || IsNew("Button02") || IsNew("Button03"));

            // The gallery is left before anything is granted, so that reopening it builds the top
            // menu again from the managers' current state.
            run.Do(Back, "frames 30");
            // One grant per section: a visit record for Button00, a still for Button01, an item
            // for Button03 and the bonus call for Button02.
            Visited("menkai1_ID_0104");
            Singleton<StillMan>.Ins.GetStill("still1_001");
            Singleton<ItemMan>.Ins.GetItem("item_001");
            OwnBonusCall();
            OpenGallery(run);
            Assert.True(IsNew("Button00") && IsNew("Button01") && IsNew("Button02") && IsNew("Button03"));

            // Opens the stills, views still1_001, closes the viewer with MessageHome and returns
            // to the top menu.
            run.Do(Top + "1", "frames 30", "tap " + Stills + "still1_001", "frames 10", "tap MainMenu/StillController/MessageHome", "frames 10", Back, "frames 10");
            // Seeing the only new still clears the stills mark, while the visit mark stays.
            Assert.False(IsNew("Button01"));
            Assert.True(IsNew("Button00"));
        }

        [Fact]
        public void AnUnlockedStillOpensInTheViewerZoomsOnATapAndStaysSeenAfterARestart()
        {
            var run = Home();
            // What the messenger's quest-clear stamp does with its still.
            Singleton<StillMan>.Ins.GetStill("still1_001");
            OpenGallery(run).Do(Top + "1", "frames 30");
            var screen = run.Screen;
            // An unlocked still is an enabled button with ImageLine and its Image00 new mark
            // nested under it. A locked still is a disabled button showing LockIcon.
            Assert.Contains("still1_001 [Button]\n              ImageLine\n              Image00", screen);
            Assert.Contains("still1_002 [Button disabled]\n              LockIcon", screen);
            Assert.Contains("still1_003 [Button disabled]\n              LockIcon", screen);

            // A locked still's button is disabled, so the tap opens no viewer.
            run.Do("tap " + Stills + "still1_002", "frames 10");
            Assert.False(Singleton<StillController>.Ins.IsDispStill);

            run.Do("tap " + Stills + "still1_001", "frames 10");
            Assert.True(Singleton<StillController>.Ins.IsDispStill);
            // After viewing, Image00 is gone: ImageLine is followed directly by the next row,
            // still1_002.
            Assert.Contains("still1_001 [Button]\n              ImageLine\n            still1_002", run.Screen);
            // The transform is taken before the taps so that its scale can be compared across
            // them.
            var still = Host.Find("MainMenu/StillController/StillPanel").transform;
            // The first tap zooms away from unit scale, and the second tap returns to it.
            run.Do("tap MainMenu/StillController/StillPanel", "frames 10");
            Assert.NotEqual(Vector3.one, still.localScale);
            run.Do("tap MainMenu/StillController/StillPanel", "frames 10");
            Assert.Equal(Vector3.one, still.localScale);
            run.Do("tap MainMenu/StillController/MessageHome", "frames 10");
            // MessageHome removes the StillController object altogether.
            Assert.Null(Host.Find("MainMenu/StillController"));

            // Back on the top menu the gallery saves.
            run.Do(Back, "frames 10");
            // A new Run on the same save path, continued from the title without the policy tap,
            // shows still1_001 without its new mark.
            var again = OpenGallery(new Run(run.SavePath).Boot().Do("frames 300", "send Title/Canvas OnContinue", "frames 400")).Do(Top + "1", "frames 30");
            Assert.Contains("still1_001 [Button]\n              ImageLine\n            still1_002", again.Screen);
        }

        [Fact]
        public void TheMessengersQuestStampGrantsAStillOfTheGallerysTable()
        {
            Home();
            // Single needs exactly one topic row, across all sheets, that names a still; zero such
            // rows or several fail the test.
            var stamp = Singleton<TopicMan>.Ins.TableDataList.SelectMany(sheet => sheet).Single(t => t.SetStillID.HasValue());
            Singleton<StillMan>.Ins.GetStill(stamp.SetStillID);
            // The still ID that the stamp names is one StillMan flags once granted.
            Assert.True(Singleton<StillMan>.Ins.StillFlags[stamp.SetStillID]);
        }

        [Fact]
        public void AHeldItemShowsItsTextAndATapSavesItSeenAndOpensItsDialog()
        {
            var run = Home();
            // item_002 is left unheld, so the list can be checked for leaving it out.
            Singleton<ItemMan>.Ins.GetItem("item_001");
            Singleton<ItemMan>.Ins.GetItem("item_003");
            OpenGallery(run).Do(Top + "3", "frames 30");
            var screen = run.Screen;
            // Each row shows the item's name and description under its button.
            Assert.Contains("item_001 [Button]\n            Name [Text \"手紙\"]\n            Info [Text \"彼から届いた手紙。\"]", screen);
            Assert.Contains("item_003 [Button]", screen);
            Assert.DoesNotContain("item_002", screen);

            const string Row = Gallery + "ItemPanelUI(Clone)/ItemList/Panel/item_001";
            run.Do("tap " + Row, "frames 10");
            // An item without a picture opens dialog dia_1402, whose text joins name and
            // description with a colon.
            Assert.Contains("Dialog_dia_1402\n          Text [Text \"手紙: 彼から届いた手紙。\"]", run.Screen);
            // The seen state is saved as bit 0 of NotNewFlag, which is the bit this test expects
            // for item_001.
            Assert.True(SaveDataManager.I.GetSaveData<Save.ItemData>().NotNewFlag.GetFlag(0));
            // The Icon_New object stays in the row; only its Image is disabled.
            Assert.False(Host.Find(Row + "/Icon_New").GetComponent<Image>().enabled);

            // An item with a picture in the gallery table opens the loupe instead.
            run.Do("tap " + Dialog + "dia_1402/Button0", "frames 10", "tap " + Gallery + "ItemPanelUI(Clone)/ItemList/Panel/item_003", "frames 10");
            // The loupe shows name and description on two lines, and the dump writes the newline
            // inside the text as a backslash and n.
            Assert.Contains("Dialog_Loupe\n          Text [Text \"部屋の鍵\\n古い部屋の鍵。\"]", run.Screen);
        }

        [Fact]
        public void AVisitedRecordReplaysItsVisitAndTheGalleryReopensOnIt()
        {
            var run = Home();
            // Marks the first episode's visit as completed before the gallery opens.
            Visited("menkai1_ID_0104");
            OpenGallery(run).Do(Top + "0", "frames 30");
            // The Story list groups visits under an episode header, EP_1, followed by the visit's
            // button.
            Assert.Contains("EP_1\n          Text [Text \"Episode 1\"]\n        エピソード1 面会1 [Button]", run.Screen);
            // The header tabs are read from their Text components in order, and the test expects
            // Story, Quest, Dream.
            var tabs = Host.Find("Common/CommonCanvas/OS_Footer_and_Header(Clone)/Header/Tab/LayoutGroup_Text").GetComponentsInChildren<Text>();
            Assert.Equal(new[] { "Story", "Quest", "Dream" }, tabs.Select(t => t.text));
            // The memorial and special visits, not bought, are listed greyed out on their tabs.
            Host.Tap(tabs[1].transform.parent.gameObject);
            Assert.Contains("記念館 面会1 [Button disabled]", run.Screen);
            Host.Tap(tabs[2].transform.parent.gameObject);
            Assert.Contains("ドリーム 面会1 [Button disabled]", run.Screen);
            // Each tab shows only its own list, so the Story visit is absent on the Dream tab.
            Assert.DoesNotContain("エピソード1 面会1", run.Screen);
            // Back on Story, the visit's row in GalleryList_01 can be tapped by its name.
            Host.Tap(tabs[0].transform.parent.gameObject);

            run.Do("tap " + Gallery + "GalleryList_01(Clone)/ListPanel/エピソード1 面会1", "frames 10");
            Assert.Contains("Info [Text \"彼との物語の続き。\"]", run.Screen);
            // Opening the record's detail clears its new mark.
            Assert.False(Singleton<GalleryVisitMan>.Ins.IsNew("menkai1_ID_0104"));
            // PlayButton replays the visit: the log announces it, and UIMan.IsGalleryVisit is set
            // while the replay runs.
            run.Do("tap " + Window + "Button/PlayButton", "frames 100");
            Assert.Contains("面会[menkai1_ID_0104]を開始", run.Log.ToString());
            Assert.True(UIMan.IsGalleryVisit);

            // Two taps through the visit's text end it. The game then returns to the home screen's
            // gallery with this record's detail open and the gallery-visit flag cleared.
            run.Do("tap Visitation/VisitTextArea", "frames 60", "tap Visitation/VisitTextArea", "frames 150");
            Assert.StartsWith("MainMenu", run.Screen);
            Assert.Contains("Title [Text \"エピソード1 面会1\"]", run.Screen);
            Assert.Contains("PlayButton [Button]", run.Screen);
            Assert.False(UIMan.IsGalleryVisit);
        }

        [Fact]
        public void AnOwnedCallRingsTypesItsLinesOnTapsTakesTheTopTraitsBranchAndEnds()
        {
            var run = Home();
            OpenGallery(run).Do(Top + "2", "frames 30");
            // Before the bonus call is owned, the call's row is disabled and shows the unlock
            // hint.
            Assert.Contains("List_02 [Button disabled]", run.Screen);
            Assert.Contains("Text [Text \"Prologue to unlock\"]", run.Screen);

            // Leaving for the top menu after the flag is set makes the call list build again, this
            // time with the call enabled.
            OwnBonusCall();
            run.Do(Back, "frames 10");
            // Sets the Sensation trait before the call, so the call's trait branch has a value to
            // choose by.
            MainSystem.Ins.Accum.Pers3Kan[(int)MainSystem.Persona3Kan.Sensation] = 1;
            run.Do(Top + "2", "frames 30", "tap " + Gallery + "GalleryList_02(Clone)/ListPanel/List_02", "frames 10");
            Assert.Contains("Title [Text \"おやすみの電話\"]", run.Screen);

            // After 20 frames the call is ringing; 20 frames later it is connected and its music
            // plays.
            run.Do("tap " + Window + "Button/PlayButton", "frames 20");
            Assert.Contains("Calling [Text \"Incoming call\"]", run.Screen);
            run.Do("frames 20");
            Assert.Contains("Calling [Text \"Talking\"]", run.Screen);
            Assert.Contains("[Audio bgm_memories", run.Screen);
            // Ten characters a second; a tap before the line is complete is let go.
            Assert.Contains("Text [Text \"もし", run.Screen);
            Assert.DoesNotContain("僕だよ。", run.Screen);
            // The text stops at "もし" here. At the 15 frames per half second seen in
            // GameTimerTests, 25 frames are about 0.8 s, or 8 characters at ten a second. That
            // covers the 7 characters left of "もしもし、僕だよ。".
            run.Do(NextLine, "frames 25");
            Assert.Contains("Text [Text \"もしもし、僕だよ。\"]", run.Screen);

            // Two taps, each given 40 frames, move the call on by two lines.
            run.Do(NextLine, "frames 40", NextLine, "frames 40");
            Assert.Contains("Text [Text \"今日は何をしていたの？\"]", run.Screen);
            // The last taps end the call and return to the list, where the call is now enabled and
            // no longer new.
            run.Do(NextLine, "frames 40", NextLine, "frames 100");
            Assert.Contains("List_02 [Button]\n          Text [Text \"おやすみの電話\"]", run.Screen);
            Assert.False(Singleton<TelephoneTableMan>.Ins.IsNew("tel1_001"));
        }

        [Fact]
        public void TheCallOfferedAtAVisitsEndPlaysInTheGalleryAndReturnsToThatVisitsRecord()
        {
            // The special visit from the debug menu, its two picks made, to the offer of its call.
            var run = new Run().Boot(SceneDefine.NewVisitMenu).Do("frames 30", "gui menkai1_ID_4001", "frames 2", "gui 面会開始", "frames 200",
                "tap Visitation/VisitTextArea/Choice/Button0", "frames 60", "tap Visitation/VisitTextArea", "frames 30",
                "tap Visitation/VisitTextArea/Choice/Button2", "frames 60", "tap Visitation/VisitTextArea", "frames 90", "tap Visitation/VisitTextArea", "frames 120");
            // Accepting the offer with Button0 of dia_7000 plays the visit's call.
            run.Do("tap " + Dialog + "dia_7000/Button0", "frames 200");
            Assert.Contains("Text [Text \"さっきは来てくれてありがとう。\"]", run.Screen);

            // After its two lines, the call ends on the visit records list with the special
            // visit's record opened, and the flag marking a call from a visit is cleared.
            run.Do(NextLine, "frames 60", NextLine, "frames 100");
            Assert.Contains("GalleryList_01(Clone)", run.Screen);
            Assert.Contains("Title [Text \"スペシャル面会 1\"]", run.Screen);
            // Left set, this flag would send a later call back to a visit's record.
            Assert.False(UIMan.IsRequestTelephoneFromVisit);
        }

        [Fact]
        public void TheCallsSettingsButtonOpensTheSettingsAndItsEndButtonAsksBeforeEnding()
        {
            var run = Home();
            OwnBonusCall();
            // Owns the call, opens it from the calls list and lets it type for 40 frames.
            OpenGallery(run).Do(Top + "2", "frames 30", "tap " + Gallery + "GalleryList_02(Clone)/ListPanel/List_02", "frames 10",
                "tap " + Window + "Button/PlayButton", "frames 40");

            // The settings hold the line where it was typed to.
            run.Do("tap " + Call + "SoundSetting", "frames 60");
            Assert.Contains("SettingsUI_Multi(Clone)", run.Screen);
            // Opening the settings pauses the game, and the text stays exactly "もし" with no more
            // characters typed.
            Assert.True(PauseManager.isPaused);
            Assert.Contains("Text [Text \"もし\"]", run.Screen);
            run.Do(Back, "frames 60");
            Assert.DoesNotContain("SettingsUI_Multi(Clone)", run.Screen);
            Assert.False(PauseManager.isPaused);
            // Closing the settings unpauses the game, and typing resumes to the full line.
            Assert.Contains("Text [Text \"もしもし、僕だよ。\"]", run.Screen);

            // The end button asks with dia_2000; Button1 declines, and the call stays open.
            run.Do("tap " + Call + "CallEnd_Button/DialogButton00", "frames 5", "tap " + Dialog + "dia_2000/Button1", "frames 30");
            Assert.Contains("TelephoneEvent(Clone)", run.Screen);
            // Button0 confirms, and the call ends on the calls list.
            run.Do("tap " + Call + "CallEnd_Button/DialogButton00", "frames 5", "tap " + Dialog + "dia_2000/Button0", "frames 60");
            Assert.Contains("GalleryList_02(Clone)", run.Screen);
        }
    }
}
