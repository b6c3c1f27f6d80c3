using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Framework.Tests
{
    /// <summary>
    /// Starts a copy of the built run folder's program under the tests' X display and drives it as
    /// a user does, through xdotool (Mono gives every control an X window named by its text).
    /// </summary>
    public sealed class RunningProgram : IDisposable
    {
        public readonly string Dir;
        readonly Process _Process;

        public static string RepoRoot
        {
            get
            {
                string d = Directory.GetCurrentDirectory();
                while (!File.Exists(Path.Combine(d, "FXScada.slnx")))
                    d = Path.GetDirectoryName(d);
                return d;
            }
        }

        /// <param name="prepare">Changes the copied folder (a configuration file) before the start.</param>
        public RunningProgram(string exe = "MDIArhitech.exe", Action<string> prepare = null)
        {
            Dir = Path.Combine(Path.GetTempPath(), "fxrun" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(RepoRoot, "run"), Dir);
            foreach (string f in new[] { "MemMap.wl", "log.txt" })
                File.Delete(Path.Combine(Dir, f));
            if (prepare != null)
                prepare(Dir);
            ProcessStartInfo psi = new ProcessStartInfo("mono", exe) { WorkingDirectory = Dir, UseShellExecute = false };
            _Process = Process.Start(psi);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        public static string Xdotool(string args, int seconds = 5)
        {
            ProcessStartInfo psi = new ProcessStartInfo("timeout", seconds + " xdotool " + args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
            {
                string o = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return o.Trim();
            }
        }

        /// <summary>
        /// Id of a visible window whose name matches the pattern, or null after the wait (names
        /// are matched here: xdotool's own matching misses non-Latin names).
        /// </summary>
        public string FindWindow(string namePattern, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do
            {
                ProcessStartInfo psi = new ProcessStartInfo("bash", "-c 'for w in $(xdotool search --onlyvisible --name .); do echo \"$w $(xdotool getwindowname $w)\"; done'") { UseShellExecute = false, RedirectStandardOutput = true };
                using (Process p = Process.Start(psi))
                {
                    foreach (string line in p.StandardOutput.ReadToEnd().Split('\n'))
                    {
                        int sp = line.IndexOf(' ');
                        if (sp > 0 && Regex.IsMatch(line.Substring(sp + 1), namePattern))
                            return line.Substring(0, sp);
                    }
                    p.WaitForExit();
                }
                Thread.Sleep(300);
            } while (DateTime.Now < end);
            return null;
        }

        public void Click(string window, int x = 5, int y = 5)
        {
            Xdotool("mousemove --window " + window + " " + x + " " + y + " click 1");
            Thread.Sleep(300);
        }

        public bool ClickNamed(string namePattern, int seconds = 30)
        {
            string w = FindWindow(namePattern, seconds);
            if (w == null) return false;
            Click(w);
            return true;
        }

        /// <summary>The language/OS dialog: the first language (English), the first system (Linux), OK.</summary>
        public void ChooseLanguageAndSystem()
        {
            string dialog = FindWindow("^Выбор языка \\(language selection\\)$");
            Click(dialog, 30, 48);
            FindWindow("^Language and system$", 10);
            Click(dialog, 30, 402);
            ClickNamed("^OK$");
        }

        /// <summary>The login dialog: the nick field has the focus, Tab goes to the password.</summary>
        public void LogIn(string nick, string password)
        {
            FindWindow("^Authorization$");
            Xdotool("key ctrl+a");
            Type(nick);
            Xdotool("key Tab");
            Type(password);
            ClickNamed("^Apply$");
        }

        public void Key(string keys)
        {
            Xdotool("key " + keys);
            Thread.Sleep(300);
        }

        /// <summary>Presses at (x, y) of a window and releases at (x2, y2) of the screen, moving across, then up or down.</summary>
        public void Drag(string window, int x, int y, int x2, int y2)
        {
            // a point left of or above the window is reached by a relative move (xdotool takes "-6" for an option)
            Xdotool("mousemove --window " + window + " " + Math.Max(x, 0) + " " + Math.Max(y, 0));
            if (x < 0 || y < 0)
                Xdotool("mousemove_relative -- " + Math.Min(x, 0) + " " + Math.Min(y, 0));
            Thread.Sleep(200);
            Xdotool("mousedown 1");
            Thread.Sleep(300);
            // the pointer travels in steps from where it was pressed, first across, then up or down
            string[] at = Regex.Replace(Xdotool("getmouselocation"), "[a-z]+:", "").Split(' ');
            int sx = int.Parse(at[0]), sy = int.Parse(at[1]);
            for (int i = 1; i <= 20; i++)
            {
                if (i <= 10)
                    Xdotool("mousemove " + (sx + (x2 - sx) * i / 10) + " " + sy);
                else
                    Xdotool("mousemove " + x2 + " " + (sy + (y2 - sy) * (i - 10) / 10));
                Thread.Sleep(100);
            }
            Xdotool("mouseup 1");
            Thread.Sleep(500);
        }

        public void Type(string text)
        {
            Xdotool("type --delay 20 \"" + text + "\"");
        }

        public bool WaitForExit(int seconds)
        {
            return _Process.WaitForExit(seconds * 1000);
        }

        public bool HasExited { get { return _Process.HasExited; } }

        public string Log { get { string f = Path.Combine(Dir, "log.txt"); return File.Exists(f) ? File.ReadAllText(f) : ""; } }

        public void Dispose()
        {
            try { if (!_Process.HasExited) _Process.Kill(); _Process.WaitForExit(5000); } catch { }
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
