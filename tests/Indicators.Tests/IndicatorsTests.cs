/*
 * Tests that drive the schema editor's memory-map dialog, its indicator dialogs and the running
 * mnemonic view through their real forms. Private controls and methods are reached by reflection
 * through Modal, so renaming a field in a form breaks these tests. A dialog that a button opens is
 * handled by a Modal.When callback, which must be armed before that button is pressed. All three
 * classes share the "App" collection's IndicatorsFixture, so they share its application, its
 * memory map and TempDir, and the static indicator registry of CDoingDiscriber. MnemonicViewTests
 * changes the application's memory map and then runs the alarm timer by hand to check which
 * indicator state is active and which colour is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalreVia;
using NormeVia;
using NormeVia.DoingDiscriber;
using NormeVia.MemMapMaker;
using Xunit;
using G = NormeVia.CLanguageSupport;

namespace Indicators.Tests
{
    /// <summary>The memory-map editor (MemMapEditForm) of the schema editor.</summary>
    [Collection("App")]
    public class MemMapEditorTests
    {
        /// <summary>
        /// The fixture is shared by the collection; TempDir holds the files these tests write.
        /// </summary>
        readonly IndicatorsFixture F;
        public MemMapEditorTests(IndicatorsFixture f) { F = f; }

        /// <summary>Fills the section dialog the button opens and presses its OK.</summary>
        static void Section(MemMapEditForm f, string button, string name, int bytes, int buffers)
        {
            // The callback is armed before the button is pressed on the last line. The timer finds
            // the section dialog once it is shown, fills it and presses OK; a dialog left open
            // would be cancelled by Modal.When.
            Modal.When<EditMemMapDataForm>(d =>
            {
                // The three text boxes are private fields found by name. If a field is renamed,
                // GetField returns null and GetValue throws NullReferenceException.
                Modal.Field<TextBox>(d, "SectionNameEdit").Text = name;
                Modal.Field<TextBox>(d, "BytesQuantityEdit").Text = bytes.ToString();
                Modal.Field<TextBox>(d, "BuffersQuantityEdit").Text = buffers.ToString();
                Modal.Field<Button>(d, "OkBtn").PerformClick();
            });
            // The button is named by its field: AddSectionBtn appends a section, InsertSectionBtn
            // puts one before the selected row, and ChangeSectionDataBtn edits the selected row,
            // as the trace in the first test shows.
            Modal.Field<Button>(f, button).PerformClick();
        }

        static void SelectRow(MemMapEditForm f, int i)
        {
            ListView l = Modal.Field<ListView>(f, "SectionsList");
            // A ListView allows multiple selection by default, so without Clear the row would be
            // added to the old selection and the buttons could act on the wrong row.
            l.SelectedItems.Clear();
            l.Items[i].Selected = true;
        }

        static string[] Rows(MemMapEditForm f)
        {
            // Each row becomes its sub-item texts joined by spaces: a 1-based number, the name,
            // the bytes and the buffers, for example "1 NOTP 88 10".
            return Modal.Field<ListView>(f, "SectionsList").Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        [Fact]
        public void BuildSaveReopenAndPushMapToProject()
        {
            string path = Path.Combine(F.TempDir, "map.dat");
            using (Canvas c = new Canvas())
            {
                // The form is bound to the canvas manager; its OK later writes the sections into
                // c.M.MemMapSectionsInfo.
                MemMapEditForm f = new MemMapEditForm(c.M);
                f.Show();
                Section(f, "AddSectionBtn", "NOTP", 88, 10);
                Section(f, "AddSectionBtn", "м1ш", 66, 10);
                // Trace: after two appends the list is [NOTP, м1ш]. Inserting at row 1 gives
                // [NOTP, Temp, м1ш]. Row 1 is then changed to 4 bytes, Spare is appended at index
                // 3, and Spare is removed again.
                SelectRow(f, 1);
                Section(f, "InsertSectionBtn", "Temp", 2, 20);
                SelectRow(f, 1);
                Section(f, "ChangeSectionDataBtn", "Temp", 4, 20);
                Section(f, "AddSectionBtn", "Spare", 8, 1);
                SelectRow(f, 3);
                Modal.Field<Button>(f, "RemoveSectionBtn").PerformClick();
                Assert.Equal(new[] { "1 NOTP 88 10", "2 Temp 4 20", "3 м1ш 66 10" }, Rows(f));
                // SaveAs is private and is called with a path, so no file dialog opens.
                Modal.Call(f, "SaveAs", path);
                f.Dispose();
                // The file has two header lines, skipped here, and then one "name = bytes,
                // buffers" line per section, in list order.
                Assert.Equal(new[] { "NOTP = 88, 10", "Temp = 4, 20", "м1ш = 66, 10" }, File.ReadAllLines(path).Skip(2));
                // The runtime reads the same file.
                SCADATools.FXMemoryMap map = new SCADATools.FXMemoryMap();
                Assert.True(map.Load(path));
                // SectionSize gives the byte count per buffer, so Temp gives 4, not 4 × 20.
                Assert.Equal(4, map.SectionSize(map.GetSectionIndex("Temp")));

                // Reopened, OK gives the sections to the project and closes.
                f = new MemMapEditForm(c.M);
                f.Show();
                // LoadMemMap returns whether the file could be read and filled the list.
                Assert.True((bool)Modal.Call(f, "LoadMemMap", path));
                Modal.Field<Button>(f, "OkBtn").PerformClick();
                // Either way of closing is accepted: disposed or only hidden.
                Assert.True(f.IsDisposed || !f.Visible);
                // The project keeps the sections in the same order as the list.
                Assert.Equal(new[] { "NOTP 88 10", "Temp 4 20", "м1ш 66 10" },
                    c.M.MemMapSectionsInfo.Select(s => s.RegName + " " + s.BytesQuantity + " " + s.BuffQuantity));

                // A new dialog takes them back from the project.
                f = new MemMapEditForm(c.M);
                f.Show();
                // The button is enabled because the project now holds sections.
                Assert.True(Modal.Field<Button>(f, "LoadFromProjectBtn").Enabled);
                Modal.Field<Button>(f, "LoadFromProjectBtn").PerformClick();
                Assert.Equal(new[] { "1 NOTP 88 10", "2 Temp 4 20", "3 м1ш 66 10" }, Rows(f));
                // 880 + 80 + 660 bytes in all.
                Assert.Equal("1", Modal.Field<Label>(f, "TotalMapSizeLabel").Text);
                f.Dispose();
            }
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("ru-RU")]
        public void SavedMapReopensInAnyCulture(string culture)
        {
            // The thread culture is changed for this test only; the finally block restores it,
            // because later tests on the same thread would otherwise parse numbers under this
            // culture.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            // One file per culture, so the theory cases do not read each other's file.
            string path = Path.Combine(F.TempDir, culture + ".dat");
            try
            {
                using (Canvas c = new Canvas())
                {
                    MemMapEditForm f = new MemMapEditForm(c.M);
                    f.Show();
                    Section(f, "AddSectionBtn", "NOTP", 88, 10);
                    Modal.Call(f, "SaveAs", path);
                    f.Dispose();
                    f = new MemMapEditForm(c.M);
                    // The form is not shown this time, so LoadMemMap is checked to work on an
                    // unshown form.
                    Assert.True((bool)Modal.Call(f, "LoadMemMap", path));
                    Assert.Equal(new[] { "1 NOTP 88 10" }, Rows(f));
                    f.Dispose();
                }
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void MapSavedWithACommaOpensWhereTheSeparatorIsADot()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            string path = Path.Combine(F.TempDir, "comma.dat");
            // The file is written by hand with a comma as the decimal separator in the version
            // line. It is then loaded under en-US, where the separator is a dot.
            File.WriteAllLines(path, new[] { "MEMORY MAP FILE", "version = 0,26 ", "NOTP = 88, 10" });
            try
            {
                using (Canvas c = new Canvas())
                {
                    MemMapEditForm f = new MemMapEditForm(c.M);
                    Assert.True((bool)Modal.Call(f, "LoadMemMap", path));
                    Assert.Equal(new[] { "1 NOTP 88 10" }, Rows(f));
                    f.Dispose();
                }
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }
    }

    /// <summary>Indicators (CDoingDiscriber) made and edited in the schema editor.</summary>
    [Collection("App")]
    public class IndicatorEditorTests
    {
        readonly IndicatorsFixture F;
        public IndicatorEditorTests(IndicatorsFixture f) { F = f; }

        /// <summary>
        /// Hex text of length bytes, all "00" except the byte at the given position. For example,
        /// Bytes(4, 1, 0x0F) gives "00 0F 00 00", the format MaskEdit shows.
        /// </summary>
        static string Bytes(int length, int at, byte value)
        {
            return string.Join(" ", Enumerable.Range(0, length).Select(i => (i == at ? value : 0).ToString("X2")));
        }

        static DiscriberAdjustmentRowPanel Row(DoingDiscriberAdjustmentForm af, int i)
        {
            // The private list holds one row panel per state, in state order.
            return Modal.Field<List<DiscriberAdjustmentRowPanel>>(af, "_DiscribersRows")[i];
        }

        static void RowButton(DiscriberAdjustmentRowPanel row, string text)
        {
            // Single throws unless the row has exactly one animation panel. Buttons are found by
            // their text, so translated captions go through G._G, while "-" and "X" are used as
            // they are.
            Modal.Button(Modal.All<DiscriberAnimationControlPanel>(row).Single(), text).PerformClick();
        }

        /// <summary>The editor's toolbar button that activates an indicator.</summary>
        static void ActivateButton(Canvas c)
        {
            // The button is found by its tooltip, translated with NormeVia's table, which the
            // fixture loads from the English file; First throws if the tooltip text differs.
            c.M.GraphicToolsToolStrip.Items.Cast<ToolStripItem>()
                .First(i => i.ToolTipText == G._G("ActivateDoingDiscriber")).PerformClick();
        }

        /// <summary>
        /// Right double-click on a drawn object opens the indicator dialog; "Add state" makes it the
        /// frame of a new state, whose memory condition is set, then the state is activated.
        /// </summary>
        static void AddState(Canvas c, CGraphicObject frame, string section, string mask, string result)
        {
            // The callback is armed before the right double-click below, which opens the dialog.
            Modal.When<DoingDiscriberAdjustmentForm>(af =>
            {
                Modal.Field<Button>(af, "AddStateBtn").PerformClick();
                // AddStateBtn appends a row, so the new state is the last row, at Count - 1.
                DiscriberAdjustmentRowPanel row = Row(af, Modal.Field<List<DiscriberAdjustmentRowPanel>>(af, "_DiscribersRows").Count - 1);
                // The row's "Add" creates the one memory condition that the Single() on the next
                // line expects.
                RowButton(row, G._G("Add"));
                MaskResultsControl mc = Modal.All<MaskResultsControl>(row).Single();
                Modal.Field<ComboBox>(mc, "SectionCombo").SelectedItem = section;
                Modal.Field<TextBox>(mc, "MaskEdit").Text = mask;
                Modal.Field<TextBox>(mc, "ResultEdit").Text = result;
                // "Activate" makes this state the active one; after two calls the last added state
                // is active (ActiveStateIndex 1).
                RowButton(row, G._G("Activate"));
                Modal.Field<Button>(af, "OkBtn").PerformClick();
            });
            c.DoubleClick(frame, MouseButtons.Right);
        }

        [Fact]
        public void CreateIndicatorWithTwoStatesSaveAndReopen()
        {
            string path = Path.Combine(F.TempDir, "schema.m2d");
            using (Canvas c = new Canvas())
            {
                c.LoadShippedMap();
                CEllipseObject on = c.Add(new CEllipseObject(c.M, new RectangleF(40, 40, 40, 40)));
                CRectangleObject off = c.Add(new CRectangleObject(c.M, new RectangleF(120, 40, 40, 40)));
                // The lock form opens on the toolbar press. Its CreateBtn opens the name form, so
                // that callback is armed inside the lock-form callback, before CreateBtn is
                // pressed.
                Modal.When<DoingDiscriberLockForm>(lf =>
                {
                    Modal.When<AddEditDoingDiscriberNameForm>(nf =>
                    {
                        Modal.Field<TextBox>(nf, "DiscriberNameEdit").Text = "Pump";
                        Modal.Field<Button>(nf, "OkBtn").PerformClick();
                    });
                    Modal.Field<Button>(lf, "CreateBtn").PerformClick();
                    Modal.Field<Button>(lf, "OkBtn").PerformClick();
                });
                ActivateButton(c);
                // After OK the new indicator named "Pump" is the active one, is registered by name
                // and is on the canvas.
                CDoingDiscriber dd = CDoingDiscriber.ActiveDiscriber;
                Assert.Equal("Pump", dd.Text);
                Assert.Same(dd, CDoingDiscriber.GetDoingDiscriber("Pump"));
                Assert.True(c.M.IsObjectPresents(dd));

                // Both states watch byte 0 of the 88-byte NOTP section through the mask 04; they
                // differ only in the expected result, 04 for the first and 00 for the second.
                AddState(c, on, "NOTP", Bytes(88, 0, 4), Bytes(88, 0, 4));
                AddState(c, off, "NOTP", Bytes(88, 0, 4), Bytes(88, 0, 0));
                Assert.Equal(2, dd.DiscribersState.Count);
                Assert.Equal(1, dd.ActiveStateIndex);
                Assert.Same(on, dd.DiscribersState[0].GraphicsObjects.Single());
                Assert.Same(off, dd.DiscribersState[1].GraphicsObjects.Single());
                // A frame taken into a state leaves the canvas.
                Assert.False(c.M.IsObjectPresents(on) || c.M.IsObjectPresents(off));
                SECTIONSTRUCT s = dd.DiscribersState[1].MemMapState.Single();
                Assert.Equal("NOTP", s.RegName);
                Assert.Equal(4, s.AndMaskBytes[0]);
                Assert.Equal(new byte[88], s.ResultBytes);

                c.M.SaveTo(path, false);
                c.M.RemoveAllObjects();
                // The reload goes through the file, so the states, frames and conditions checked
                // below come from the saved data.
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(path));
                // Only the indicator is on the canvas; the frames belong to its states.
                CDoingDiscriber back = (CDoingDiscriber)c.M.GetObject(0);
                Assert.Equal(1, c.M.ObjectsQuantity());
                Assert.Equal("Pump", back.Text);
                // Loading registers the new object under its name, so the lookup now returns back
                // and not dd.
                Assert.Same(back, CDoingDiscriber.GetDoingDiscriber("Pump"));
                Assert.Equal(1, back.ActiveStateIndex);
                // Frames come back with their own object numbers and types, in state order.
                Assert.Equal(new[] { on.ObjectNumber, off.ObjectNumber },
                    back.DiscribersState.Select(x => x.GraphicsObjects.Single().ObjectNumber));
                Assert.IsType<CRectangleObject>(back.DiscribersState[1].GraphicsObjects[0]);
                Assert.Equal(new[] { "NOTP", "NOTP" }, back.DiscribersState.Select(x => x.MemMapState.Single().RegName));
                Assert.Equal(4, back.DiscribersState[0].MemMapState[0].ResultBytes[0]);
                Assert.Equal(new byte[88], back.DiscribersState[1].MemMapState[0].ResultBytes);
                // The mask keeps the full 88-byte length of the section.
                Assert.Equal(88, back.DiscribersState[1].MemMapState[0].AndMaskBytes.Length);
            }
        }

        [Fact]
        public void LockFormPicksAndRemovesIndicatorsByName()
        {
            using (Canvas c = new Canvas())
            {
                // Two indicators are put straight on the canvas, named by Text; the lock form
                // lists them by these names.
                CDoingDiscriber a = c.Add(new CDoingDiscriber(c.M) { Text = "A" });
                CDoingDiscriber b = c.Add(new CDoingDiscriber(c.M) { Text = "B" });
                Modal.When<DoingDiscriberLockForm>(lf =>
                {
                    Modal.Field<ListBox>(lf, "DiscribersList").SelectedItem = "B";
                    Modal.Field<Button>(lf, "OkBtn").PerformClick();
                });
                ActivateButton(c);
                Assert.Same(b, CDoingDiscriber.ActiveDiscriber);
                // Mode off clears ActiveDiscriber, so the next press opens the lock form again.
                ActivateButton(c); // the second press switches the mode off
                Assert.Null(CDoingDiscriber.ActiveDiscriber);
                Modal.When<DoingDiscriberLockForm>(lf =>
                {
                    Modal.Field<ListBox>(lf, "DiscribersList").SelectedItem = "B";
                    // RemoveBtn deletes B both from the name registry and from the canvas, as
                    // checked after the dialog.
                    Modal.Field<Button>(lf, "RemoveBtn").PerformClick();
                    Modal.Field<ListBox>(lf, "DiscribersList").SelectedItem = "A";
                    Modal.Field<Button>(lf, "OkBtn").PerformClick();
                });
                ActivateButton(c);
                Assert.Same(a, CDoingDiscriber.ActiveDiscriber);
                Assert.Null(CDoingDiscriber.GetDoingDiscriber("B"));
                Assert.False(c.M.IsObjectPresents(b));
                Assert.True(c.M.IsObjectPresents(a));
            }
        }

        [Fact]
        public void RowButtonsInsertAndRemoveFramesAndRows()
        {
            using (Canvas c = new Canvas())
            {
                c.LoadShippedMap();
                // The frames are not added to the canvas, so CalcRect is called here by hand
                // instead of through Canvas.Add.
                CRectangleObject f0 = new CRectangleObject(c.M, new RectangleF(0, 0, 20, 20));
                CRectangleObject f1 = new CRectangleObject(c.M, new RectangleF(40, 0, 20, 20));
                // This object is on the canvas and is the one double-clicked later, so the dialog
                // opens with it as the object to insert.
                CEllipseObject pending = c.Add(new CEllipseObject(c.M, new RectangleF(200, 100, 30, 30)));
                CDoingDiscriber dd = c.Add(new CDoingDiscriber(c.M) { Text = "Valve" });
                foreach (CGraphicObject fr in new[] { f0, f1 })
                {
                    DiscriberState st = new DiscriberState();
                    fr.CalcRect();
                    st.GraphicsObjects.Add(fr);
                    dd.DiscribersState.Add(st);
                }
                DiscriberState second = dd.DiscribersState[1];
                // State 1 is made active and the indicator is activated, so the right double-click
                // edits this indicator.
                dd.ActiveStateIndex = 1;
                dd.Activate();
                Modal.When<DoingDiscriberAdjustmentForm>(af =>
                {
                    DiscriberAdjustmentRowPanel row = Row(af, 0);
                    // "Ins" puts the clicked object before f0 in state 0's frames; the row shows
                    // one picture box per frame.
                    RowButton(row, G._G("Ins"));
                    Assert.Equal(new CGraphicObject[] { pending, f0 }, dd.DiscribersState[0].GraphicsObjects);
                    Assert.Equal(2, Modal.All<PictureBox>(row).Length);
                    // "-" takes f0 out and leaves only the inserted object.
                    RowButton(row, "-");
                    Assert.Equal(new CGraphicObject[] { pending }, dd.DiscribersState[0].GraphicsObjects);
                    Assert.Single(Modal.All<PictureBox>(row));
                    // "X" removes the whole first row, and with it state 0.
                    RowButton(row, "X");
                    Modal.Field<Button>(af, "OkBtn").PerformClick();
                });
                c.DoubleClick(pending, MouseButtons.Right);
                // The removed state's frame is back on the canvas and the active state moved up.
                Assert.Same(second, dd.DiscribersState.Single());
                // With state 0 gone, the formerly active state 1 moves to index 0.
                Assert.Equal(0, dd.ActiveStateIndex);
                Assert.True(c.M.IsObjectPresents(pending));
            }
        }

        [Fact]
        public void AddStateWithNoActiveIndicatorLeavesTheObjectOnTheCanvas()
        {
            using (Canvas c = new Canvas())
            {
                // No indicator is active, so AddStateBtn has nowhere to put a state and adds no
                // row.
                CDoingDiscriber.Activate(null);
                CEllipseObject e = c.Add(new CEllipseObject(c.M, new RectangleF(40, 40, 40, 40)));
                // The form is shown without a modal loop, so no Modal.When is needed.
                using (DoingDiscriberAdjustmentForm af = new DoingDiscriberAdjustmentForm(c.M, e))
                {
                    af.Show();
                    Modal.Field<Button>(af, "AddStateBtn").PerformClick();
                    Assert.Empty(Modal.Field<List<DiscriberAdjustmentRowPanel>>(af, "_DiscribersRows"));
                }
                Assert.True(c.M.IsObjectPresents(e));
            }
        }

        [Fact]
        public void ConditionOnSectionTheMapLacksIsKept()
        {
            using (Canvas c = new Canvas())
            {
                c.LoadShippedMap();
                // "Gone" is not a section of the shipped map.
                SECTIONSTRUCT s = new SECTIONSTRUCT { RegName = "Gone", AndMaskBytes = new byte[] { 1, 2, 3 }, ResultBytes = new byte[3] };
                MaskResultsControl mc = new MaskResultsControl(c.M, s);
                // FillValues keeps a condition's name and bytes even when the map lacks its
                // section; the mask box shows the bytes as hex.
                mc.FillValues();
                Assert.Equal("Gone", s.RegName);
                Assert.Equal(new byte[] { 1, 2, 3 }, s.AndMaskBytes);
                Assert.Equal("01 02 03", Modal.Field<TextBox>(mc, "MaskEdit").Text);
                mc.Dispose();
            }
        }
        [Theory]
        [InlineData("01 02", true)]
        [InlineData("01", false)]
        [InlineData("01 02 03", false)]
        [InlineData("01 ZZ", false)]
        public void ConditionTakesOnlyAFullSetOfBytes(string text, bool applied)
        {
            using (Canvas c = new Canvas())
            {
                c.LoadShippedMap();
                // An empty condition gets the map's first section, NOTP, with 88-byte masks.
                SECTIONSTRUCT s = new SECTIONSTRUCT();
                MaskResultsControl mc = new MaskResultsControl(c.M, s);
                // A new condition starts on the first section, with masks of its length.
                Assert.Equal("NOTP", s.RegName);
                Assert.Equal(88, s.AndMaskBytes.Length);
                Modal.Field<TextBox>(mc, "MaskEdit").Text = Bytes(88, 0, 0xF0);
                // Another section keeps the bytes that still fit.
                Modal.Field<ComboBox>(mc, "SectionCombo").SelectedItem = "NewPointer";
                Assert.Equal("NewPointer", s.RegName);
                Assert.Equal(new byte[] { 0xF0, 0 }, s.AndMaskBytes);
                Assert.Equal(new byte[2], s.ResultBytes);
                // The result is applied only for exactly two valid hex bytes. "01" is too short,
                // "01 02 03" is too long and "ZZ" is not hex, so in those cases ResultBytes stays
                // zero.
                Modal.Field<TextBox>(mc, "ResultEdit").Text = text;
                Assert.Equal(applied ? new byte[] { 1, 2 } : new byte[2], s.ResultBytes);
                mc.Dispose();
            }
        }
    }

    /// <summary>The mnemonic view (013/014) in the running framework.</summary>
    [Collection("App")]
    public class MnemonicViewTests
    {
        readonly IndicatorsFixture F;
        public MnemonicViewTests(IndicatorsFixture f) { F = f; }

        void Write(string section, int at, byte value)
        {
            // The buffer has the section's full size and is all zero except at. Each call
            // therefore clears earlier writes to the same section, and at must lie inside it.
            byte[] b = new byte[F.App.MemoryMap.SectionSize(F.App.MemoryMap.GetSectionIndex(section))];
            b[at] = value;
            F.App.MemoryMap.FillMemMapByArrayFromSection(section, b, b.Length);
            // Three ticks of the alarm timer are run by reflection before the states are checked.
            for (int i = 0; i < 3; i++) F.AlarmTick();
        }

        /// <summary>The colour the view paints at the centre of the indicator.</summary>
        static int Shown(Control view, CDoingDiscriber dd)
        {
            using (Bitmap b = new Bitmap(view.Width, view.Height))
            {
                // The view is rendered off screen, so the test reads pixels without depending on
                // what is on the display.
                view.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
                // The view's private manager converts the indicator's centre from logical to
                // device coordinates.
                CGraphObjectsManager m = Modal.Field<CGraphObjectsManager>(view, "gManager");
                RectangleF r = dd.ObjectRectangle;
                PointF p = m.LP2DP(new PointF(r.Left + r.Width / 2, r.Top + r.Height / 2));
                // Colours are compared by ToArgb because Color equality also compares names.
                return b.GetPixel((int)p.X, (int)p.Y).ToArgb();
            }
        }

        [Fact]
        public void ViewShowsShippedSchemaAndSwitchesStatesWithMemory()
        {
            // The registry is cleared so that the name lookups below find the indicators the view
            // loads.
            CDoingDiscriber.RemoveAllDiscribers();
            CMDIViewAttribute va = new Mnemonic.CMXView();
            Assert.Equal("ContainerMIVENEX", va.DocAttribute.GetName());
            F.App.DocManager.AddViewAttribute(va);
            // The view is opened on the active document; DoEvents lets it load and show its
            // schema.
            CChildFrame f = F.App.DocManager.CreateChildFrame(F.App.DocManager.ActiveDocument, va, true);
            Application.DoEvents();
            try
            {
                Assert.IsType<Mnemonic.MnemoSchemaView>(f.View);
                Assert.Equal(DalreVia.CLanguageSupport._G("Mnemoschem"), f.Text);
                CDoingDiscriber pump = CDoingDiscriber.GetDoingDiscriber("Pump 1");
                CDoingDiscriber valve = CDoingDiscriber.GetDoingDiscriber("Valve 1");
                Assert.NotNull(pump);
                Assert.NotNull(valve);
                // Trace: NOTP byte 0 set to 04 gives Pump 1 state 0, drawn LimeGreen. FB gives
                // state 1, drawn Red. м1ш byte 16 set to 01 gives Valve 1 state 0, and 00 gives
                // state 1.
                Write("NOTP", 0, 0x04);
                Assert.Equal(0, pump.ActiveStateIndex);
                Assert.Equal(Color.LimeGreen.ToArgb(), Shown(f.View, pump));
                Write("NOTP", 0, 0xFB);
                Assert.Equal(1, pump.ActiveStateIndex);
                Assert.Equal(Color.Red.ToArgb(), Shown(f.View, pump));
                Write("м1ш", 16, 0x01);
                Assert.Equal(0, valve.ActiveStateIndex);
                Write("м1ш", 16, 0x00);
                Assert.Equal(1, valve.ActiveStateIndex);
                f.Close();
                // A closed view no longer follows the memory.
                Write("NOTP", 0, 0x04);
                // Pump 1 stays in state 1 though byte 0 is 04 again, because the closed view no
                // longer updates it.
                Assert.Equal(1, pump.ActiveStateIndex);
            }
            finally { f.Close(); }
        }
    }
}
