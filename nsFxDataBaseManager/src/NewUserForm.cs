/*
 * Collects nick, password, full name and access level and passes them to CreateNewUser on the
 * manager. The dialog closes with OK only when that returns OPERATION_IS_VALID; otherwise it stays
 * open and shows the localized error.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;
using SCADATools;
namespace nsFxDataBaseManager
{
	/// <summary>
	/// Enters a new user (nick, password, name, access level) through MainDataBase.CreateNewUser.
	/// </summary>
	public class NewUserForm : System.Windows.Forms.Form
	{
		private MainDataBase _dbManager;
		internal TextBox NickTextBox;
		internal TextBox PasswordTextBox;
		internal TextBox FioTextBox;
		internal NumericUpDown LevelUpDown;
		private Button OKBtn;
		private Button CancelBtn;

		public NewUserForm(MainDataBase ref2DatabaseManager)
		{
			_dbManager = ref2DatabaseManager;
			InitializeComponent();
		}

		/// <summary>
		/// Creates the user from the edits; the dialog closes only when the user has been created.
		/// </summary>
		internal CreateUserError CreateUser()
		{
			// The level spinner is limited to 0..100 with 2 as default, and its decimal value is
			// cast to int.
			CreateUserError res = _dbManager.CreateNewUser(NickTextBox.Text, PasswordTextBox.Text,
				FioTextBox.Text, (int)LevelUpDown.Value, null);
			if(res == CreateUserError.OPERATION_IS_VALID)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
			return res;
		}
		/// <summary>
		/// OKBtn has no DialogResult of its own, so both a click and Enter (AcceptButton) go
		/// through the same check before closing.
		/// </summary>
		private void OKBtn_Click(object sender, EventArgs e)
		{
			CreateUserError res = CreateUser();
			// The error text is looked up under CreateUserError_ followed by the enum member's
			// name.
			if(res != CreateUserError.OPERATION_IS_VALID)
				MessageBox.Show(CLanguageSupport._G("CreateUserError_" + res.ToString()),
					CLanguageSupport._G("CreateNewUser"), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#region [Windows Form Designer generated code]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewUserForm));
			NickTextBox = new TextBox();
			PasswordTextBox = new TextBox();
			FioTextBox = new TextBox();
			LevelUpDown = new NumericUpDown();
			OKBtn = new Button();
			CancelBtn = new Button();
			Label nickLabel = new Label();
			Label passLabel = new Label();
			Label fioLabel = new Label();
			Label levelLabel = new Label();
			SuspendLayout();
			nickLabel.Location = new Point(12, 12);
			nickLabel.Size = new Size(120, 20);
			nickLabel.Text = CLanguageSupport._G("Nickname");
			NickTextBox.Location = new Point(140, 12);
			NickTextBox.Size = new Size(180, 20);
			passLabel.Location = new Point(12, 42);
			passLabel.Size = new Size(120, 20);
			passLabel.Text = CLanguageSupport._G("Password");
			PasswordTextBox.Location = new Point(140, 42);
			PasswordTextBox.Size = new Size(180, 20);
			PasswordTextBox.PasswordChar = '*';
			fioLabel.Location = new Point(12, 72);
			fioLabel.Size = new Size(120, 20);
			fioLabel.Text = CLanguageSupport._G("UserFullName");
			FioTextBox.Location = new Point(140, 72);
			FioTextBox.Size = new Size(180, 20);
			levelLabel.Location = new Point(12, 102);
			levelLabel.Size = new Size(120, 20);
			levelLabel.Text = CLanguageSupport._G("AccessLevel");
			LevelUpDown.Location = new Point(140, 102);
			LevelUpDown.Size = new Size(60, 20);
			LevelUpDown.Minimum = 0;
			LevelUpDown.Maximum = 100;
			LevelUpDown.Value = 2;
			OKBtn.Location = new Point(140, 140);
			OKBtn.Size = new Size(85, 23);
			OKBtn.Text = CLanguageSupport._G("OKText");
			OKBtn.Click += OKBtn_Click;
			CancelBtn.Location = new Point(235, 140);
			CancelBtn.Size = new Size(85, 23);
			CancelBtn.Text = CLanguageSupport._G("CancelText");
			CancelBtn.DialogResult = DialogResult.Cancel;
			ClientSize = new Size(334, 176);
			Controls.AddRange(new Control[] { nickLabel, NickTextBox, passLabel, PasswordTextBox,
				fioLabel, FioTextBox, levelLabel, LevelUpDown, OKBtn, CancelBtn });
			AcceptButton = OKBtn;
			CancelButton = CancelBtn;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "NewUserForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = CLanguageSupport._G("CreateNewUser");
			ResumeLayout(false);
		}
		#endregion
	}
}
