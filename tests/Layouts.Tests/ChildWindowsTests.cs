using System;
using System.Drawing;
using System.Windows.Forms;
using DalreVia;
using GarraLio;
using Xunit;

namespace Layouts.Tests
{
    /// <summary>Child windows driven with the pointer (xdotool): move, resize, maximize all, close.</summary>
    [Collection("Layouts")]
    public class ChildWindowsTests : IDisposable
    {
        readonly LayoutFixture F;

        public ChildWindowsTests(LayoutFixture f)
        {
            F = f;
            F.CloseAll();
        }

        public void Dispose()
        {
            F.CloseAll();
        }

        static void Drag(Control c, int x, int y, int dx, int dy)
        {
            LayoutFixture.Pump(200);
            Point p = c.PointToScreen(new Point(x, y));
            LayoutFixture.Xdotool("mousemove " + p.X + " " + p.Y + " mousedown 1 mousemove " + (p.X + dx / 2) + " " + (p.Y + dy / 2) + " mousemove " + (p.X + dx) + " " + (p.Y + dy) + " sleep 0.3 mouseup 1");
        }

        static void ClickOn(Control c)
        {
            LayoutFixture.Pump(300);
            Point p = c.PointToScreen(new Point(c.Width / 2, c.Height / 2));
            LayoutFixture.Xdotool("mousemove " + p.X + " " + p.Y + " click 1");
        }

        static Control CaptionButton(Control owner, string key)
        {
            return LayoutFixture.Find(owner, c => c is ZenroRel.SOLTELIXCaptionButton && (string)c.Tag == key);
        }

        [Fact]
        public void CaptionDragMovesAndEdgeDragResizes()
        {
            CChildFrame w = F.Open(LayoutFixture.ViewGuids[0], new Rectangle(50, 50, 300, 200));

            Drag(w, 80, 12, 40, 30);
            Assert.Equal(new Rectangle(90, 80, 300, 200), w.Bounds);

            Drag(w, 298, 100, 50, 0);                  // the right edge
            Assert.Equal(348, w.Width);
            Drag(w, 150, 198, 0, -300);                // the bottom edge: 50 px at least
            Assert.Equal(50, w.Height);
        }

        [Fact]
        public void MaximizeFillsAllWindowsWithTabsAndRestoreBringsTheirPlacesBack()
        {
            CChildFrame a = F.Open(LayoutFixture.ViewGuids[0], new Rectangle(10, 10, 300, 200));
            CChildFrame b = F.Open(LayoutFixture.ViewGuids[1], new Rectangle(320, 30, 250, 150));
            Control client = F.App.MainWnd.MDIClient;

            ClickOn(CaptionButton(b, "Maximize"));

            Assert.True(CustomChildFrame.IsMaximized);
            Assert.Equal(client.ClientSize, a.Size);
            Assert.Equal(client.ClientSize, b.Size);
            TabControl tabs = (TabControl)LayoutFixture.Find(F.App.MainWnd, c => c is TabControl);
            Assert.NotNull(tabs);
            Assert.Equal(2, tabs.TabPages.Count);
            tabs.SelectedIndex = 0;                     // a tab brings its window to the front
            LayoutFixture.Pump(100);
            Assert.Same(a, CustomChildFrame.FocusedChild);
            Assert.Equal(0, client.Controls.GetChildIndex(a));

            ClickOn(CaptionButton(tabs.Parent, "Maximize"));   // the buttons sit on the tab strip now

            Assert.False(CustomChildFrame.IsMaximized);
            Assert.Equal(new Rectangle(10, 10, 300, 200), a.Bounds);
            Assert.Equal(new Rectangle(320, 30, 250, 150), b.Bounds);
            Assert.Null(LayoutFixture.Find(F.App.MainWnd, c => c is TabControl));
            Assert.NotNull(CaptionButton(a, "Exit"));
        }

        [Fact]
        public void TheSideDockSitesLeaveTheTabStripOfMaximizedWindowsUncovered()
        {
            CChildFrame a = F.Open(LayoutFixture.ViewGuids[0], new Rectangle(10, 10, 300, 200));
            ClickOn(CaptionButton(a, "Maximize"));

            Control strip = LayoutFixture.Find(F.App.MainWnd, c => c is TabControl).Parent;
            foreach (Control site in F.App.MainWnd.Controls)
                if (site is DockPanel && site != strip)
                    Assert.False(site.Bounds.IntersectsWith(strip.Bounds), site.Bounds + " covers " + strip.Bounds);
        }

        [Fact]
        public void ClosingWhileMaximizedDropsItsTabAndTheLastCloseEndsTheMaximizedState()
        {
            CChildFrame a = F.Open(LayoutFixture.ViewGuids[0], new Rectangle(10, 10, 300, 200));
            CChildFrame b = F.Open(LayoutFixture.ViewGuids[1], new Rectangle(320, 30, 250, 150));
            ClickOn(CaptionButton(a, "Maximize"));
            TabControl tabs = (TabControl)LayoutFixture.Find(F.App.MainWnd, c => c is TabControl);
            tabs.SelectedIndex = 1;
            LayoutFixture.Pump(100);

            ClickOn(CaptionButton(tabs.Parent, "Exit"));

            Assert.True(b.IsDisposed);
            Assert.Equal(1, tabs.TabPages.Count);
            Assert.True(CustomChildFrame.IsMaximized);
            Assert.Equal(F.App.MainWnd.MDIClient.ClientSize, a.Size);

            ClickOn(CaptionButton(tabs.Parent, "Exit"));

            Assert.True(a.IsDisposed);
            Assert.False(CustomChildFrame.IsMaximized);
            Assert.Null(LayoutFixture.Find(F.App.MainWnd, c => c is TabControl));
        }

        [Fact]
        public void CloseButtonClosesTheWindowAndActivatesTheOther()
        {
            CChildFrame a = F.Open(LayoutFixture.ViewGuids[0], new Rectangle(10, 10, 300, 200));
            CChildFrame b = F.Open(LayoutFixture.ViewGuids[1], new Rectangle(350, 10, 300, 200));

            ClickOn(CaptionButton(b, "Exit"));

            Assert.True(b.IsDisposed);
            Assert.Equal(new[] { a }, F.App.MainWnd.GetMDIChilds());
            Assert.Same(a, CustomChildFrame.FocusedChild);
            Assert.False(F.App.DocManager.IsFramePresent(LayoutFixture.ViewGuids[1]));
        }

        [Fact]
        public void AnOpenWindowIsFoundByItsDocumentAttribute()
        {
            CMDIDocumentAttribute doc = F.App.DocManager.GetViewAttribute(LayoutFixture.ViewGuids[0]).DocAttribute;
            Assert.False(F.App.DocManager.IsFramePresent(doc));
            F.Open(LayoutFixture.ViewGuids[0], new Rectangle(10, 10, 300, 200));
            Assert.True(F.App.DocManager.IsFramePresent(doc));
        }
    }
}
