/*
 * Shows a borderless, top-most login dialog over a MainDataBase manager. The constructor fills the
 * login box with the current user's nick and selects it. Enter in the login box moves focus to the
 * password box, and Enter there takes the same path as the OK button. OKBtn_Click passes both
 * texts to Login, which sets the current user only when CheckUser reports OPERATION_IS_VALID, and
 * then closes the dialog with DialogResult.OK. The exit button sets Cancel and calls Exit on the
 * application object.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using DalreVia;
using SCADATools;
namespace nsFxDataBaseManager
{
	/// <summary>
	/// Summary description for autorisationForm.
	/// </summary>
	public class AutorizationForm : System.Windows.Forms.Form
	{
		#region [Fields]
		private MainDataBase _ref2dbManager;
		/// <summary>
		/// Read-only alias for the manager passed to the constructor.
		/// </summary>
		private SCADATools.MainDataBase _dbManager { get { return _ref2dbManager; } }
		private CSCADAApp App
		{
			get
			{
				return (CSCADAApp)CWinApp.App;
			}
		}
		private Button ExitAppBtn;
		private Button OKBtn;
		private TextBox LoginTextBox;
		private TextBox PasswordTextBox;
		private Label LoginLabel;
		private Label label1;
		private Label label2;
		private System.ComponentModel.IContainer components = null;
		#endregion
		#region [Public Static Methods]
		public static int AreTaskKeysDisabled() {  return 0; }
		public static int DisableTaskKeys(int d, int b) { return 0; }
		#endregion
		#region [Public Constructors&Destructors]
		public AutorizationForm(MainDataBase ref2DatabaseManager)
		{
			_ref2dbManager = ref2DatabaseManager;
			InitializeComponent();
			this.PasswordTextBox.GotFocus		+= OnPasswordEditFocused;
			this.PasswordTextBox.KeyDown		+= PasswordTextBox_KeyDown;
			this.LoginTextBox.GotFocus			+= OnLoginEditFocused;
			this.LoginTextBox.KeyDown			+= LoginTextBox_KeyDown;
			// Selecting the prefilled nick lets the user overwrite it just by typing.
			this.LoginTextBox.Text				= _ref2dbManager.GetCurrentUserNick();
			LoginTextBox.SelectAll();
			LoginTextBox.Focus();
		}
		#endregion
		#region [Edit Controls handlers]
		void LoginTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			//focus move from LoginEdit to PasswordEdit by pressing VK_RETURN
			if (e.KeyCode == Keys.Return)
				PasswordTextBox.Focus();
		}
		void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			//onOKBtn by pressing VK_RETURN
			if (e.KeyCode == Keys.Return)
				OKBtn_Click(null, null);
		}
		private void OnPasswordEditFocused(object o , EventArgs ea)
		{
			PasswordTextBox.SelectAll();
		}
		private void OnLoginEditFocused(object o, EventArgs ea)
		{
			LoginTextBox.SelectAll();
		}
		#endregion
		#region [Database operations]
		bool Login(string name, string psw)
		{
			// Any result other than OPERATION_IS_VALID is a rejection, and the current user stays
			// as it was.
			if(_dbManager.CheckUser(name, psw) != UserError.OPERATION_IS_VALID)
				return false;
			_dbManager.SetCurrentUser(name);
			return true;
		}
		#endregion
		#region [Event handlers]
		private void AutorizationForm_Load(object sender, EventArgs e)
		{
			LoginTextBox.Focus();
		}
		private void OKBtn_Click(object sender, EventArgs e)
		{
			if (Login(LoginTextBox.Text, PasswordTextBox.Text))
			{
				this.PasswordTextBox.GotFocus -= OnPasswordEditFocused;
				this.LoginTextBox.GotFocus -= OnLoginEditFocused;
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
			}
			else
			{// пользователь не найден
				// The password box keeps its text, and focus returns to the login box with its
				// text selected for retyping.
				LoginTextBox.Focus();
				LoginTextBox.SelectAll();
			}
		}
		private void ExitAppBtn_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			AutorizationForm.DisableTaskKeys(0, 0);
			this.App.Exit();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Pen p = new Pen(Color.Black);
			p.Width = 1;
			// Subtracting 1 keeps the outline inside the form, since DrawRectangle covers width+1
			// pixels. With a 317-pixel-wide form, the right edge is drawn at x = 316.
			g.DrawRectangle(p, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
			base.OnPaint(e);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region [Windows Form Designer generated code]
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutorizationForm));
			ExitAppBtn = new System.Windows.Forms.Button();
			OKBtn = new System.Windows.Forms.Button();
			LoginTextBox = new System.Windows.Forms.TextBox();
			PasswordTextBox = new System.Windows.Forms.TextBox();
			LoginLabel = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// ExitAppBtn
			// 
			ExitAppBtn.ForeColor = System.Drawing.SystemColors.Menu;
			ExitAppBtn.Location = new System.Drawing.Point(12, 219);
			ExitAppBtn.Name = "ExitAppBtn";
			ExitAppBtn.Size = new System.Drawing.Size(127, 23);
			ExitAppBtn.TabIndex = 2;
			ExitAppBtn.Text = CLanguageSupport._G("ExitFromApp");
			ExitAppBtn.UseVisualStyleBackColor = true;
			ExitAppBtn.Click += ExitAppBtn_Click;
			// 
			// OKBtn
			// 
			OKBtn.ForeColor = System.Drawing.SystemColors.Menu;
			OKBtn.Location = new System.Drawing.Point(96, 163);
			OKBtn.Name = "OKBtn";
			OKBtn.Size = new System.Drawing.Size(131, 23);
			OKBtn.TabIndex = 1;
			OKBtn.Text = CLanguageSupport._G("ApplyText");
			OKBtn.UseVisualStyleBackColor = true;
			OKBtn.Click += OKBtn_Click;
			// 
			// LoginTextBox
			// 
			LoginTextBox.BackColor = System.Drawing.Color.RoyalBlue;
			LoginTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			LoginTextBox.ForeColor = System.Drawing.Color.White;
			LoginTextBox.Location = new System.Drawing.Point(65, 78);
			LoginTextBox.Name = "LoginTextBox";
			LoginTextBox.Size = new System.Drawing.Size(199, 20);
			LoginTextBox.TabIndex = 3;
			// 
			// PasswordTextBox
			// 
			PasswordTextBox.BackColor = System.Drawing.Color.RoyalBlue;
			PasswordTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			PasswordTextBox.ForeColor = System.Drawing.Color.White;
			PasswordTextBox.Location = new System.Drawing.Point(65, 117);
			PasswordTextBox.Name = "PasswordTextBox";
			PasswordTextBox.PasswordChar = '*';
			PasswordTextBox.Size = new System.Drawing.Size(199, 20);
			PasswordTextBox.TabIndex = 0;
			// 
			// LoginLabel
			// 
			LoginLabel.BackColor = System.Drawing.Color.Transparent;
			LoginLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			LoginLabel.ForeColor = System.Drawing.SystemColors.Menu;
			LoginLabel.Location = new System.Drawing.Point(62, 62);
			LoginLabel.Name = "LoginLabel";
			LoginLabel.Size = new System.Drawing.Size(41, 13);
			LoginLabel.TabIndex = 4;
			LoginLabel.Text = CLanguageSupport._G("Nickname");
			// 
			// label1
			// 
			label1.BackColor = System.Drawing.Color.Transparent;
			label1.ForeColor = System.Drawing.SystemColors.Menu;
			label1.Location = new System.Drawing.Point(65, 101);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(48, 13);
			label1.TabIndex = 4;
			label1.Text = CLanguageSupport._G("Password");
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Font = new System.Drawing.Font("Arial Black", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			label2.ForeColor = System.Drawing.Color.Lime;
			label2.Location = new System.Drawing.Point(82, 9);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(157, 28);
			label2.TabIndex = 4;
			label2.Text = CLanguageSupport._G("Authorization");
			// 
			// AutorizationForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.RoyalBlue;
			ClientSize = new System.Drawing.Size(317, 254);
			Controls.Add(label1);
			Controls.Add(label2);
			Controls.Add(LoginLabel);
			Controls.Add(PasswordTextBox);
			Controls.Add(LoginTextBox);
			Controls.Add(OKBtn);
			Controls.Add(ExitAppBtn);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AutorizationForm";
			Opacity = 0.95;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = CLanguageSupport._G("Authorization");
			TopMost = true;
			Load += AutorizationForm_Load;
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion
	}
}
