using System;
using System.Drawing;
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
        public MainWindowTests(AppFixture f) { }

        [Fact]
        public void MainFrameShowsItsMenuWholeRegistersThePlugInToolbarAndFillsTheScreen()
        {
            using (MyMainFrame frame = new MyMainFrame())
            {
                frame.Show();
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
                Assert.True(bar.Top >= menu.Bottom || bar.Left >= menu.Right);

                frame.DoFullScreenMode();
                Assert.Equal(Screen.PrimaryScreen.Bounds, frame.Bounds);
            }
        }
    }
}
