// Save data, back-ups, purchase restore, Google sign-in and cloud save, reached from the title's
// Options and from start-up, as the player reaches them.
using System.IO;
using System.Linq;
using System.Text;
using Preference;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        /// <summary>
        /// Prefix of the title's option buttons; tests add an OptionBtn_ name to it.
        /// </summary>
        const string Options = "Title/Canvas/Option/Buttons/";

        /// <summary>Presses a button of the common dialog with this ID.</summary>
        static string Press(string dialogId, int button = 0)
        {
            // Returns a tap command rather than a path, so it goes straight into Run.Do; button 0
            // is the default.
            return "tap Common/CommonCanvas/Dialog(Clone)/Window/Dialog_" + dialogId + "/Button" + button;
        }

        /// <summary>A first start through the terms of use to the title, with the Options open.</summary>
        static Run OptionsOnTitle(string savePath = null)
        {
            var run = new Run(savePath).Boot().Do("frames 300");
            // The terms of use show only while SystemData has none accepted, so a run on an
            // existing folder skips the tap.
            if (run.Screen.Contains("UserPolicy")) run.Do("tap Logo/Canvas/UserPolicy/Footer/Button");
            // The Options panel is opened by message rather than by a tap.
            return run.Do("frames 300", "send Title/Canvas/Option Open", "frames 5");
        }

        static Run NewGame()
        {
            return new Run().Boot().Do("frames 300", "tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300", "send Title/Canvas OnNewGame", "frames 400");
        }

        /// <summary>
        /// Every record file lives in the storage folder under the run's save path.
        /// </summary>
        static string Storage(Run run, string name) { return Path.Combine(run.SavePath, "storage", name); }

        [Fact]
        public void ANewGameIsSavedEncryptedReadBackOnRestartAndBackedUpForItsCharacter()
        {
            var run = NewGame();
            Assert.StartsWith("MainMenu", run.Screen);
            // The FP01 bytes at the start mark a written record file.
            Assert.Equal("FP01", Encoding.ASCII.GetString(File.ReadAllBytes(Storage(run, "Haruto_Scenario.dat")), 0, 4));
            // What the visit does when an episode's trailer starts.
            SaveDataManager.Ins.CreateEpisodeBackup();

            // A second Run on the same folder boots from what the first saved; Continue shows
            // because the scenario was read back.
            var again = new Run(run.SavePath).Boot().Do("frames 300");
            Assert.Contains("ButtonContinue", again.Screen);
            var backup = Assert.Single(SaveDataManager.Ins.GetBackUpList(UIDef.Chara.Haruto));
            Assert.True(File.Exists(Path.Combine(backup.DirectoryPath, "Haruto_Scenario.dat")));
            // There is exactly one back-up for Haruto, with its scenario file copied, and none for
            // Aoi.
            Assert.Empty(SaveDataManager.Ins.GetBackUpList(UIDef.Chara.Aoi));
        }

        [Fact]
        public void AGarbledSaveFileIsIgnoredAndItsRecordKeepsTheDefaults()
        {
            var run = OptionsOnTitle();
            var file = Storage(run, "System_SystemData.dat");
            // One file has no header and one has the header but the wrong contents; both must be
            // ignored.
            foreach (var garbage in new[] { "no header at all", "FP01 not the cipher's text" })
            {
                File.WriteAllText(file, garbage);
                var again = new Run(run.SavePath).Boot().Do("frames 300");
                // The terms of use are asked for again: SystemData starts from its defaults.
                Assert.Contains("UserPolicy", again.Screen);
            }
        }

        [Fact]
        public void AnEpisodeBackupIsRestoredAndAnOverwriteCutShortIsRecoveredFromItsWorkFolder()
        {
            var run = NewGame();
            var save = SaveDataManager.Ins;
            save.CreateEpisodeBackup();
            var backup = save.GetBackUpList(UIDef.Chara.Haruto).Single();
            var scenario = Storage(run, "Haruto_Scenario.dat");
            var saved = File.ReadAllText(scenario);

            File.WriteAllText(scenario, "changed");
            Assert.True(save.RestoreFromBackup(backup));
            // The restore overwrites the changed scenario with the back-up's copy.
            Assert.Equal(saved, File.ReadAllText(scenario));

            // An overwrite that stopped after moving the old back-up aside and writing one file.
            var work = Path.Combine(Path.GetDirectoryName(backup.DirectoryPath), "_WK" + Path.GetFileName(backup.DirectoryPath));
            Directory.Move(backup.DirectoryPath, work);
            Directory.CreateDirectory(backup.DirectoryPath);
            File.WriteAllText(Path.Combine(backup.DirectoryPath, "Haruto_Scenario.dat"), "half");
            Assert.NotNull(save.GetBackUp(backup.EpisodeInfo, UIDef.Chara.Haruto));
            Assert.False(Directory.Exists(work));
            // GetBackUp finds the work folder: afterwards it is gone and the back-up holds the
            // full file again instead of "half".
            Assert.Equal(saved, File.ReadAllText(Path.Combine(backup.DirectoryPath, "Haruto_Scenario.dat")));
        }

        [Fact]
        public void PurchaseRestoreFromOptionsReportsSuccessWithNothingBought()
        {
            // Restore, confirm dia_0007, then 60 frames for the store to answer.
            var run = OptionsOnTitle().Do("tap " + Options + "OptionBtn_restore", "frames 5", Press("dia_0007"), "frames 60");
            Assert.Contains("Dialog_dia_0010", run.Screen);
            Assert.DoesNotContain("Dialog_dia_3000", run.Screen);
            // The result is dia_0010, never dia_3000, and no purchase is marked bought.
            Assert.DoesNotContain(SaveDataManager.I.GetSaveData<Save.InPurchaseData>().InPurchaseList, p => p.IsBuy);
        }

        [Fact]
        public void APurchaseTheStoreAccountOwnsIsRecordedBoughtByTheRestore()
        {
            var run = OptionsOnTitle();
            // The store reports this product as owned; the restore records it as shop item
            // shop1_ep02.
            FakeStore.MarkBought("com.example.game.haruto_ep02");
            run.Do("tap " + Options + "OptionBtn_restore", "frames 5", Press("dia_0007"), "frames 60");
            Assert.Contains("Dialog_dia_0010", run.Screen);
            var bought = SaveDataManager.I.GetSaveData<Save.InPurchaseData>().InPurchaseList.Single(p => p.IsBuy);
            Assert.Equal("shop1_ep02", bought.ID);
        }

        [Fact]
        public void GoogleSignInThenSignOutFromOptionsBothSucceed()
        {
            var run = OptionsOnTitle().Do("tap " + Options + "OptionBtn_play", "frames 5", Press("dia_8015"), "frames 30");
            Assert.Contains("Dialog_dia_8019", run.Screen);
            // Sign-in goes through the play button and dia_8015; dia_8019 follows and the manager
            // is connected.
            Assert.True(NativePlugin.GPGSManager.Instance.IsConnected());

            run.Do(Press("dia_8019"), "tap " + Options + "OptionBtn_play", "frames 5", Press("dia_8018"), "frames 30");
            Assert.Contains("Dialog_dia_8021", run.Screen);
            // Pressed again, the play button offers dia_8018; confirming it signs out and gives
            // dia_8021.
            Assert.False(NativePlugin.GPGSManager.Instance.IsConnected());
        }

        [Fact]
        public void DecliningTheSignInTheCloudSaveAsksForEndsInTheLoginError()
        {
            // gui Cancel answers the sign-in window that the cloud button opens; dia_8002 follows.
            var run = OptionsOnTitle().Do("tap " + Options + "OptionBtn_cloud", "frames 5", "gui Cancel", "frames 5");
            Assert.Contains("Dialog_dia_8002", run.Screen);
        }

        [Fact]
        public void CloudBackupThenCloudRestoreBringsBackTheSaveChangedInBetween()
        {
            var run = OptionsOnTitle().Do("tap " + Options + "OptionBtn_cloud", "frames 5", "gui Sign in", "frames 10",
                Press("dia_8003", 1), Press("dia_8010"), "frames 10", "gui OK", "frames 5");
            // The first pass takes the same choices as the later restore but ends in dia_8017,
            // since no cloud back-up exists yet.
            Assert.Contains("Dialog_dia_8017", run.Screen);

            run.Do(Press("dia_8017"), "tap " + Options + "OptionBtn_cloud", "frames 10",
                Press("dia_8003"), Press("dia_8009"), "frames 10", "gui OK", "frames 5");
            // Button 0 of dia_8003, then dia_8009, makes the back-up; dia_8006 reports it.
            Assert.Contains("Dialog_dia_8006", run.Screen);

            var file = Storage(run, "System_SystemData.dat");
            var saved = File.ReadAllText(file);
            // The system record is deleted so that only the restore can bring it back.
            File.Delete(file);
            run.Do(Press("dia_8006"), "tap " + Options + "OptionBtn_cloud", "frames 10",
                Press("dia_8003", 1), Press("dia_8010"), "frames 10", "gui OK", "frames 5");
            Assert.Contains("Dialog_dia_8007", run.Screen);
            Assert.Equal(saved, File.ReadAllText(file));
            Assert.True(File.Exists(RestoreModule.HaveToRestoreFilePath));
            // The file matches what was saved, a restore flag file is left behind and the work
            // folder is gone.
            Assert.False(Directory.Exists(SaveDataPackModule.WorkDirectoryPath));

            // The purchase restore follows, and it clears the restore flag.
            run.Do(Press("dia_8007"), Press("dia_0007"), "frames 60");
            Assert.Contains("Dialog_dia_0010", run.Screen);
            // Closing dia_8007 leads into dia_0007; the purchase restore then ends in dia_0010 and
            // removes the flag file.
            Assert.False(File.Exists(RestoreModule.HaveToRestoreFilePath));
        }

        [Fact]
        public void ARestoreFlagLeftAtStartUpRunsThePurchaseRestoreBeforeTheTitle()
        {
            var first = OptionsOnTitle();
            // An empty file is enough: only the flag file's presence counts.
            File.WriteAllText(RestoreModule.HaveToRestoreFilePath, string.Empty);

            // The back key leaves dia_0007, which has no cancel event, where it is.
            var run = new Run(first.SavePath).Boot().Do("frames 300", "key Escape", "frames 10");
            Assert.StartsWith("Logo", run.Screen);
            // The restore dialog comes up while still on the Logo screen, before the title.
            Assert.Contains("Dialog_dia_0007", run.Screen);
            run.Do(Press("dia_0007"), "frames 60", Press("dia_0010"), "frames 200");
            Assert.StartsWith("Title", run.Screen);
            // Once the restore ends, the title opens and the flag file is gone.
            Assert.False(File.Exists(RestoreModule.HaveToRestoreFilePath));
        }

        [Fact]
        public void ACloudRestoreCutShortIsRolledBackAtTheNextStart()
        {
            var first = OptionsOnTitle();
            var file = Storage(first, "System_SystemData.dat");
            var saved = File.ReadAllText(file);
            // What UnPack leaves when writing stops: the former files in the work folder.
            Directory.CreateDirectory(SaveDataPackModule.WorkDirectoryPath);
            File.Copy(file, Path.Combine(SaveDataPackModule.WorkDirectoryPath, "System_SystemData.dat"));
            // Puts the former file in the work folder and leaves the storage copy half written, as
            // an interrupted unpack would.
            File.WriteAllText(file, "half written");

            var run = new Run(first.SavePath).Boot().Do("frames 300");
            Assert.StartsWith("Title", run.Screen);
            Assert.Equal(saved, File.ReadAllText(file));
            // The next start copies the former file back and removes the work folder before the
            // title shows.
            Assert.False(Directory.Exists(SaveDataPackModule.WorkDirectoryPath));
        }

        [Fact]
        public void CloudDataThatIsNoPackOrNamesAFileOutsideTheStorageIsRefusedAndClearsTheFlag()
        {
            var run = new Run();
            // The storage folder is made here, since this Run is never booted.
            Directory.CreateDirectory(FastPrefs._Path);
            var pack = new SaveDataPackModule();
            // One input is not JSON; the other is a pack whose key list names a path that climbs
            // out of the storage folder.
            foreach (var data in new[] { "not json", "{\"_KeyList\":[\"../outside.dat\"],\"_ValueList\":[\"x\"]}" })
            {
                RestoreModule.CreateRestoreFlag();
                Assert.False(pack.UnPack(Encoding.UTF8.GetBytes(data)));
                // The flag is made before each unpack, and each refusal removes it.
                Assert.False(File.Exists(RestoreModule.HaveToRestoreFilePath));
            }
            // Nothing was written beside the save folder.
            Assert.False(File.Exists(Path.Combine(run.SavePath, "outside.dat")));
        }
    }
}
