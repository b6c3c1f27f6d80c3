/*
 * UI tests of the main frame and of docked toolbars, run on forms that are actually shown. They
 * check that the menu and the bars fit inside their dock panels when buttons are added after
 * docking, and that menu buttons are sized to their caption. They also check that dragging a bar
 * slightly keeps it in its row, that a growing bar raises SizeChanged, and that clearing a tooltip
 * text clears the tip. Protected mouse handlers and private tooltip fields are reached through
 * reflection.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DalreVia;
using GarraLio;
using MDIArhitech;
using SCADATools;
using Xunit;

namespace Framework.Tests
{
    [Collection("App")]
    public class MainWindowTests
    {
        /// <summary>
        /// Taking the App collection's AppFixture makes xUnit set it up before these tests run;
        /// nothing is kept from it.
        /// </summary>
        public MainWindowTests(AppFixture f) { }

        [Fact]
        public void MainFrameShowsItsMenuWholeRegistersThePlugInToolbarAndFillsTheScreen()
        {
            using (MyMainFrame frame = new MyMainFrame())
            {
                frame.Show();
                // Lets pending layout and paint messages run, so sizes are final before they are
                // measured.
                Application.DoEvents();
                // the top dock panel grows with the menu buttons added after docking
                Control menu = frame.MainMenu;
                Assert.True(menu.Height > 10);
                Assert.True(menu.Parent.Height > menu.Bottom);
                Assert.NotNull(frame.ExtWindowsItem.Menu);

                // the toolbar the trends manager and the time synchroniser add their buttons to
                DockedControl bar = frame.GetDockedControlByGuid(new Guid("5cd8d2fe-f86d-4d15-84d9-2c4bfcffdd21")) as DockedControl;
                Assert.NotNull(bar);
                // a button added after docking (as the plug-ins do) keeps the bar inside its panel
                bar.Add(new DockedControlButton("", "x", null, 0));
                Assert.True(bar.Parent.Height > bar.Bottom);
                // The bar must lie below the menu or to its right, never over it.
                Assert.True(bar.Top >= menu.Bottom || bar.Left >= menu.Right);

                frame.DoFullScreenMode();
                // Full-screen mode must make the frame cover the whole primary screen.
                Assert.Equal(Screen.PrimaryScreen.Bounds, frame.Bounds);
            }
        }

        [Fact]
        public void MenuButtonsAddedOneCallAtATimeAreEachSizedToTheirCaption()
        {
            using (MyMainFrame frame = new MyMainFrame())
            {
                frame.Show();
                Application.DoEvents();
                // File is the first of the buttons the main frame adds, one call each
                Control file = null;
                // The first MenuControlButton among the menu's controls is File; a new button with
                // the same caption, added by a separate call, must come out with the same size.
                foreach (Control c in frame.MainMenu.Controls)
                    if (file == null && c is MenuControlButton) file = c;
                MenuControlButton again = new MenuControlButton(file.Text, "", null, null, 0);
                frame.MainMenu.Add(new Control[] { again });
                Assert.Equal(file.Size, again.Size);
            }
        }

        /// <summary>
        /// Builds an undocked bar holding the given number of empty buttons.
        /// </summary>
        static DockedControl Bar(int buttons)
        {
            DockedControl bar = new DockedControl();
            for (int i = 0; i < buttons; i++)
                bar.Add(new DockedControlButton("", "", null, 0));
            return bar;
        }

        /// <summary>
        /// Calls a protected Control handler such as OnMouseDown by name with a left-button event
        /// at x,y, in place of real mouse input.
        /// </summary>
        static void Mouse(Control c, string handler, int x, int y)
        {
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void ABarDraggedWithinItsNearlyFullRowStaysInThatRow()
        {
            using (Form f = new Form { ClientSize = new Size(600, 300) })
            {
                DockManager dm = new DockManager(f);
                f.Show();
                // Two bars of eight buttons each, docked at the top of a 600-pixel-wide form, must
                // share one row.
                DockedControl a = Bar(8), b = Bar(8);
                dm.DockControl(a, enmDockSite.Top);
                dm.DockControl(b, enmDockSite.Top);
                Assert.Equal(a.Top, b.Top);
                int height = b.Parent.Height;

                Mouse(b, "OnMouseDown", 3, 5);             // the grip at the bar's leading edge
                // The bar is dragged 10 pixels to the right and released; it must keep its row,
                // and the dock panel must not grow.
                Mouse(b, "OnMouseMove", 13, 5);
                Mouse(b, "OnMouseUp", 3, 5);

                Assert.Equal(a.Top, b.Top);
                Assert.Equal(height, b.Parent.Height);
            }
        }

        [Fact]
        public void ADockedBarThatGrowsRaisesSizeChanged()
        {
            using (Form f = new Form { ClientSize = new Size(600, 300) })
            {
                DockManager dm = new DockManager(f);
                f.Show();
                DockedControl bar = Bar(1);
                dm.DockControl(bar, enmDockSite.Top);
                int raised = 0;
                // Only events raised after docking are counted, so the count shows that adding a
                // button resized the docked bar.
                bar.SizeChanged += delegate { raised++; };

                bar.Add(new DockedControlButton("", "", null, 0));

                Assert.True(raised > 0);
            }
        }

        [Fact]
        public void ClearingAButtonsTooltipTextRemovesTheOldTip()
        {
            DockedControlButton button = new DockedControlButton("", "", null, 0);
            // A docked bar button and a caption button are checked the same way; both keep their
            // ToolTip in a private field named _toolTip.
            ZenroRel.SOLTELIXCaptionButton caption = new ZenroRel.SOLTELIXCaptionButton();
            button.ToolTipText = "Save";
            caption.ToolTipText = "Close";

            button.ToolTipText = "";
            caption.ToolTipText = "";

            Assert.Equal("", Tip(button).GetToolTip(button));
            Assert.Equal("", Tip(caption).GetToolTip(caption));
        }

        static ToolTip Tip(Control c)
        {
            return (ToolTip)c.GetType().GetField("_toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
        }
    }
}
