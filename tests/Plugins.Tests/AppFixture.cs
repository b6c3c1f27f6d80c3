/*
 * Builds the single application shared by every test in the "App" collection. The fixture makes a
 * fresh temp root, loads the repository's English language file when it exists, and creates
 * PluginsApp, which registers the Configuration and Updates folders under that root and creates
 * the main frame. It also gives tests the repository root and a message-pumping wait, and it
 * deletes the root on dispose.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DalreVia;
using MDIArhitech;
using SCADATools;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>The one application object of the process, with the runtime's main window.</summary>
    public class PluginsApp : CSCADAApp
    {
        public PluginsApp(string root)
        {
            DirectoryManager.Add("GeneralConfigDir", Path.Combine(root, "Configuration"));
            DirectoryManager.Add("UpdatesDir", Path.Combine(root, "Updates"));
            m_MainWnd = new MyMainFrame();
        }
    }

    public class AppFixture : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each fixture gets its own folder
        /// that no other run shares.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "plugins-tests-" + Guid.NewGuid().ToString("N"));
        public readonly PluginsApp App;

        public AppFixture()
        {
            Directory.CreateDirectory(Root);
            string lang = Path.Combine(RepoRoot, "run", "Language", "English", "Language.txt");
            // Loading is skipped when the file is absent, so the fixture can still be built
            // without it.
            if (File.Exists(lang)) CLanguageSupport.LoadFromFile(lang);
            App = new PluginsApp(Root);
        }

        public static string RepoRoot
        {
            get
            {
                // Starts at the folder of the test binaries and climbs parent folders until one
                // holds the solution file.
                DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "FXScada.slnx"))) d = d.Parent;
                return d.FullName;
            }
        }

        /// <summary>Runs the message loop until the condition holds or the time is up.</summary>
        public static bool PumpUntil(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // The condition is checked before the deadline, so a condition that already holds
            // returns true at once. Each pass runs pending window messages, so WinForms timers and
            // posted callbacks run on this thread, and then sleeps 20 ms.
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            // Errors are swallowed, so a file still held open cannot fail teardown.
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// Test classes marked [Collection("App")] share one AppFixture instance, and xunit runs them
    /// one after another rather than side by side.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
