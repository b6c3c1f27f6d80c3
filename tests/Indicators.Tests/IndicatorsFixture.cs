using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalreVia;
using NormeVia;
using NormeVia.MemMapMaker;
using SCADATools;
using Xunit;

namespace Indicators.Tests
{
    /// <summary>
    /// The one application object of the test process: a CSCADAApp with the shipped memory map and
    /// the shipped English language (both tables: DalreVia's and NormeVia's), a main window shown,
    /// and ModelsDir on the shipped Models folder.
    /// </summary>
    public class IndicatorsFixture : IDisposable
    {
        public readonly CSCADAApp App;
        public readonly string TempDir;
        public static readonly string RunDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../run"));

        public IndicatorsFixture()
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            string lang = Path.Combine(RunDir, "Language/English/Language.txt");
            DalreVia.CLanguageSupport.LoadFromFile(lang);
            NormeVia.CLanguageSupport.LoadFromFile(lang);
            App = new CSCADAApp();
            App.InitInstance();
            App.DirectoryManager.Add("ModelsDir", Path.Combine(RunDir, "Models") + Path.DirectorySeparatorChar);
            Assert.True(App.MemoryMap.Load(Path.Combine(RunDir, "MemoryMap.dat")));
            App.MainWnd = new CSCADAMainFrame();
            App.MainWnd.Show();
            Application.DoEvents();
            TempDir = Path.Combine(Path.GetTempPath(), "indicators-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(TempDir);
        }

        /// <summary>One tick of the application's 500 ms alarm timer.</summary>
        public void AlarmTick()
        {
            typeof(CSCADAApp).GetMethod("AlarmTick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(App, new object[] { null, EventArgs.Empty });
        }

        public void Dispose()
        {
            try { Directory.Delete(TempDir, true); } catch { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<IndicatorsFixture> { }

    /// <summary>A schema canvas: a manager on a shown panel, as the editor hosts it.</summary>
    public class Canvas : IDisposable
    {
        public readonly Form Host = new Form();
        public readonly CGraphObjectsManager M = new CGraphObjectsManager();

        public Canvas()
        {
            Host.ClientSize = new Size(800, 600);
            M.Parent = Host;
            M.RemoveAllObjects();
            Host.Show();
        }

        /// <summary>Sections of the shipped memory map, as "LoadAtProject" gives them.</summary>
        public void LoadShippedMap()
        {
            M.MemMapSectionsInfo.Clear();
            foreach (string l in File.ReadAllLines(Path.Combine(IndicatorsFixture.RunDir, "MemoryMap.dat")).Skip(2).Where(x => x.Contains("=")))
            {
                string[] p = l.Split('=', ',');
                M.MemMapSectionsInfo.Add(new SECTIONSTRUCT { RegName = p[0], BytesQuantity = int.Parse(p[1]), BuffQuantity = int.Parse(p[2]) });
            }
        }

        public T Add<T>(T o) where T : CGraphicObject
        {
            o.CalcRect();
            M.AddObject(o);
            return o;
        }

        /// <summary>A mouse double-click at the centre of the object, in device coordinates.</summary>
        public void DoubleClick(CGraphicObject o, MouseButtons b)
        {
            RectangleF r = o.ObjectRectangle;
            PointF d = M.LP2DP(new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2));
            M.OnMouseDoubleClick(new MouseEventArgs(b, 2, (int)d.X, (int)d.Y, 0));
        }

        public void Dispose()
        {
            M.RemoveAllObjects();
            NormeVia.DoingDiscriber.CDoingDiscriber.Activate(null);
            Host.Dispose();
        }
    }

    public static class Modal
    {
        /// <summary>
        /// Acts on the first shown form of type T once a modal loop runs (the dialogs the program
        /// opens by itself); a form the action leaves open is cancelled.
        /// </summary>
        public static void When<T>(Action<T> act) where T : Form
        {
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += delegate
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (f == null)
                    return;
                t.Stop();
                t.Dispose();
                act(f);
                if (f.Visible && f.DialogResult == DialogResult.None)
                    f.DialogResult = DialogResult.Cancel;
            };
            t.Start();
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>All controls under parent of type T, depth first.</summary>
        public static T[] All<T>(Control parent) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(c => (c is T ? new[] { (T)c } : new T[0]).Concat(All<T>(c))).ToArray();
        }

        public static Button Button(Control parent, string text)
        {
            return All<Button>(parent).First(b => b.Text == text);
        }
    }
}
