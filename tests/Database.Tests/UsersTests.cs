/*
 * Drives the user administration forms of the shared FxDataBaseManager as an operator would. Text
 * boxes are filled and the OK, Lock or Unlock handlers are called directly. Results are then
 * checked both in memory and in a manager that reads the stored base afresh through Reopened. The
 * login dialog, the creation, lock and delete forms and two toolbars are covered. Created users
 * stay in the shared base, so tests that create users pick nicks of their own, and the current
 * user carries over between tests.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarraLio;
using nsFxDataBaseManager;
using SCADATools;
using Xunit;
using static Database.Tests.DatabaseFixture;

namespace Database.Tests
{
    [Collection("App")]
    public class UsersTests
    {
        readonly DatabaseFixture _fx;
        public UsersTests(DatabaseFixture fx) { _fx = fx; }

        /// <summary>Presses OK of the login dialog with the given nick and password.</summary>
        DialogResult LogIn(string nick, string pass)
        {
            // The text boxes are private, so Field fills them; the OK handler runs without the
            // dialog being shown, and a refused login leaves DialogResult at None.
            using (AutorizationForm f = new AutorizationForm(_fx.Db))
            {
                ((TextBox)Field(f, "LoginTextBox")).Text = nick;
                ((TextBox)Field(f, "PasswordTextBox")).Text = pass;
                Call(f, "OKBtn_Click", null, EventArgs.Empty);
                return f.DialogResult;
            }
        }

        /// <summary>
        /// Returns the form's verdict and hands the form back, so callers can check whether it set
        /// DialogResult to OK.
        /// </summary>
        CreateUserError CreateWithForm(string nick, string pass, int level, out NewUserForm f)
        {
            f = new NewUserForm(_fx.Db);
            f.NickTextBox.Text = nick;
            f.PasswordTextBox.Text = pass;
            f.LevelUpDown.Value = level;
            return f.CreateUser();
        }

        [Theory]
        [InlineData("Admin", "admin", true)]
        [InlineData("Admin", "wrong", false)]
        [InlineData("nobody", "admin", false)]
        public void LoginDialog_AcceptsTheShippedAdministratorOnly(string nick, string pass, bool accepted)
        {
            // A known nick first, so a refused login shows up as this nick staying current.
            _fx.Db.SetCurrentUser("someone");
            Assert.Equal(accepted ? DialogResult.OK : DialogResult.None, LogIn(nick, pass));
            Assert.Equal(accepted ? "Admin" : "someone", _fx.Db.GetCurrentUserNick());
            if (accepted)
                Assert.Equal(0, _fx.Db.GetAccessLevel("Admin"));
        }

        [Fact]
        public void ChangeUserButton_LogsInAnotherUser()
        {
            _fx.Db.CreateNewUser("shift", "s1", "Shift operator", 2, null);
            string changedTo = null;
            // Records nick and level joined, so the expected shift2 is nick shift with level 2.
            MainDataBase.UserChangedDelegate h = (nick, level) => changedTo = nick + level;
            _fx.Db.UserChanged += h;
            // A WinForms timer ticks on the UI message loop, so it can find and fill the login
            // dialog while the reflected call below waits on it; Stop comes first so it acts once.
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is AutorizationForm && f.Visible)
                    {
                        t.Stop();
                        ((TextBox)Field(f, "LoginTextBox")).Text = "shift";
                        ((TextBox)Field(f, "PasswordTextBox")).Text = "s1";
                        Call(f, "OKBtn_Click", null, EventArgs.Empty);
                        return;
                    }
            };
            t.Start();
            try
            {
                // OnShowAutorizationForm is non-public on the private _AdminManager, so both are
                // reached by reflection.
                object admin = Field(_fx.Db, "_AdminManager");
                admin.GetType().GetMethod("OnShowAutorizationForm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(admin, new object[] { null, EventArgs.Empty });
            }
            finally { t.Dispose(); _fx.Db.UserChanged -= h; }
            Assert.Equal("shift", _fx.Db.GetCurrentUserNick());
            Assert.Equal("shift2", changedTo);
        }

        [Fact]
        public void NewUserForm_CreatesAUserThatLogsInAfterARestart()
        {
            NewUserForm f;
            Assert.Equal(CreateUserError.OPERATION_IS_VALID, CreateWithForm("oper", "p1", 2, out f));
            Assert.Equal(DialogResult.OK, f.DialogResult);
            // A fresh manager reading the stored base proves the nick, password and level were
            // saved, not only held in memory.
            FxDataBaseManager next = _fx.Reopened();
            Assert.Equal(UserError.OPERATION_IS_VALID, next.CheckUser("oper", "p1"));
            Assert.Equal(UserError.INVALID_PASSWORD, next.CheckUser("oper", "p2"));
            Assert.Equal(2, next.GetAccessLevel("oper"));
        }

        [Theory]
        [InlineData("", "p", CreateUserError.NICK_IS_NOT_SET)]
        [InlineData("nopass", "", CreateUserError.PASSWORD_IS_NOT_SET)]
        [InlineData("Admin", "x", CreateUserError.ALREADY_EXISTS)]
        public void NewUserForm_RefusesAndStaysOpen(string nick, string pass, CreateUserError error)
        {
            // Rows are counted before and after, in memory and in the reopened base, to show a
            // refused user adds nothing anywhere.
            int before = _fx.Db.Data_Set.Tables["SCADAUSERS"].Rows.Count;
            NewUserForm f;
            Assert.Equal(error, CreateWithForm(nick, pass, 1, out f));
            Assert.NotEqual(DialogResult.OK, f.DialogResult);
            Assert.Equal(before, _fx.Db.Data_Set.Tables["SCADAUSERS"].Rows.Count);
            Assert.Equal(before, _fx.Reopened().Data_Set.Tables["SCADAUSERS"].Rows.Count);
        }

        [Fact]
        public void LockUserForm_LockedUserCannotLogInUntilUnlocked()
        {
            NewUserForm nf;
            CreateWithForm("locky", "pw", 2, out nf);
            LockUserForm f = new LockUserForm(_fx.Db);
            Assert.NotEqual(IntPtr.Zero, f.UsersListView.Handle);   // selection needs the list's window
            f.UsersListView.Items.Cast<ListViewItem>().Single(i => i.Text == "locky").Selected = true;
            Call(f, "LockBtn_Click", null, EventArgs.Empty);
            Assert.Equal(DialogResult.None, LogIn("locky", "pw"));
            // The lock must reach the stored base: a reopened manager reports USER_LOCKED too.
            Assert.Equal(UserError.USER_LOCKED, _fx.Reopened().CheckUser("locky", "pw"));

            f.UsersListView.Items.Cast<ListViewItem>().Single(i => i.Text == "locky").Selected = true;
            Call(f, "UnlockBtn_Click", null, EventArgs.Empty);
            Assert.Equal(DialogResult.OK, LogIn("locky", "pw"));
        }

        [Fact]
        public void DeleteUserForm_RemovesTheUserFromTheBase()
        {
            NewUserForm nf;
            CreateWithForm("gone", "pw", 2, out nf);
            DeleteUserForm f = new DeleteUserForm(_fx.Db);
            // DeleteUser takes the nick directly; the form's list, the in-memory base and the
            // stored base must all lose it.
            f.DeleteUser("gone");
            Assert.DoesNotContain(f.UsersListView.Items.Cast<ListViewItem>(), i => i.Text == "gone");
            Assert.Equal(UserError.USER_NOT_FOUND, _fx.Db.CheckUser("gone", "pw"));
            Assert.Equal(UserError.USER_NOT_FOUND, _fx.Reopened().CheckUser("gone", "pw"));
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        [InlineData(2, false)]
        public void UsersTableViewer_IsOpenToLevelZeroOnly(int level, bool enabled)
        {
            // x is not a created user; only the level passed with the event is checked against the
            // button.
            _fx.Db.FireUserChanged("x", level);
            DockedControlButton viewer = _fx.Db.ToolStripBar.Controls.OfType<DockedControlButton>().First();
            Assert.Equal(enabled, viewer.Enabled);
            // The toolbar must be the same object the main frame holds under this Guid.
            Assert.Same(_fx.App.MainWnd.GetDockedControlByGuid(new Guid("c2d0c74c-390f-46f7-9ac5-8c20e0dc9129")), _fx.Db.ToolStripBar);

            DataSetForm form = new DataSetForm();
            // Assert.Same shows the viewer grid is bound to the live SCADAUSERS table, not a copy.
            Assert.Same(_fx.Db.Data_Set.Tables["SCADAUSERS"], form.UsersGrid.DataSource);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void AdminToolbar_UserButtonsFollowTheAccessLevel(int level, bool enabled)
        {
            DockedControl bar = (DockedControl)_fx.App.MainWnd.GetDockedControlByGuid(new Guid("2587b393-ed26-4ab6-8171-96a828821751"));
            string nick = "lvl" + level;
            NewUserForm nf;
            CreateWithForm(nick, "pw", level, out nf);
            // A real login of the new user comes before the explicit event, so the level the
            // buttons follow matches the logged-in user.
            Assert.Equal(DialogResult.OK, LogIn(nick, "pw"));
            _fx.Db.FireUserChanged(nick, level);
            DockedControlButton[] buttons = bar.Controls.OfType<DockedControlButton>().ToArray();
            Assert.Equal(4, buttons.Length);
            // The first three buttons follow the level, enabled at 1 and disabled at 2; the fourth
            // stays enabled at both.
            Assert.All(buttons.Take(3), b => Assert.Equal(enabled, b.Enabled));
            Assert.True(buttons[3].Enabled);
        }
    }
}
