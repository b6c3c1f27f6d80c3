using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using SCADATools;
using Xunit;

namespace Driver.Tests
{
    /// <summary>Database that only gives the user nick AddMessage asks for.</summary>
    public class NickOnlyDataBase : MainDataBase
    {
        public override string GetCurrentUserNick() { return "test"; }
    }

    public class TestApp : CSCADAApp
    {
        /// <summary>
        /// Set before InitInstance, so messages the app queues can get a user nick without a real
        /// base.
        /// </summary>
        public TestApp() { _DatabaseManager = new NickOnlyDataBase(); }
    }

    /// <summary>
    /// One application object for all tests; a config folder mapping device 1 to the stand-in's
    /// pty and device 2 to a bare socat pair; the memory map the program ships.
    /// </summary>
    public class DriverFixture : IDisposable
    {
        public TestApp App;
        public string Dir;
        public string StandInLink;
        public string PairLink;
        private Process _StandIn;
        private Process _Pair;
        public StringBuilder StandInLog = new StringBuilder();

        public DriverFixture()
        {
            App = new TestApp();
            App.InitInstance();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up by trimming a trailing slash and taking the parent until FXScada.slnx is
            // found; the '/' assumes Unix paths.
            while (!File.Exists(Path.Combine(root, "FXScada.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            RepoRoot = root;
            Assert.True(App.MemoryMap.Load(Path.Combine(root, "MDIArhitech/data/MemoryMap.dat")));

            // Named by process id, so runs in different processes do not share files.
            Dir = Path.Combine(Path.GetTempPath(), "drvtests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(Dir);
            App.DirectoryManager.Add("GeneralConfigDir", Dir);
            StandInLink = Path.Combine(Dir, "rs485");
            PairLink = Path.Combine(Dir, "pair");
            File.WriteAllText(Path.Combine(Dir, "Misanex485Ports.cfg"),
                "1=" + StandInLink + "\n2=" + PairLink + "\n3=" + Path.Combine(Dir, "absent") + "\n");
            // Pause3 5 is the baseline; tests that change the file write it back with
            // WriteMasterCfg(5).
            WriteMasterCfg(5);
            StartStandIn();
            // socat links two ptys: the driver opens pair, and tests open pair-dev as the device
            // end.
            _Pair = Start("socat", "pty,raw,echo=0,link=" + PairLink + " pty,raw,echo=0,link=" + PairLink + "-dev");
            WaitFor(() => File.Exists(PairLink + "-dev"), 5000);
        }

        public string RepoRoot;

        public void WriteMasterCfg(int pause3)
        {
            File.WriteAllText(Path.Combine(Dir, "Misanex485Master.cfg"),
                "Device=1\nBaud=3\nStopBits=2\nEven=0\nPause1=20\nPause2=3000\nPause3=" + pause3 + "\nPause4=1\n");
        }

        private Process Start(string file, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process p = new Process();
            p.StartInfo = psi;
            // Output arrives on other threads, so appends lock the builder, as the tests' reads
            // do; both child processes write here.
            p.OutputDataReceived += (s, e) => { lock (StandInLog) StandInLog.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            return p;
        }

        public static bool WaitFor(Func<bool> cond, int ms)
        {
            int start = Environment.TickCount;
            while (!cond())
            {
                // The difference stays right across a TickCount wrap because int subtraction is
                // unchecked by default; once time is up the condition is not tried again.
                if (Environment.TickCount - start > ms)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public void StartStandIn()
        {
            _StandIn = Start("python3", Path.Combine(RepoRoot, "stubs/rs485-device/rs485_device.py") + " -v --link " + StandInLink);
            Assert.True(WaitFor(() => File.Exists(StandInLink + "-device"), 5000), "stand-in did not start");
        }

        /// <summary>STOP makes the stand-in a silent device on a line that stays open; CONT wakes it.</summary>
        public void SignalStandIn(string signal)
        {
            // Waiting on kill ensures the signal has been sent before the test goes on.
            Process.Start("kill", "-" + signal + " " + _StandIn.Id).WaitForExit();
        }

        /// <summary>SIGTERM, so the stand-in removes its socat pair.</summary>
        public void StopStandIn()
        {
            if (_StandIn == null || _StandIn.HasExited)
                return;
            Process.Start("kill", "-TERM " + _StandIn.Id).WaitForExit();
            _StandIn.WaitForExit(5000);
            // Waits for the link to vanish so a StartStandIn right after does not find the old
            // one.
            WaitFor(() => !File.Exists(StandInLink), 3000);
        }

        public void Dispose()
        {
            StopStandIn();
            if (_Pair != null && !_Pair.HasExited)
            {
                Process.Start("kill", "-TERM " + _Pair.Id).WaitForExit();
                _Pair.WaitForExit(3000);
            }
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    [CollectionDefinition("Driver")]
    public class DriverCollection : ICollectionFixture<DriverFixture> { }
}
