/*
 * Drives the title screen through the host's scripted commands on a Run (send a message, tap an
 * object, run frames), then checks the printed screen tree, the log and the save data. The class
 * fixture makes one new-game save as Aoi for the whole class. Tests that need an existing save
 * boot a copy of it in a fresh folder, so no test changes another's start. ToCharacterSelect is
 * the common way in, and SaveScenario rewrites the live scenario save so that a later Run on the
 * same folder boots into that state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>A save made once by a new game as Aoi, copied for each test that needs one.</summary>
    public sealed class AoiSave
    {
        /// <summary>
        /// The folder of the save made once; tests only copy it, so it stays as the new game left
        /// it.
        /// </summary>
        public readonly string Path;

        public AoiSave()
        {
            // The same new game as Aoi that the new-game test checks, ending on the home screen
            // with her save written.
            Path = TitleTests.ToCharacterSelect(new Run()).Do("send Title/Canvas setSelectedCharacterAoi", "frames 60", "send Title/Canvas OnNewGame", "frames 300").SavePath;
        }

        /// <summary>A new folder holding the save.</summary>
        public string Copy()
        {
            // A unique temp folder with the same prefix as Run's default folders.
            var to = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
            // Copies every file of every subfolder, keeping its relative path, for example the
            // scenario file under storage.
            foreach (var file in Directory.GetFiles(Path, "*", SearchOption.AllDirectories))
            {
                var target = System.IO.Path.Combine(to, System.IO.Path.GetRelativePath(Path, file));
                // File.Copy does not create folders, so each target's folder is made first.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return to;
        }
    }

    /// <summary>
    /// xUnit builds AoiSave once for this class and hands the same instance to each test's
    /// constructor.
    /// </summary>
    public class TitleTests : IClassFixture<AoiSave>
    {
        /// <summary>
        /// Path prefix of the dialog windows opened under the common canvas; a dialog's name and
        /// button follow it.
        /// </summary>
        const string Dialogs = "Common/CommonCanvas/Dialog(Clone)/Window/";
        readonly AoiSave _Save;

        public TitleTests(AoiSave save) { _Save = save; }

        /// <summary>From a fresh save through the terms of use, or from a save that passed them, to the character select.</summary>
        public static Run ToCharacterSelect(Run run, bool fresh = true)
        {
            run.Boot();
            // A fresh save must pass the terms of use by tapping the footer button between waits;
            // a save that passed them only waits.
            if (fresh) run.Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300");
            else run.Do("frames 200");
            // PushTitleTop moves from the title top to the character select, and the 60 frames let
            // that finish.
            return run.Do("send Title/Canvas PushTitleTop", "frames 60");
        }

        /// <summary>
        /// A new Run on a private copy of the fixture save, which skips the terms of use.
        /// </summary>
        Run Restart() { return ToCharacterSelect(new Run(_Save.Copy()), false); }

        /// <summary>
        /// The component of type T on the object found at the path.
        /// </summary>
        static T At<T>(string path) where T : Component { return Host.Find(path, true).GetComponent<T>(); }

        static void SaveScenario(string scenarioID, bool isNextNoticePlay)
        {
            // Changes the running game's scenario save; SaveAll writes it to the folder, and the
            // caller then starts a new Run on that folder so the next boot reads it.
            var data = SaveDataManager.I.GetSaveData<Save.Scenario>();
            data.ScenarioID = scenarioID;
            data.IsNextNoticePlay = isNextNoticePlay;
            SaveDataManager.I.SetSaveData(data);
            SaveDataManager.I.SaveAll();
        }

        [Fact]
        public void TheRightArrowChoosesAoiAndHerProfileOpensFromCharaInfoAndCloses()
        {
            var run = ToCharacterSelect(new Run());
            // Haruto is selected first, so the left arrow is hidden.
            Assert.Contains("ButtonL [Button] [hidden]", run.Screen);

            // A tap on the profile while the scroll still moves is ignored and leaves the arrows working.
            run.Do("send Title/Canvas setSelectedCharacterAoi", "frames 1", "send Title/Canvas openCharacterDetail", "frames 60", "send Title/Canvas setSelectedCharacterHaruto", "frames 60");
            Assert.Contains("ButtonL [Button] [hidden]", run.Screen);

            // With the scroll settled, the profile opens: the arrow toward Aoi's side hides, the
            // character is hidden behind the detail, and New Game is disabled until the detail
            // closes.
            run.Do("send Title/Canvas setSelectedCharacterAoi", "frames 60", "send Title/Canvas openCharacterDetail", "frames 30");
            Assert.Contains("ButtonR [Button] [hidden]", run.Screen);
            Assert.Contains("Character00 [hidden]", run.Screen);
            Assert.Contains("CharaDetailAoi [Animator CharaDetailIn]\n      Detail\n        Btn_Back [Button]\n        Name [Text \"Aoi\"]\n        CVName [Text \"CV: Aoi's voice\"]", run.Screen);
            Assert.DoesNotContain("CharaDetailHaruto", run.Screen);
            Assert.False(At<Button>("Title/Canvas/CharaSelect/UI/ButtonNewGame").enabled);

            // Btn_Back plays the detail's out animation and enables New Game again.
            run.Do("tap Title/Canvas/CharaDetailAoi/Detail/Btn_Back", "frames 30");
            Assert.Contains("CharaDetailAoi [Animator CharaDetailOut]", run.Screen);
            Assert.True(At<Button>("Title/Canvas/CharaSelect/UI/ButtonNewGame").enabled);
        }

        [Fact]
        public void ADragShortOfHalfwaySlidesBackAndOnePastItMovesToTheOtherCharacter()
        {
            var run = ToCharacterSelect(new Run());
            var characters = Host.Find("Title/Canvas/CharaSelect/Characters");
            // 0.3 of the screen width is short of halfway, so the row slides back to x 0 and
            // Haruto stays selected.
            Host.Drag(characters, new Vector2(-0.3f * Screen.width, 0));
            run.Do("frames 30");
            Assert.Equal(UIDef.Chara.Haruto, At<UITitleScroll>("Title/Canvas/CharaSelect").SelectChara);
            Assert.Equal(0f, ((RectTransform)characters.transform).anchoredPosition.x);

            // 0.6 of the width, sent in four steps of 0.15, passes halfway, so the row settles on
            // Aoi at x -1440.
            Host.Drag(characters, new Vector2(-0.6f * Screen.width, 0));
            run.Do("frames 30");
            Assert.Equal(UIDef.Chara.Aoi, At<UITitleScroll>("Title/Canvas/CharaSelect").SelectChara);
            Assert.Equal(-1440f, ((RectTransform)characters.transform).anchoredPosition.x);
        }

        [Fact]
        public void NewGameAsAoiWritesHerFreshSaveAndReachesTheHomeScreen()
        {
            var run = ToCharacterSelect(new Run()).Do("send Title/Canvas setSelectedCharacterAoi", "frames 60", "send Title/Canvas OnNewGame", "frames 300");
            Assert.StartsWith("MainMenu", run.Screen);
            // The new game writes Aoi's scenario file under storage.
            Assert.True(File.Exists(Path.Combine(run.SavePath, "storage", "Aoi_Scenario.dat")));
            var system = SaveDataManager.I.GetSaveData<Save.SystemData>();
            Assert.Equal((int)UIDef.Chara.Aoi, system.CharacterNoNow);
            Assert.Equal("ev2_0000", system.ScenarioData(UIDef.Chara.Aoi).ScenarioID);
            // Her Quest tab holds her own memorial topic only.
            Assert.Equal(new[] { "tp4002" }, Singleton<TopicMan>.Ins.GetSelectList(2).Select(t => t.ID).Where(id => Singleton<TopicMan>.Ins.GetTopicData(id).Sheet == 4));
        }

        [Fact]
        public void NewGameOverASaveWaitsForTheDownloadGateAndAsksFirst()
        {
            var run = Restart();
            // With the download gate set, New Game shows dialog 3000 first; after 60 frames it is
            // gone.
            UIMan.IsDownloadInLaunching = true;
            run.Do("send Title/Canvas OnNewGame", "frames 5");
            Assert.Contains("Dialog_dia_3000", run.Screen);

            run.Do("frames 60");
            Assert.DoesNotContain("Dialog_dia_3000", run.Screen);
            // Button1 of the overwrite question returns to the title; Button0 starts the new game.
            run.Do("tap " + Dialogs + "Dialog_dia_1000/Button1", "frames 30");
            Assert.StartsWith("Title", run.Screen);

            run.Do("send Title/Canvas OnNewGame", "frames 5", "tap " + Dialogs + "Dialog_dia_1000/Button0", "frames 300");
            Assert.StartsWith("MainMenu", run.Screen);
        }

        [Fact]
        public void ContinueResumesAoisSavedProgressOnTheHomeScreen()
        {
            var run = Restart();
            Assert.Contains("ButtonContinue [Button]", run.Screen);
            run.Do("send Title/Canvas OnContinue", "frames 300");
            Assert.StartsWith("MainMenu", run.Screen);
            Assert.Equal("ev2_0000", Singleton<ScenarioMan>.Ins.InProgressID);
            Assert.Equal(MainSystem.TimeZone.Night, SaveDataManager.I.GetSaveData<Save.Scenario>().TimeZone);

            // Rest into the morning requests her first visit; Continue plays it and returns home.
            run.Do("tap MainMenu/MainMenuSystem/Btn_Clock", "frames 40", "tap MainMenu/MainMenuSystem/TimerDialog/Window/ButtonSet_5/DialogButton01_1", "frames 60");
            run = ToCharacterSelect(new Run(run.SavePath), false).Do("send Title/Canvas OnContinue", "frames 300");
            Assert.StartsWith("Visitation", run.Screen);
            Assert.Contains("面会[menkai2_ID_0001]を開始", run.Log.ToString());
            // Two taps on the text area, with waits between them, end the visit and return home in
            // the morning.
            run.Do("tap Visitation/VisitTextArea", "frames 60", "tap Visitation/VisitTextArea", "frames 260");
            Assert.StartsWith("MainMenu", run.Screen);
            Assert.Equal(MainSystem.TimeZone.Morning, SaveDataManager.I.GetSaveData<Save.Scenario>().TimeZone);
        }

        [Fact]
        public void ContinueIntoALaterEpisodeNotBoughtIsRefused()
        {
            var run = Restart().Do("send Title/Canvas OnContinue", "frames 300");
            // A later episode that is not bought is refused with dialog 8024, and the title stays.
            SaveScenario("ev2_0200", false);
            run = ToCharacterSelect(new Run(run.SavePath), false).Do("send Title/Canvas OnContinue", "frames 30");
            Assert.Contains("Dialog_dia_8024", run.Screen);
            Assert.StartsWith("Title", run.Screen);
        }

        [Fact]
        public void AWaitingSaveIsOfferedTheNextEpisodeUnpaidAndThenGoesOnToItsTrailer()
        {
            var run = Restart().Do("send Title/Canvas OnContinue", "frames 300");
            // A save waiting for its next notice offers the next episode first through dialog
            // 1001.
            SaveScenario("ev2_0101", true);
            run = ToCharacterSelect(new Run(run.SavePath), false).Do("send Title/Canvas OnContinue", "frames 100", "tap " + Dialogs + "Dialog_dia_1001/Button0", "frames 30", "tap Common/CommonCanvas/SelectItem(Clone)/BannerList/Panel/item_0/Button", "frames 30");
            Assert.Contains("AboutItem(Clone)", run.Screen);

            // The purchase fails here, so dialog 0004 shows and the log reports the failure.
            run.Do("tap Common/CommonCanvas/AboutItem(Clone)/Window/Button/BuyButton", "frames 60");
            Assert.Contains("Dialog_dia_0004", run.Screen);
            Assert.Contains("purchase failed", run.Log.ToString().ToLowerInvariant());

            // Closes the failure dialog, backs out of both item screens, then declines the offer
            // with Button1, which goes on to the visit.
            run.Do("tap " + Dialogs + "Dialog_dia_0004/Button0", "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Back", "frames 30", "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Back", "frames 30");
            run.Do("tap " + Dialogs + "Dialog_dia_1001/Button1", "frames 300");
            Assert.StartsWith("Visitation", run.Screen);
        }

        [Fact]
        public void EpisodeLoadWithoutABackUpSaysSoAndWithOneRestoresItAndContinues()
        {
            // No episode backup exists yet, so Episode Load answers with dialog 5000.
            var run = Restart().Do("send Title/Canvas OnEpisodeLoad", "frames 5");
            Assert.Contains("Dialog_dia_5000", run.Screen);

            // Continue, back up episode 1, then move the save on to ev2_0002 so there is a later
            // state to restore from.
            run.Do("tap " + Dialogs + "Dialog_dia_5000/Button0", "send Title/Canvas OnContinue", "frames 300", "send Common/SaveDataManager CreateEpisodeBackup");
            SaveScenario("ev2_0002", false);
            run = ToCharacterSelect(new Run(run.SavePath), false).Do("send Title/Canvas OnEpisodeLoad", "frames 5", "tap Title/Canvas/EpLoadList/ListPanel/item_episode_1");
            Assert.Contains("Text [Text \"Episode１End\"]", run.Screen);
            // Restoring goes through three confirm dialogs and resumes at ev2_0000.
            run.Do("tap " + Dialogs + "Dialog_dia_5001/Button0", "tap " + Dialogs + "Dialog_dia_5002/Button0", "tap " + Dialogs + "Dialog_dia_5003/Button0", "frames 300");
            Assert.StartsWith("MainMenu", run.Screen);
            Assert.Equal("ev2_0000", Singleton<ScenarioMan>.Ins.InProgressID);
        }

        [Fact]
        public void OptionsShowTheirPagesOpenTheLinksAndTheCornerButtonGoesBack()
        {
            const string option = "Title/Canvas/Option/";
            // Each option page opens from its button and closes with the corner button's Btn_Back.
            var run = Restart().Do("send Title/Canvas/Option Open", "frames 5", "tap " + option + "Buttons/OptionBtn_kiyaku", "frames 5");
            Assert.Contains("Text [Text \"\\nTerms of Use", run.Screen);

            run.Do("tap " + option + "Btn_Corner/Btn_Back", "frames 5", "tap " + option + "Buttons/OptionBtn_tokutei", "frames 5");
            Assert.Contains("Text [Text \"\\nNotice under the commercial transactions law", run.Screen);
            // This page shows its own text only, not the terms of use.
            Assert.DoesNotContain("UserPolicy", run.Screen);

            run.Do("tap " + option + "Btn_Corner/Btn_Back", "frames 5", "tap " + option + "Buttons/OptionBtn_kenri", "frames 5");
            Assert.Contains("Text [Text \"\\nRights", run.Screen);

            // The home page and contact buttons only open links, which the log shows.
            run.Do("tap " + option + "Btn_Corner/Btn_Back", "frames 5", "tap " + option + "Buttons/OptionBtn_hp", "frames 5", "tap " + option + "Buttons/OptionBtn_toiawase", "frames 5");
            Assert.Contains("Application.OpenURL " + UIDef.HomePageURL, run.Log.ToString());
            Assert.Contains("Application.OpenURL " + UIDef.ContactUsURL, run.Log.ToString());

            // Btn_Back with no page open closes the options.
            run.Do("tap " + option + "Btn_Corner/Btn_Back", "frames 5");
            Assert.DoesNotContain("Option", run.Screen);
        }
    }
}
