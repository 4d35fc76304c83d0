/*
 * Checks two boots over one save folder. The first shows the logo fading in, then the terms screen
 * that waits for its OK, then the title, and writes the system data file. The second boot goes to
 * the title without the terms.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
    public class StartUpTests
    {
        [Fact]
        public void FirstStartShowsTheTermsUntilOkThenTheTitleAndASecondStartSkipsThem()
        {
            // The logo fades in first.
            var run = new Run().Boot().Do("frames 10");
            // Ten frames in, the logo's alpha is 0.259, partway through its fade-in.
            Assert.Contains("title_fennefen_0 [SpriteRenderer RGBA(1.000, 1.000, 1.000, 0.259)]", run.Screen);
            run.Do("frames 290");
            Assert.Contains("UserPolicy", run.Screen);
            Assert.Contains("By tapping OK you agree", run.Screen);

            run.Do("tap Logo/Canvas/UserPolicy/Footer/Button", "frames 300");
            Assert.StartsWith("Title", run.Screen);
            Assert.Contains("CharaSelect", run.Screen);
            var file = Path.Combine(run.SavePath, "storage", "System_SystemData.dat");
            // The stored file's first four bytes read as ASCII "FP01".
            Assert.Equal("FP01", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));

            var again = new Run(run.SavePath).Boot().Do("frames 300");
            Assert.StartsWith("Title", again.Screen);
            Assert.DoesNotContain("UserPolicy", again.Screen);
        }
    }
}
