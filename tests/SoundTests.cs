/*
 * Drives the game through scripted runs and checks its sound by counting the "[Audio …]" entries
 * in the run's screen dump. Each entry names a clip, an optional paused mark, a mixer group and a
 * level in dB. Title, Home and Visit build shared starting points: the title screen after the
 * terms, a new game's home screen, and a visit started from the visit debug scene. The tests then
 * request sounds through SoundMan or by taps and advance frames. They assert on what sounds, on
 * controller state, and on how often each completion callback fires.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SoundTests
    {
        /// <summary>
        /// Waits 300 frames for the terms screen, accepts it with the footer button, then waits 300
        /// more frames so the title screen and its music are up.
        /// </summary>
        static Run Title()
        {
            return new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300");
        }

        /// <summary>A new game as Haruto, on the home screen at night.</summary>
        static Run Home()
        {
            var run = Title().Do("send Title/Canvas PushTitleTop", "frames 60");
            // The fade's controller (not written) goes back to its default state once a fade has played.
            GameObject.Find("/Title/Canvas/Fade").GetComponent<Animator>().Play("FadeDefault");
            // The fade reset has to come before OnNewGame, and the 600 frames leave time to reach
            // the home screen, where the room music sounds.
            return run.Do("send Title/Canvas OnNewGame", "frames 600");
        }

        /// <summary>A visit started from the visit debug menu.</summary>
        static Run Visit()
        {
            // Boots straight into the visit debug scene and presses the entry labelled as given;
            // the 200 frames let the visit get under way.
            return new Run().Boot(SceneDefine.NewVisitMenu).Do("frames 30", "gui 面会開始", "frames 200");
        }

        static int Count(Run run, string audio)
        {
            // A line matches only on the whole bracketed tag, so group, level and paused mark all
            // count: "se_rain SE -4dB" does not match "se_rain paused SE -4dB", and a clip at
            // -80dB does not match its -4dB tag.
            return run.Screen.Split('\n').Count(l => l.Contains("[Audio " + audio + "]"));
        }

        [Fact]
        public void TheTitlePlaysItsMusicOnTheBGMGroupAndItsCallOnce()
        {
            // Only 30 frames after the tap, not Title's 300, so the one-shot call is still
            // sounding when counted.
            var run = new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 30");
            Assert.Equal(1, Count(run, "bgm_title_cm025 BGM -4dB"));
            // The title call is typed SE in the setting table: a music player on the SE group, played once.
            Assert.Equal(1, Count(run, "bgm_title_voice SE -4dB"));

            // Thirty frames on, the call has ended and dropped out while the title music keeps
            // going.
            run.Do("frames 30");
            Assert.Equal(1, Count(run, "bgm_title_cm025 BGM -4dB"));
            Assert.Equal(0, Count(run, "bgm_title_voice SE -4dB"));
        }

        [Fact]
        public void ATapPlaysItsEffectOnTheSEGroupUntilTheClipEnds()
        {
            var run = Title().Do("send Title/Canvas PushTitleTop");
            // The effect shows at once, in the same step as the message; 32 frames later it has
            // ended and gone.
            Assert.Equal(1, Count(run, "ui_ok SE -4dB"));
            run.Do("frames 32");
            Assert.Equal(0, Count(run, "ui_ok SE -4dB"));
        }

        [Fact]
        public void TheRoomAmbienceFollowsTheTimeOfDayAcrossARest()
        {
            var run = Home();
            // Home leaves the room music on the BGM group.
            Assert.Equal(1, Count(run, "bgm_myroom BGM -4dB"));
            // No code of the game requests the room ambience; table rows and animation events name it by ID.
            SoundMan.RequestSE(SoundDefine.SEList.ENV_MYROOM_PLAY);
            run.Do("frames 30");
            // At night the one play ID resolves to the night ambience.
            Assert.Equal(1, Count(run, "env_myroom_night BGM -4dB"));

            // The clock dialog's tapped button moves the time on to morning, as the next assert
            // checks.
            run.Do("tap MainMenu/MainMenuSystem/Btn_Clock", "frames 30", "tap MainMenu/MainMenuSystem/TimerDialog/Window/ButtonSet_5/DialogButton01_1", "frames 60");
            Assert.Equal(MainSystem.TimeZone.Morning, MainSystem.Ins.TimeZoneNow);
            // Stop before play, so the night variant is let go before the day one is requested.
            SoundMan.RequestSE(SoundDefine.SEList.ENV_MYROOM_STOP);
            SoundMan.RequestSE(SoundDefine.SEList.ENV_MYROOM_PLAY);
            // Fifteen frames in, both variants sound at once: the night one is still fading out
            // while the day one has started. By 35 frames only the day one is left.
            run.Do("frames 15");
            Assert.Equal(1, Count(run, "env_myroom_night BGM -4dB"));
            Assert.Equal(1, Count(run, "env_myroom_day BGM -4dB"));
            run.Do("frames 20");
            Assert.Equal(0, Count(run, "env_myroom_night BGM -4dB"));
            Assert.Equal(1, Count(run, "env_myroom_day BGM -4dB"));
        }

        [Fact]
        public void ALoopRowJoinsItsSegmentsIntoOneLoopingClipUntilItsStopRow()
        {
            var run = Title();
            // Table rows (a call's or a visit's BGM ID) name the loop rows by ID.
            SoundMan.RequestBGM(110);
            run.Do("frames 2");
            var player = Object.FindObjectsOfType<BGMController>().Single(b => b.CurrentName == "BGMLOOP01");
            // The joined segments make one clip 1.5 seconds long.
            Assert.Equal(1.5f, player.Source.clip.length);
            run.Do("frames 90");
            Assert.Equal(1, Count(run, "BGMLOOP01 BGM -4dB"));

            // ID 114 ends the loop: 35 frames later BGMLOOP01 is gone and the title music is still
            // counted once.
            SoundMan.RequestBGM(114);
            run.Do("frames 35");
            Assert.Equal(0, Count(run, "BGMLOOP01 BGM -4dB"));
            Assert.Equal(1, Count(run, "bgm_title_cm025 BGM -4dB"));
        }

        [Fact]
        public void AProfileVoicePlaysFromTheCharactersFolderAndClosingTheProfileStopsIt()
        {
            var run = Title().Do("send Title/Canvas PushTitleTop", "frames 60", "send Title/Canvas openCharacterDetail", "frames 30");
            // The profile's voice plays on the Voice group at 0dB, and VoiceSync names the clip
            // that is playing.
            run.Do("tap Title/Canvas/CharaDetailHaruto/Detail/Voice00", "frames 5");
            Assert.Equal(1, Count(run, "title_haruto_01 Voice 0dB"));
            Assert.Equal("title_haruto_01", Singleton<VoiceSync>.Ins.CurrentVoice);

            // No frames pass after the back tap: the stop, the cleared CurrentVoice and
            // IsPlayVoice all change within the tap itself.
            run.Do("tap Title/Canvas/CharaDetailHaruto/Detail/Btn_Back");
            Assert.Equal(0, Count(run, "title_haruto_01 Voice 0dB"));
            Assert.Equal(string.Empty, Singleton<VoiceSync>.Ins.CurrentVoice);
            Assert.False(SoundMan.Ins.IsPlayVoice);
        }

        [Fact]
        public void AVoiceListPlaysInOrderAndCallsBackOnceAfterTheLastOrAtAStop()
        {
            var run = Title();
            int ended = 0;
            // As a visit row's VoiceIDs are requested.
            SoundMan.RequestVoice(() => ended++, "hm001_v0001", "hm001_v0002");
            // Trace: at 15 frames the first voice plays, at 35 the second, and the callback has
            // fired only by 65 frames, after the last clip.
            run.Do("frames 15");
            Assert.Equal(1, Count(run, "hm001_v0001 Voice 0dB"));
            run.Do("frames 20");
            Assert.Equal(1, Count(run, "hm001_v0002 Voice 0dB"));
            Assert.Equal("hm001_v0002", Singleton<VoiceSync>.Ins.CurrentVoice);
            Assert.Equal(0, ended);
            run.Do("frames 30");
            Assert.Equal(1, ended);
            Assert.False(SoundMan.Ins.IsPlayVoice);

            // A new request ends the list still playing, so the first callback fires at once
            // (ended 1 to 2). StopVoice then fires the second one (2 + 10 = 12).
            SoundMan.RequestVoice(() => ended++, "hm001_v0001");
            SoundMan.RequestVoice(() => ended += 10, "hm001_v0002");
            Assert.Equal(2, ended);
            SoundMan.StopVoice();
            Assert.Equal(12, ended);
            run.Do("frames 2");
            Assert.DoesNotContain(" Voice 0dB]", run.Screen);
        }

        [Fact]
        public void MutingTheMusicInTheSettingsSetsTheBGMGroupToMinus80AndIsKept()
        {
            var run = Home().Do("tap MainMenu/MainMenuSystem/Menu/Btn_Setting", "frames 60");
            run.Do("tap MainMenu/SettingMenu/SettingsUI_Multi(Clone)/BGM/ToggleMute", "frames 2");
            Assert.Equal(1, Count(run, "bgm_myroom BGM -80dB"));

            // A second run over the same SavePath boots to the title with the music still at
            // -80dB, so the mute is stored in the save.
            var again = new Run(run.SavePath).Boot().Do("frames 330");
            Assert.Equal(1, Count(again, "bgm_title_cm025 BGM -80dB"));
        }

        [Fact]
        public void ThePauseMenuOfAVisitHoldsEffectsAndVoiceWhileMusicGoesOn()
        {
            var run = Visit();
            // As the visit's rows request them.
            SoundMan.RequestSE(SoundDefine.SEList.SE_RAIN_PLAY);
            SoundMan.RequestBGM(SoundDefine.BGMList.BGM_MEMORIES_PLAY);
            SoundMan.RequestVoice("hm001_v0001");
            // Opening the pause menu from the corner's log button.
            run.Do("frames 10", "tap Common/CommonCanvas/Btn_Corner(Clone)/Btn_Log");
            // The corner button's own beep is not held.
            Assert.Equal(1, Count(run, "ui_menubeep SE -4dB"));
            run.Do("frames 60");
            // Effects and voice show the paused mark while the music carries on unmarked.
            Assert.Equal(1, Count(run, "se_rain paused SE -4dB"));
            Assert.Equal(1, Count(run, "hm001_v0001 paused Voice 0dB"));
            Assert.Equal(1, Count(run, "bgm_memories BGM -4dB"));

            // Resume clears the paused marks at once, and 25 frames later the voice has finished.
            run.Do("tap Visitation/PauseMenu/Menu/Resume");
            Assert.Equal(1, Count(run, "se_rain SE -4dB"));
            Assert.Equal(1, Count(run, "hm001_v0001 Voice 0dB"));
            run.Do("frames 25");
            Assert.False(SoundMan.Ins.IsPlayVoice);
        }

        [Fact]
        public void ARequestThatFindsNothingToPlayOrStopCallsBackAtOnceAndPlaysNothing()
        {
            var run = Title();
            // The dump taken before any request, so the final compare shows these requests added
            // nothing.
            string before = run.Screen;
            int called = 0;
            SoundMan.RequestSE(9999, () => called++);
            SoundMan.RequestBGM(9999, () => called++);
            SoundMan.RequestSE(SoundDefine.SEList.SE_RAIN_STOP);
            SoundMan.RequestSE(78, () => called++);
            // The same music again is not started twice.
            SoundMan.RequestBGM(SoundDefine.BGMList.BGM_TITLE_CM025, () => called++);
            // Four requests carry callbacks, and each calls back before the assert with no frame
            // passing; the rain stop, with nothing to stop, has no callback.
            Assert.Equal(4, called);
            Assert.Equal(before, run.Screen);
        }

        [Fact]
        public void ARequestEndsAtOnceAtItsClipsEndOrWhenItsFadeIsDone()
        {
            var run = Title();
            int none = 0, playEnd = 0, volEnd = 0;
            // ID 76 calls back at once, ID 81 at its clip's end, and ID 77 when its fade is done.
            SoundMan.RequestSE(76, () => none++);
            SoundMan.RequestSE(81, () => playEnd++);
            SoundMan.RequestSE(77, () => volEnd++);
            Assert.Equal(1, none);
            run.Do("frames 25");
            var rain = Object.FindObjectsOfType<SEController>().Single(c => c.CurrentName == "se_rain" && !c.IsIdle());
            // A running se_rain controller is partway down a fade: after 25 frames its volume is
            // between 0.5 and 0.65, and by 32 frames it rests at 0.5, the same span in which both
            // late callbacks fire.
            Assert.InRange(rain.Source.volume, 0.5f, 0.65f);
            Assert.Equal(0, playEnd + volEnd);
            run.Do("frames 7");
            Assert.Equal(1, playEnd);
            Assert.Equal(1, volEnd);
            Assert.Equal(0.5f, rain.Source.volume);
        }

        [Fact]
        public void StopAllFadesOutWhatHasAStopRowAndStopsTheVoiceAtOnce()
        {
            var run = Title();
            SoundMan.RequestSE(SoundDefine.SEList.SE_RAIN_PLAY);
            SoundMan.RequestSE(SoundDefine.SEList.SE_CLOCK_PLAY);
            SoundMan.RequestVoice("hm001_v0001");
            // As a visit's end stops its sounds.
            SoundMan.StopAll();
            run.Do("frames 10");
            Assert.DoesNotContain(" Voice 0dB]", run.Screen);
            Assert.Equal(1, Count(run, "bgm_title_cm025 BGM -4dB"));
            Assert.Equal(1, Count(run, "se_rain SE -4dB"));
            Assert.Equal(1, Count(run, "se_clock SE -4dB"));
            run.Do("frames 25");
            Assert.DoesNotContain("[Audio", run.Screen);
        }
    }
}
