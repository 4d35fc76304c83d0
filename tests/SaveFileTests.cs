/*
 * Writes a FastPrefs record with a pass, checks that the file does not hold the plain string, then
 * reads it back through a second FastPrefs with the same name, version and pass. The Run comes
 * first so that the file lands in that run's new save folder.
 */
using System.IO;
using Preference;
using Xunit;

namespace Tests
{
    public class SaveFileTests
    {
        [Fact]
        public void APrefsFileIsWrittenEncryptedAndReadBack()
        {
            var run = new Run();
            var prefs = new FastPrefs(new FastPrefs.InitializeData { Name = "Test_Record", Version = 1, Pass = "key" });
            prefs.SetString("name", "Aoi");
            prefs.SetInt("count", 3);
            prefs.Flush();

            var file = Path.Combine(run.SavePath, "storage", "Test_Record.dat");
            Assert.DoesNotContain("Aoi", File.ReadAllText(file));

            var read = new FastPrefs(new FastPrefs.InitializeData { Name = "Test_Record", Version = 1, Pass = "key" });
            Assert.Equal("Aoi", read.GetString("name"));
            Assert.Equal(3, read.GetInt("count"));
            Assert.False(read.LastDeserializationFailed);
        }
    }
}
