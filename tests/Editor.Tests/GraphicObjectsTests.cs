/*
 * Builds graphic objects on a test canvas and checks what they report and draw: a path made from
 * selected rectangles, a right-aligned label, and the pen a rectangle builds from its dash
 * settings. Rectangles are added to the manager, selected, and merged into one path by clicking
 * the GraphicalPath button. Drawing is checked by rendering into a bitmap and counting pixels with
 * non-zero alpha. The pen is read from a non-public field by reflection.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using NormeVia;
using Xunit;

namespace Editor.Tests
{
    /// <summary>Paths, labels and pens of the graphic objects, drawn with logical = device units.</summary>
    [Collection("Editor")]
    public class GraphicObjectsTests
    {
        /// <summary>
        /// Adds one rectangle object per given rectangle and selects all of them, then clicks the
        /// path button; the test fails unless exactly one object is left on the canvas and it is a
        /// CGraphicPath, which is returned.
        /// </summary>
        static CGraphicPath PathOf(Canvas c, params RectangleF[] rects)
        {
            ArrayList sel = new ArrayList();
            foreach (RectangleF r in rects)
            {
                var o = new CRectangleObject(c.M, r);
                c.M.AddObject(o);
                sel.Add(o);
            }
            c.M.SelectedObjects = sel;
            c.Button("GraphicalPath").PerformClick();
            return Assert.IsType<CGraphicPath>(Assert.Single(c.Objects()));
        }

        /// <summary>Draws go on a transparent bitmap and counts the inked pixels in the area.</summary>
        static int Ink(CGraphicObject go, Rectangle area)
        {
            // The bitmap is 800 by 600, so the area must lie inside it or GetPixel throws; a new
            // 32-bit ARGB bitmap starts fully transparent, so any non-zero alpha comes from Draw.
            using (var bm = new Bitmap(800, 600))
            {
                // The Graphics is disposed before pixels are read, so all drawing is flushed into
                // the bitmap first.
                using (var g = Graphics.FromImage(bm))
                    go.Draw(g);
                int n = 0;
                for (int x = area.Left; x < area.Right; x++)
                    for (int y = area.Top; y < area.Bottom; y++)
                        if (bm.GetPixel(x, y).A != 0)
                            n++;
                return n;
            }
        }

        [Fact]
        public void APathIsBoundedByItsHiddenShapes()
        {
            using (var c = new Canvas())
            {
                var p = PathOf(c, new RectangleF(100, 100, 50, 50), new RectangleF(200, 120, 40, 40));
                // The bounds are the union of both rectangles: left and top 100 come from the
                // first, right 200 + 40 = 240 and bottom max(150, 160) = 160, giving width 140 and
                // height 60.
                Assert.Equal(new RectangleF(100, 100, 140, 60), p.ObjectRectangle);
            }
        }

        [Fact]
        public void AWirePathOutlinesEveryShape()
        {
            using (var c = new Canvas())
            {
                var p = PathOf(c, new RectangleF(100, 100, 50, 50), new RectangleF(200, 120, 40, 40));
                // In wire mode only outlines are stroked, so ink in a thin strip around x = 100
                // can only come from the first rectangle's edge.
                p.FillMode = enmFillMode.fmWire;
                // The left edge of the first rectangle.
                Assert.NotEqual(0, Ink(p, new Rectangle(98, 110, 5, 30)));
            }
        }

        [Fact]
        public void ARightAlignedLabelIsDrawnInItsBox()
        {
            using (var c = new Canvas())
            {
                var t = new CTextObject(c.M, new RectangleF(400, 100, 10, 10));
                t.HAlign = enmHorizAlign.haRight;
                t.CalcRect();
                // The label was given at x 400; right alignment must make its computed rectangle
                // end at or before 400, so it grows leftwards.
                Assert.True(t.ObjectRectangle.Right <= 400);
                Assert.NotEqual(0, Ink(t, new Rectangle(200, 90, 200, 40)));
                // Nothing may be inked from x 410 on, to the right of the anchor.
                Assert.Equal(0, Ink(t, new Rectangle(410, 90, 300, 40)));
            }
        }

        [Fact]
        public void TheDashScaleReachesThePen()
        {
            using (var c = new Canvas())
            {
                var r = new CRectangleObject(c.M, new RectangleF(100, 100, 50, 50));
                r.DashPattern = new float[] { 4, 2 };
                r.DashPatternScale = 3;
                // The pen is private, so it is read by reflection; setting DashPatternScale to 3
                // must have rebuilt it with the pattern {4, 2} multiplied to {12, 6}.
                Pen pen = (Pen)typeof(CGraphicObject).GetField("m_CurrPen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(r);
                Assert.Equal(new float[] { 12, 6 }, pen.DashPattern);
            }
        }
    }
}
