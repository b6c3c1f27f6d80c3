using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using nsMisanex485;
using SCADATools;
using Xunit;

namespace Driver.Tests
{
    [Collection("Driver")]
    public class DriverTests
    {
        private readonly DriverFixture F;
        public DriverTests(DriverFixture f) { F = f; }

        private FXMemoryMap Map { get { return F.App.MemoryMap; } }

        /// <summary>
        /// Reads the 16-bit word at byte offset offs of the named section, so word k is at offset
        /// 2k.
        /// </summary>
        private ushort U16(string section, uint offs) { return Map.GetUInt16(Map.GetSectionIndex(section), offs); }

        private static bool Poll(Channel ch, Func<bool> cond, int ms)
        {
            // Each round steps the channel once through DoReceive before testing, in place of the
            // driver thread, so waiting and polling advance together.
            return DriverFixture.WaitFor(() => { ch.DoReceive(); return cond(); }, ms);
        }

        private bool HasMessage(int code)
        {
            // Looks at the queue before any flush; codes 22 and 24 are the link-lost and
            // link-restored messages whose texts the message tests show.
            lock (F.App._MessageBufferList)
                return F.App._MessageBufferList.Cast<CSCADAApp.INTERNAL_MSG_STRUCT>().Any(m => m.Code == code);
        }

        private static ModbusMainMasterChannel NewMaster()
        {
            // A fresh channel on its own ChannelManager; each caller ends it with ExitInstance in
            // finally.
            ModbusMainMasterChannel ch = new ModbusMainMasterChannel();
            ch.InitInstance(new ChannelManager());
            return ch;
        }

        private static MISANEX485_DEVICE DevStruct(Channel ch)
        {
            return (MISANEX485_DEVICE)ch.GetType().GetField("_DevStruct", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ch);
        }

        [Fact]
        public void PollPutsTheDeviceRegistersIntoTheirSections()
        {
            ModbusMainMasterChannel ch = NewMaster();
            try
            {
                // Both graph buffers are zeroed first, so a nonzero first timestamp shows data
                // from this poll, not from an earlier test.
                Map.FillMemMapByArrayFromSection("GraphBuffer1", new byte[800], 800);
                Map.FillMemMapByArrayFromSection("GraphBuffer7", new byte[800], 800);
                int g1 = Map.GetSectionIndex("GraphBuffer1"), g7 = Map.GetSectionIndex("GraphBuffer7");
                Assert.True(Poll(ch, () => Map.GetUlong64(g1, 0) != 0 && Map.GetUlong64(g7, 0) != 0, 20000), "no graph data");

                // NOTP word k of the stand-in: 1000 + 40k +- 500
                for (uint k = 1; k <= 42; k++)
                    Assert.InRange(U16("NOTP", 2 * k), 1000 + 40 * k - 500, 1000 + 40 * k + 500);
                // event ring: the stand-in's first event (code 1) with its time words
                Assert.InRange(U16("NewPointer", 0), 1, 39);
                Assert.Equal(1, U16("Events", 0));
                // Time_Hi and Time_Lo hold the high and low 16 bits of the seconds, which Sec2Date
                // turns back into a time.
                DateTime t = F.App.Sec2Date((ulong)(U16("Time_Hi", 0) << 16 | U16("Time_Lo", 0)));
                // The event must be recent: from ten minutes ago to five seconds ahead of now.
                Assert.InRange(t, DateTime.Now.AddMinutes(-10), DateTime.Now.AddSeconds(5));
                // м1ш: on/off words 8..15, value word 20 = 2000 +- 50
                for (uint k = 8; k < 16; k++)
                    Assert.InRange(U16("м1ш", 2 * k), 0, 1);
                // Word 20 is at byte offset 40.
                Assert.InRange(U16("м1ш", 40), 1950, 2050);

                ulong now = F.App.Date2Milliseconds(DateTime.Now);
                foreach (int g in new[] { g1, g7 })
                    for (uint p = 0; p < 50; p++)
                    {
                        // Each graph point is 16 bytes, a millisecond timestamp then a value; all
                        // 50 points per buffer must be stamped within the last minute and hold
                        // 1748 to 2348.
                        Assert.InRange(Map.GetUlong64(g, 16 * p), now - 60000, now + 5000);
                        Assert.InRange(Map.GetUlong64(g, 16 * p + 8), 2048UL - 300, 2048UL + 300);
                    }
            }
            finally
            {
                ch.ExitInstance();
            }
        }

