/*
 * Runs a startup dialog where the user picks a language and a target operating system. The
 * language choices are the subfolders of StartDirectory; picking one loads FileName from that
 * folder through CLanguageSupport and relabels the controls. The OS choices are the sections of
 * Configuration/OS.cfg under the startup path, each holding pairs of library paths. On OK, every
 * pair in the chosen section is copied from its first path to its second, and the dialog closes
 * with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DalreVia
{
	public class CrossPlatformRun : Form
	{
		#region Fields
		private string _startDirectory;
		private string _fileName;

		#endregion
		#region Properties

		/// <summary>
		/// Setting this repopulates the language list from the folder's subdirectories, so the
		/// folder must exist when it is assigned.
		/// </summary>
		public string StartDirectory
		{
			get
			{
				return _startDirectory;
			}
			set
			{
				_startDirectory = value;
				UpdateListBox();
			}
		}

		/// <summary>
		/// Read only when a language is picked, so it must be set before the user can select one.
		/// </summary>
		public string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				_fileName = value;
			}
		}

		private string[] _Dirs;

		#endregion
		#region Constructor/Initialization
	
		private IContainer components;
		private Button OKBtn;
		private ListBox _OSBox = new ListBox();
		/// <summary>
		/// Holds one entry per OS.cfg section in file order. The OS list shows the entries in the
		/// same order, so its selected index picks the section.
		/// </summary>
		private List<DLLRename> _DllsList = new List<DLLRename>();
		private Button ExitBtn;
		private Label _OSSelectionText = new Label();
		private ListBox _LanguageListBox = new ListBox();
		private Button _OkBtn = new Button();
		private Button _CancelBtn = new Button();
		private Label _LangText = new Label();

		public CrossPlatformRun()
		{
			// Must run first: it creates OKBtn and ExitBtn, which LoadOSCfg may disable and
			// OnSizeChanged positions.
			InitializeComponent();
			
			this.BackColor = Color.RoyalBlue;
			this.ForeColor = Color.White;

			_LangText.Text = "Выбор языка (language selection):";
			_LangText.Left = 10;
			_LangText.Top = 10;
			_LangText.Width = 300;
			_LangText.Height = 30;
			_LangText.Visible = true;

			Controls.Add(_LangText);

			_LanguageListBox.Visible = true;
			_LanguageListBox.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
			
			
			_LanguageListBox.Left = 10;
			_LanguageListBox.Top = _LangText.Bottom;
			_LanguageListBox.Width = this.ClientSize.Width - 10-_LanguageListBox.Left;
			// At the designer's 587 by 570 client size this gives a list 567 wide and 280 tall
			// (570 - 250 - 40). That leaves 250 pixels below it for the OS label, the OS list and
			// the buttons.
			_LanguageListBox.Height = this.ClientSize.Height - 250 - _LanguageListBox.Top;
			_LanguageListBox.BackColor = Color.RoyalBlue;
			_LanguageListBox.ForeColor = Color.White;
			
			Controls.Add(_LanguageListBox);

			
			_OSSelectionText.Text = "---------";
			_OSSelectionText.Left = 10;
			_OSSelectionText.Top = _LanguageListBox.Bottom + 5;
			_OSSelectionText.Width = 300;
			_OSSelectionText.Height = 25;
			_OSSelectionText.Visible = true;
			_OSSelectionText.BackColor = Color.RoyalBlue;
			_OSSelectionText.ForeColor = Color.White;
			
			Controls.Add(_OSSelectionText);

			_OSBox.Left = 10;
			_OSBox.Top = _LanguageListBox.Bottom+30;
			_OSBox.Width = this.ClientSize.Width-_OSBox.Left-10;
			_OSBox.Height = this.ClientSize.Height-_OSBox.Top-50;
			_OSBox.Visible = true;
			_OSBox.BackColor = Color.RoyalBlue;
			_OSBox.ForeColor = Color.White;
			
			Controls.Add(_OSBox);

			// Growing the width by one pixel raises OnSizeChanged, which places OKBtn and ExitBtn
			// below the OS list.
			this.Width += 1;
			string path = System.Windows.Forms.Application.StartupPath;
			LoadOSCfg(CDirectoryManager.FilePath_ByStartPath(String.Format(path+"{0}Configuration{0}", Path.DirectorySeparatorChar), "OS.cfg"));
			UpdateOSList();
		}

		/// <summary>
		/// Reads OS.cfg line by line. In each line every {0} is replaced by the directory
		/// separator, leading spaces and tabs are stripped, and blank lines are skipped. A line
		/// like [Linux] opens a new section, and a line like lib{0}a.dll -&gt; lib{0}b.dll adds a
		/// pair to the latest section. Any failure disables OKBtn and stops reading, either through
		/// a message and return or through the catch.
		/// </summary>
		private void LoadOSCfg(string fname)
		{
			try
			{
				string path = System.Windows.Forms.Application.StartupPath;

				using (StreamReader sr = new StreamReader(fname))
				{
					while (!sr.EndOfStream)
					{
						string INStr = sr.ReadLine();
						
						if (INStr.Length == 0)
						{
							continue;
						}

						INStr = String.Format(INStr, Path.DirectorySeparatorChar);

						while ((INStr.Length > 0) && ((INStr[0] == ' ') || (INStr[0] == '\t')))
						{
							INStr = INStr.Remove(0, 1);
						}

						if (INStr.Length == 0)
						{
							continue;
						}

						string sec_Name;
						if (ParseSection(INStr, out sec_Name))
						{
							DLLRename sec = new DLLRename(sec_Name, new Dictionary<string, string>());
							_DllsList.Add(sec);
						}
						else if (ParseDllRenameString(INStr, out string originalDll, out string renamedDll))
						{
							// The source library must exist under the startup path. If it is
							// missing, an error is shown, OK is disabled and the rest of the file
							// is abandoned.
							string aDLL = CDirectoryManager.FilePath_ByStartPath(String.Format(path+"{0}", Path.DirectorySeparatorChar), String.Format(originalDll, Path.DirectorySeparatorChar));
							
							if (!System.IO.File.Exists(aDLL))
							{
								MessageBox.Show("ERROR: Library "+aDLL+" error!!!");
								OKBtn.Enabled = false;
								return;
							}

							string aRenamedDLL = CDirectoryManager.FilePath_ByStartPath(String.Format(path+"{0}", Path.DirectorySeparatorChar), String.Format(renamedDll, Path.DirectorySeparatorChar));

							// An existing file at the target path is deleted now, so the later
							// File.Copy, which will not overwrite, can create it.
							if (System.IO.File.Exists(aRenamedDLL))
							{
								System.IO.File.Delete(aRenamedDLL);
							}

							// A pair that comes before any section header has no section to join,
							// so it counts as a configuration error.
							if ((_DllsList == null) || (_DllsList.Count == 0))
							{
								MessageBox.Show("R/W ERROR Configuration"+Path.DirectorySeparatorChar+"OS.cfg"+"!!!");
								OKBtn.Enabled = false;
								return;
							}

							// Dictionary.Add throws if a source path repeats within one section,
							// and the catch below reports that as a load failure.
							_DllsList[_DllsList.Count-1].DllsDic.Add(originalDll, renamedDll);
						}
					}
				}
			}
			catch
			{
				OKBtn.Enabled = false;
				MessageBox.Show("ERROR: Load Configuration"+Path.DirectorySeparatorChar+"OS.cfg failed!!");
			} 

		}

		/// <summary>
		/// Copies each source library of the chosen section to its target path under the startup
		/// path. An out-of-range index or a section without a dictionary copies nothing.
		/// </summary>
		private void MakeRenaming(int sec_index)
		{
			string path = System.Windows.Forms.Application.StartupPath;
			
			if ((sec_index < 0) || (sec_index >= _DllsList.Count))
			{
				return;
			}

			if (_DllsList[sec_index].DllsDic == null)
			{
				return;
			}

			string original_fname;
			string renamed_fname;

			foreach (KeyValuePair<string,string> kvp in _DllsList[sec_index].DllsDic)
			{
				original_fname = CDirectoryManager.FilePath_ByStartPath(String.Format(path+"{0}", Path.DirectorySeparatorChar), String.Format(kvp.Key, Path.DirectorySeparatorChar));
				renamed_fname = CDirectoryManager.FilePath_ByStartPath(String.Format(path+"{0}", Path.DirectorySeparatorChar), String.Format(kvp.Value, Path.DirectorySeparatorChar));

				File.Copy(original_fname, renamed_fname);
			}
		}
		
		private void UpdateOSList()
		{
			_OSBox.Items.Clear();

			for (int i = 0; i < _DllsList.Count; i++)
			{
				_OSBox.Items.Add(_DllsList[i].Name);
			}
		}

		/// <summary>
		/// Returns the text between [ and the last ], dropping spaces and tabs after [ but keeping
		/// trailing ones, so [ Linux ] gives "Linux ". Lines shorter than five characters, lines
		/// not starting with [, and lines with an empty name or no closing ] are rejected.
		/// </summary>
		bool ParseSection(string INstr, out string secname)
		{
			secname = "";


			if (INstr.Length < 5)
			{
				return false;
			}

			

			while ((INstr[0] == ' ') || (INstr[0] == '\t'))
			{
				INstr = INstr.Remove(0, 1);
			}

			if (INstr.Length == 0)
			{
				return false;
			}

			if (INstr[0] != '[')
			{
				return false;
			}

			INstr = INstr.Remove(0, 1);

			if (INstr.Length == 0)
			{
				return false;
			}

			while ((INstr[0] == ' ') || (INstr[0] == '\t'))
			{
				INstr = INstr.Remove(0, 1);
			}

			int ind = INstr.LastIndexOf(']');
			
			if (ind <= 0)
			{
				return false;
			}

			secname = INstr.Substring(0, ind);

			return true;
		}

		bool ParseDllRenameString(string INstr, out string originalDLL, out string renamedDLL)
		{
			originalDLL = "";
			renamedDLL = "";

			if (INstr.Length < 5)
			{
				return false;
			}

			

			while ((INstr[0] == ' ') || (INstr[0] == '\t'))
			{
				INstr = INstr.Remove(0, 1);
			}

			if (INstr.Length == 0)
			{
				return false;
			}

			// The scan looks for -> as a sliding pair. On each mismatch it clears the buffer and
			// steps i back, so the failing character starts the next pair. On a match, i is the
			// index of >. For ab->c the loop stops at i = 3, the source is Substring(0, 2) = ab
			// and the target is c. The first check covers three characters, so an arrow starting
			// before the third character is not found.
			bool is_found = false;
			int i = 0;
			int len_find = 0;
			string find_s = "";

			for (i = 0; i < INstr.Length; i++)
			{
				find_s += INstr[i];
				if (len_find == 2)
				{
					if (find_s == "->")
					{
						is_found = true;
						break;
					}
					else
					{
						len_find = 0;
						find_s = "";
						i--;
					}
				}

				len_find += 1;
			}

			if (!is_found)
			{
				return false;
			}

			originalDLL = INstr.Substring(0, i - 1);

			if (i == INstr.Length)
			{
				return false;
			}

			if (originalDLL.Length == 0)
			{
				return false;
			}

			// Trailing blanks are trimmed from the source and both ends from the target, so ab ->
			// c and ab->c give the same pair.
			while ((originalDLL[originalDLL.Length-1] == ' ') || (originalDLL[originalDLL.Length-1] == '\t'))
			{
				originalDLL = originalDLL.Remove(originalDLL.Length-1, 1);
			}

			renamedDLL = INstr.Substring(i+1, INstr.Length - (i+1));

			while ((renamedDLL[0] == ' ') || (renamedDLL[0] == '\t'))
			{
				renamedDLL = renamedDLL.Remove(0, 1);			
			}

			while ((renamedDLL[renamedDLL.Length-1] == ' ') || (renamedDLL[renamedDLL.Length-1] == '\t'))
			{
				renamedDLL = renamedDLL.Remove(renamedDLL.Length-1, 1);
			}

			return true;
		}

		void WindowsRadio_CheckedChanged(object sender, EventArgs e)
		{
		
		}

		void LinuxRadio_CheckedChanged(object sender, EventArgs e)
		{
		}

		void OKBtn_Click(object sender, EventArgs e)
		{
			// Both a language and an OS must be selected. Setting DialogResult afterwards closes
			// the dialog when it is shown modally.
			if ((_OSBox.SelectedIndex < 0)||(_LanguageListBox.SelectedIndex < 0))
			{
				MessageBox.Show("ERROR: You have to select OS and Language!!!");
				return;
			}

			MakeRenaming(_OSBox.SelectedIndex);
			DialogResult = DialogResult.OK;
		}

		void ExitBtn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			if (_OSBox == null)
			{
				return;
			}

			// Recomputes the layout from the current client size. At 587 by 570 the OS list runs
			// from 350 to 520 vertically, and both 90-pixel buttons sit at 525: OK at the left and
			// Exit flush with the list's right edge, at 487.
			_LanguageListBox.Left = 10;
			_LanguageListBox.Top = _LangText.Bottom;
			_LanguageListBox.Width = this.ClientSize.Width - 10-_LanguageListBox.Left;
			_LanguageListBox.Height = this.ClientSize.Height - 250 - _LanguageListBox.Top;

			_OSSelectionText.Top = _LanguageListBox.Bottom+5;
			_OSBox.Left = 10;
			_OSBox.Top = _LanguageListBox.Bottom+30;
			_OSBox.Width = this.ClientSize.Width-_OSBox.Left-10;
			_OSBox.Height = this.ClientSize.Height-_OSBox.Top-50;
			
			OKBtn.Left = 10;
			OKBtn.Top = _OSBox.Bottom+5;
			OKBtn.Width = 90;
			
			ExitBtn.Width = 90;
			ExitBtn.Left = _OSBox.Right-ExitBtn.Width;
			ExitBtn.Top = _OSBox.Bottom + 5;
		}

		private void OnSelectedIndexChanged(object s, EventArgs ea)
		{
			if (_LanguageListBox.SelectedIndex < 0)
			{
				return;
			}

			if (_Dirs == null)
			{
				return;
			}

			int index = _LanguageListBox.SelectedIndex;
			// Joins the chosen folder, a separator and FileName. A failed load only shows a
			// message; the controls are still relabelled afterwards.
			string fName = String.Format(_Dirs[index] + "{0}"+ FileName, Path.DirectorySeparatorChar);

			try
			{
				CLanguageSupport.LoadFromFile(fName);
			}
			catch
			{
				MessageBox.Show("ERROR(Ошибка)!!! Language file not found (Языковый файл не найден)!!!");
			}

			UpdateControlsText();

			return;
		}

		private void UpdateListBox()
		{
			_LanguageListBox.Items.Clear();
			_Dirs = Directory.GetDirectories(StartDirectory);

			for (int i = 0; i < _Dirs.Length; i++)
			{
				int index = _Dirs[i].IndexOf(StartDirectory);

				if (index >= 0)
				{
					// Shows each folder by name alone by cutting StartDirectory plus one
					// separator, so /app/lang/en under /app/lang becomes en.
					string s = _Dirs[i].Remove(0, StartDirectory.Length+1);
					_LanguageListBox.Items.Add(s);
				}
			}
		}

		private void UpdateControlsText()
		{
			Text = CLanguageSupport._G("LanguageFormText");
			OKBtn.Text = CLanguageSupport._G("LanguageFormOkText");
			_LangText.Text = CLanguageSupport._G("LanguageFormLabelText");
			ExitBtn.Text = CLanguageSupport._G("LanguageFormCancelText");
			_OSSelectionText.Text = CLanguageSupport._G("OSSelectionText");
		}

		#region Overrides
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.OKBtn = new System.Windows.Forms.Button();
			this.ExitBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// OKBtn
			// 
			this.OKBtn.Location = new System.Drawing.Point(31, 487);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(75, 23);
			this.OKBtn.TabIndex = 1;
			this.OKBtn.Text = "Применить";
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new EventHandler(this.OKBtn_Click);
			this.OKBtn.Visible = true;
			// 
			// ExitBtn
			// 
			this.ExitBtn.Location = new System.Drawing.Point(441, 487);
			this.ExitBtn.Name = "ExitBtn";
			this.ExitBtn.Size = new System.Drawing.Size(75, 23);
			this.ExitBtn.TabIndex = 1;
			this.ExitBtn.Text = "Выход";
			this.ExitBtn.UseVisualStyleBackColor = true;
			this.ExitBtn.Click += new EventHandler(this.ExitBtn_Click);
			this.ExitBtn.Visible = true;
			// 
			// CrossPlatformRun
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = false;
			this.ClientSize = new System.Drawing.Size(587, 570);
			this.Controls.Add(this.ExitBtn);
			this.Controls.Add(this.OKBtn);
			this.Name = "CrossPlatformRun";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Выбор языка (language selection)";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();
			
		}
		#endregion
		#endregion
	}
}
