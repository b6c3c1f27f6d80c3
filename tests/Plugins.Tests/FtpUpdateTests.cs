/*
 * Drives the FTP update form end to end against a local FTP server that each test starts as a
 * Python child process, serving a folder under the fixture root. A test places files in that
 * served folder and may seed local copies in a private program folder, which is put into the form
 * by reflection. It then clicks the start button and pumps messages until the status label shows
 * one of three end texts. Results are checked in the shared updates folder, which the constructor
 * empties for each test; Dispose kills the server so the next test can use the port again. One
 * test instead checks the toolbar button that opens the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalreVia;
using FTP_Update;
using GarraLio;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// Runs against the stand-in update server (stubs/ftp/serve.py: python3-pyftpdlib on
    /// 127.0.0.1:21, host name from /etc/hosts), started and stopped by these tests themselves.
    /// </summary>
    [Collection("App")]
    public class FtpUpdateTests : IDisposable
    {
        readonly AppFixture _fx;
        readonly string _served;
        readonly string _updates;
        readonly string _exeDir;
        Process _server;

        public FtpUpdateTests(AppFixture fx)
        {
            _fx = fx;
            _served = Path.Combine(fx.Root, "ftp");
            _updates = fx.App.DirectoryManager.Get("UpdatesDir");
            _exeDir = Directory.CreateDirectory(Path.Combine(fx.Root, "program")).FullName;
            // Files left in the updates folder by earlier tests are removed, so the existence
            // checks only see this test's output. Subfolders stay, but their files are deleted.
            foreach (string f in Directory.GetFiles(_updates, "*", SearchOption.AllDirectories)) File.Delete(f);
        }

        void StartServer()
        {
            // Fails at once when something already listens on the port, because the form would
            // otherwise talk to that server.
            Assert.False(PortOpen(), "port 21 is taken: stop other FTP servers before these tests");
            // The script path and the served root are quoted, so paths with spaces each stay one
            // argument.
            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "\"" + Path.Combine(AppFixture.RepoRoot, "stubs", "ftp", "serve.py") + "\" --root \"" + _served + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // Both redirected streams are read asynchronously and discarded; a redirected pipe
            // that nobody reads can fill up and block the child process.
            _server.ErrorDataReceived += delegate { };
            _server.BeginErrorReadLine();
            _server.BeginOutputReadLine();
            // Waits up to 10 s for the port to accept connections, pumping messages meanwhile.
            Assert.True(AppFixture.PumpUntil(PortOpen, 10000), "FTP server did not start");
        }

        static bool PortOpen()
        {
            // A completed TCP connect means the server is up; a refused connect raises
            // SocketException and counts as closed.
            try { using (TcpClient c = new TcpClient("127.0.0.1", 21)) return true; }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            // Only a server that this test started and that is still running is killed, then
            // waited on for up to 5 s before the next test checks the port.
            if (_server != null && !_server.HasExited) { _server.Kill(); _server.WaitForExit(5000); }
        }

        /// <summary>The form mirrors into the folder of the running exe: here a folder of the test's own.</summary>
        FTP_Updeter_Form NewForm()
        {
            FTP_Updeter_Form form = new FTP_Updeter_Form();
            // sRootDirectory is a private instance field, set after the constructor has run, so it
            // replaces whatever value the constructor gave it.
            typeof(FTP_Updeter_Form).GetField("sRootDirectory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, _exeDir);
            return form;
        }

        static string RunUpdate(FTP_Updeter_Form form, bool close = true)
        {
            SynchronizationContext old = SynchronizationContext.Current;
            // With a WindowsFormsSynchronizationContext installed, work the form posts to the
            // current context arrives as window messages, which PumpUntil's DoEvents runs on this
            // thread. The previous context is restored in finally.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                form.Show();
                Label status = form.Controls.OfType<Label>().Single(l => l.Name == "OperationLabel2");
                status.Text = "";   // a second run on the same form waits for its own end
                // The three end states: the success text, the no-connection text, and any text
                // that starts with the error text followed by ": ".
                string[] ends = { CLanguageSupport._G("UpdateComplete"), CLanguageSupport._G("NoFTPConnection"), CLanguageSupport._G("ErrorText") + ": " };
                // button3 is found by name and clicked with PerformClick, which raises its Click
                // event as a user click would.
                form.Controls.OfType<Button>().Single(b => b.Name == "button3").PerformClick();
                // Waits up to 60 s. The boolean result is ignored, so after a timeout the callers'
                // asserts see whatever text the label holds at that moment.
                AppFixture.PumpUntil(() => status.Text == ends[0] || status.Text == ends[1] || status.Text.StartsWith(ends[2]), 60000);
                return status.Text;
            }
            finally
            {
                // With close false the form stays open, so the caller can run it again.
                if (close) form.Close();
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        /// <summary>
        /// Writes a served file whose content is its own relative name followed by " from the
        /// server", creating folders for nested names. It then sets the file's modification time to
        /// steer the newer-or-older comparison: Serve("fresh.txt", now + 1 h) makes a file one hour
        /// newer than a local copy written now.
        /// </summary>
        string Serve(string name, DateTime time)
        {
            string path = Path.Combine(_served, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, name + " from the server\n");
            File.SetLastWriteTime(path, time);
            return path;
        }

        [Fact]
        public void UpdateDownloadsNewerFilesAndMarksCompletion()
        {
            Serve("DocumentsViews/Readme.txt", DateTime.Now);
            Serve("fresh.txt", DateTime.Now.AddHours(1));    // newer than the local copy
            Serve("stale.txt", DateTime.Now.AddDays(-400));  // older: listed with a year, kept local
            // Local copies written now fall between the two server times, so only fresh.txt counts
            // as newer.
            string[] local = { Path.Combine(_exeDir, "fresh.txt"), Path.Combine(_exeDir, "stale.txt") };
            foreach (string f in local) File.WriteAllText(f, "local\n");
            try
            {
                StartServer();
                string status = RunUpdate(NewForm());

                Assert.Equal(CLanguageSupport._G("UpdateComplete"), status);
                // Success leaves update_complete.end and version.txt in the updates folder and
                // copies nested paths into matching subfolders; the older stale.txt is not copied.
                Assert.True(File.Exists(Path.Combine(_updates, "update_complete.end")));
                Assert.Equal("fresh.txt from the server\n", File.ReadAllText(Path.Combine(_updates, "fresh.txt")));
                Assert.Equal("DocumentsViews/Readme.txt from the server\n", File.ReadAllText(Path.Combine(_updates, "DocumentsViews", "Readme.txt")));
                Assert.True(File.Exists(Path.Combine(_updates, "version.txt")));
                Assert.False(File.Exists(Path.Combine(_updates, "stale.txt")));
            }
            finally
            {
                // The program folder belongs to the shared fixture, so the seeded copies are
                // removed even when an assert fails.
                foreach (string f in local) File.Delete(f);
            }
        }

        [Fact]
        public void UpdateOverAnEarlierLongerDownloadKeepsOnlyTheNewContent()
        {
            Serve("fresh.txt", DateTime.Now.AddHours(1));
            // The updates folder already holds a longer file with the same name. The content check
            // shows that the download replaces it whole instead of writing over its start and
            // leaving the old tail.
            File.WriteAllText(Path.Combine(_updates, "fresh.txt"), "fresh.txt of an earlier update, longer than today's\n");
            StartServer();

            Assert.Equal(CLanguageSupport._G("UpdateComplete"), RunUpdate(NewForm()));
            Assert.Equal("fresh.txt from the server\n", File.ReadAllText(Path.Combine(_updates, "fresh.txt")));
        }

        [Fact]
        public void UpdateGoesOnPastAnEmptyServerDirectory()
        {
            // An empty folder on the server must not stop the run; it is deleted afterwards, so
            // later tests do not serve it.
            string empty = Directory.CreateDirectory(Path.Combine(_served, "Empty")).FullName;
            try
            {
                StartServer();
                Assert.Equal(CLanguageSupport._G("UpdateComplete"), RunUpdate(NewForm()));
                Assert.True(File.Exists(Path.Combine(_updates, "update_complete.end")));
            }
            finally
            {
                Directory.Delete(empty);
            }
        }

        [Fact]
        public void UpdateShowsAnErrorAndCanRunAgain()
        {
            StartServer();
            // The served folder is emptied after the server has started and then given only
            // stale.txt, which is older than the local copy, so nothing is downloaded.
            foreach (string d in Directory.GetDirectories(_served)) Directory.Delete(d, true);
            foreach (string f in Directory.GetFiles(_served)) File.Delete(f);
            Serve("stale.txt", DateTime.Now.AddDays(-400));
            string local = Path.Combine(_exeDir, "stale.txt");
            File.WriteAllText(local, "local\n");
            Directory.Delete(_updates, true);   // nothing new, and no folder for update_complete.end
            FTP_Updeter_Form form = NewForm();
            try
            {
                // The first run must end in the error text and leaves the form open. Once the
                // updates folder exists again, a second click on the same form must reach the
                // success text.
                string first = RunUpdate(form, false);
                Directory.CreateDirectory(_updates);
                string second = RunUpdate(form);

                Assert.StartsWith(CLanguageSupport._G("ErrorText") + ": ", first);
                Assert.Equal(CLanguageSupport._G("UpdateComplete"), second);
            }
            finally
            {
                // The folder is recreated here too, because every later test's constructor lists
                // it and Directory.GetFiles throws when it is missing.
                Directory.CreateDirectory(_updates);
                File.Delete(local);
            }
        }

        [Fact]
        public void UpdateWithTheServerDownReportsNoConnection()
        {
            // No server is started, so the connection is refused: the status must be the
            // no-connection text and no completion marker may appear.
            Assert.False(PortOpen(), "port 21 is taken: stop other FTP servers before these tests");
            string status = RunUpdate(NewForm());
            Assert.Equal(CLanguageSupport._G("NoFTPConnection"), status);
            Assert.NotEqual(CLanguageSupport._G("UpdateComplete"), status);
            Assert.False(File.Exists(Path.Combine(_updates, "update_complete.end")));
        }

        [Fact]
        public void FtpButtonOpensOneUpdaterAtATime()
        {
            // InitInstance adds the plug-in's bar to the shared main window, where it is looked up
            // by its GUID.
            new FTP_Updater().InitInstance();
            DockedControl bar = (DockedControl)_fx.App.MainWnd.GetDockedControlByGuid(new Guid("6dfd0ca2-ee14-4976-b27e-502afabb19e2"));
            DockedControlButton ftp = bar.Controls.OfType<DockedControlButton>().Single();
            // Control.OnClick is protected, so it is called by reflection to raise Click without
            // showing the button.
            MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<FTP_Updeter_Form[]> open = () => Application.OpenForms.OfType<FTP_Updeter_Form>().ToArray();

            click.Invoke(ftp, new object[] { EventArgs.Empty });
            // Two clicks in a row must still leave exactly one updater form open.
            click.Invoke(ftp, new object[] { EventArgs.Empty });
            FTP_Updeter_Form first = Assert.Single(open());
            first.Close();
            // Pumps for up to 2 s until no updater form is listed as open, so the next click
            // starts with none.
            AppFixture.PumpUntil(() => open().Length == 0, 2000);

            click.Invoke(ftp, new object[] { EventArgs.Empty });
            FTP_Updeter_Form second = Assert.Single(open());
            // The click after closing must open a new form rather than the closed one.
            Assert.NotSame(first, second);
            second.Close();
        }
    }
}
