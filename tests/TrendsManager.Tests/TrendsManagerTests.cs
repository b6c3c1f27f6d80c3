/*
 * Exercises the trends manager plug-in on the fixture's UI thread. It covers the settings page,
 * which edits rows and saves them to grfmanager.cfg; the recorder, which writes the values of
 * configured memory-map sections to .gr2d files in GraphSave; and the browser, which lists, loads
 * and plots those files. UI steps run through fx.Ui. Modal dialogs and message boxes opened by a
 * click are answered by timers registered just before that click, because the click does not
 * return until the dialog closes. Recorder tests write values through the UI thread and poll
 * GraphSave from the test thread while the UI message loop keeps running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalreVia;
using ExternalGraphicsManager;
using GarraLio;
using nsGraphX;
using SCADATools;
using Xunit;

namespace TrendsManager.Tests
{
    [Collection("App")]
    public class TrendsManagerTests
    {
        readonly AppFixture fx;
        readonly string Cfg;
        readonly string GraphDir;

        public TrendsManagerTests(AppFixture fixture)
        {
            fx = fixture;
            // Both paths are built on the fixture root, which already ends with a separator.
            Cfg = fx.Root + "Configuration" + Path.DirectorySeparatorChar + "grfmanager.cfg";
            GraphDir = fx.Root + "GraphSave" + Path.DirectorySeparatorChar;
        }

        static void Raise(Control c, string method, EventArgs e)
        {
            // Calls a protected On… method of Control by reflection, so an event is raised without
            // real mouse or keyboard input.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        /// <summary>The plug-in as CMyApp starts it: created by reflection, InitInstance, PostInitialize.</summary>
        ExternalObject StartEnvironment()
        {
            // The environment type is looked up by name in the settings page's assembly and
            // created with its parameterless constructor.
            Type t = typeof(ExternalGraphicsManagerSettings).Assembly.GetType("ExternalGraphicsManager.GraphicsManagerEnvironment");
            ExternalObject env = (ExternalObject)Activator.CreateInstance(t);
            env.InitInstance();
            env.PostInitialize();
            return env;
        }

        static void FillDialog(MemMapSectionSelectionForm f, string section, string trend, string x, string y, double scale, bool ok)
        {
            f.SectionName = section;
            f.GraphicName = trend;
            f.XAxisName = x;
            f.YAxisName = y;
            f.ScaleValue = scale;
            // Accept keeps the values typed into the dialog; Cancel throws them away.
            if (ok)
                f.AcceptButton.PerformClick();
            else
                f.CancelButton.PerformClick();
        }

        /// <summary>Hosts a new settings page in a shown form and runs test on its table.</summary>
        void WithSettingsPage(Action<ExternalGraphicsManagerSettings, ListView> test)
        {
            // The host form is disposed when the test action returns, so each call works on a new
            // page loaded from the current cfg file.
            fx.Ui(() =>
            {
                using (Form host = new Form())
                {
                    ExternalGraphicsManagerSettings page = new ExternalGraphicsManagerSettings(null);
                    host.Controls.Add(page);
                    host.Show();
                    test(page, (ListView)AppFixture.Find(page, "SectionsGraphicsNamesList"));
                }
            });
        }

        static void Click(Control page, string button)
        {
            ((Button)AppFixture.Find(page, button)).PerformClick();
        }

        static void AddRow(Control page, string section, string trend, string x, string y, double scale, bool ok = true)
        {
            // The dialog handler must be registered before the click. The click opens the dialog
            // modally, and the timer ticks inside that modal loop on the same UI thread.
            AppFixture.OnDialog<MemMapSectionSelectionForm>(f => FillDialog(f, section, trend, x, y, scale, ok));
            Click(page, "AddButton");
        }

        [Fact]
        public void SettingsPage_AddsEditsRemovesClearsRows_AndApplySavesCfg()
        {
            // Without a cfg file, the page starts with an empty table.
            File.Delete(Cfg);
            string[] sections = null;
            string shown = null;
            WithSettingsPage((page, list) =>
            {
                AddRow(page, "Temperature", "T1", "Time", "Degrees", 0.5);
                AddRow(page, "Pressure", "P1", "Time", "Bar", 2);
                Assert.Equal(2, list.Items.Count);

                // Double-click edits the selected row through the same dialog, filled from it.
                list.Items[0].Selected = true;
                // The edit dialog is checked for being filled from the selected row and for
                // offering the map's sections, and it is then refilled with Flow values.
                AppFixture.OnDialog<MemMapSectionSelectionForm>(f =>
                {
                    sections = f.Controls.OfType<ComboBox>().First().Items.Cast<string>().ToArray();
                    shown = string.Join("|", f.SectionName, f.GraphicName, f.XAxisName, f.YAxisName, f.ScaleValue);
                    FillDialog(f, "Flow", "F1", "Time", "m3/h", 1.5, true);
                });
                Raise(list, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));

                list.Items[0].Selected = false;
                list.Items[1].Selected = true;
                // The confirmation box is answered Yes ahead of time; then the second row is
                // removed, leaving only the edited Flow row.
                AppFixture.AnswerMessageBox(DialogResult.Yes);
                Click(page, "RemoveButton");
                Click(page, "ApplyButton");
                // Each saved row takes five lines: "item" plus its index, "=" and the section,
                // then trend, X axis, Y axis and scale. Writing the scale with ToString keeps the
                // expected text in the current culture.
                Assert.Equal(new[] { "item0=Flow", "F1", "Time", "m3/h", 1.5.ToString() }, File.ReadAllLines(Cfg));

                AppFixture.AnswerMessageBox(DialogResult.Yes);
                Click(page, "RemoveAll");
                Assert.Empty(list.Items);
                Click(page, "ApplyButton");
                Assert.Empty(File.ReadAllLines(Cfg));
            });
            // Values captured on the UI thread are asserted after the page has closed.
            Assert.Equal("Temperature|T1|Time|Degrees|" + 0.5, shown);
            // The sections offered are those of the loaded map, names trimmed as FXMemoryMap.Load trims them.
            Assert.Equal(new[] { "Temperature", "Pressure", "Flow" }, sections);
        }

        [Fact]
        public void SettingsPage_LoadsTheRowsApplySaved()
        {
            // Two rows of five lines each: the item line with the section, then trend, X axis, Y
            // axis and scale.
            File.WriteAllLines(Cfg, new[] { "item0=Temperature", "T1", "Time", "Degrees", "2", "item1=Flow", "F1", "t", "q", "3" });
            WithSettingsPage((page, list) =>
            {
                Assert.Equal(new[] { "Temperature|T1|Time|Degrees|2", "Flow|F1|t|q|3" },
                    list.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
                // The keys are sorted in descending order ("Temperature" before "Flow"), so the
                // check does not depend on the map's own order.
                Assert.Equal(new[] { "Temperature", "Flow" }, page.ManagerGraphicMap.Keys.Cast<string>().OrderByDescending(k => k));
            });
        }

        [Fact]
        public void SettingsPage_TwoRowsOfOneSectionLoadAndApply()
        {
            // Both rows name Flow: the table shows both, but the map keeps one entry per section,
            // and after apply that entry must be the later row, F2.
            File.WriteAllLines(Cfg, new[] { "item0=Flow", "F1", "t", "q", "1", "item1=Flow", "F2", "t", "q", "1" });
            WithSettingsPage((page, list) =>
            {
                Assert.Equal(2, list.Items.Count);
                Click(page, "ApplyButton");
                Assert.Equal("F2", ((ExternalGraphicsManagerSettings.OneGraphicManagerDataStruct)page.ManagerGraphicMap["Flow"])._FileName);
            });
        }

        /// <summary>
        /// A row is kept only when the dialog is accepted with a section that is in the map and a
        /// trend name that is not empty.
        /// </summary>
        [Theory]
        [InlineData("Temperature", "T", true, 1)]
        [InlineData("Temperature", "T", false, 0)]
        [InlineData("Temperature", "", true, 0)]
        [InlineData("NotInTheMap", "T", true, 0)]
        public void AddButton_KeepsOnlyAnAcceptedRowWithSectionAndTrend(string section, string trend, bool ok, int rows)
        {
            File.Delete(Cfg);
            WithSettingsPage((page, list) =>
            {
                AddRow(page, section, trend, "x", "y", 1, ok);
                Assert.Equal(rows, list.Items.Count);
            });
        }

        /// <summary>
        /// With Yes, remove leaves 1 of 2 rows and clear leaves 0; with No, both leave 2.
        /// </summary>
        [Theory]
        [InlineData(DialogResult.Yes, 1)]
        [InlineData(DialogResult.No, 2)]
        public void RemoveAndClear_TakeRowsOnlyWhenConfirmed(DialogResult answer, int rowsAfterRemove)
        {
            File.Delete(Cfg);
            WithSettingsPage((page, list) =>
            {
                AddRow(page, "Temperature", "T1", "x", "y", 1);
                AddRow(page, "Pressure", "P1", "x", "y", 1);
                list.Items[1].Selected = true;
                AppFixture.AnswerMessageBox(answer);
                Click(page, "RemoveButton");
                Assert.Equal(rowsAfterRemove, list.Items.Count);
                AppFixture.AnswerMessageBox(answer);
                Click(page, "RemoveAll");
                Assert.Equal(answer == DialogResult.Yes ? 0 : 2, list.Items.Count);
            });
        }

        [Fact]
        public void Recorder_WritesValuesOfAConfiguredSectionToAGr2dFile()
        {
            // One configured trend, TrendT, on Temperature with scale 0.5.
            File.WriteAllLines(Cfg, new[] { "item0=Temperature", "TrendT", "Time", "Degrees", 0.5.ToString() });
            double before = 0;
            // The start time is read in the app's millisecond scale, so the file's X values can be
            // bounded below.
            fx.Ui(() => { StartEnvironment(); before = fx.App.Date2Milliseconds(DateTime.Now); });
            // A nonzero value starts recording, each new value is a point, 0 stops; other sections are not recorded.
            foreach (var w in new[] { Tuple.Create("Temperature", 5), Tuple.Create("Pressure", 9), Tuple.Create("Temperature", 7), Tuple.Create("Temperature", 0) })
            {
                fx.Ui(() => fx.App.Write(w.Item1, (ushort)w.Item2));
                // The 700 ms pause lets the recorder see each written value on its own before the
                // next one replaces it.
                Thread.Sleep(700);
            }
            string[] lines = null;
            // Polls for up to 30 × 500 ms = 15 s until the file holds the point for 7.
            for (int i = 0; i < 30 && (lines == null || !lines.Contains("#Y=7")); i++)
            {
                Thread.Sleep(500);
                string file = Directory.GetFiles(GraphDir, "*_TrendT.gr2d").SingleOrDefault();
                if (file != null)
                    lines = File.ReadAllLines(file);
            }
            Assert.NotNull(lines);
            Assert.Equal(new[] { "#Version=" + 0.8.ToString(), "#Title=TrendT", "#XAxis=Time", "#YAxis=Degrees", "#ScaleValue=" + 0.5.ToString() },
                new[] { lines[1], lines[3], lines[4], lines[5], lines[6] });
            Assert.Equal(new[] { "#Y=5", "#Y=7" }, lines.Where(l => l.StartsWith("#Y=")));
            double[] x = lines.Where(l => l.StartsWith("#X=")).Select(l => double.Parse(l.Substring(3))).ToArray();
            // X values must be at or after the start, strictly increasing, and less than 60 s
            // after the start.
            Assert.True(x[0] >= before && x[1] > x[0] && x[1] < before + 60000);
        }

        [Fact]
        public void Recorder_ApplyDuringARunKeepsThePointsAlreadyWritten()
        {
            File.WriteAllLines(Cfg, new[] { "item0=Pressure", "TrendA", "Time", "Bar", "1" });
            ExternalObject env = null;
            fx.Ui(() => env = StartEnvironment());
            // _Settings is read as a public field of the environment, so its own ApplyButton can
            // be clicked during the run.
            Control settings = (Control)env.GetType().GetField("_Settings").GetValue(env);
            Func<int, string[]> waitFor = points =>
            {
                string[] lines = new string[0];
                for (int i = 0; i < 30 && lines.Count(l => l == "#Y=5") < points; i++)
                {
                    Thread.Sleep(500);
                    string file = Directory.GetFiles(GraphDir, "*_TrendA.gr2d").SingleOrDefault();
                    // The file is opened with FileShare.ReadWrite because the recorder may still
                    // have it open for writing.
                    if (file != null)
                        using (StreamReader r = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                            lines = r.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
                return lines;
            };
            // The run goes on with the same value (a new nonzero value would start a new file).
            fx.Ui(() => fx.App.Write("Pressure", 5));
            Assert.Contains("#Y=5", waitFor(1));
            // Apply is clicked between two equal values of one run.
            fx.Ui(() => Raise(AppFixture.Find(settings, "ApplyButton"), "OnClick", EventArgs.Empty));
            fx.Ui(() => fx.App.Write("Pressure", 5));
            string[] after = waitFor(2);
            fx.Ui(() => fx.App.Write("Pressure", 0));
            // The environments of later tests start without this trend.
            File.Delete(Cfg);
            // Two points with a single #Version line show that, after apply, the points went on
            // into the same file instead of a new one.
            Assert.Equal(new[] { "#Y=5", "#Y=5" }, after.Where(l => l.StartsWith("#Y=")));
            Assert.Single(after, l => l.StartsWith("#Version="));
        }

        /// <summary>
        /// Holds what the browser showed: the first series' points, the chart title, the listed
        /// files, and whether the file list sits left of the chart.
        /// </summary>
        class Plot
        {
            public List<double> X, Y;
            public string Title;
            public string[] Files;
            public bool ListBesideChart;
        }

        /// <summary>
        /// Opens the browser with the toolbar button, loads each file in turn and returns what
        /// it shows after the last one.
        /// </summary>
        Plot Browse(params string[] files)
        {
            Plot result = new Plot();
            fx.Ui(() =>
            {
                StartEnvironment();
                DockedControl bar = (DockedControl)fx.App.MainWnd.GetDockedControlByGuid(new Guid("5cd8d2fe-f86d-4d15-84d9-2c4bfcffdd21"));
                // The browser button is taken as the last button on the bar with this GUID.
                DockedControlButton button = bar.Controls.OfType<DockedControlButton>().Last();
                AppFixture.OnDialog<GraphicsManagerForm>(f =>
                {
                    ListBox list = (ListBox)AppFixture.Find(f, "FilesList");
                    GraphXControl chart = (GraphXControl)AppFixture.Find(f, "GraphXCtrl");
                    foreach (string name in files)
                    {
                        // Files are picked by their list text; each load replaces what the
                        // previous one plotted.
                        list.SelectedItem = name;
                        ((Button)AppFixture.Find(f, "LoadButton")).PerformClick();
                    }
                    // _Series is private, so the first series and its public X and Y lists are
                    // read by reflection.
                    IList series = (IList)typeof(GraphXControl).GetField("_Series", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
                    object s = series[0];
                    result.X = (List<double>)s.GetType().GetField("X").GetValue(s);
                    result.Y = (List<double>)s.GetType().GetField("Y").GetValue(s);
                    result.Title = chart.Title;
                    result.Files = list.Items.Cast<string>().ToArray();
                    Control group = AppFixture.Find(f, "FilesListGroup");
                    // Beside means the list group is visible and its right edge is at or left of
                    // the chart's left edge.
                    result.ListBesideChart = group.Visible && group.Right <= chart.Left;
                    f.Close();
                });
                // The click opens the browser modally, so the handler registered above does the
                // work and closes the form before this call returns.
                Raise(button, "OnClick", EventArgs.Empty);
            });
            return result;
        }

        /// <summary>
        /// Builds a .gr2d text with seven header lines, whose title and scale are given, followed
        /// by the given #X and #Y lines.
        /// </summary>
        static string[] Gr2d(string title, string scale, params string[] points)
        {
            return new[] { "#DateTime=13.12.2026_10:00", "#Version=" + 0.8.ToString(), "#Rights=", "#Title=" + title, "#XAxis=Time", "#YAxis=V", "#ScaleValue=" + scale }
                .Concat(points).ToArray();
        }

        [Fact]
        public void TrendsManagerButton_OpensBrowser_WhichListsLoadsAndPlotsAFile()
        {
            // With scale 2, the points (100, 1), (200, 2) and (300, 3) must plot as Y 2, 4 and 6.
            File.WriteAllLines(GraphDir + "20261213_10h0m0s_Browse.gr2d", Gr2d("Browse", "2", "#X=100", "#Y=1", "#X=200", "#Y=2", "#X=300", "#Y=3"));
            // A file without the .gr2d extension must not be listed.
            File.WriteAllText(GraphDir + "notes.txt", "");
            var plot = Browse("20261213_10h0m0s_Browse.gr2d");
            Assert.True(plot.ListBesideChart);
            Assert.Contains("20261213_10h0m0s_Browse.gr2d", plot.Files);
            Assert.DoesNotContain("notes.txt", plot.Files);
            // Y is scaled by #ScaleValue; the last point is plotted too.
            Assert.Equal(new double[] { 100, 200, 300 }, plot.X);
            Assert.Equal(new double[] { 2, 4, 6 }, plot.Y);
            Assert.Equal("Browse", plot.Title);
        }

        [Theory]
        [InlineData("#Title=Bad", "#YAxis=V")]
        [InlineData("#ScaleValue=2", "#ScaleValue=two")]
        [InlineData("#Y=1", "#Y=one")]
        public void Browser_ABadFileKeepsThePlottedPoints(string line, string badLine)
        {
            File.WriteAllLines(GraphDir + "good.gr2d", Gr2d("Good", "2", "#X=1", "#Y=1", "#X=2", "#Y=2"));
            File.WriteAllLines(GraphDir + "bad.gr2d", Gr2d("Bad", "2", "#X=1", "#Y=1").Select(l => l == line ? badLine : l));
            var plot = Browse("good.gr2d", "bad.gr2d");
            // The good file's points, with Y scaled by 2, must still be shown after the bad file
            // fails to load.
            Assert.Equal(new double[] { 1, 2 }, plot.X);
            Assert.Equal(new double[] { 2, 4 }, plot.Y);
        }
    }
}
