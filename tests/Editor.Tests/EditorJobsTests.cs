/*
 * Tests the mnemonic-schema editor by driving its form and canvas the way a user would: mouse
 * events, toolbar buttons, menu items and modal dialogs. Each test checks the logical coordinates,
 * selection, drawing order or settings that result. All tests share the English language table
 * that the collection fixture loads, and they look up button tooltips and menu texts through it. A
 * test that loads another table restores the English one afterwards. A dialog the program opens by
 * itself is handled by a Modal.When handler, which must be registered before the click or
 * constructor that shows the dialog.
 */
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
    /// Tests in one xUnit collection share one EditorFixture and run one after another, so the
    /// global language table and the Modal timers of one test never overlap with another test.
    /// </summary>
    [Collection("Editor")]
    public class EditorJobsTests
    {
        /// <summary>
        /// Finds a menu item by its translated text, so it works in any language that is loaded.
        /// </summary>
        static MenuItem Item(Form f, string key)
        {
            // Only two levels are searched: the items of each top-level menu, then that menu
            // itself. First throws if no text matches.
            return f.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>().Concat(new[] { m }))
                .First(m => m.Text == CLanguageSupport._G(key));
        }

        /// <summary>
        /// The language dialog appears while the editor is being constructed, so the handler is
        /// registered first; its timer fires inside that dialog's modal loop.
        /// </summary>
        static MnemoSchemaEditor.MnemoSchemaEditor OpenEditor()
        {
            // The editor looks beside the test host for Language/; the tests' copy is pointed at.
            Modal.When<LanguageForm>(f =>
            {
                // Setting StartDirectory fills the list from that folder's subfolders, as the
                // language test below shows, so OK then picks a language from the tests' copy.
                f.StartDirectory = Path.Combine(EditorFixture.ExeDir, "Language");
                Modal.Click(f, "OkButton");
            });
            return new MnemoSchemaEditor.MnemoSchemaEditor();
        }

        /// <summary>
        /// Single throws unless the form has exactly one ToolStripContainer and its content panel
        /// holds exactly one canvas.
        /// </summary>
        static GraphicsEditorControl CanvasOf(Form f)
        {
            return f.Controls.OfType<ToolStripContainer>().Single().ContentPanel.Controls.OfType<GraphicsEditorControl>().Single();
        }

        [Fact]
        public void LanguageDialogThenEditorWithItsToolbars()
        {
            using (var ed = OpenEditor())
            {
                // The title comes from the English table, so this also proves that OK in the
                // language dialog loaded a table.
                Assert.Equal("MONOlithEdit (Mnemonic schema editor)", ed.Text);
                CGraphObjectsManager m = CanvasOf(ed).Manager;
                Assert.Same(CanvasOf(ed), m.Parent);
                // The object tools are checked by tooltip and in order, which is the order Place
                // and Button search them in.
                Assert.Equal(new[] { "Draw a line", "Draw a rectangle", "Draw an ellipse", "Place a text", "Draw a curve" },
                    m.GraphicObjectsToolStrip.Items.Cast<ToolStripItem>().Select(i => i.ToolTipText).ToArray());
                Assert.Equal(14, m.GraphicToolsToolStrip.Items.Count);
                Assert.Equal(4, m.GraphicTransformToolStrip.Items.Count);
            }
        }

        [Fact]
        public void CancelInTheLanguageDialogLeavesNoEditor()
        {
            Modal.When<LanguageForm>(f => Modal.Click(f, "CancelButton"));
            // After Cancel the constructor still returns, but no menu has been built.
            using (var ed = new MnemoSchemaEditor.MnemoSchemaEditor())
                Assert.Null(ed.Menu);
        }

        [Fact]
        public void LanguagesAreTheSubfoldersAndTheChoiceLoadsNormeViasTable()
        {
            // A fresh GUID-named folder keeps parallel or repeated runs from finding each other's
            // languages.
            string dir = Path.Combine(Path.GetTempPath(), "edlang" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Deutsch"));
            Directory.CreateDirectory(Path.Combine(dir, "Zulu"));
            // Only Deutsch gets a file, but Zulu is still listed, so the list follows folders, not
            // Language.txt files.
            File.WriteAllText(Path.Combine(dir, "Deutsch", "Language.txt"), "@MainFormText = \"Schemaeditor\"\n");
            try
            {
                using (var f = new LanguageForm())
                {
                    f.FileName = "Language.txt";
                    f.StartDirectory = dir;
                    ListBox lb = Modal.Find<ListBox>(f, "LanguageListBox");
                    Assert.Equal(new[] { "Deutsch", "Zulu" }, lb.Items.Cast<string>().ToArray());
                    // Setting StartDirectory alone has replaced the global table: the key now
                    // resolves to the Deutsch text.
                    Assert.Equal("Schemaeditor", CLanguageSupport._G("MainFormText"));
                }
            }
            finally
            {
                // Reloads the English table, which the rest of the collection relies on, even when
                // an assert above has failed.
                new EditorFixture();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PlacesLineRectangleEllipseTextAndCurve()
        {
            using (var c = new Canvas())
            {
                // The canvas starts at scale 2: device 100 is logical 50, snapped to the grid of 8.
                var line = c.Place("DrawLine", new Point(100, 100), new Point(200, 160));
                Assert.IsType<CLineObject>(line);
                // Worked example: device 100 is logical 50, and 50/8 = 6.25 rounds to 6, giving
                // 48. Device 200 is 100, and 12.5 rounds to the even 12, giving 96. Device 160 is
                // 80, which is already on the grid.
                Assert.Equal(new PointF[] { new PointF(48, 48), new PointF(96, 80) }, line.ref2Points.Select(p => (PointF)p.point).ToArray());
                var rect = c.Place("DrawRectangle", new Point(300, 300), new Point(400, 380));
                // 300 becomes 150, and 18.75 rounds to 19, giving 152. 400 becomes 200. 380
                // becomes 190, and 23.75 rounds to 24, giving 192. That makes a size of 48 by 40.
                Assert.Equal(new RectangleF(152, 152, 48, 40), Rect(rect));
                var ell = c.Place("DrawEllipse", new Point(500, 100), new Point(600, 200));
                Assert.IsType<CEllipseObject>(ell);
                // 250/8 = 31.25 gives 248, and 300/8 = 37.5 rounds to the even 38, giving 304, for
                // a width of 56. In height, 50 gives 48 and 100 gives 96 (12.5 rounds to the even
                // 12).
                Assert.Equal(new RectangleF(248, 48, 56, 48), Rect(ell));
                var text = c.Place("PlaceText", new Point(100, 500), new Point(100, 500));
                Assert.Equal(new PointF(48, 248), (PointF)text.ref2Points[0].point);
                // 300 / 8 = 37.5 rounds to the even 38.
                var curve = c.Place("DrawBrokenLine", new Point(600, 400), new Point(700, 400), new Point(700, 500));
                Assert.Equal(new PointF[] { new PointF(304, 200), new PointF(352, 200), new PointF(352, 248) },
                    curve.ref2Points.Select(p => (PointF)p.point).ToArray());
            }
        }

        /// <summary>
        /// The bounding box of an object's dragable points, which serves as its rectangle for
        /// lines, rectangles and ellipses alike.
        /// </summary>
        static RectangleF Rect(CGraphicObject go)
        {
            float l = go.ref2Points.Min(p => p.point.X), t = go.ref2Points.Min(p => p.point.Y);
            return new RectangleF(l, t, go.ref2Points.Max(p => p.point.X) - l, go.ref2Points.Max(p => p.point.Y) - t);
        }

        [Fact]
        public void RightClickCancelsAnUnfinishedObject()
        {
            using (var c = new Canvas())
            {
                c.Button("DrawRectangle").PerformClick();
                // Only Down and Move are sent, so the rectangle has its first corner but is not
                // finished.
                c.Down(100, 100);
                c.Move(200, 200);
                c.Down(200, 200, MouseButtons.Right);
                Assert.Equal(0, c.M.ObjectsQuantity());
                // The right click drops the unfinished object but leaves the tool active; in
                // Place, the right click given after a finished object leaves it unchecked.
                Assert.True(c.Button("DrawRectangle").Checked);
            }
        }

        [Fact]
        public void SelectMoveSnappedAndDelete()
        {
            using (var c = new Canvas())
            {
                // With points 48..96, device 150 is logical 75, which lies inside the rectangle
                // and outside the ellipse.
                var rect = c.Place("DrawRectangle", new Point(100, 100), new Point(200, 200));
                var ell = c.Place("DrawEllipse", new Point(400, 100), new Point(500, 200));
                c.Click(150, 150);
                Assert.Equal(new object[] { rect }, c.M.SelectedObjects.ToArray());
                // Grabbed at logical 72,72 (24 from the corner) and released at 105.5,93.5, which
                // snaps to 104,96: the corner lands on 80,72.
                c.Drag(150, 150, 211, 187);
                // Only the position changes; the 48 by 48 size from placing is kept.
                Assert.Equal(new RectangleF(80, 72, 48, 48), Rect(rect));
                // RemoveObjects deletes the selection, so the unselected ellipse is all that
                // remains.
                c.Button("RemoveObjects").PerformClick();
                Assert.Equal(new[] { ell }, c.Objects());
            }
        }

        /// <summary>
        /// Presses or releases a real Ctrl key through the external xdotool command.
        /// </summary>
        static void HoldCtrl(bool down)
        {
            // Control.ModifierKeys follows the X keyboard state of the program's own window
            using (var p = System.Diagnostics.Process.Start("xdotool", down ? "mousemove 50 50 keydown ctrl" : "keyup ctrl"))
                p.WaitForExit();
            // Pumps messages for about 400 ms so the key change has reached the program before
            // Control.ModifierKeys is read.
            for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        [Fact]
        public void CtrlDragCopiesTheSelection()
        {
            using (var c = new Canvas())
            using (var f = new Form { StartPosition = FormStartPosition.Manual, Location = Point.Empty, Size = new Size(200, 200) })
            {
                var rect = c.Place("DrawRectangle", new Point(100, 100), new Point(200, 200));
                c.Click(150, 150);
                // The form sits at the screen origin and is 200 by 200, so the pointer that
                // HoldCtrl moves to 50,50 lies over a window of this program.
                f.Show();
                HoldCtrl(true);
                try
                {
                    // Checks that Ctrl is really held, so a failure here points at the key
                    // simulation and not at copying.
                    Assert.Equal(Keys.Control, Control.ModifierKeys & Keys.Control);
                    c.Drag(150, 150, 211, 187);
                }
                finally { HoldCtrl(false); }
                Assert.Equal(2, c.M.ObjectsQuantity());
                // The drag has the same numbers as the move test, so one of the two objects lies
                // at 80,72. Contains is used because which object is the copy is not fixed.
                Assert.Contains(new RectangleF(80, 72, 48, 48), c.Objects().Select(Rect));
            }
        }

        [Fact]
        public void DraggingEmptySpacePansTheCanvas()
        {
            using (var c = new Canvas())
            {
                // Nothing lies under the press, so the drag pans: a device shift of 64,32 is
                // logical 32,16 at scale 2.
                c.Drag(300, 300, 364, 332);
                Assert.Equal(new PointF(32, 16), c.M.TranslatePoint);
                // A device point is 2 × (logical + translation): 2 × (32 + 10) = 84 and 2 × (16 +
                // 10) = 52.
                Assert.Equal(new PointF(64 + 2 * 10, 32 + 2 * 10), c.M.LP2DP(new PointF(10, 10)));
            }
        }

        [Fact]
        public void ComplexSelectionTakesTheObjectsInTheBand()
        {
            using (var c = new Canvas())
            {
                var a = c.Place("DrawRectangle", new Point(100, 100), new Point(150, 150));
                var b = c.Place("DrawRectangle", new Point(200, 100), new Point(250, 150));
                c.Place("DrawRectangle", new Point(500, 500), new Point(550, 550));
                c.Button("SelectGroupOfObjects").PerformClick();
                Assert.Equal(WorkMode.ComplexSelection, c.M.WorkingMode);
                // The band covers device 80..300 by 80..200, which takes in the first two
                // rectangles, while the third, at 500..550, lies outside it.
                c.Drag(80, 80, 300, 200);
                // Selection order is not what is tested, so the selection is sorted by canvas
                // index before comparing.
                Assert.Equal(new object[] { a, b }, c.M.SelectedObjects.Cast<object>().OrderBy(o => Array.IndexOf(c.Objects(), o)).ToArray());
            }
        }

        [Theory]
        [InlineData("MoveOnTop", new[] { 2, 0, 1 })]
        [InlineData("UnderAll", new[] { 0, 1, 2 })]
        [InlineData("OnLevelUp", new[] { 0, 2, 1 })]
        [InlineData("OnLevelDown", new[] { 0, 1, 2 })]
        public void ZOrderButtonsMoveTheSelectedObject(string key, int[] order)
        {
            using (var c = new Canvas())
            {
                var objs = new[] {
                    c.Place("DrawRectangle", new Point(100, 100), new Point(150, 150)),
                    c.Place("DrawRectangle", new Point(200, 100), new Point(250, 150)),
                    c.Place("DrawRectangle", new Point(300, 100), new Point(350, 150)) };
                // The last object, index 2, is selected directly. The expected orders show that
                // index 0 is the top level and the list end is the bottom.
                c.M.SelectedObjects = new ArrayList { objs[2] };
                c.Button(key).PerformClick();
                // MoveOnTop takes it to index 0, and OnLevelUp moves it one index lower. UnderAll
                // and OnLevelDown leave it where it is, since it is already last.
                Assert.Equal(order.Select(i => objs[i]).ToArray(), c.Objects());
            }
        }

        [Fact]
        public void GroupAndUngroup()
        {
            using (var c = new Canvas())
            {
                var a = c.Place("DrawRectangle", new Point(100, 100), new Point(150, 150));
                var b = c.Place("DrawEllipse", new Point(200, 100), new Point(250, 150));
                c.M.SelectedObjects = new ArrayList { a, b };
                // Grouping replaces the selected objects with one group whose children keep the
                // selection order.
                c.Button("DoGroupingObjects").PerformClick();
                var g = Assert.IsType<CGroupObject>(Assert.Single(c.Objects()));
                Assert.Equal(new[] { a, b }, g.ChildsList.ToArray());
                // The group moves as one.
                c.Drag(110, 110, 142, 126);
                // Rectangle a spans logical 48..72. The device shift of 32,16 is logical 16,8, so
                // a's corner moves from 48,48 to 64,56 and its size stays 24.
                Assert.Equal(new RectangleF(64, 56, 24, 24), Rect(a));
                c.Button("DoUngroupObjects").PerformClick();
                // Ungrouping brings both objects back; their order is not fixed, so they are
                // sorted before comparing.
                Assert.Equal(new[] { a, b }, c.Objects().OrderBy(o => o == a ? 0 : 1).ToArray());
            }
        }

        [Fact]
        public void PathAndUnpath()
        {
            using (var c = new Canvas())
            {
                var a = c.Place("DrawRectangle", new Point(100, 100), new Point(150, 150));
                // Device 140 is logical 70, which snaps to 72 and so touches a's right edge at 72.
                var b = c.Place("DrawEllipse", new Point(140, 100), new Point(250, 150));
                c.M.SelectedObjects = new ArrayList { a, b };
                c.Button("GraphicalPath").PerformClick();
                var p = Assert.IsType<CGraphicPath>(Assert.Single(c.Objects()));
                // The source objects are taken off the list and hidden; the path alone stays on
                // the canvas.
                Assert.False(a.Visible);
                // Logical 60,60 lies inside a's former area, and the hit test there finds the path
                // first.
                Assert.Same(p, c.M.ObjectByMouse(new LogicalPoint(60, 60))[0]);
                c.Button("DoUnpath").PerformClick();
                Assert.Equal(2, c.M.ObjectsQuantity());
                // Unpath puts both objects back on the canvas and shows them again.
                Assert.True(a.Visible && b.Visible);
            }
        }

        [Fact]
        public void DoubleClickOnAnObjectOpensTheStyleDialog()
        {
            using (var c = new Canvas())
            {
                var rect = c.Place("DrawRectangle", new Point(100, 100), new Point(200, 200));
                Modal.When<ObjectsStyleSettingsForm>(f =>
                {
                    // The checkbox starts out matching the solid bit of the object's fill mode.
                    Assert.True(Modal.Find<CheckBox>(f, "fmSolid").Checked == ((rect.FillMode & enmFillMode.fmSolid) != 0));
                    Modal.Find<CheckBox>(f, "fmSolid").Checked = false;
                    Modal.Find<CheckBox>(f, "fmWire").Checked = true;
                    Modal.Find<NumericUpDown>(f, "PenWidthUpDown").Value = 3.5m;
                    // Index 2 is the multilinear brush type, as the assert after the dialog shows.
                    Modal.Find<ComboBox>(f, "FillBrushType").SelectedIndex = 2;
                    // The gradient editor edits the stops of the object's own brush, as its
                    // "Add point" does.
                    CBrush br = Modal.Find<BrushEditorCtrl>(f, "FillBrushEditor").Ref2Brush;
                    // The editor works on the object's own brush instance, so the stop inserted
                    // next lands in the object's brush.
                    Assert.Same(rect.FillBrush, br);
                    br.BrushPoints.Insert(1, new CBrushPoint { point = 0.5, PointColor = Color.Blue });
                    Modal.Click(f, "OkButton");
                });
                c.DoubleClick(150, 150);
                Assert.Equal(enmFillMode.fmWire, rect.FillMode & (enmFillMode.fmWire | enmFillMode.fmSolid));
                Assert.Equal(3.5f, rect.PenThickness);
                Assert.Equal(CBrush.BrushTypeEnumeration.Multilinear, rect.FillBrush.BrushType);
                var blend = ((System.Drawing.Drawing2D.LinearGradientBrush)rect.FillBrush.UsingBrush).InterpolationColors;
                // The stop inserted at index 1 sits between the stops at 0 and 1.
                Assert.Equal(new[] { 0f, 0.5f, 1f }, blend.Positions);
                Assert.Equal(Color.Blue.ToArgb(), blend.Colors[1].ToArgb());
            }
        }

        [Fact]
        public void TheStyleDialogCopesWithNoObject()
        {
            Modal.When<ObjectsStyleSettingsForm>(f => Modal.Click(f, "OkButton"));
            // A style dialog built with no object still shows and closes with OK.
            using (var f = new ObjectsStyleSettingsForm())
                Assert.Equal(DialogResult.OK, f.ShowDialog());
        }

        [Fact]
        public void DoubleClickOnAHandleOpensTheColourDialog()
        {
            using (var c = new Canvas())
            {
                var rect = c.Place("DrawRectangle", new Point(100, 100), new Point(200, 200));
                // The handles are hidden first, so the right click below has to be what shows
                // them.
                rect.ShowPoints = false;
                c.Down(150, 150, MouseButtons.Right);
                CDragablePoint h = rect.ref2Points[0];
                Assert.True(h.Visible);
                // The handle's device position is found with LP2DP, so the double click lands on
                // the handle rather than on the body.
                PointF d = c.M.LP2DP(h.point);
                Modal.When<ColorAdjustmentForm>(f =>
                {
                    Assert.Equal(h.ForeColor, f.ForeColor);
                    Modal.Find<NumericUpDown>(f, "AlphaUpDown").Value = 77;
                    Modal.Click(f, "OkButton");
                });
                c.DoubleClick((int)d.X, (int)d.Y);
                // OK applies the alpha from the dialog to the handle's colour.
                Assert.Equal(77, h.ForeColor.A);
                Modal.When<ColorAdjustmentForm>(f => Modal.Click(f, "CancelButton"));
                c.DoubleClick((int)d.X, (int)d.Y);
                // Cancel keeps the 77 set by the earlier OK.
                Assert.Equal(77, h.ForeColor.A);
            }
        }

        [Fact]
        public void TextPropertiesFromTheEditMenu()
        {
            using (var ed = OpenEditor())
            {
                CGraphObjectsManager m = CanvasOf(ed).Manager;
                m.RemoveAllObjects();
                var t = new CTextObject(m, new RectangleF(40, 40, 10, 10));
                var other = new CLineObject(m);
                m.AddObject(t);
                m.AddObject(other);
                m.SelectedObjects = new ArrayList { t };
                Modal.When<TextEditorAdjustmentsForm>(f =>
                {
                    Assert.Equal("Simple Text", Modal.Find<TextBox>(f, "TextEdit").Text);
                    Modal.Find<TextBox>(f, "TextEdit").Text = "Pump 1";
                    Modal.Find<ComboBox>(f, "HAlignBox").SelectedIndex = 1;
                    // The number chosen is one that the line already holds.
                    Modal.Find<NumericUpDown>(f, "NumberUpDown").Value = other.ObjectNumber;
                    Modal.Click(f, "OkButton");
                });
                // The numbers are read before the dialog runs, since the dialog changes both of
                // them.
                uint tn = t.ObjectNumber, on = other.ObjectNumber;
                Item(ed, "TextProperties").PerformClick();
                Assert.Equal("Pump 1", t.Text);
                // Index 1 of the alignment box is centre alignment.
                Assert.Equal(enmHorizAlign.haCenter, t.HAlign);
                // Taking a number in use swaps the two objects' numbers.
                Assert.Equal(new[] { on, tn }, new[] { t.ObjectNumber, other.ObjectNumber });
            }
        }

        [Fact]
        public void GridSettingsAndShowHidePoints()
        {
            using (var ed = OpenEditor())
            {
                CGraphObjectsManager m = CanvasOf(ed).Manager;
                Modal.When<GridAdjustmentDialog>(f =>
                {
                    // The default step is 8, the grid that the placement tests snap to.
                    Assert.Equal(8, Modal.Find<NumericUpDown>(f, "StepUpDown").Value);
                    Modal.Find<NumericUpDown>(f, "StepUpDown").Value = 20;
                    Modal.Find<CheckBox>(f, "ShowGridCheckBox").Checked = false;
                    Modal.Click(f, "OkButton");
                });
                Item(ed, "GridAdjustment").PerformClick();
                Assert.Equal(20, m.GridStep);
                Assert.False(m.ShowGrid);
                // The ShowGrid menu item switches the grid back on after the dialog turned it off.
                Item(ed, "ShowGrid").PerformClick();
                Assert.True(m.ShowGrid);

                // The canvas is cleared, so the new rectangle is the only object the point items
                // act on.
                m.RemoveAllObjects();
                var r = new CRectangleObject(m, new RectangleF(0, 0, 40, 40));
                m.AddObject(r);
                Item(ed, "ShowPoints").PerformClick();
                Assert.All(r.ref2Points, p => Assert.True(p.Visible));
                Item(ed, "HideAllPoints").PerformClick();
                Assert.All(r.ref2Points, p => Assert.False(p.Visible));
            }
        }

        [Fact]
        public void SaveOpenModelsNewAndAbout()
        {
            string dir = Path.Combine(Path.GetTempPath(), "edsave" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (var ed = OpenEditor())
                {
                    CGraphObjectsManager m = CanvasOf(ed).Manager;
                    m.RemoveAllObjects();
                    var r = new CRectangleObject(m, new RectangleF(10, 10, 40, 40));
                    var e = new CEllipseObject(m, new RectangleF(100, 10, 40, 40));
                    m.AddObject(r);
                    m.AddObject(e);
                    ed.FileName = Path.Combine(dir, "a.m2d");
                    // With FileName set, Save writes to it without a file dialog; the load below
                    // proves that the file exists.
                    Item(ed, "Save").PerformClick();
                    m.SelectedObjects = new ArrayList { e };
                    // Passing true saves only the selection, so the model holds just the ellipse.
                    m.SaveTo(Path.Combine(dir, "e.o2d"), true);

                    Item(ed, "New").PerformClick();
                    Assert.Equal(0, m.ObjectsQuantity());
                    Assert.Equal(CGraphObjectsManager.LoadingResult.OK, m.LoadFrom(Path.Combine(dir, "a.m2d")));
                    Assert.Equal(new[] { "Rectangle", "Ellipse" }, Enumerable.Range(0, 2).Select(i => m.GetObject(i).Name).ToArray());
                    // A model is added to what is on the canvas.
                    Assert.Equal(CGraphObjectsManager.LoadingResult.OK, m.LoadFrom(Path.Combine(dir, "e.o2d")));
                    // Loading the model adds its one object to the two objects already on the
                    // canvas.
                    Assert.Equal(3, m.ObjectsQuantity());
                    // The ellipse comes back at its saved logical coordinates.
                    Assert.Equal(new RectangleF(100, 10, 40, 40), Rect(m.GetObject(2)));

                    // The flag proves that the About dialog really opened, since the handler only
                    // runs if it does.
                    bool shown = false;
                    Modal.When<AboutProgramForm>(f => { shown = true; Modal.Click(f, "OkButton"); });
                    Item(ed, "AboutProgramm").PerformClick();
                    Assert.True(shown);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
