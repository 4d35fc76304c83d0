/*
 * Plays the dream minigame end to end. Each test reaches the Dream scene either by a new game from
 * the title to the home menu's Dream button, or through the DreamTestMenu scene, which clears
 * every stage. It then taps menu, game and result objects by path. The checks cover stage states,
 * the hit and miss counters, which objects exist, the saved clear and the DreamCamera animator's
 * state.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DreamTests
    {
        static DreamMan Dream { get { return Singleton<DreamMan>.Ins; } }

        /// <summary>A new game from the title to the home menu, then its Dream button.</summary>
        static Run HomeToDream()
        {
            var run = new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300", "send Title/Canvas PushTitleTop", "frames 60");
            // The title's fade animator returns to its default state at the end of its clip (its
            // controller isn't written), and nothing in the game fills the dream gauge.
            GameObject.Find("Title/Canvas/Fade").GetComponent<Animator>().Play("FadeDefault");
            // Fills the gauge to its maximum so the Dream button can be used; after entering, the
            // gauge is no longer full.
            Singleton<MainSystem>.Ins.AddDreamPoint(MainSystem.DreamGaugePointMax);
            return run.Do("send Title/Canvas OnNewGame", "frames 120", "tap MainMenu/MainMenuSystem/Menu/Btn_Dream", "frames 60");
        }

        /// <summary>DreamTestMenu's scene and its Haruto button.</summary>
        static Run TestMenuToDream()
        {
            // Unlike HomeToDream, every stage here is Cleared.
            return new Run().Boot(Start.Builders.DreamTestMenuScene).Do("frames 10", "gui ハルト", "frames 60");
        }

        static bool CameraIn(string state)
        {
            // Reads layer 0 of the camera's animator; each screen of the minigame leaves it in a
            // named state.
            return GameObject.Find("DreamCamera").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
        }

        static GameObject Find(string path) { return GameObject.Find(path); }

        [Fact]
        public void HomeMenuDreamButtonOpensTheDreamMenuWithTheFirstStageNoAccessoryAndTheEpisodesStagesReleased()
        {
            var run = HomeToDream();
            // Line endings are made uniform before the prefix check.
            Assert.StartsWith("Dream\n  Menu\n    StageList", run.Screen.Replace("\r", ""));
            Assert.False(Singleton<MainSystem>.Ins.IsDreamGaugeMax);
            Assert.Equal("ds_001", Dream.NowStageData.ID);
            Assert.Equal("ac_100", Dream.NowAcceData.ID);
            Assert.Equal(DreamMan.StageState.Release, Dream.GetStageState("ds_002"));
            Assert.Equal(DreamMan.StageState.Lock, Dream.GetStageState("ds_003"));
            Assert.Contains("ds_003 [Button disabled]", run.Screen);
            Assert.True(CameraIn("dreamcam00"));

            // Tapping the disabled, locked stage leaves the menu in place.
            run.Do("tap Dream/Menu/StageList/ds_003", "frames 5");
            Assert.NotNull(Find("Dream/Menu"));
        }

        [Fact]
        public void DreamTestMenuOpensTheDreamSceneWithEveryStageCleared()
        {
            var run = TestMenuToDream();
            foreach (var stage in Dream.TableDataList)
            {
                Assert.Equal(DreamMan.StageState.Cleared, Dream.GetStageState(stage.ID));
                Assert.NotNull(Find("Dream/Menu/StageList/" + stage.ID + "/Clear"));
            }
            Assert.Equal("ac_100", Dream.NowAcceData.ID);
        }

        [Fact]
        public void AStageIsPlayedFromTheMenuToItsClearedResultWhichIsSavedAndBackToTheMenu()
        {
            var run = HomeToDream().Do("tap Dream/Menu/AcceList/ac_005", "tap Dream/Menu/StageList/ds_001", "frames 5");
            var acce = Find("DreamModel/PL/hm001/null/_j000/_j001/_j002/AcceObjects/ac005_k");
            Assert.NotNull(acce);
            Assert.NotNull(Find("Dream/Game"));
            Assert.True(CameraIn("dreamcam10"));

            // The parent of the hit sphere, kept to show that a hit moves the target to another
            // joint.
            var joint = Find("DreamModel/PL").GetComponentInChildren<SphereCollider>().transform.parent;
            // Tapping HitCount, which is not the target, counts a miss (1/5); tapping TouchArea
            // counts a hit (1/3).
            run.Do("tap Dream/Game/HitCount", "tap Dream/Game/TouchArea");
            Assert.Contains("HitCount [Text \"1/3\"]", run.Screen);
            Assert.Contains("MissCount [Text \"1/5\"]", run.Screen);
            Assert.NotNull(Find("Dream/Game/HitMark"));
            Assert.NotEqual(joint, Find("DreamModel/PL").GetComponentInChildren<SphereCollider>().transform.parent);

            // Two more hits reach 3/3, and the stage ends in the Clear result.
            run.Do("tap Dream/Game/TouchArea", "tap Dream/Game/TouchArea", "frames 40");
            Assert.NotNull(Find("Dream/Result/Clear"));
            Assert.Null(Find("Dream/Result/Failed"));
            // Reloads the save data, so the Cleared state read next comes from what was saved.
            SaveDataManager.I.LoadInGameData();
            Assert.Equal(DreamMan.StageState.Cleared, Dream.GetStageState("ds_001"));

            run.Do("tap Dream/Result/TouchArea", "frames 40");
            Assert.NotNull(Find("Dream/Menu/StageList/ds_001/Clear"));
            Assert.True(CameraIn("dreamcam00"));
            // The accessory chosen before the stage is still shown back on the menu.
            Assert.True(acce.activeSelf);
        }

        [Fact]
        public void TheTutorialEndsIntoAResultWithoutMarksOrByItsPauseButtonIntoTheMenu()
        {
            var run = TestMenuToDream().Do("tap Dream/Menu/TutorialButton", "frames 40");
            Assert.True(Dream.IsTutorial);
            Assert.Null(Find("Dream/Menu"));

            run.Do("tap Dream/Tutorial/TouchArea", "frames 40");
            Assert.NotNull(Find("Dream/Result/TouchArea"));
            Assert.Null(Find("Dream/Result/Clear"));
            Assert.Null(Find("Dream/Result/Failed"));

            run.Do("tap Dream/Result/TouchArea", "frames 40");
            Assert.NotNull(Find("Dream/Menu"));
            Assert.Null(Find("Dream/Tutorial"));

            run.Do("tap Dream/Menu/TutorialButton", "frames 40", "tap Dream/Tutorial/PauseButton", "frames 40");
            Assert.NotNull(Find("Dream/Menu"));
            Assert.Null(Find("Dream/Tutorial"));
            Assert.Null(Find("Dream/Result"));
        }

        [Fact]
        public void AFarPressCountsNothingThePauseLeavesTheGameAndMissNumMissesFailWithoutRecordingTheStage()
        {
            var run = TestMenuToDream();
            // Set back to Release so the failed run below can be shown not to record a clear.
            Dream.ChangeStageState("ds_001", DreamMan.StageState.Release);
            run.Do("tap Dream/Menu/StageList/ds_001", "frames 5");

            // Beside the hit collider's screen point, inside the far collider only.
            var touch = Find("Dream/Game/TouchArea").transform;
            // Moving the touch object 60 px shifts the point where Host.Tap presses.
            touch.position += new Vector3(60f, 0f, 0f);
            run.Do("tap Dream/Game/TouchArea");
            Assert.Contains("HitCount [Text \"0/3\"]", run.Screen);
            Assert.Contains("MissCount [Text \"0/5\"]", run.Screen);

            // The miss from HitCount comes before the pause, which returns to the menu with no
            // result screen.
            run.Do("tap Dream/Game/HitCount", "tap Dream/Game/PauseButton", "frames 40");
            Assert.NotNull(Find("Dream/Menu"));
            Assert.Null(Find("Dream/Result"));

            run.Do("tap Dream/Menu/StageList/ds_001", "frames 5");
            // Entering the stage again starts the misses at 0/5.
            Assert.Contains("MissCount [Text \"0/5\"]", run.Screen);
            // Five misses reach the limit of 5, which ends the run in Failed; the stage stays
            // Release.
            for (int i = 0; i < 5; i++) run.Do("tap Dream/Game/HitCount");
            run.Do("frames 40");
            Assert.NotNull(Find("Dream/Result/Failed"));
            Assert.Equal(DreamMan.StageState.Release, Dream.GetStageState("ds_001"));
        }
    }
}
