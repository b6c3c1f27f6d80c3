using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SCADATools;
using Xunit;

namespace TrendsManager.Tests
{
    /// <summary>
    /// The one application of the test process, set up as CMyApp.InitInstance does for the parts
    /// 003 uses (directories, memory map, database manager, MyMainFrame), on a UI thread of its own
    /// that keeps a message loop running, so the program's WinForms timers tick as in the program.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "trends-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        public TestApp App;
        Control _Invoker;

        public AppFixture()
        {
            Directory.CreateDirectory(Root);
            File.WriteAllText(Root + "MemoryMap.dat", "FX SCADA memory map\nversion=0.26\nTemperature=2,10\nPressure = 2,10\nFlow=4,10\n");
            Exception error = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                try
                {
                    App = new TestApp(Root);
                    _Invoker = new Control();
                    IntPtr h = _Invoker.Handle;
                }
                catch (Exception e)
                {
                    error = e;
                }
                ready.Set();
                if (error == null)
                    Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne();
            if (error != null)
                throw error;
        }

        /// <summary>Runs a on the UI thread and waits for it.</summary>
        public void Ui(Action a)
        {
            Exception error = null;
            _Invoker.Invoke(new MethodInvoker(() =>
            {
                try { a(); }
                catch (Exception e) { error = e; }
            }));
            if (error != null)
                throw new Exception("on the UI thread", error);
        }

        /// <summary>
        /// On the UI thread: once a form of type T is shown (a modal dialog opened by what runs
        /// next), act is run on it; with act null the form is closed with Cancel.
        /// </summary>
        public static void OnDialog<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 50;
            t.Tick += (o, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is T && f.Visible)
                    {
                        t.Stop();
                        t.Dispose();
                        act((T)f);
                        return;
                    }
            };
            t.Start();
        }

        /// <summary>On the UI thread: answers the next message box with r.</summary>
        public static void AnswerMessageBox(DialogResult r)
        {
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 50;
            t.Tick += (o, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().FullName.Contains("MessageBox") && f.Visible)
                    {
                        t.Stop();
                        t.Dispose();
                        f.DialogResult = r;
                        return;
                    }
            };
            t.Start();
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0];
        }

        public void Dispose()
        {
            _Invoker.BeginInvoke(new MethodInvoker(Application.ExitThread));
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    public class TestApp : CSCADAApp
    {
        public TestApp(string root)
        {
            base.InitInstance();
            DirectoryManager.Add("RootDir", root);
            DirectoryManager.Add("GeneralConfigDir", root + "Configuration");
            DirectoryManager.Add("GraphDir", root + "GraphSave");
            DirectoryManager.Add("PicturesDir", root + "Pictures");
            MemoryMap.Load(DirectoryManager.FilePath("RootDir", "MemoryMap.dat"));
            _DatabaseManager = new NoDataBase();
            m_MainWnd = new MDIArhitech.MyMainFrame();
        }

        /// <summary>Writes value as the section's next buffer, as a driver does.</summary>
        public void Write(string section, ushort value)
        {
            lock (MemoryMap)
                MemoryMap.FillMemMapByArrayFromSection(section, BitConverter.GetBytes(value), 2);
        }
    }

    /// <summary>A user database that knows no users (003 only subscribes UserChanged).</summary>
    public class NoDataBase : MainDataBase
    {
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
