/*
 * Reads today's journal file from the DBDir directory, named after the current date as
 * day.month.year plus ".msg". Each line is shown as time, user and message, with a colour per
 * entry.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;
using SCADATools;
namespace nsFxDataBaseManager
{
	/// <summary>
	/// Today's operation journal: the lines of the .msg file with their codes turned into texts.
	/// </summary>
	public class JournalForm : System.Windows.Forms.Form
	{
		internal ListView JournalListView;

		public JournalForm()
		{
			InitializeComponent();
			FillJournal();
		}

		internal void FillJournal()
		{
			CSCADAApp app = (CSCADAApp)CWinApp.App;
			FxDataBaseManager db = app.DBManager as FxDataBaseManager;
			string FileSpec = app.DirectoryManager.FilePath("DBDir",
				DateTime.Today.ToString("dd.MM.yyyy") + ".msg");
			// When there is no file for today, the list stays empty.
			if(!File.Exists(FileSpec))
				return;
			foreach(string line in File.ReadAllLines(FileSpec))
			{
				// time#user#code, or time#user#text#color for string messages
				string[] fields = line.Split('#');
				// Lines with fewer than three fields are skipped; lines with more than four take
				// the code path below.
				if(fields.Length < 3)
					continue;
				string sMessage;
				Color clr;
				if(fields.Length == 4)
				{
					sMessage = fields[2];
					// The fourth field is parsed as a signed ARGB integer.
					clr = Color.FromArgb(int.Parse(fields[3]));
				}
				else
				{
					db.GetJournalMessage(fields[2], out sMessage, out clr);
					// A code with no known text, which gives an empty string, is shown as the raw
					// code.
					if(sMessage == "")
						sMessage = fields[2];
				}
				ListViewItem lvi = new ListViewItem(fields[0]);
				lvi.SubItems.Add(fields[1]);
				lvi.SubItems.Add(sMessage);
				lvi.ForeColor = clr;
				JournalListView.Items.Add(lvi);
			}
		}

		#region [Windows Form Designer generated code]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JournalForm));
			JournalListView = new ListView();
			SuspendLayout();
			JournalListView.Dock = DockStyle.Fill;
			JournalListView.View = View.Details;
			JournalListView.FullRowSelect = true;
			JournalListView.GridLines = true;
			JournalListView.Columns.Add(CLanguageSupport._G("Time"), 160);
			JournalListView.Columns.Add(CLanguageSupport._G("User"), 100);
			JournalListView.Columns.Add(CLanguageSupport._G("Message"), 400);
			ClientSize = new Size(680, 400);
			Controls.Add(JournalListView);
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			Name = "JournalForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = CLanguageSupport._G("OperationJournal");
			ResumeLayout(false);
		}
		#endregion
	}
}