        [Fact]
        public void OperatorWriteGoesToSlave3WithFunction6()
        {
            ModbusMainMasterChannel ch = NewMaster();
            try
            {
                // Cleared so the later check for code 22 sees only what this test caused.
                lock (F.App._MessageBufferList) F.App._MessageBufferList.Clear();
                F.App.TransmitStruct.ParamAddress = 5;
                F.App.TransmitStruct.Value = 77;
                // Need2Transmit is set last, after address and value; the poll then waits for the
                // channel to clear it.
                F.App.TransmitStruct.Need2Transmit = true;
                Assert.True(Poll(ch, () => !F.App.TransmitStruct.Need2Transmit, 10000));
                // the cycle goes on as in the driver thread: the slave's echo comes before the next request
                Poll(ch, () => false, 1000);
                // The logged request and the slave's echo must be the same frame: 03 06, address
                // 0005, value 77 as 004D, then the CRC 58 1C that the CRC theory below computes
                // for these six bytes.
                Assert.True(DriverFixture.WaitFor(() => { lock (F.StandInLog) return F.StandInLog.ToString().Contains("< 03060005004d581c > 03060005004d581c"); }, 3000));
                Assert.False(HasMessage(22));
            }
            finally
            {
                ch.ExitInstance();
            }
        }

        [Fact]
        public void LinkLostIsReportedAndPollingResumes()
        {
            ModbusMainMasterChannel ch = NewMaster();
            try
            {
                // Waits for a first answer, so the link is known to be up before it is cut.
                Assert.True(Poll(ch, () => U16("NOTP", 2) != 0, 10000));
                lock (F.App._MessageBufferList) F.App._MessageBufferList.Clear();

                F.StopStandIn();
                Assert.True(Poll(ch, () => HasMessage(22), 10000), "no link-lost message");
                // Keeps polling for 1.5 s with the device gone, to show no restored message comes
                // early.
                Poll(ch, () => false, 1500);
                Assert.False(HasMessage(24));

                F.StartStandIn();
                Assert.True(Poll(ch, () => HasMessage(24), 10000), "no link-restored message");
                // NOTP is zeroed (88 bytes), so a nonzero word 1 afterwards shows a new answer
                // rather than the value left from before the stop.
                Map.FillMemMapByArrayFromSection("NOTP", new byte[88], 88);
                Assert.True(Poll(ch, () => U16("NOTP", 2) != 0, 10000), "polling did not resume");
            }
            finally
            {
                ch.ExitInstance();
            }
        }

        [Fact]
        public void SilentDeviceIsReportedRestoredOnlyWhenItAnswersAgain()
        {
            ModbusMainMasterChannel ch = NewMaster();
            try
            {
                Assert.True(Poll(ch, () => U16("NOTP", 2) != 0, 10000));
                lock (F.App._MessageBufferList) F.App._MessageBufferList.Clear();
                // STOP keeps the pty open but silent, so a reply timeout, not a missing port, must
                // raise code 22.
                F.SignalStandIn("STOP");
                try
                {
                    Assert.True(Poll(ch, () => HasMessage(22), 10000), "no link-lost message");
                    Poll(ch, () => false, 2500);
                    Assert.False(HasMessage(24));
                }
                finally
                {
                    F.SignalStandIn("CONT");
                }
                // Restored is reported only once the device answers again after CONT.
                Assert.True(Poll(ch, () => HasMessage(24), 10000), "no link-restored message");
            }
            finally
            {
                ch.ExitInstance();
            }
        }

