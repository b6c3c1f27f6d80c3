using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using nsGraphX;
using Xunit;

namespace Charts.Tests
{
	/// <summary>The chart control's data rules and drawing.</summary>
	[Collection("App")]
	public class GraphXControlTests
	{
		readonly ChartsFixture F;
		public GraphXControlTests(ChartsFixture f) { F = f; }

		static ArrayList Series(params double[][] s)
		{
			ArrayList a = new ArrayList();
			foreach (double[] x in s) a.Add(x == null ? null : new ArrayList(x));
			return a;
		}

		[Fact]
		public void Drop2ArrayReplacesAllSeriesSkippingOddTail()
		{
			GraphXControl g = new GraphXControl();
			g.Drop2Array(Series(new double[] { 1, 2, 3, 4 }, new double[] { 9, 9 }, new double[] { 9, 9 }));
			g.Drop2Array(Series(new double[] { 5, 6, 7 }, new double[0], null));
			Assert.Equal(new double[] { 5, 6 }, g.Points(0));
			Assert.Empty(g.Points(1));
			Assert.Empty(g.Points(2));
			g.Add2Array(Series(new double[] { 8, 9 }, null, new double[] { 1, 1 }));
			Assert.Equal(new double[] { 5, 6, 8, 9 }, g.Points(0));
			Assert.Equal(new double[] { 1, 1 }, g.Points(2));
			g.Clear();
			Assert.Empty(g.Points(0));
		}

		/// <summary>011's load: 12 series of 50 points every 500 ms, here for 200 s.</summary>
		[Theory]
		[InlineData(10.0)]	// times rising 10 ms a point: the 60 s window bounds it
		[InlineData(0.0)]	// a buffer never written: all times 0, only the cap bounds it
		public void LiveChartStaysBoundedWithDefaults(double dx)
		{
			GraphXControl g = new GraphXControl();
			double x = 0;
			for (int pass = 0; pass < 400; pass++)
			{
				ArrayList arr = new ArrayList();
				for (int s = 0; s < 12; s++)
				{
					ArrayList a = new ArrayList();
					for (int j = 0; j < 50; j++) { a.Add(x + j * dx); a.Add((double)s); }
					arr.Add(a);
				}
				x += 50 * dx;
				g.Add2Array(arr);
			}
			for (int s = 0; s < 12; s++)
			{
				double[] p = g.Points(s);
				Assert.True(p.Length / 2 <= GraphXControl.MaxPointsPerSeries);
				if (dx > 0)
				{
					// Only one point is left of the window (newest + MinX).
					double left = p[p.Length - 2] + g.MinX;
					Assert.True(p[0] < left && p[2] >= left);
				}
			}
		}

		[Theory]
		[InlineData(false, true, 4)]	// fixed X 0..100: points left of 0 go but the last of them
		[InlineData(false, false, 6)]	// kept when told not to remove
		public void RemoveInvisiblePointsDropsPointsLeftOfFixedWindow(bool dynamic, bool remove, int left)
		{
			GraphXControl g = new GraphXControl();
			g.DynamicMode = dynamic;
			g.AutoScaleX = false;
			g.MinX = 0;
			g.MaxX = 100;
			g.RemoveInvisiblePoints = remove;
			g.Add2Array(Series(new double[] { -30, 1, -20, 1, -10, 1, 10, 1, 20, 1, 30, 1 }));
			Assert.Equal(left, g.Points(0).Length / 2);
		}

		[Fact]
		public void TimeFormatShowsMillisecondsSince2000AsTime()
		{
			GraphXControl g = new GraphXControl();
			double ms = F.App.Date2Milliseconds(new DateTime(2026, 12, 13, 19, 5, 10, 250));
			Assert.Equal("19:05:10\n13.12.2026", g.TimeFormat(ms));
		}

		static Bitmap Render(GraphXControl g)
		{
			g.Size = new Size(400, 300);
			Bitmap b = new Bitmap(400, 300);
			g.DrawToBitmap(b, new Rectangle(0, 0, 400, 300));
			return b;
		}

		static int Count(Bitmap b, Color c)
		{
			int n = 0;
			for (int x = 0; x < b.Width; x++)
				for (int y = 0; y < b.Height; y++)
					if (b.GetPixel(x, y).ToArgb() == c.ToArgb()) n++;
			return n;
		}

		/// <summary>Series in their colours, only those to draw, inside the Y range.</summary>
		[Theory]
		[InlineData(true, true, 5.0, true)]
		[InlineData(false, true, 5.0, false)]	// Need2Draw off
		[InlineData(true, false, 5.0, true)]	// fixed 0..10 holds y = 5
		[InlineData(true, false, 50.0, false)]	// fixed 0..10 clips y = 50
		[InlineData(true, true, 50.0, true)]	// auto-scale fits y = 50
		public void SeriesDrawnInColourWhereVisible(bool draw, bool autoY, double y, bool seen)
		{
			GraphXControl g = new GraphXControl();
			g.DynamicMode = false;
			g.AutoScaleX = true;
			g.AutoScaleY = autoY;
			g.MinY = 0;
			g.MaxY = 10;
			g.BackGroundColor = Color.Black;
			g.Drop2Array(Series(new double[] { 0, y, 10, y, 20, y, 30, y }, new double[] { 0, 2, 30, 2 }));
			g.Drop2ColorsArray(new ArrayList { Color.FromArgb(255, 0, 255), Color.FromArgb(0, 128, 255) });
			g.Need2Draw[0] = draw;
			using (Bitmap b = Render(g))
			{
				Assert.True(Count(b, Color.Black) > 10000);
				Assert.Equal(seen, Count(b, Color.FromArgb(255, 0, 255)) > 20);
				Assert.True(Count(b, Color.FromArgb(0, 128, 255)) > 20);
			}
		}
	}
}
