using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MnemoSchemaEditor;
using NormeVia;
using Xunit;

namespace Editor.Tests
{
    /// <summary>
    /// Loads NormeVia's language table from the Language folder of the test output, as the
    /// editor's language dialog does.
    /// </summary>
    public class EditorFixture
    {
        /// <summary>The test output folder, laid out like run/ (the host's own folder is elsewhere).</summary>
        public static readonly string ExeDir = Directory.GetCurrentDirectory();

        public EditorFixture()
        {
            CLanguageSupport.LoadFromFile(Path.Combine(ExeDir, "Language", "English", "Language.txt"));
        }
    }

    [CollectionDefinition("Editor")]
    public class EditorCollection : ICollectionFixture<EditorFixture> { }

    /// <summary>
    /// The editor canvas with its mouse handlers callable, so tests drive it as the mouse does.
    /// </summary>
    public class Canvas : GraphicsEditorControl
    {
        public Canvas()
        {
            Size = new Size(800, 600);
            CreateControl();
            // A new canvas starts like File/New: no objects and no points of earlier canvases.
            Manager.RemoveAllObjects();
        }

        public CGraphObjectsManager M { get { return Manager; } }

        public void Down(int x, int y, MouseButtons b = MouseButtons.Left) { OnMouseDown(new MouseEventArgs(b, 1, x, y, 0)); }
        public void Move(int x, int y, MouseButtons b = MouseButtons.None) { OnMouseMove(new MouseEventArgs(b, 0, x, y, 0)); }
        public void Up(int x, int y, MouseButtons b = MouseButtons.Left) { OnMouseUp(new MouseEventArgs(b, 1, x, y, 0)); }
        public void DoubleClick(int x, int y, MouseButtons b = MouseButtons.Left) { OnMouseDoubleClick(new MouseEventArgs(b, 2, x, y, 0)); }

        public void Click(int x, int y, MouseButtons b = MouseButtons.Left) { Down(x, y, b); Up(x, y, b); }

        public void Drag(int x0, int y0, int x1, int y1)
        {
            Down(x0, y0);
            Move((x0 + x1) / 2, (y0 + y1) / 2, MouseButtons.Left);
            Move(x1, y1, MouseButtons.Left);
            Up(x1, y1);
        }

        /// <summary>The toolbar button whose tooltip is the text of the language key.</summary>
        public ToolStripButton Button(string key)
        {
            foreach (ToolStrip ts in new[] { M.GraphicToolsToolStrip, M.GraphicObjectsToolStrip, M.GraphicTransformToolStrip })
                foreach (ToolStripItem it in ts.Items)
                    if (it.ToolTipText == CLanguageSupport._G(key))
                        return (ToolStripButton)it;
            throw new InvalidOperationException("no button " + key);
        }

        /// <summary>Places an object with the tool of key by clicking the given device points; right click ends.</summary>
        public CGraphicObject Place(string key, params Point[] pts)
        {
            int before = M.ObjectsQuantity();
            Button(key).PerformClick();
            foreach (Point p in pts)
            {
                Move(p.X, p.Y);
                Down(p.X, p.Y);
                Up(p.X, p.Y);
            }
            if (key == "DrawBrokenLine")
                Down(pts[pts.Length - 1].X, pts[pts.Length - 1].Y, MouseButtons.Right);
            Down(0, 0, MouseButtons.Right);
            Assert.Equal(before + 1, M.ObjectsQuantity());
            Assert.False(Button(key).Checked);
            return M.GetObject(M.ObjectsQuantity() - 1);
        }

        public CGraphicObject[] Objects()
        {
            return Enumerable.Range(0, M.ObjectsQuantity()).Select(i => M.GetObject(i)).ToArray();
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

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static void Click(Control parent, string name)
        {
            Find<Button>(parent, name).PerformClick();
        }
    }
}
