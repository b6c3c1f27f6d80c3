/*
 * Shows the SCADAUSERS table of the running application's database manager in a read-only grid
 * that fills the form, with adding and deleting rows turned off.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;
using SCADATools;
namespace nsFxDataBaseManager
{
	/// <summary>
	/// Viewer of the users' table of the database manager's DataSet.
	/// </summary>
	public class DataSetForm : System.Windows.Forms.Form
	{
		internal DataGridView UsersGrid;

		public DataSetForm()
		{
			InitializeComponent();
			UsersGrid.DataSource = ((CSCADAApp)CWinApp.App).DBManager.Data_Set.Tables["SCADAUSERS"];
		}

		#region [Windows Form Designer generated code]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSetForm));
			UsersGrid = new DataGridView();
			SuspendLayout();
			UsersGrid.Dock = DockStyle.Fill;
			UsersGrid.ReadOnly = true;
			UsersGrid.AllowUserToAddRows = false;
			UsersGrid.AllowUserToDeleteRows = false;
			ClientSize = new Size(560, 300);
			Controls.Add(UsersGrid);
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			Name = "DataSetForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = CLanguageSupport._G("DatabaseManager");
			ResumeLayout(false);
		}
		#endregion
	}
}
