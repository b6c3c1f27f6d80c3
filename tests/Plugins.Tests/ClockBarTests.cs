/*
 * Checks that, after InitInstance, the clock plug-in has docked a bar at the bottom of the shared
 * main window. That bar must hold exactly one label, which shows the current time and changes
 * within three seconds while messages are pumped.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ClockBar;
using GarraLio;
using Xunit;

namespace Plugins.Tests
{
    [Collection("App")]
    public class ClockBarTests
    {
        readonly AppFixture _fx;
        public ClockBarTests(AppFixture fx) { _fx = fx; }

        [Fact]
        public void BottomBarShowsTheTimeAndTicks()
        {
            new ClockBarInstance().InitInstance();
            DockedControl bar = (DockedControl)_fx.App.MainWnd.GetDockedControlByGuid(new Guid("f92df6a8-6704-4fce-b5ca-2a8cd83ed133"));
            Assert.Equal(enmDockSite.Bottom, bar.DockSite);
            Label clock = bar.Controls.OfType<Label>().Single();
            string first = clock.Text;
            // The label text must parse as a time within 2 s of now.
            Assert.True(Math.Abs((DateTime.Parse(first) - DateTime.Now).TotalSeconds) < 2, first);
            Assert.True(AppFixture.PumpUntil(() => clock.Text != first, 3000), "clock did not tick");
        }
    }
}
