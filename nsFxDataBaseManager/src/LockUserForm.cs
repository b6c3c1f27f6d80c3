/*
 * Lists each SCADAUSERS row's nick, full name and lock state, and locks or unlocks the selected
 * user through the manager, which must be an FxDataBaseManager. After each change the list is
 * rebuilt from the table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;
using SCADATools;
namespace nsFxDataBaseManager
{
	/// <summary>
	/// Lists the users with their lock state; Lock/Unlock set LOCKED of the selected one.
	/// </summary>
	public class LockUserForm : System.Windows.Forms.Form
	{
		private MainDataBase _dbManager;
		internal ListView UsersListView;
		private Button LockBtn;
		private Button UnlockBtn;
		private Button CloseBtn;

		public LockUserForm(MainDataBase ref2DatabaseManager)
		{
			_dbManager = ref2DatabaseManager;
			InitializeComponent();
			FillUsers();
		}

		internal void FillUsers()
		{
			UsersListView.Items.Clear();
			DataTable table = _dbManager.Data_Set.Tables["SCADAUSERS"];
			if(table == null)
				return;
			foreach(DataRow row in table.Rows)
			{
				ListViewItem lvi = new ListViewItem(row["NICK"].ToString());
				lvi.SubItems.Add(row["FIO"].ToString());
				// Any non-zero LOCKED value shows the localized Locked text; zero leaves the cell
				// empty.
				lvi.SubItems.Add(Convert.ToInt32(row["LOCKED"]) != 0 ? CLanguageSupport._G("Locked") : "");
				UsersListView.Items.Add(lvi);
			}
		}
		private void LockBtn_Click(object sender, EventArgs e)
		{
			// Both buttons ignore clicks when nothing is selected and act on the nick in the first
			// column.
			if(UsersListView.SelectedItems.Count == 0)
				return;
			(_dbManager as FxDataBaseManager).LockUser(UsersListView.SelectedItems[0].Text);
			// Refilling shows the new LOCKED value; the selection is lost because the items are
			// recreated.
			FillUsers();
		}
		private void UnlockBtn_Click(object sender, EventArgs e)
		{
			if(UsersListView.SelectedItems.Count == 0)
				return;
			(_dbManager as FxDataBaseManager).UnLockUser(UsersListView.SelectedItems[0].Text);
			FillUsers();
		}

		#region [Windows Form Designer generated code]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LockUserForm));
			UsersListView = new ListView();
			LockBtn = new Button();
			UnlockBtn = new Button();
			CloseBtn = new Button();
			SuspendLayout();
			UsersListView.Location = new Point(12, 12);
			UsersListView.Size = new Size(360, 200);
			UsersListView.View = View.Details;
			UsersListView.FullRowSelect = true;
			UsersListView.MultiSelect = false;
			UsersListView.HideSelection = false;
			UsersListView.Columns.Add(CLanguageSupport._G("Nickname"), 110);
			UsersListView.Columns.Add(CLanguageSupport._G("UserFullName"), 160);
			UsersListView.Columns.Add(CLanguageSupport._G("Locked"), 80);
			LockBtn.Location = new Point(12, 222);
			LockBtn.Size = new Size(110, 23);
			LockBtn.Text = CLanguageSupport._G("DisableUser");
			LockBtn.Click += LockBtn_Click;
			UnlockBtn.Location = new Point(132, 222);
			UnlockBtn.Size = new Size(110, 23);
			UnlockBtn.Text = CLanguageSupport._G("EnableUser");
			UnlockBtn.Click += UnlockBtn_Click;
			CloseBtn.Location = new Point(287, 222);
			CloseBtn.Size = new Size(85, 23);
			CloseBtn.Text = CLanguageSupport._G("OKText");
			CloseBtn.DialogResult = DialogResult.OK;
			ClientSize = new Size(384, 257);
			Controls.AddRange(new Control[] { UsersListView, LockBtn, UnlockBtn, CloseBtn });
			CancelButton = CloseBtn;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "LockUserForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = CLanguageSupport._G("DisableUser");
			ResumeLayout(false);
		}
		#endregion
	}
}
