/*
 * Plays visits through the debug scene and the scenario and checks what each shows, logs and
 * stores. Visit boots build scene 10, picks a visit by ID and starts it. ToNameChoice and
 * ToAutomaticBranch tap through menkai1_ID_0001 to fixed points that several tests share. Scenario
 * loads the game data as the debug screens do, and ThroughTrailer uses it to reach a scenario
 * visit from the home screen. Tests read run.Screen for shown text and buttons, run.Log for log
 * lines, and singleton managers and save data for stored results.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class VisitTests
    {
        /// <summary>
        /// Tapping the text area completes a line that is still typing, or goes on from a shown
        /// one.
        /// </summary>
        const string TextWindow = "tap Visitation/VisitTextArea";
        /// <summary>
        /// A common dialog's path prefix, to which a dialog ID and "/ButtonN" are appended.
        /// </summary>
        const string Dialog = "Common/CommonCanvas/Dialog(Clone)/Window/Dialog_";

        /// <summary>The debug menu (build scene 10) loads the game data and starts the visit picked in its list.</summary>
        static Run Visit(string visitID)
        {
            return new Run().Boot(10).Do("frames 30", "gui " + visitID, "frames 2", "gui 面会開始", "frames 200");
        }

        static Run Choose(Run run, int button)
        {
            // Returns the same run, so choices and further steps can be chained.
            return run.Do("tap Visitation/VisitTextArea/Choice/Button" + button, "frames 60");
        }

        /// <summary>menkai1_ID_0001 from its start to its name choice: each line tapped, dia_1503 closed, 話したい chosen.</summary>
        static Run ToNameChoice(Run run = null)
        {
            // A run passed in, as by the gallery test, is played through instead of a new visit.
            // The 150-frame wait covers the eye fade before dia_1503 shows.
            run = (run ?? Visit("menkai1_ID_0001")).Do(TextWindow, "frames 60", TextWindow, "frames 10", TextWindow, "frames 150", "tap " + Dialog + "dia_1503/Button0", "frames 30");
            return Choose(run, 1).Do(TextWindow, "frames 30");
        }

        /// <summary>On from the name choice past the loop (left at once) to the automatic branch's line.</summary>
        static Run ToAutomaticBranch()
        {
            // Choice 0 names him, and choice 2 leaves the loop before the automatic branch.
            var run = Choose(ToNameChoice(), 0).Do(TextWindow, "frames 30");
            return Choose(run, 2).Do(TextWindow, "frames 60");
        }

        [Fact]
        public void AVisitRunsItsRowsAndATapWhileTheLineTypesOnlyCompletesIt()
        {
            var run = Visit("menkai1_ID_0001");
            Assert.Contains("面会[menkai1_ID_0001]を開始", run.Log.ToString());
            Assert.Contains("[Text \"やあ、-san。来てくれてありがとう。\"]", run.Screen);

            // The first tap lands while the line types: five frames later the line's objects,
            // motion, texture blend and camera are in place, but the next line has not come.
            run.Do(TextWindow, "frames 5");
            var screen = run.Screen;
            Assert.Contains("ev001", screen);
            Assert.Contains("Stars01", screen);
            Assert.Contains("bo0100", screen);
            Assert.DoesNotContain("bo0101", screen);
            Assert.Contains("Play b:hm001_km0010 f:hm001_f0010", run.Log.ToString());
            Assert.Contains("TextureBlend hm001_tex_f00 => hm001_tex_f01", run.Log.ToString());
            Assert.Contains("visitcam02", run.Log.ToString());

            run.Do("frames 30", TextWindow);
            Assert.Contains("[Text \"どうかな？\"]", run.Screen);
            // A tap on the last line ends it; 120 frames later the eye fade and dia_1503 are up.
            run.Do(TextWindow, "frames 30");
            Assert.DoesNotContain("どうかな", run.Screen);
            run.Do("frames 120");
            Assert.Contains("EyeFade(Clone)", run.Screen);
            Assert.Contains("Dialog_dia_1503", run.Screen);
        }

        [Fact]
        public void AChoiceRunsItsBranchAndALoopChoiceOnceTakenIsDisabledUntilTheLoopLeavesAfterTwo()
        {
            var run = Visit("menkai1_ID_4001");
            Assert.Contains("Button0 [Button]", run.Screen);
            Choose(run, 0);
            Assert.Contains("昨日、不思議な夢を見たんだ。", run.Screen);

            run.Do(TextWindow, "frames 30");
            // The taken choice is disabled when the loop returns, and a tap on it changes nothing
            // five frames on.
            Assert.Contains("Button0 [Button disabled]", run.Screen);
            run.Do("tap Visitation/VisitTextArea/Choice/Button0", "frames 5");
            Assert.Contains("Button0 [Button disabled]", run.Screen);

            // Choice 2 leaves the loop, skipping its remaining topic.
            Choose(run, 2).Do(TextWindow, "frames 90");
            Assert.DoesNotContain("星の話", run.Screen);
            Assert.Contains("あとで電話するね。", run.Screen);
        }

        [Fact]
        public void TheNameChoiceNamesHimInTheLinesThatFollowAndSetsItsFlag()
        {
            var run = Choose(ToNameChoice(), 0).Do("frames 30");
            Assert.Contains("これからは「Haruto-kun」だね。", run.Screen);
            // The name choice stores harutoN_2, sets flag fwo1_0101 and adds 1 to the Emotion
            // accumulation.
            Assert.Equal("harutoN_2", SaveDataManager.I.GetSaveData<Save.PlayerTag>().HisCommandString);
            Assert.True(Singleton<PlayerMan>.Ins.PlayerFlags["fwo1_0101"]);
            Assert.Equal(1f, MainSystem.Ins.Accum.Pers3Kan[(int)MainSystem.Persona3Kan.Emotion]);
        }

        [Fact]
        public void TheAutomaticBranchFollowsTheTopAccumulationAndATouchChallengeLeftAloneTakesItsIdleBranch()
        {
            var run = ToAutomaticBranch();
            Assert.Contains("話せてよかった。", run.Screen);
            // After two more taps, the 200 frames pass with no touch, so the challenge takes its
            // idle branch.
            run.Do(TextWindow, "frames 60", TextWindow, "frames 200");
            Assert.Contains("……恥ずかしかった？", run.Screen);
        }

        [Fact]
        public void TheExtensionOfferOpensTheShopWhoseUnpaidPurchaseLeadsBackToTheUnpaidBranch()
        {
            // dia_1501's first button opens the shop item instead of dia_3000.
            var run = Visit("menkai1_ID_0101").Do(TextWindow, "frames 30", "tap " + Dialog + "dia_1501/Button0", "frames 60");
            Assert.Contains("[Text \"延長面会 1\"]", run.Screen);
            Assert.DoesNotContain("Dialog_dia_3000", run.Screen);

            run.Do("tap Common/CommonCanvas/AboutItem(Clone)/Window/Button/BuyButton", "frames 10");
            Assert.Contains("PaymentDeclined", run.Log.ToString());
            // After the declined payment, dia_0004 is closed and the corner back button closes the
            // item window. Declining the offer in dia_1501 and dia_1502 then leads to the unpaid
            // branch.
            run.Do("tap " + Dialog + "dia_0004/Button0", "frames 10", "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Back", "frames 10");
            Assert.DoesNotContain("AboutItem", run.Screen);
            run.Do("tap " + Dialog + "dia_1501/Button1", "frames 10", "tap " + Dialog + "dia_1502/Button0", "frames 60");
            Assert.Contains("また今度、ゆっくり話そう。", run.Screen);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void AtTheEndTheLinkedPhoneEventIsOfferedTheVisitsItemUsedAndTheHomeScreenShown(int held)
        {
            var run = Visit("menkai1_ID_4001");
            // With held = 1 the count reads 1 until the end dialog and 0 after; with held = 0 it
            // reads 0 both times.
            Singleton<ItemMan>.Ins.VaryItem("item_002", held);
            Choose(Choose(run, 0).Do(TextWindow, "frames 30"), 2).Do(TextWindow, "frames 90", TextWindow, "frames 120");
            Assert.Contains("Dialog_dia_7000", run.Screen);
            Assert.Equal(held, Singleton<ItemMan>.Ins.GetHaveCount("item_002"));

            // Button1 of dia_7000 uses the item and returns to the home screen.
            run.Do("tap " + Dialog + "dia_7000/Button1", "frames 60");
            Assert.Equal(0, Singleton<ItemMan>.Ins.GetHaveCount("item_002"));
            Assert.StartsWith("MainMenu", run.Screen);
        }

        /// <summary>The game data loaded as the debug screens load it, with the scenario at <paramref name="scenarioID"/>.</summary>
        static Run Scenario(string savePath, string scenarioID)
        {
            var run = new Run(savePath).Boot(10).Do("frames 30");
            // The in-game data is loaded before Initialize. The scenario advances only once the 30
            // frames have passed, and a null ID leaves the loaded scenario as it is, so the call
            // can reload a saved run.
            SaveDataManager.I.LoadInGameData();
            SaveDataManager.I.InitRate = 1f;
            Singleton<InGameInitializer>.Ins.Initialize();
            run.Do("frames 30");
            if (scenarioID != null) Singleton<ScenarioMan>.Ins.ProgressScenario(scenarioID);
            return run;
        }

        /// <summary>
        /// The scenario's visit of <paramref name="scenarioID"/>, each of its lines tapped, played to
        /// its episode's trailer and on past the trailer's end button.
        /// </summary>
        static Run ThroughTrailer(string scenarioID, int lines, string trailer)
        {
            var run = Scenario(null, scenarioID);
            // The scenario visit is reached from the home screen; 100 frames let it start before
            // each line is tapped with 60 frames between.
            Singleton<ScenarioMan>.Ins.CheckRunningTerm(false, true);
            SceneMan.Change(SceneMan.Scene.MainMenu);
            run.Do("frames 100");
            for (int i = 0; i < lines; i++) run.Do(TextWindow, "frames 60");
            run.Do("frames 60", "tap " + trailer + "Button00", "frames 10");
            Assert.Contains("Button01 [Button disabled]", run.Screen);
            // The trailer's Start clip, a second long, makes its end button pressable.
            return run.Do("frames 30", "tap " + trailer + "Button01", "frames 60");
        }

        [Fact]
        public void TheEpisodesLastVisitIsRecordedAndEndsInTheTrailerAndTheNextEpisodesOfferBeforeTheHomeScreen()
        {
            var run = ThroughTrailer("ev1_0101", 2, "Visitation/SNSandNextEP/NextEpisodeUI/EpNext01(Clone)/");
            Assert.Contains("面会[menkai1_ID_0104]を開始", run.Log.ToString());
            Assert.Contains("Dialog_dia_1604", run.Screen);
            // dia_1604's Button1 declines the next episode's offer.
            run.Do("tap " + Dialog + "dia_1604/Button1", "frames 10");
            // The offer declined: dia_1600, whose one button does what its back key does.
            run.Do("tap " + Dialog + "dia_1600/Button0", "frames 60");
            Assert.StartsWith("MainMenu", run.Screen);

            // Reloading the same save path shows the visit stored as completed and marked in the
            // gallery.
            Scenario(run.SavePath, null);
            Assert.Equal(VisitTableMan.VisitState.Completed, Singleton<VisitTableMan>.Ins.VisitFlags["menkai1_ID_0104"]);
            Assert.True(SaveDataManager.I.GetSaveData<Save.GalleryData>().GetCharacterInfo().VisitFlag["menkai1_ID_0104"]);
        }

        [Fact]
        public void TheProloguesEndGivesItsFreePhoneEventAndGoesOnToTheFreeNextEpisode()
        {
            var run = ThroughTrailer("ev1_0002", 3, "Visitation/SNSandNextEP/NextEpisodeUI/EpNext00(Clone)/");
            Assert.Contains("Dialog_dia_1602", run.Screen);
            // The phone event's flag is set before dia_1602 is answered.
            Assert.True(SaveDataManager.I.GetSaveData<Save.GalleryData>().GetCharacterInfo().TelephoneFlag["tel1_001"]);
            run.Do("tap " + Dialog + "dia_1602/Button0", "frames 60");
            Assert.StartsWith("MainMenu", run.Screen);
        }

        [Fact]
        public void ThePauseMenuHoldsTheLineAndMotionUntilResumeAndItsExitLeavesForTheHomeScreen()
        {
            const string Pause = "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Log";
            // Paused three frames into typing, the line still shows only its first character 60
            // frames later, and the motion has not ended.
            var run = Visit("menkai1_ID_0001").Do(TextWindow, "frames 3", Pause, "frames 60");
            Assert.Contains("Text [Text \"ち\"]", run.Screen);
            Assert.DoesNotContain("モーション終了 b:hm001_km0010", run.Log.ToString());

            // After Resume the motion ends; a second pause then offers Exit, which logs
            // ExitFromMenu and returns to the home screen.
            run.Do("tap Visitation/PauseMenu/Menu/Resume", "frames 60");
            Assert.Contains("モーション終了 b:hm001_km0010", run.Log.ToString());
            run.Do(Pause, "frames 5");
            Assert.Contains("Exit [Button]", run.Screen);
            run.Do("tap Visitation/PauseMenu/Menu/Exit", "frames 60");
            Assert.Contains("ExitFromMenu", run.Log.ToString());
            Assert.StartsWith("MainMenu", run.Screen);
        }

        [Fact]
        public void ATapOnTheForeheadTakesTheSuccessBranchAndATapElsewhereTheMissBranch()
        {
            var run = ToAutomaticBranch().Do(TextWindow, "frames 60", TextWindow, "frames 20", "tap Visitation/V_hm001/DACollider002", "frames 60");
            Assert.Contains("Success", run.Log.ToString());
            Assert.Contains("くすぐったいよ。", run.Screen);

            // Each touch starts from a fresh run, since the first one has already taken its
            // branch.
            run = ToAutomaticBranch().Do(TextWindow, "frames 60", TextWindow, "frames 20", "tap Visitation/LookTarget", "frames 60");
            Assert.Contains("そこじゃないよ。", run.Screen);
        }

        [Fact]
        public void ThePlayerFlagBranchTakesTheFlaggedLineOnlyOnceTheFlagIsSet()
        {
            // Without the flag, the first tap gives the unflagged line; a new visit with the flag
            // set before its first tap gives the flagged one.
            var run = Visit("menkai1_ID_0004").Do(TextWindow, "frames 60");
            Assert.Contains("僕のこと、好きに呼んでいいからね。", run.Screen);

            run = Visit("menkai1_ID_0004");
            Singleton<PlayerMan>.Ins.OnPlayerFlag("fwo1_0101");
            run.Do(TextWindow, "frames 90");
            Assert.Contains("って呼ばれるの、慣れてきたよ。", run.Screen);
        }

        [Fact]
        public void AGalleryReplayWritesNoAccumulationsOrNames()
        {
            var run = Scenario(null, null);
            // The gallery's replay button marks the replay, as here, and its list clears the mark.
            UIMan.IsGalleryVisit = true;
            try
            {
                Singleton<VisitTableMan>.Ins.StartGalleryVisit("menkai1_ID_0001");
                // The 200 frames let the gallery visit start before ToNameChoice taps through it
                // on this same run.
                Choose(ToNameChoice(run.Do("frames 200")), 0).Do("frames 30");
            }
            finally { UIMan.IsGalleryVisit = false; }
            // The replay shows the name without the suffix and leaves Emotion at 0 and the flag
            // unset.
            Assert.Contains("これからは「Haruto」だね。", run.Screen);
            Assert.Equal(0f, MainSystem.Ins.Accum.Pers3Kan[(int)MainSystem.Persona3Kan.Emotion]);
            Assert.False(Singleton<PlayerMan>.Ins.PlayerFlags["fwo1_0101"]);
        }

        [Fact]
        public void InAutoModeALineGoesOnByItselfOnceItIsShown()
        {
            var run = Visit("menkai1_ID_0001");
            // With auto play on, 100 frames with no tap reach the row's motion.
            MainSystem.Ins.Option.IsAutoPlay = true;
            run.Do("frames 100");
            Assert.Contains("Play b:hm001_km0010", run.Log.ToString());
        }
    }
}
