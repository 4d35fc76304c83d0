/*
 * Drives the home screen from Aoi's save, supplied by the AoiSave class fixture and continued to
 * home by each test. Tests check the round trip through each app and the clock dialog's rest and
 * gift buttons. They also check that the music volume settings reach the audio mixer and survive a
 * restart, and the back key with the log button. Assertions read the screen dump, the singletons'
 * state and the save data.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HomeTests : IClassFixture<AoiSave>
    {
        const string Menu = "MainMenu/MainMenuSystem/";
        const string Corner = "Common/CommonCanvas/Btn_Corner(Clone)/";
        const string Timer = Menu + "TimerDialog/Window/ButtonSet_5/";
        const string Settings = "MainMenu/SettingMenu/SettingsUI_Multi(Clone)/";
        /// <summary>
        /// Home continues what _Save.Copy() returns, unless a test passes its own run's save path
        /// to restart on.
        /// </summary>
        readonly AoiSave _Save;

        public HomeTests(AoiSave save) { _Save = save; }

        /// <summary>Aoi's save continued to the home screen, at Night (a new game's time of day).</summary>
        Run Home(string savePath = null)
        {
            return TitleTests.ToCharacterSelect(new Run(savePath ?? _Save.Copy()), false).Do("send Title/Canvas OnContinue", "frames 300");
        }

        static bool Interactable(string path) { return Host.Find(path).GetComponent<Button>().interactable; }

        static float MixerBGMVolume()
        {
            // SoundMan keeps its AudioMixer in a private field named "mixer", read here by
            // reflection; GetFloat gives the exposed BGMVolume parameter in decibels.
            var mixer = (AudioMixer)typeof(SoundMan).GetField("mixer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<SoundMan>.Ins);
            mixer.GetFloat("BGMVolume", out var volume);
            return volume;
        }

        [Fact]
        public void TheHomeScreenOpensWithItsBarClockRoomMusicWallpaperAndCornerButtonsAndEachAppsHomeComesBack()
        {
            var run = Home();
            Assert.Contains("Clock [Animator Night]", run.Screen);
            Assert.Contains("WallPaper [Animator Night]", run.Screen);
            Assert.Contains("Btn_Log [Button]", run.Screen);
            // The room's music is looked up through MainSystem's room BGM index and must be among
            // the playing tracks.
            var bgm = Singleton<SoundMan>.Ins.GetBGMCommand((int)Singleton<MainSystem>.Ins.GetMyRoomBGM()).name;
            Assert.Contains(bgm, Singleton<SoundMan>.Ins.PlayingBGMs);

            // Each app leaves the MainMenu state and Btn_Home returns to it. An interactable clock
            // shows the home screen answers taps again.
            foreach (var app in new[] { "Message", "Map", "Shop", "Gallery", "Setting" })
            {
                run.Do("tap " + Menu + "Menu/Btn_" + app, "frames 30");
                Assert.NotEqual(SABOT_OS.State.MainMenu, Singleton<SABOT_OS>.Ins.CurrentState);
                run.Do("tap " + Corner + "Btn_Home", "frames 30");
                Assert.Equal(SABOT_OS.State.MainMenu, Singleton<SABOT_OS>.Ins.CurrentState);
                Assert.True(Interactable(Menu + "Btn_Clock"));
            }
        }

        [Fact]
        public void RestStepsTheTimeOfDayRoundToTheNextMorningAndTellsTheScenarioAndTheSave()
        {
            // DialogButton01_1 of the timer dialog is rest; from Night it moves the clock to
            // Morning.
            var run = Home().Do("tap " + Menu + "Btn_Clock", "frames 40", "tap " + Timer + "DialogButton01_1", "frames 40");
            Assert.Contains("Clock [Animator Morning]", run.Screen);
            // The new time zone reaches the save, the cafe selection list is filled, and the
            // scenario moves on to ev2_0001.
            Assert.Equal(MainSystem.TimeZone.Morning, SaveDataManager.I.GetSaveData<Save.SystemData>().ScenarioData().TimeZone);
            Assert.NotEqual(0, SaveDataManager.I.GetSaveData<Save.AdventureData>().SelectCafeList.Count);
            Assert.Equal("ev2_0001", Singleton<ScenarioMan>.Ins.InProgressID);

            // Three more rests go Noon, Night, Morning, so the day has three zones and wraps back
            // round.
            foreach (var zone in new[] { "Noon", "Night", "Morning" })
            {
                run.Do("tap " + Menu + "Btn_Clock", "frames 40", "tap " + Timer + "DialogButton01_1", "frames 40");
                Assert.Contains("Clock [Animator " + zone + "]", run.Screen);
            }
            Assert.Equal(MainSystem.TimeZone.Morning, Singleton<MainSystem>.Ins.TimeZoneNow);
        }

        [Fact]
        public void GiftOpensTheGiftScreenAtNightWithAGiftItemHeldAndTheChoiceIsRequested()
        {
            var run = Home();
            Singleton<ItemMan>.Ins.GetItem("item_002");
            run.Do("tap " + Menu + "Btn_Clock", "frames 40");
            // DialogButton01_0 is the gift button, enabled at Night with a gift item held.
            Assert.True(Interactable(Timer + "DialogButton01_0"));

            run.Do("tap " + Timer + "DialogButton01_0", "frames 30");
            Assert.Equal(SABOT_OS.State.GiftChoose, Singleton<SABOT_OS>.Ins.CurrentState);
            run.Do("tap MainMenu/Gift/GiftList/item_002", "frames 30");
            // The chosen item becomes the standing request, and the state returns to MainMenu.
            Assert.Equal("item_002", Singleton<MonitoringGiftList>.Ins.RequestGiftID);
            Assert.Equal(SABOT_OS.State.MainMenu, Singleton<SABOT_OS>.Ins.CurrentState);
        }

        [Fact]
        public void GiftIsRefusedWithoutAnItemWhileARequestStandsAndOutsideTheNightAndRestEndsTheRequest()
        {
            var run = Home().Do("tap " + Menu + "Btn_Clock", "frames 40");
            // With no gift item held, the gift button is disabled.
            Assert.False(Interactable(Timer + "DialogButton01_0"));

            // An item is held, but a standing request is written into the save, and that keeps
            // gift disabled. The dialog is closed and reopened so that it reads the change.
            Singleton<ItemMan>.Ins.GetItem("item_002");
            var save = SaveDataManager.I.GetSaveData<Save.MonitorGiftData>();
            save.RequestGiftID = "item_002";
            SaveDataManager.I.SetSaveData(save);
            run.Do("tap " + Timer + "CloseBtn", "frames 30", "tap " + Menu + "Btn_Clock", "frames 40");
            Assert.False(Interactable(Timer + "DialogButton01_0"));

            // Resting clears the request to an empty string and moves to Morning, where gift stays
            // disabled because it is not Night.
            run.Do("tap " + Timer + "DialogButton01_1", "frames 40", "tap " + Menu + "Btn_Clock", "frames 40");
            Assert.Equal(string.Empty, Singleton<MonitoringGiftList>.Ins.RequestGiftID);
            Assert.Contains("Clock [Animator Morning]", run.Screen);
            Assert.False(Interactable(Timer + "DialogButton01_0"));
        }

        [Fact]
        public void SettingsSetTheMusicVolumeAndMuteWhichSoundUsesAndARestartKeeps()
        {
            var run = Home().Do("tap " + Menu + "Menu/Btn_Setting", "frames 30");
            // Setting the slider's value directly stands in for a drag, and two frames let the
            // option and the mixer take it. Slider 2 gives option volume 2 and −12 dB on the
            // mixer.
            Host.Find(Settings + "BGM/Slider").GetComponent<Slider>().value = 2;
            run.Do("frames 2");
            Assert.Equal(2, Singleton<MainSystem>.Ins.Option.VolumeBGM);
            Assert.Equal(-12f, MixerBGMVolume());

            // Muting drops the mixer to −80 dB and writes System_Option.dat under the save's
            // storage folder.
            run.Do("tap " + Settings + "BGM/ToggleMute", "frames 2");
            Assert.True(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
            Assert.Equal(-80f, MixerBGMVolume());
            Assert.True(File.Exists(Path.Combine(run.SavePath, "storage", "System_Option.dat")));

            // A restart on the same save restores volume 2, the mute and the −80 dB mixer value.
            run = Home(run.SavePath).Do("tap " + Menu + "Menu/Btn_Setting", "frames 30");
            Assert.Equal(2, Singleton<MainSystem>.Ins.Option.VolumeBGM);
            Assert.True(Singleton<MainSystem>.Ins.Option.IsMuteBGM);
            Assert.Equal(-80f, MixerBGMVolume());
            Assert.Contains("ToggleMute [Toggle off]\n        Slider [Slider 0]", run.Screen);
        }

        [Fact]
        public void TheBackKeyLeavesAnAppForHomeAndTheLogCornerButtonShowsTheBackLog()
        {
            // Escape leaves the shop for home.
            var run = Home().Do("tap " + Menu + "Menu/Btn_Shop", "frames 30", "key Escape", "frames 30");
            Assert.Equal(SABOT_OS.State.MainMenu, Singleton<SABOT_OS>.Ins.CurrentState);

            BackLogManager.Ins.AddLog("Aoi", "Good night.");
            // The log opens over home and disables the clock; Escape closes it and enables the
            // clock again.
            run.Do("tap " + Corner + "Btn_Log", "frames 30");
            Assert.Contains("Good night.", run.Screen);
            Assert.False(Interactable(Menu + "Btn_Clock"));

            run.Do("key Escape", "frames 30");
            Assert.DoesNotContain("Good night.", run.Screen);
            Assert.True(Interactable(Menu + "Btn_Clock"));
        }
    }
}
