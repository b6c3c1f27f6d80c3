using System.IO;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The runtime started as the README says, driven through its windows. In the "App"
    /// collection so that no in-process window of MainWindowTests covers the screen meanwhile.
    /// </summary>
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void CancelInTheLanguageDialogEndsTheProgram()
        {
            using (RunningProgram p = new RunningProgram())
            {
                Assert.True(p.ClickNamed("^Выход$"));
                Assert.True(p.WaitForExit(20));
                Assert.False(File.Exists(Path.Combine(p.Dir, "MemMap.wl")));
            }
        }

        [Fact]
        public void StartLogInAndUseTheMainWindow()
        {
            using (RunningProgram p = new RunningProgram())
            {
                string dialog = p.FindWindow("^Выбор языка \\(language selection\\)$");
                Assert.True(dialog != null, "dialog");
                p.Click(dialog, 30, 48);           // the first language: English
                Assert.True(p.FindWindow("^Language and system$", 10) != null, "p.FindWindow('^Language and system$', 10)");
                p.Click(dialog, 30, 402);          // the first system: Linux
                Assert.True(p.ClickNamed("^OK$"));
                // OK copies the chosen system's library to MemMap.wl
                Assert.True(p.FindWindow("^Authorization$", 40) != null, "p.FindWindow('^Authorization$', 40)");
                Assert.Equal(File.ReadAllBytes(Path.Combine(p.Dir, "OS", "Linux", "libMemMap.so")), File.ReadAllBytes(Path.Combine(p.Dir, "MemMap.wl")));

                // a wrong password is refused and the dialog stays
                p.LogIn("Admin", "wrong");
                Assert.True(p.FindWindow("^Nick$", 5) != null, "login dialog stays");
                p.LogIn("Admin", "admin");
                Assert.Null(p.FindWindow("^Nick$", 5));

                // the change of user (message 888) lands in today's journal at the next flush
                string journal = Path.Combine(p.Dir, "DataBase", System.DateTime.Today.ToString("dd.MM.yyyy") + ".msg");
                for (int i = 0; i < 20 && !(File.Exists(journal) && File.ReadAllText(journal).Contains("#888")); i++)
                    System.Threading.Thread.Sleep(500);
                Assert.Contains("#Admin#888", File.ReadAllText(journal));

                // About shows the about dialog, closed by its OK
                Assert.True(p.ClickNamed("^About$"));
                Assert.True(p.ClickNamed("^OK$", 10));

                // the menu bar is dragged off the top dock site, floats, and docks back at the top
                string floating = null;
                for (int attempt = 0; attempt < 3 && floating == null; attempt++)   // a busy machine may miss a drag
                {
                    System.Threading.Thread.Sleep(1000);
                    p.Drag(p.FindWindow("^File$"), -6, 5, 600, 400);
                    floating = p.FindWindow("^DockedFloatLayoutFormContainer$", 5);
                }
                Assert.True(floating != null, "floating");
                p.Drag(floating, 30, 9, 620, 10);
                Assert.Null(p.FindWindow("^DockedFloatLayoutFormContainer$", 2));
                Assert.NotNull(p.FindWindow("^File$", 2));
            }
        }

        [Fact]
        public void RenameLineWithoutABlankBeforeTheArrowCopiesTheLibrary()
        {
            using (RunningProgram p = new RunningProgram(prepare: dir => File.WriteAllText(Path.Combine(dir, "Configuration", "OS.cfg"), "[Linux]\nOS{0}Linux{0}libMemMap.so->MemMap.wl\n")))
            {
                p.ChooseLanguageAndSystem();
                Assert.True(p.FindWindow("^Authorization$", 40) != null, "p.FindWindow('^Authorization$', 40)");
                Assert.Equal(File.ReadAllBytes(Path.Combine(p.Dir, "OS", "Linux", "libMemMap.so")), File.ReadAllBytes(Path.Combine(p.Dir, "MemMap.wl")));
            }
        }

        [Fact]
        public void ExitInTheLoginDialogEndsTheProgram()
        {
            using (RunningProgram p = new RunningProgram())
            {
                p.ChooseLanguageAndSystem();
                Assert.True(p.ClickNamed("^Exit$", 40));
                Assert.True(p.WaitForExit(20));
            }
        }
    }
}
