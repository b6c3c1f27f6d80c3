/*
 * Round-trip and parsing tests for the schema file format. Objects are placed with the editor's
 * drawing tools on one Canvas, saved with SaveTo, loaded into a fresh Canvas with LoadFrom, and
 * compared through a text description of each object's name, number and points. Other tests write
 * the format by hand: a #DateTime, #Version and #Rights header, then key=value lines between
 * #Object and #EndObject. These check how point lines, broken or unknown blocks and hatch brushes
 * are read, and which LoadingResult a missing or broken file gives. Each test instance works in
 * its own temporary directory, removed in Dispose.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NormeVia;
using Xunit;

namespace Editor.Tests
{
    [Collection("Editor")]
    public class SchemaFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory; the
        /// GUID keeps it apart from directories of other runs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "edschema" + Guid.NewGuid().ToString("N"));

        public SchemaFileTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Lists the reference points as x;y pairs separated by spaces, formatted with the current
        /// culture, so a fractional coordinate shows that culture's decimal separator (.5 or ,5).
        /// </summary>
        internal static string Points(CGraphicObject go)
        {
            return string.Join(" ", go.ref2Points.Select(p => p.point.X + ";" + p.point.Y));
        }

        [Fact]
        public void WhatWasDrawnComesBack()
        {
            string file = Path.Combine(dir, "s.m2d");
            string[] before;
            using (var c = new Canvas())
            {
                // With a grid of 5 the ellipse handles sit on half units (the middle of 0..5).
                c.M.GridStep = 5;
                var ell = c.Place("DrawEllipse", new Point(0, 0), new Point(20, 30));
                Assert.Contains(".5", Points(ell));
                ell.ForeColor = Color.FromArgb(200, 10, 20, 30);
                ell.BackColor = Color.FromArgb(255, 1, 2, 3);
                ell.DashPattern = new float[] { 4, 2 };
                // The remaining objects are placed on a grid of 8.
                c.M.GridStep = 8;
                var line = c.Place("DrawLine", new Point(100, 100), new Point(200, 100));
                var curve = c.Place("DrawBrokenLine", new Point(300, 300), new Point(400, 300), new Point(400, 400));
                var text = c.Place("PlaceText", new Point(500, 100), new Point(500, 100));
                text.Text = "Tank\nlevel";
                var r1 = c.Place("DrawRectangle", new Point(100, 400), new Point(200, 500));
                var r2 = c.Place("DrawRectangle", new Point(300, 450), new Point(350, 550));
                var e1 = c.Place("DrawEllipse", new Point(600, 400), new Point(700, 500));
                var e2 = c.Place("DrawEllipse", new Point(650, 400), new Point(750, 500));
                // Two rectangles are grouped and two ellipses merged into a path, so the file has
                // to carry objects with children.
                c.M.SelectedObjects = new ArrayList { r1, r2 };
                c.Button("DoGroupingObjects").PerformClick();
                c.M.SelectedObjects = new ArrayList { e1, e2 };
                c.Button("GraphicalPath").PerformClick();
                // The description is taken before saving and compared after loading; it includes
                // object numbers and child points, so order, numbering and children must all come
                // back.
                before = Describe(c.M);
                c.M.SaveTo(file, false);
            }
            using (var c = new Canvas())
            {
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                Assert.Equal(before, Describe(c.M));
                var ell = c.Objects().First(o => o is CEllipseObject);
                Assert.Equal(Color.FromArgb(200, 10, 20, 30), ell.ForeColor);
                Assert.Equal(Color.FromArgb(255, 1, 2, 3), ell.BackColor);
                Assert.Equal(new float[] { 4, 2 }, ell.DashPattern);
                Assert.Equal("Tank\nlevel", c.Objects().First(o => o is CTextObject).Text);
                var path = c.Objects().OfType<CGraphicPath>().Single();
                Assert.Equal(2, path.ChildsList.Count(ch => ch is CEllipseObject));
                // The logical point lies within the ellipses that make up the path, so a hit test
                // there must return the loaded path first.
                Assert.Same(path, c.M.ObjectByMouse(new LogicalPoint(330, 225))[0]);
            }
        }

        [Fact]
        public void TextWithBracesAndCarriageReturnsComesBack()
        {
            string file = Path.Combine(dir, "t.m2d");
            using (var c = new Canvas())
            {
                // Braces and a CR LF pair inside the text must come back unchanged rather than be
                // taken as format markers or line ends.
                c.Place("PlaceText", new Point(500, 100), new Point(500, 100)).Text = "Level {1}\r\nTank";
                c.M.SaveTo(file, false);
            }
            using (var c = new Canvas())
            {
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                Assert.Equal("Level {1}\r\nTank", Assert.Single(c.Objects()).Text);
            }
        }

        [Fact]
        public void FractionalPointsComeBackWhereTheDecimalSeparatorIsAComma()
        {
            string file = Path.Combine(dir, "c.m2d");
            var old = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under ru-RU the decimal separator is a comma, the same character that separates X
            // from Y on point lines, so points must be written and read independently of the
            // culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            try
            {
                string before;
                using (var c = new Canvas())
                {
                    c.M.GridStep = 5;
                    before = Points(c.Place("DrawEllipse", new Point(0, 0), new Point(20, 30)));
                    // Points uses the current culture, so the half unit shows up here as ,5.
                    Assert.Contains(",5", before);
                    c.M.SaveTo(file, false);
                }
                using (var c = new Canvas())
                {
                    Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                    Assert.Equal(before, Points(Assert.Single(c.Objects())));
                }
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = old; }
        }

        /// <summary>
        /// Describes each top-level object in manager order; brush children are left out, so only
        /// shape children and their points are compared.
        /// </summary>
        static string[] Describe(CGraphObjectsManager m)
        {
            return Enumerable.Range(0, m.ObjectsQuantity()).Select(i => m.GetObject(i))
                .Select(o => o.Name + " #" + o.ObjectNumber + " " + Points(o) + " [" +
                    string.Join(",", o.ChildsList.Where(ch => !(ch is CBrush)).Select(ch => ch.Name + " " + Points(ch))) + "]")
                .ToArray();
        }

        /// <summary>
        /// A point line holds X and Y separated by a comma, with a period as the decimal separator;
        /// as the last case shows, a third value after Y is ignored.
        /// </summary>
        [Theory]
        [InlineData("12,30", 12f, 30f)]
        [InlineData("12.5,30.25", 12.5f, 30.25f)]
        [InlineData("-4,7,9", -4f, 7f)]
        public void PointLinesAreReadAsWritten(string xy, float x, float y)
        {
            string file = Path.Combine(dir, "p.m2d");
            // A minimal file: the header, one Curve block whose first point comes from the case
            // and whose second point is 100,100, and the #End Model line.
            File.WriteAllLines(file, new[] {
                "#DateTime=" + DateTime.Now, "#Version=" + 0.62f, "#Rights=x",
                "#ManagerInfo=Curve", "#Object=Curve", "#FillMode=3",
                "X,Y=" + xy,
                "DraggingDirecton=ddAlways", "X,Y=100,100", "DraggingDirecton=ddAlways",
                "#EndObject", "#End Model" });
            using (var c = new Canvas())
            {
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                var go = Assert.Single(c.Objects());
                Assert.Equal(new PointF(x, y), (PointF)go.ref2Points[0].point);
            }
        }

        [Theory]
        [InlineData(null, CGraphObjectsManager.LoadingResult.FILE_NOT_FOUND)]
        [InlineData("#DateTime=not a date\n#Version=0.62\n#Rights=x\n#End Model", CGraphObjectsManager.LoadingResult.FILE_FORMAT_ERROR)]
        [InlineData("#DateTime=2020-01-02\n#Version=0.62\n#Rights=x\n#ManagerInfo=Line2d\n#Object=Line2d", CGraphObjectsManager.LoadingResult.FILE_FORMAT_ERROR)]
        public void LoadReportsMissingAndBrokenFiles(string content, CGraphObjectsManager.LoadingResult expected)
        {
            string file = Path.Combine(dir, "b.m2d");
            if (content != null)
                File.WriteAllText(file, content.Replace("0.62", 0.62f.ToString()));
            using (var c = new Canvas())
                Assert.Equal(expected, c.M.LoadFrom(file));
        }

        [Fact]
        public void ABrokenObjectIsSkippedAndTheNextOneLoads()
        {
            string file = Path.Combine(dir, "k.m2d");
            // The first block's X value is not a number; loading must still report OK and keep
            // only the second line, from 1,2 to 9,2.
            File.WriteAllLines(file, new[] {
                "#DateTime=" + DateTime.Now, "#Version=" + 0.62f, "#Rights=x",
                "#ManagerInfo=Line2d", "#Object=Line2d", "X,Y=zz,1", "#EndObject",
                "#ManagerInfo=Line2d", "#Object=Line2d", "X,Y=1,2", "DraggingDirecton=ddAlways", "X,Y=9,2", "DraggingDirecton=ddAlways", "#EndObject",
                "#End Model" });
            using (var c = new Canvas())
            {
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                Assert.Equal("1;2 9;2", Points(Assert.Single(c.Objects())));
            }
        }

        [Fact]
        public void AnObjectWithAHatchBrushLoads()
        {
            string file = Path.Combine(dir, "h.m2d");
            using (var c = new Canvas())
            {
                c.Place("DrawRectangle", new Point(100, 100), new Point(200, 200));
                c.M.SaveTo(file, false);
            }
            string text = File.ReadAllText(file);
            int at = text.IndexOf("#BrushType = ");
            // Replaces the value after the #BrushType key with Hatch up to the next newline, which
            // is kept, leaving the rest of the saved file unchanged.
            File.WriteAllText(file, text.Substring(0, at) + "#BrushType = Hatch" + text.Substring(text.IndexOf('\n', at)));
            using (var c = new Canvas())
            {
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                Assert.Equal(CBrush.BrushTypeEnumeration.Hatch, Assert.Single(c.Objects()).FillBrush.BrushType);
            }
        }

        [Fact]
        public void ABlockOfAnUnknownTypeIsSkipped()
        {
            string file = Path.Combine(dir, "u.m2d");
            // The Star block between the two lines has a type the loader does not know; both lines
            // around it must load, in file order.
            File.WriteAllLines(file, new[] {
                "#DateTime=" + DateTime.Now, "#Version=" + 0.62f, "#Rights=x",
                "#ManagerInfo=Line2d", "#Object=Line2d", "X,Y=1,2", "DraggingDirecton=ddAlways", "X,Y=9,2", "DraggingDirecton=ddAlways", "#EndObject",
                "#ManagerInfo=Star", "#Object=Star", "X,Y=50,50", "DraggingDirecton=ddAlways", "#EndObject",
                "#ManagerInfo=Line2d", "#Object=Line2d", "X,Y=3,4", "DraggingDirecton=ddAlways", "X,Y=7,4", "DraggingDirecton=ddAlways", "#EndObject",
                "#End Model" });
            using (var c = new Canvas())
            {
                Assert.Equal(CGraphObjectsManager.LoadingResult.OK, c.M.LoadFrom(file));
                Assert.Equal(new[] { "1;2 9;2", "3;4 7;4" }, c.Objects().Select(Points).ToArray());
            }
        }
    }
}
