/*
 * Checks the message path end to end. Codes come from the shared app's queue, the event ring or
 * external records. FlushMessages writes them to today's journal file as lines ending in user and
 * code, and lists them in the message panel with time, user, text and colour. The panel's ListView
 * is reached through private fields of the environment and its view. Tests read only the last
 * entries, because earlier tests in the collection leave theirs in the same journal and panel.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MessageView;
using nsFxDataBaseManager;
using SCADATools;
using Xunit;
using static Database.Tests.DatabaseFixture;

namespace Database.Tests
{
    [Collection("App")]
    public class MessagesTests
    {
        readonly DatabaseFixture _fx;
        public MessagesTests(DatabaseFixture fx) { _fx = fx; }

        ListView Panel { get { return (ListView)Field(Field(_fx.MsgEnv, "msgview"), "_MsgListView"); } }
        ListViewItem LastListed { get { return Panel.Items[Panel.Items.Count - 1]; } }
        /// <summary>
        /// One file per day under the root's DataBase folder; the pattern dd.MM.yyyy is explicit,
        /// so the name does not follow the current culture's date separator.
        /// </summary>
        string JournalFile { get { return Path.Combine(_fx.Root, "DataBase", DateTime.Today.ToString("dd.MM.yyyy") + ".msg"); } }
        string LastJournalLine { get { return File.ReadAllLines(JournalFile).Last(); } }

        [Theory]
        [InlineData("en-US")]
        [InlineData("ru-RU")]
        public void QueuedMessage_LandsInTodaysJournalAndJournalFormShowsItsText(string culture)
        {
            // Runs queue, flush and journal read under two cultures; the old culture is restored
            // in finally so later code on this thread does not inherit it.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                _fx.Db.SetCurrentUser("Admin");
                _fx.App.AddMessage(22);
                _fx.App.FlushMessages(null, EventArgs.Empty);
                // A journal line ends with #user#code, here the current user set just before.
                Assert.EndsWith("#Admin#22", LastJournalLine);

                JournalForm f = new JournalForm();
                ListViewItem last = f.JournalListView.Items[f.JournalListView.Items.Count - 1];
                // JournalForm puts the user in column 1 and the text in column 2, unlike the
                // panel.
                Assert.Equal("Connection with the device lost", last.SubItems[2].Text);
                Assert.Equal("Admin", last.SubItems[1].Text);
                // unchecked is needed because 0xFFFF0000 exceeds int.MaxValue, while ToArgb
                // returns a signed int.
                Assert.Equal(unchecked((int)0xFFFF0000), last.ForeColor.ToArgb());
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void QueuedMessage_IsJournalledWithTheUserSavedInIt()
        {
            _fx.Db.SetCurrentUser("Admin");
            // The user passed with the message takes the place of the current user Admin, so the
            // line ends #Operator#22.
            _fx.App.AddMessage("FX SCADA", "Operator", 22, DateTime.Now);
            _fx.App.FlushMessages(null, EventArgs.Empty);
            Assert.EndsWith("#Operator#22", LastJournalLine);
        }

        [Fact]
        public void MessageQueuedDuringAFlush_IsJournalledByTheNextFlush()
        {
            _fx.Db.SetCurrentUser("Admin");
            CSCADAApp.MessageFlushDelegate late = null;
            // The handler removes itself first, so it runs during one flush only; it queues 23
            // while that flush is under way, and the second flush must journal it.
            late = list => { _fx.App.MessageFlush -= late; _fx.App.AddMessage(23); };
            _fx.App.MessageFlush += late;
            _fx.App.AddMessage(22);
            _fx.App.FlushMessages(null, EventArgs.Empty);
            _fx.App.FlushMessages(null, EventArgs.Empty);
            Assert.EndsWith("#Admin#23", LastJournalLine);
        }

        [Theory]
        [InlineData(24, "Connection with the device restored", 0xFF00FF00)]
        [InlineData(888, "User logged in", 0xFFFFA500)]
        [InlineData(12345, "", 0xFF000000)]
        public void MessagePanel_ListsFlushedMessagesWithTextAndColour(int code, string text, uint argb)
        {
            _fx.Db.SetCurrentUser("Admin");
            DateTime when = new DateTime(2026, 3, 4, 5, 6, 7);
            _fx.App.AddMessage(code, when);
            _fx.App.FlushMessages(null, EventArgs.Empty);
            ListViewItem last = LastListed;
            // The time column uses DateTime.ToString in the current culture, so the expected text
            // is built the same way.
            Assert.Equal(when.ToString(), last.SubItems[1].Text);
            Assert.Equal("Admin", last.SubItems[2].Text);
            Assert.Equal(text, last.SubItems[3].Text);
            Assert.Equal(unchecked((int)argb), last.ForeColor.ToArgb());
        }

        [Fact]
        public void RingEvent_BecomesAListedAndJournalledMessage()
        {
            DateTime when = new DateTime(2026, 12, 13, 10, 20, 30);
            // Date2Sec gives seconds; the high and low 16 bits go into the first Time_Hi and
            // Time_Lo words.
            ulong secs = _fx.App.Date2Sec(when);
            // NewPointer, then Events, Time_Hi, Time_Lo (40 words each), as the driver fills them
            byte[] ring = new byte[2 + 3 * 80];
            // NewPointer 1 and event code 3 in slot 0; offsets 2, 82 and 162 are where Events,
            // Time_Hi and Time_Lo start in this array.
            BitConverter.GetBytes((ushort)1).CopyTo(ring, 0);
            BitConverter.GetBytes((ushort)3).CopyTo(ring, 2);
            BitConverter.GetBytes((ushort)(secs >> 16)).CopyTo(ring, 2 + 80);
            BitConverter.GetBytes((ushort)(secs & 0xFFFF)).CopyTo(ring, 2 + 160);
            // Written from the start of NewPointer over ring.Length bytes, covering all four
            // sections in one call.
            _fx.App.MemoryMap.FillMemMapByArrayFromSection("NewPointer", ring, ring.Length);

            // AlarmTick is non-public on CSCADAApp, so reflection calls it to take the ring entry
            // into the queue before the flush.
            typeof(CSCADAApp).GetMethod("AlarmTick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_fx.App, new object[] { null, EventArgs.Empty });
            _fx.App.FlushMessages(null, EventArgs.Empty);

            Assert.Equal("Level above the limit", LastListed.SubItems[3].Text);
            Assert.Equal(when.ToString(), LastListed.SubItems[1].Text);
            Assert.EndsWith("#3", LastJournalLine);
        }

        [Fact]
        public void ExternalMessageRecords_BecomeListedAndJournalledMessages()
        {
            DateTime when = new DateTime(2026, 1, 2, 3, 4, 5);
            EXTMSG_STRUCT[] records = {
                new EXTMSG_STRUCT("FX SCADA", 23, 6, when.ToBinary()),
                new EXTMSG_STRUCT("&&", 4, 7, when.AddSeconds(1).ToBinary()) };
            byte[] bytes = new byte[2 * 88];
            // Each record takes 88 bytes, hence the 2 * 88 buffer.
            EXTMSG_STRUCT.ConvertMSGSTRUCT2ByteArray(records, ref bytes);

            Assert.Equal(7u, new ExternalMSG().AddExternalMessages(bytes, 0, bytes.Length));
            _fx.App.FlushMessages(null, EventArgs.Empty);

            // The two new entries are the last two rows of the panel, in record order.
            ListViewItem[] items = Panel.Items.Cast<ListViewItem>().Skip(Panel.Items.Count - 2).ToArray();
            Assert.Equal("No data from the device", items[0].SubItems[3].Text);
            Assert.Equal(when.ToString(), items[0].SubItems[1].Text);
            Assert.Equal("Level back to normal", items[1].SubItems[3].Text);
            string[] lines = File.ReadAllLines(JournalFile);
            // Journal lines end with 23 and 4, the second constructor argument of each record.
            Assert.EndsWith("#23", lines[lines.Length - 2]);
            Assert.EndsWith("#4", lines[lines.Length - 1]);
        }

        [Fact]
        public void MessagePanelHeight_IsReadFromAndSavedToMsgviewCfg()
        {
            string cfg = Path.Combine(_fx.Root, "Configuration", "msgview.cfg");
            File.WriteAllText(cfg, "HEIGHT=123\n");
            MsgView view = new MsgView(_fx.MsgEnv);
            // Detached from the shared app's flush event, so flushes in later tests do not reach
            // this view once it is disposed.
            _fx.App.MessageFlush -= view.FlushMessages;
            Assert.Equal(123, view.Height);
            view.CreateControl();
            view.Height = 150;
            view.Dispose();
            // Disposing the view writes the new height back, replacing HEIGHT=123.
            Assert.Equal("HEIGHT=150", File.ReadAllText(cfg).Trim());
        }

        [Fact]
        public void StatusBarButton_ShowsAndHidesThePanel()
        {
            Control panel = (Control)Field(_fx.MsgEnv, "msgview");
            Control button = (Control)Field(_fx.MsgEnv, "_DropDownListButton");
            // Compared with the starting state, not a fixed one, because earlier tests may leave
            // the panel either way; two presses must restore it.
            bool shown = panel.Visible;
            Call(_fx.MsgEnv, "OnMessageListPressed", button, EventArgs.Empty);
            Assert.NotEqual(shown, panel.Visible);
            Call(_fx.MsgEnv, "OnMessageListPressed", button, EventArgs.Empty);
            Assert.Equal(shown, panel.Visible);
        }
    }
}