        [Fact]
        public void SlaveFrameTakesTheLowBytesOfTheDoubledAddressAndOfTheValue()
        {
            ModbusMainSlaveChannel ch = new ModbusMainSlaveChannel();
            F.App.TransmitStruct.Address = 1;
            F.App.TransmitStruct.Code = 6;
            F.App.TransmitStruct.ParamAddress = 0x123;
            F.App.TransmitStruct.Value = 0x1234;
            F.App.TransmitStruct.Need2Transmit = true;
            try
            {
                // Builds the frame without a port; the expected bytes are 01, then 0x86 (6 with
                // 0x80 set), then 46 02 from the doubled address 0x246, then 12 34 from the value.
                ch.GetType().GetMethod("PrepareToTransmit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ch, null);
                byte[] frame = (byte[])ch.GetType().GetField("TransmitBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ch);
                Assert.Equal(new byte[] { 0x01, 0x86, 0x46, 0x02, 0x12, 0x34 }, frame.Take(6).ToArray());
            }
            finally
            {
                // Cleared so the shared TransmitStruct cannot start a write in a later test's
                // channel.
                F.App.TransmitStruct.Need2Transmit = false;
            }
        }

        [Fact]
        public void RestartCoreBuildsTheToolbarAgain()
        {
            // The driver fixture's app may lack a main frame; one is made so the toolbar can be
            // looked up by Guid after RestartCore.
            if (F.App.MainWnd == null)
                F.App.MainWnd = new CSCADAMainFrame();
            Misanex485Driver drv = new Misanex485Driver();
            drv.Path = F.Dir;
            drv.InitInstance();
            try
            {
                drv.RestartCore();
                Assert.False(drv.AdjustmentsBar.IsDisposed);
                // After the restart, the rebuilt bar is alive and is the one the main frame holds
                // under the driver's Guid.
                Assert.Same(drv.AdjustmentsBar, F.App.MainWnd.GetDockedControlByGuid(new Guid("0d3ef8ee-db9b-43ae-b376-664199f8063a")));
            }
            finally
            {
                drv.ExitInstance();
            }
        }

        /// <summary>Shows the dialog the way the channel does (driver thread, ShowDialog), and works it from a timer.</summary>
        private static void WorkDialog(Action show, Action<PortSettingsForm> act)
        {
            // ticks counts from the dialog's first appearance: the first tick runs act, and ten
            // ticks later (about 2 s at 200 ms) a dialog act left open is closed so show returns.
            int ticks = 0;
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += (s, e) =>
            {
                PortSettingsForm form = Application.OpenForms.OfType<PortSettingsForm>().FirstOrDefault();
                if (form == null)
                    return;
                if (ticks++ == 0)
                    act(form);
                else if (ticks > 10)
                    form.Close();
            };
            timer.Start();
            // show blocks in ShowDialog while the UI-thread timer works the form; the timer is
            // stopped and disposed even if show throws.
            try { show(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        private static void Press(Control c)
        {
            // Calls the protected OnClick, raising Click on a control that has no PerformClick.
            c.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Searches child controls at any depth; an absent name throws on [0].
        /// </summary>
        private static T Find<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }

        [Fact]
        public void MasterSettingsDialogAppliesAndSavesAndTheSettingsAreReadBack()
        {
            string cfg = Path.Combine(F.Dir, "Misanex485Master.cfg");
            ModbusMainMasterChannel ch = NewMaster();
            try
            {
                // Pressing only asks for the dialog; the next DoReceive shows it, as the channel
                // would on its driver thread.
                Press(ch.GetAdjustmentButton());
                bool shown = false;
                WorkDialog(() => ch.DoReceive(), form =>
                {
                    shown = true;
                    Find<TextBox>(form, "Pause3Textbox").Text = "25";
                    Find<Button>(form, "Apply").PerformClick();
                    Find<Button>(form, "OKButton").PerformClick();
                });
                Assert.True(shown);
                // Apply and OK save the file, keeping Device=1 while Pause3 becomes 25.
                Assert.Contains("Pause3=25", File.ReadAllText(cfg));
                Assert.Contains("Device=1", File.ReadAllText(cfg));
            }
            finally
            {
                ch.ExitInstance();
            }

            ModbusMainMasterChannel again = NewMaster();
            try
            {
                // A new channel reads Pause3 25 back from the saved file.
                Assert.Equal(25, DevStruct(again).Pause3);
                Assert.True(again.IsConfigured());
            }
            finally
            {
                again.ExitInstance();
                // Puts the master config back to Pause3 5 for later tests.
                F.WriteMasterCfg(5);
            }
        }

        [Fact]
        public void SlaveSettingsDialogSelectsAFreeDeviceAndLocksIt()
        {
            ModbusMainSlaveChannel ch = new ModbusMainSlaveChannel();
            ch.InitInstance(new ChannelManager());
            // A new slave channel starts unconfigured.
            Assert.False(ch.IsConfigured());
            try
            {
                Press(ch.GetAdjustmentButton());
                WorkDialog(() => ch.DoReceive(), form =>
                {
                    ComboBox combo = Find<ComboBox>(form, "DeviceCombo");
                    Assert.Contains(2, combo.Items.Cast<int>());
                    combo.SelectedItem = 2;
                    Find<Button>(form, "OKButton").PerformClick();
                });
                Assert.True(ch.IsConfigured());
                // Choosing a device locks it, so it leaves the free list; finally unlocks it for
                // the pair tests.
                Assert.DoesNotContain(2, MISANEX485_DEVICE.GetFreeDevicesList());
                ch.DoReceive();
            }
            finally
            {
                DevStruct(ch).UnlockDevice();
            }
        }

        [Theory]
        [InlineData("Apply")]
        [InlineData("OKButton")]
        public void RejectedPausesLeaveTheDeviceLocksAsTheyWere(string button)
        {
            MISANEX485_DEVICE held = new MISANEX485_DEVICE();
            held.DevNumber = 3;     // listed but absent: the dialog offers the free devices
            // Device 3 is locked by this struct before the dialog opens.
            held.LockDevice();
            try
            {
                WorkDialog(() => new PortSettingsForm("ModbusMainMasterChannel", held).ShowDialog(), form =>
                {
                    Find<ComboBox>(form, "DeviceCombo").SelectedItem = 2;
                    Find<TextBox>(form, "Pause1Textbox").Text = "0";     // the device takes 1 at least
                    Timer answer = new Timer();
                    answer.Interval = 50;
                    // The rejection shows a message box; this faster timer answers every open form
                    // whose type name contains MessageBox, so the click returns.
                    answer.Tick += (s, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().FullName.Contains("MessageBox")).ToArray())
                            f.DialogResult = DialogResult.OK;
                    };
                    answer.Start();
                    Find<Button>(form, button).PerformClick();
                    answer.Dispose();
                    // Cancel closes the dialog after the rejected click.
                    Find<Button>(form, "Cancel").PerformClick();
                });
                // The struct keeps device 3 and its lock, and device 2 was not taken.
                Assert.Equal(3, held.DevNumber);
                Assert.DoesNotContain(3, MISANEX485_DEVICE.GetFreeDevicesList());
                Assert.Contains(2, MISANEX485_DEVICE.GetFreeDevicesList());
            }
            finally
            {
                // Unlocks 3, then 2 as well in case the dialog locked it.
                held.UnlockDevice();
                held.DevNumber = 2;
                held.UnlockDevice();
            }
        }

        [Fact]
        public void RunSPKOpensForm1()
        {
            Misanex485Driver drv = new Misanex485Driver();
            drv.ShowForm();
            // Single also checks that ShowForm opened exactly one Form1.
            Form1 form = Application.OpenForms.OfType<Form1>().Single();
            try
            {
                Assert.True(form.Visible);
                Assert.NotNull(form.Icon);
                Assert.NotNull(drv.GetImage());
            }
            finally
            {
                form.Close();
            }
        }

        [Theory]
        [InlineData("02040000002B", 0, 0xB026)]
        [InlineData("010300000001", 0, 0x840A)]
        [InlineData("03060005004D", 0, 0x581C)]
        [InlineData("FFFF02040000002B", 2, 0xB026)]
        public void CalcCheckSumCRCGivesModbusCrcLowByteFirst(string hex, int start, int expected)
        {
            byte[] buf = Hex(hex);
            // The length counts from start, so the FF FF prefix in the last row is skipped and the
            // CRC matches the first row.
            Assert.Equal(expected, MISANEX485_DEVICE.CalcCheckSumCRC(ref buf, buf.Length - start, start));
        }

        private static byte[] Hex(string hex)
        {
            // Two hex digits per byte; a trailing odd digit is dropped.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
        }

        private static byte[] WithCrc(string hex)
        {
            byte[] b = Hex(hex);
            int crc = MISANEX485_DEVICE.CalcCheckSumCRC(ref b, b.Length, 0);
            // The high half of the result goes first, so 0x581C for 03 06 00 05 00 4D is sent as
            // 58 then 1C.
            return b.Concat(new[] { (byte)(crc >> 8), (byte)crc }).ToArray();
        }

        /// <summary>Device 2 (bare pty pair): the test is the device on the far end.</summary>
        private MISANEX485_DEVICE OpenPair(out FileStream far)
        {
            MISANEX485_DEVICE d = new MISANEX485_DEVICE();
            d.DevNumber = 2;
            // Pause2 2000 and Pause3 0 for the pair; SetupSettings must return 0.
            d.Pause2 = 2000;
            d.Pause3 = 0;
            Assert.Equal(0, d.SetupSettings());
            // The far end is set raw with no echo, and min 0 time 0 makes a read return at once
            // with whatever is there.
            Process.Start("stty", "-F " + F.PairLink + "-dev raw -echo min 0 time 0").WaitForExit();
            // A buffer size of 1 turns off FileStream buffering, so writes reach the pty at Flush
            // and reads see bytes as they come.
            far = new FileStream(F.PairLink + "-dev", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            return d;
        }

        private static byte[] ReadFar(FileStream far, int n)
        {
            byte[] b = new byte[n];
            int got = 0;
            // Adds up partial reads until n bytes arrive or 2 s pass; a short result makes the
            // caller's equality fail.
            DriverFixture.WaitFor(() => (got += far.Read(b, got, n - got)) == n, 2000);
            return b.Take(got).ToArray();
        }

        [Theory]
        [InlineData("0204021234", true)]
        [InlineData("0204021234!", false)]      // CRC damaged
        [InlineData("028402", false)]           // exception reply
        [InlineData("0304021234", false)]       // another slave
        [InlineData("02040400010002", false)]   // more registers than asked
        public void ReplyIsParsedIntoTheChannelLayout(string reply, bool ok)
        {
            FileStream far;
            MISANEX485_DEVICE d = OpenPair(out far);
            try
            {
                byte[] req = WithCrc("020400000001");
                d.MTransmit(req, req.Length, false);
                // The request plus CRC is 8 bytes and must reach the far end unchanged.
                Assert.Equal(req, ReadFar(far, 8));

                byte[] answer = WithCrc(reply.TrimEnd('!'));
                // A trailing '!' marks a damaged CRC: the last CRC byte is flipped.
                if (reply.EndsWith("!"))
                    answer[answer.Length - 1] ^= 0xFF;
                far.Write(answer, 0, answer.Length);
                far.Flush();
                Assert.True(DriverFixture.WaitFor(() => d.MIsAnswerReady(), 2000));

                byte[] buf = new byte[64];
                int count = 0;
                // Only the verdict varies; the count and bytes are kept even for refused replies.
                Assert.Equal(ok, d.MReadAnswer(ref buf, ref count));
                Assert.Equal(answer.Length, count);
                for (int k = 0; k < count; k++)
                    Assert.Equal(answer[k], buf[2 * k]);
            }
            finally
            {
                GC.SuppressFinalize(far);
                far.Dispose();
                // Closes device 2 so the next test can open it again.
                MISANEX485_DEVICE.closeDev(2);
            }
        }

        [Fact]
        public void SilentDeviceTimesOutWithNoAnswer()
        {
            FileStream far;
            MISANEX485_DEVICE d = OpenPair(out far);
            try
            {
                byte[] req = WithCrc("020400000001");
                d.MTransmit(req, req.Length, false);
                Stopwatch sw = Stopwatch.StartNew();
                // No reply ever comes; MIsAnswerReady must throw rather than spin forever.
                Assert.Throws<Misanex485NoAnswerException>(() => { while (!d.MIsAnswerReady()) ; });
                // Bounded above by the Pause2 value of 2000 set in OpenPair.
                Assert.InRange(sw.ElapsedMilliseconds, 150, 2000);
            }
            finally
            {
                GC.SuppressFinalize(far);
                far.Dispose();
                MISANEX485_DEVICE.closeDev(2);
            }
        }

        [Theory]
        [InlineData(3)]   // listed, but its pty does not exist
        [InlineData(9)]   // not listed in Misanex485Ports.cfg
        public void PortThatCannotBeOpenedIsFatal(int dev)
        {
            MISANEX485_DEVICE d = new MISANEX485_DEVICE();
            d.DevNumber = dev;
            // Device 3's path does not exist and device 9 has no entry; both must be fatal at
            // setup and at transmit, and neither is reported present.
            Assert.Throws<Misanex485FatalException>(() => d.SetupSettings());
            Assert.Throws<Misanex485FatalException>(() => d.MTransmit(new byte[8], 8, false));
            Assert.False(MISANEX485_DEVICE.IsDevicePresent(dev));
        }
    }
}
