/*
 * Opens the three chart views through the shared fixture and drives them as the running
 * application would: a section is filled with (time, value) words, one alarm tick lets the view
 * read them, and then the chart's points or its config file are checked. Each test opens its own
 * frame and closes it before it ends. The fixture's config folder is shared, so MainGraph.cfg and
 * graph7.cfg written by one test stay for the next. Settings pages are found in the adjustments
 * tree and driven through their controls.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalreVia;
using nsGraphX;
using Xunit;

namespace Charts.Tests
{
	/// <summary>The views InfoPanel (009), Trend№7 (008) and Trends (011) in the running framework.</summary>
	[Collection("App")]
	public class ViewsTests
	{
		readonly ChartsFixture F;
		public ViewsTests(ChartsFixture f) { F = f; }

		/// <summary>
		/// Any name other than the two listed, "Trends" included, gives the main graph view.
		/// </summary>
		static CMDIViewAttribute View(string name)
		{
			switch (name)
			{
				case "InfoPanel": return new InfoPanel.CInfoPanelView();
				case "Trend№7": return new GraphicUa.CGFXView();
				default: return new nsMainGraph.CGFXView();
			}
		}

		/// <summary>The pairs of the latest pass (the 50 of one section) of series i.</summary>
		static double[] Last(GraphXControl g, int i, int n)
		{
			double[] p = g.Points(i);
			// Skip keeps the last 100 doubles, the 50 pairs one pass of a section adds, and Take
			// returns the first n of them; with fewer than 100 doubles the whole series is kept.
			return p.Skip(p.Length - 100).Take(n).ToArray();
		}

		static string CfgName(string view)
		{
			return view == "Trend№7" ? "graph7.cfg" : "MainGraph.cfg";
		}

		[Theory]
		[InlineData("InfoPanel", typeof(InfoPanel.InfoPanelForm), "InfoPanel")]
		[InlineData("Trend№7", typeof(GraphicUa.GraphicViewUa), "Trend№7")]
		[InlineData("Trends", typeof(nsMainGraph.MainGraphView), null)]
		public void ExternalViewMenuOpensView(string name, Type viewType, string frameTitle)
		{
			CMDIViewAttribute va = View(name);
			// All three list under the one document entry of the External view menu.
			Assert.Equal("ContainerMIVENEX", va.DocAttribute.GetName());
			Assert.Equal(name, va.GetName());
			CChildFrame f = F.Open(va);
			try
			{
				Assert.NotNull(f);
				Assert.IsType(viewType, f.View);
				Assert.True(F.App.DocManager.IsFramePresent(va.GetGuid()));
				// The Trends frame title is not checked.
				if (frameTitle != null) Assert.Equal(frameTitle, f.Text);
			}
			finally { f.Close(); }
			// Closing the frame must also remove it from the document manager.
			Assert.False(F.App.DocManager.IsFramePresent(va.GetGuid()));
		}

		[Fact]
		public void TrendsPlotsEachGraphBufferAsItChanges()
		{
			File.WriteAllText(Path.Combine(F.ConfigDir, "MainGraph.cfg"), "SCALEVALUE=2\n");
			CChildFrame f = F.Open(View("Trends"));
			try
			{
				GraphXControl g = (GraphXControl)f.View;
				for (int i = 1; i <= 12; i++)
					F.Write("GraphBuffer" + i, 1000, (ulong)i, 1500, (ulong)(i * 10));
				F.AlarmTick();
				for (int i = 0; i < 12; i++)
				{
					// Series i reads GraphBuffer(i+1) scaled by 2: for i = 0 the words 1 and 10
					// give 2 and 20, and the third pair, read from section bytes left zero, gives
					// 0.
					double[] p = Last(g, i, 6);
					Assert.Equal(new double[] { 2 * (i + 1), 20 * (i + 1), 0 }, new[] { p[1], p[3], p[5] });
				}
				// The buffer changes: the new values are appended; a time below the last one
				// becomes the last + 10.
				double t = g.Points(2)[g.Points(2).Length - 2];
				// The values 7 and 8 come back doubled as 14 and 16.
				F.Write("GraphBuffer3", (ulong)t + 5000, 7, 900, 8);
				F.AlarmTick();
				Assert.Equal(new double[] { t + 5000, 14, t + 5010, 16 }, Last(g, 2, 4));
				double[] q = g.Points(2);
				// Times across the whole series must never fall.
				for (int j = 2; j < q.Length; j += 2) Assert.True(q[j] >= q[j - 2]);
			}
			finally { f.Close(); }
		}

		[Fact]
		public void Trend7PlotsGraphBuffer7Scaled()
		{
			File.WriteAllText(Path.Combine(F.ConfigDir, "graph7.cfg"), "SCALEVALUE=0.5\n");
			CChildFrame f = F.Open(View("Trend№7"));
			try
			{
				GraphXControl g = (GraphXControl)f.View;
				F.Write("GraphBuffer7", 2000, 40, 2500, 60);
				F.Write("GraphBuffer6", 2000, 99);
				F.AlarmTick();
				double[] p = Last(g, 0, 4);
				Assert.Equal(new double[] { 20, 30 }, new[] { p[1], p[3] });
				// GraphBuffer6 is written, but this view reads only GraphBuffer7, so its second
				// series stays empty.
				Assert.Empty(g.Points(1));
			}
			finally { f.Close(); }
		}

		[Fact]
		public void Trend7StartsWithScaleOneWhenItsFileIsNew()
		{
			File.Delete(Path.Combine(F.ConfigDir, "graph7.cfg"));
			CChildFrame f = F.Open(View("Trend№7"));
			try
			{
				F.Write("GraphBuffer7", 3000, 40);
				F.AlarmTick();
				// With no file the value 40 passes through unscaled, and opening the view writes
				// the default scale into a new file.
				Assert.Equal(40, Last((GraphXControl)f.View, 0, 2)[1]);
				Assert.Contains("SCALEVALUE=1", File.ReadAllLines(Path.Combine(F.ConfigDir, "graph7.cfg")));
			}
			finally { f.Close(); }
		}

		[Theory]
		[InlineData("Trend№7", "GraphBuffer7")]
		[InlineData("Trends", "GraphBuffer1")]
		public void ABufferNotWrittenAgainAddsNoPoints(string view, string section)
		{
			CChildFrame f = F.Open(View(view));
			try
			{
				GraphXControl g = (GraphXControl)f.View;
				F.Write(section, 4000, 1, 4020, 2);
				F.AlarmTick();
				double[] once = g.Points(0);
				F.AlarmTick();
				// A tick without a new write must leave the points unchanged, element by element.
				Assert.Equal(once, g.Points(0));
			}
			finally { f.Close(); }
		}

		static GraphSettings Page(string node, string item)
		{
			TreeView tree = CWinApp.App is SCADATools.CSCADAApp app
				? app.AdjustmentsManager.Controls.OfType<TreeView>().First() : null;
			// Only children of a top node with the text node are searched; the last child with the
			// text item is taken, and null is returned when there is none.
			TreeNode n = tree.Nodes.Cast<TreeNode>().Where(x => x.Text == node)
				.SelectMany(x => x.Nodes.Cast<TreeNode>()).LastOrDefault(x => x.Text == item);
			return n == null ? null : (GraphSettings)n.Tag;
		}

		[Theory]
		[InlineData("Trend№7", "TrendsSettings", "Trend№7")]
		[InlineData("Trends", "Настройки графиков", "Графики")]
		public void SettingsPageChangesChartAndPersists(string view, string node, string item)
		{
			string cfg = Path.Combine(F.ConfigDir, CfgName(view));
			// SCALEVALUE is not on the page, so it must survive the save untouched, while the old
			// TITLE line must be replaced rather than doubled.
			File.WriteAllText(cfg, "TITLE=Old\nSCALEVALUE=3\n");
			CChildFrame f = F.Open(View(view));
			GraphSettings page = Page(node, item);
			Assert.NotNull(page);
			page.TitleBox.Text = "Pressure";
			page.AxisYBox.Text = "P, bar";
			page.SetColor("BACKGROUND_COLOR", Color.Navy);
			page.SetColor("TEXT_COLOR", Color.Yellow);
			page.SetFont("TITLE", new Font("DejaVu Sans", 15F, FontStyle.Italic, GraphicsUnit.Point));
			page.GridWidthBox.Value = 2;
			page.ApplyButton.PerformClick();
			GraphXControl g = (GraphXControl)f.View;
			Assert.Equal("Pressure", g.Title);
			Assert.Equal(Color.Navy.ToArgb(), g.BackGroundColor.ToArgb());
			f.Close();

			string[] lines = File.ReadAllLines(cfg);
			Assert.Contains("SCALEVALUE=3", lines);
			Assert.Single(lines, l => l.StartsWith("TITLE="));

			// A new window reads it all back.
			f = F.Open(View(view));
			try
			{
				g = (GraphXControl)f.View;
				Assert.Equal("Pressure", g.Title);
				Assert.Equal("P, bar", g.AxisY);
				Assert.Equal(Color.Navy.ToArgb(), g.BackGroundColor.ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), g.TextColor.ToArgb());
				Assert.Equal(2F, g.GridWidth);
				// The 15 point font comes back as 20 pixels, which is 15 × 96 / 72.
				Assert.Equal(20F, g.TitleFont.Size);
				Assert.Equal(GraphicsUnit.Pixel, g.TitleFont.Unit);
				Assert.Equal(FontStyle.Italic, g.TitleFont.Style);
			}
			finally { f.Close(); }
		}

		[Theory]
		[InlineData("Trend№7", "TrendsSettings", "Trend№7")]
		[InlineData("Trends", "Настройки графиков", "Графики")]
		public void ClosingViewDisposesItsPage(string view, string node, string item)
		{
			CChildFrame f = F.Open(View(view));
			GraphSettings page = Page(node, item);
			Assert.NotNull(page);
			f.Close();
			// Closing the view both disposes its page and takes it out of the tree.
			Assert.True(page.IsDisposed);
			Assert.Null(Page(node, item));
		}
	}
}
