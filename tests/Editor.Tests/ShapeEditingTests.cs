using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NormeVia;
using Xunit;

namespace Editor.Tests
{
    [Collection("Editor")]
    public class ShapeEditingTests
    {
        static string Points(CGraphicObject go) { return SchemaFileTests.Points(go); }

        /// <summary>
        /// An ellipse made for a rectangle (as a copy of a drawn one is), its side handles docked
        /// left/right and the others top/bottom.
        /// </summary>
        static CGraphicObject Ellipse(Canvas c)
        {
            var ell = new CEllipseObject(c.M, new RectangleF(40, 40, 48, 32));
            c.M.AddObject(ell);
            ell.CalcRect();
            ell.ShowPoints = true;
            Assert.Equal("40;56 64;40 88;56 64;72", Points(ell));
            return ell;
        }

        /// <summary>Grabs the handle at device x0,y0 and lets it go at x1,y1 after one mouse move.</summary>
        static void MoveHandle(Canvas c, int x0, int y0, int x1, int y1)
        {
            c.Down(x0, y0);
            c.Move(x1, y1, MouseButtons.Left);
            c.Up(x1, y1);
        }

        [Fact]
        public void DraggingASideHandleSidewaysShiftsTheOtherPoints()
        {
            using (var c = new Canvas())
            {
                var ell = Ellipse(c);
                // The left handle (logical 40,56, device 80,112) goes 8 units left.
                MoveHandle(c, 80, 112, 64, 112);
                Assert.Equal("32;56 56;40 80;56 56;72", Points(ell));
                // The ellipse is drawn in its bounds, which follow the points.
                Assert.Equal(new RectangleF(32, 40, 48, 32), ell.ObjectRectangle);
            }
        }

        [Fact]
        public void DraggingATopHandleUpShiftsTheOtherPoints()
        {
            using (var c = new Canvas())
            {
                var ell = Ellipse(c);
                // The top handle (logical 64,40, device 128,80) goes 8 units up.
                MoveHandle(c, 128, 80, 128, 64);
                Assert.Equal("40;48 64;32 88;48 64;64", Points(ell));
            }
        }

        [Fact]
        public void AStraightLineIsSelectedByClickingOnIt()
        {
            using (var c = new Canvas())
            {
                var line = c.Place("DrawBrokenLine", new Point(200, 400), new Point(400, 400));
                Assert.Equal("96;200 200;200", Points(line));
                c.Click(300, 402);
                Assert.Equal(new object[] { line }, c.M.SelectedObjects.ToArray());
            }
        }

        [Fact]
        public void ABandDraggedUpAndLeftSelectsTheObjectsInIt()
        {
            using (var c = new Canvas())
            {
                var a = c.Place("DrawRectangle", new Point(100, 100), new Point(150, 150));
                c.Place("DrawRectangle", new Point(500, 500), new Point(550, 550));
                c.Button("SelectGroupOfObjects").PerformClick();
                c.Drag(300, 200, 80, 80);
                Assert.Equal(new object[] { a }, c.M.SelectedObjects.ToArray());
            }
        }

        [Fact]
        public void RemovingAStopRemovesTheOneClicked()
        {
            using (var f = new Form())
            using (var panel = new Panel { Size = new Size(500, 80) })
            {
                f.Controls.Add(panel);
                var bm = new CBrushPointsManager();
                bm.Initialize(panel);
                bm.BrushPoints = new List<CBrushPoint> {
                    new CBrushPoint { point = 0, PointColor = Color.Red },
                    new CBrushPoint { point = 0.5, PointColor = Color.Blue },
                    new CBrushPoint { point = 1, PointColor = Color.Green } };
                bm.BrushType = CBrush.BrushTypeEnumeration.Multilinear;
                // Zoomed in 5 times and scrolled by 1000 pixels: window x 250 is the stop at 0.5,
                // and 251 (0.5004) still hits it.
                bm.Scale = 5;
                bm.TranslatePoint = 1000;
                // A press 1 pixel right of the stop, then "Remove point" of the menu, which acts on
                // the last press (the menu itself is not opened: it runs a loop of its own).
                bm.OnMouseDown(panel, new MouseEventArgs(MouseButtons.Left, 1, 251, 40, 0));
                ((MenuItem)typeof(CBrushPointsManager).GetField("_DeletePointItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bm)).PerformClick();
                Assert.Equal(new[] { 0.0, 1.0 }, bm.BrushPoints.Select(p => p.point).ToArray());
            }
        }
    }
}
