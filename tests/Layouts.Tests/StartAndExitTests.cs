using System.IO;
using Framework.Tests;
using Xunit;

namespace Layouts.Tests
{
    /// <summary>The runtime itself: General.cfg's view and sound scheme at start, written back at exit.</summary>
    [Collection("Layouts")]
    public class StartAndExitTests
    {
        [Fact]
        public void SavedViewAndSchemeComeBackAtStartAndAreWrittenAgainAtExit()
        {
            using (RunningProgram p = new RunningProgram())
            {
                // The configuration is written before the first window is awaited, so the program
                // finds these files when it starts.
                string cfg = Path.Combine(p.Dir, "Configuration");
                string general = Path.Combine(cfg, "General.cfg");
                Directory.CreateDirectory(Path.Combine(cfg, "Sound"));
                Directory.CreateDirectory(Path.Combine(cfg, "UsersViews"));
                File.WriteAllText(Path.Combine(cfg, "Sound", "Quiet.shh"), "#Version=0.22\n#Alert=Click.wav\n");
                File.WriteAllText(Path.Combine(cfg, "UsersViews", "Info.usv"), "#DateTime=12/13/2026 19:00:00\n#Version=0.79\n#Rights=-\n" +
                    "#ManagerInfo=Frame&View\n#Frame=InfoPanel\n#ViewGuid=109d1342-fc48-4495-b8f8-78903788f8d2\n#DocumentNumber=1\n#X,Y=30,40\n#Width,Height=400,300\n#EndFrame\n#End Model\n");
                // Both names in General.cfg have a matching file, so start can apply the scheme
                // and the view.
                File.WriteAllText(general, "#Version=0.22\n#SoundSchema=Quiet\n#UserView=Info\n");

                string dialog = p.FindWindow("^Выбор языка \\(language selection\\)$");
                p.Click(dialog, 30, 48);
                Assert.NotNull(p.FindWindow("^Language and system$", 10));
                p.Click(dialog, 30, 402);
                Assert.True(p.ClickNamed("^OK$"));
                Assert.NotNull(p.FindWindow("^Authorization$", 60));

                string frame = p.FindWindow("^InfoPanel$", 5);
                Assert.NotNull(frame);
                // The frame keeps the 400x300 size from Info.usv, so the view was applied at start
                // and not just named.
                Assert.Contains("Geometry: 400x300", RunningProgram.Xdotool("getwindowgeometry " + frame));

                // Emptying the file first proves that the exit writes the view and scheme back,
                // rather than leaving the old text in place.
                File.WriteAllText(general, "");
                Assert.True(p.ClickNamed("^Exit$"));         // leaving at the login ends the program
                Assert.True(p.WaitForExit(30));
                // Carriage returns are dropped so the check holds with either CRLF or LF line
                // ends.
                Assert.Equal("#Version=0.22\n#SoundSchema=Quiet\n#UserView=Info\n", File.ReadAllText(general).Replace("\r", ""));
            }
        }
    }
}
