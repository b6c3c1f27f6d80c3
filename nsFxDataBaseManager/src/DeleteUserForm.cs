/*
 * Lists each SCADAUSERS row's NICK and FIO. On Remove it deletes the row whose nick matches the
 * selected item, calls Refresh on the manager and lists the rows again.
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
	/// Lists the users; Remove deletes the selected one from SCADAUSERS and stores the base.
	/// </summary>
	public class DeleteUserForm : System.Windows.Forms.Form
	{
		private MainDataBase _dbManager;
		internal ListView UsersListView;
		private Button DeleteBtn;
		private Button CloseBtn;

		public DeleteUserForm(MainDataBase ref2DatabaseManager)
		{
			_dbManager = ref2DatabaseManager;
			InitializeComponent();
			FillUsers();
		}

		internal void FillUsers()
		{
			UsersListView.Items.Clear();
			DataTable table = _dbManager.Data_Set.Tables["SCADAUSERS"];
			// A missing table leaves the list empty.
			if(table == null)
				return;
			foreach(DataRow row in table.Rows)
			{
				ListViewItem lvi = new ListViewItem(row["NICK"].ToString());
				lvi.SubItems.Add(row["FIO"].ToString());
				UsersListView.Items.Add(lvi);
			}
		}
		internal void DeleteUser(string nick)
		{
			DataTable table = _dbManager.Data_Set.Tables["SCADAUSERS"];
			// Nicks are compared as text, and the break stops at the first match, so of duplicate
			// nicks only the first row is deleted.
			foreach(DataRow row in table.Rows)
				if(row["NICK"].ToString() == nick)
				{
					row.Delete();
					break;
				}
			_dbManager.Refresh();
			FillUsers();
		}
		private void DeleteBtn_Click(object sender, EventArgs e)
		{
			// With nothing selected, Remove does nothing; MultiSelect is off, so item 0 is the
			// only selection.
			if(UsersListView.SelectedItems.Count == 0)
				return;
			DeleteUser(UsersListView.SelectedItems[0].Text);
		}

		#region [Windows Form Designer generated code]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteUserForm));
			UsersListView = new ListView();
			DeleteBtn = new Button();
			CloseBtn = new Button();
			SuspendLayout();
			UsersListView.Location = new Point(12, 12);
			UsersListView.Size = new Size(360, 200);
			UsersListView.View = View.Details;
			UsersListView.FullRowSelect = true;
			UsersListView.MultiSelect = false;
			UsersListView.HideSelection = false;
			UsersListView.Columns.Add(CLanguageSupport._G("Nickname"), 110);
			UsersListView.Columns.Add(CLanguageSupport._G("UserFullName"), 240);
			DeleteBtn.Location = new Point(12, 222);
			DeleteBtn.Size = new Size(110, 23);
			DeleteBtn.Text = CLanguageSupport._G("RemoveUser");
			DeleteBtn.Click += DeleteBtn_Click;
			CloseBtn.Location = new Point(287, 222);
			CloseBtn.Size = new Size(85, 23);
			CloseBtn.Text = CLanguageSupport._G("OKText");
			CloseBtn.DialogResult = DialogResult.OK;
			ClientSize = new Size(384, 257);
			Controls.AddRange(new Control[] { UsersListView, DeleteBtn, CloseBtn });
			CancelButton = CloseBtn;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DeleteUserForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = CLanguageSupport._G("RemoveUser");
			ResumeLayout(false);
		}
		#endregion
	}
}
