/*
 * Checks the time synchronization plug-in's settings file, timer and toolbar button. Each test
 * starts without syncronize.cfg in the fixture's Configuration folder. InitInstance either writes
 * defaults or reads the file, turns the timer on or off, and sets its interval in milliseconds
 * from the minutes. The settings page's apply button writes new values back. The nested Probe
 * subclass exposes the protected timer and button to the asserts.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarraLio;
using TimeSyncronizator;
using Xunit;

namespace Plugins.Tests
{
    [Collection("App")]
    public class SyncronizatorTests
    {
        class Probe : Syncronizator
        {
            public Timer SyncTimer { get { return _SyncronizeTimer; } }
            public DockedControlButton Button { get { return _SyncButton; } }
        }

        readonly AppFixture _fx;
        readonly string _cfg;
        public SyncronizatorTests(AppFixture fx)
        {
            _fx = fx;
            _cfg = Path.Combine(fx.Root, "Configuration", "syncronize.cfg");
            File.Delete(_cfg);
        }

        static void Apply(SyncronizatorSettings page)
        {
            Button apply = page.Controls.OfType<Button>().Single();
            page.CreateControl();
            apply.PerformClick();
        }

        [Fact]
        public void SettingsPageAppliesAndPersistsAcrossRestart()
        {
            Probe first = new Probe();
            first.InitInstance();
            // With no file present, defaults of 60 minutes and enabled are written, giving 60 × 60
            // 000 = 3 600 000 ms.
            Assert.Equal(new[] { "SYNCTIME=60", "ISSYNCENABLE=1" }, File.ReadAllLines(_cfg));
            Assert.True(first.SyncTimer.Enabled);
            Assert.Equal(3600000, first.SyncTimer.Interval);

            SyncronizatorSettings page = (SyncronizatorSettings)first.GetAdjustmentControl();
            page.UpdateMinuteTime = 5;
            page.IsSyncronizeEnabled = false;
            Apply(page);
            Assert.False(first.SyncTimer.Enabled);
            // Applying writes the file at once and stops the running timer.
            Assert.Equal(new[] { "SYNCTIME=5", "ISSYNCENABLE=0" }, File.ReadAllLines(_cfg));
            // ExitInstance runs before the second instance reads the file, so the restart must see
            // 5 minutes and disabled.
            first.ExitInstance();

            Probe restarted = new Probe();
            restarted.InitInstance();
            SyncronizatorSettings loaded = (SyncronizatorSettings)restarted.GetAdjustmentControl();
            Assert.Equal(5, (int)loaded.UpdateMinuteTime);
            Assert.False(loaded.IsSyncronizeEnabled);
            Assert.False(restarted.SyncTimer.Enabled);
        }

        /// <summary>
        /// Worked cases: 15 minutes enabled gives 900 000 ms; a zero interval, or ISSYNCENABLE=0,
        /// leaves the timer off; ISSYNCENABLE=yes still runs, with 2 minutes as 120 000 ms.
        /// </summary>
        [Theory]
        [InlineData("SYNCTIME=15\nISSYNCENABLE=1", true, 900000)]
        [InlineData("SYNCTIME=0\nISSYNCENABLE=1", false, 0)]
        [InlineData("SYNCTIME=15\nISSYNCENABLE=0", false, 0)]
        [InlineData("SYNCTIME=2\nISSYNCENABLE=yes", true, 120000)]
        public void TimerRunsOnlyForAPositiveEnabledInterval(string file, bool runs, int interval)
        {
            File.WriteAllText(_cfg, file + "\n");
            Probe s = new Probe();
            s.InitInstance();
            Assert.Equal(runs, s.SyncTimer.Enabled);
            if (runs) Assert.Equal(interval, s.SyncTimer.Interval);
            // The timer is stopped so that it does not keep ticking in the shared app during later
            // tests.
            s.SyncTimer.Stop();
        }

        [Fact]
        public void ButtonJoinsTheMainFrameToolbar()
        {
            Probe s = new Probe();
            s.InitInstance();
            // PostInitialize follows InitInstance, as the host calls them; afterwards the button
            // must be among the controls of the main frame's bar with this GUID.
            s.PostInitialize();
            DockedControl bar = (DockedControl)_fx.App.MainWnd.GetDockedControlByGuid(new Guid("5cd8d2fe-f86d-4d15-84d9-2c4bfcffdd21"));
            Assert.Contains(s.Button, bar.Controls.Cast<Control>());
            s.SyncTimer.Stop();
        }
    }
}
