/*
 * Edits the mapping from sound names to sound players held by a ScadaSoundManager, and saves or
 * loads that mapping as scheme files. Initialize fills the list box from the manager's
 * SoundPlayers keys and the combo box from the *.shh files in the schemes directory. Picking a
 * list entry shows its file path, and picking a combo entry loads that scheme into the players.
 * Browse, remove and play act on the player under the selected list entry, and the changes land in
 * the manager directly. The _NeedNoUpdateCombobox flag is raised around each programmatic change
 * of the combo box so that its selection handler does not reload a scheme.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using DalreVia;
using System.Runtime.Serialization.Formatters.Binary;


namespace SCADATools {
	public class SoundsAdjustmentsForm : System.Windows.Forms.Form {

		/// <summary>
		/// Name of the scheme last loaded or saved; it holds only a name present in the combo box
		/// list, or an empty string.
		/// </summary>
		protected string _CurrentSoundSchemaName;

		private CDirectoryManager DirectoryManager {
			get {
				return ((CSCADAApp)(CWinApp.App)).DirectoryManager;
			}
		}

		public string CurrentSoundSchemaName {
			get {
				return this._CurrentSoundSchemaName;
			}
			// Only a name already in the combo box list is accepted; any other value, including
			// one whose file was just deleted, clears both the field and the combo text. Setting
			// SelectedItem raises SchemsComboBox_SelectedIndexChanged, so callers raise
			// _NeedNoUpdateCombobox first.
			set {
				string name = value;

				if (SchemsComboBox.Items.Contains(name)) {
					SchemsComboBox.SelectedItem = name;
					this._CurrentSoundSchemaName = name;
				}

				else {
					this._CurrentSoundSchemaName = "";
					SchemsComboBox.Text = this._CurrentSoundSchemaName;
				}
			}
		}
		
		/// <summary>
		/// Set by Initialize; the event handlers dereference it, so Initialize has to run before
		/// the user can act on the form.
		/// </summary>
		protected ScadaSoundManager _SoundManager = null;
		///аттрибуты для визуализованой части
		private System.Windows.Forms.TextBox SoundFilePathEdit;
		private System.Windows.Forms.Button SoundFileBrowse;
		private System.Windows.Forms.Button AddSoundSection;
		private System.Windows.Forms.Button RemoveSound;
		private System.Windows.Forms.Button OnOKBtn;
		private System.Windows.Forms.Button OnCancelBtn;
		private System.Windows.Forms.Button PlaySound;
		private System.Windows.Forms.GroupBox groupe1;
		private System.Windows.Forms.Button RemoveSoundSchema;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button SaveSoundSchemaAs;
		private System.Windows.Forms.ListBox SoundsListBox;
		private System.Windows.Forms.ComboBox SchemsComboBox;

		public SoundsAdjustmentsForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void Initialize(ScadaSoundManager soundmanager) {
			SoundsListBox.Items.Clear();
			SchemsComboBox.Items.Clear();
			_SoundManager = soundmanager;
			// With no players the method returns before the combo box is refilled, leaving it
			// empty.
			if (soundmanager.Count == 0)
				return;
			foreach (DictionaryEntry var in soundmanager.SoundPlayers) {
				(SoundsListBox.Items).Add(var.Key);				
			}
			// Selecting the first entry raises SoundsListBox_SelectedIndexChanged, which shows
			// that sound's path.
			SoundsListBox.SelectedItem = SoundsListBox.Items[0];
			// Raised so that refilling and reselecting the combo box below does not load a scheme
			// over the players just listed.
			_NeedNoUpdateCombobox = true;
			
			UpdateSchemasCombobox();
			// The refilled list shows the current scheme again, as after saving one.
			CurrentSoundSchemaName = _CurrentSoundSchemaName ?? "";
			_NeedNoUpdateCombobox = false;
			  
		}


		private void SoundFileBrowse_Click(object sender, System.EventArgs e)
		{
				// Initialize and setup OpenFileDialog:

				Stream myStream;
				OpenFileDialog openFileDlg = new OpenFileDialog();

				// The dialog starts in the sounds directory resolved from the manager's key.
				openFileDlg.InitialDirectory	= DirectoryManager.Get(_SoundManager.SoundsDirKey);
				openFileDlg.Filter				= "wav files (*.wav)|*.wav|All files (*.wav)|*.wav";
				openFileDlg.FilterIndex			= 2;
				openFileDlg.RestoreDirectory	= true;
				if (openFileDlg.ShowDialog() == DialogResult.OK) {
					// The opened stream is not read; it is closed once the player has been built.
					if ((myStream = openFileDlg.OpenFile()) != null) {
						string sLocation = openFileDlg.FileName;
						// The text box shows the path relative to the sounds directory when one
						// can be formed, but the player always gets the absolute file name.
						if ( CDirectoryManager.TryToMakeRelativePath(DirectoryManager.Get(_SoundManager.SoundsDirKey), openFileDlg.FileName, out sLocation))
							SoundFilePathEdit.Text = sLocation;
						else
							SoundFilePathEdit.Text = openFileDlg.FileName;

						// Replaces the player stored under the selected sound name, so the
						// manager's table changes at once.
						_SoundManager.SoundPlayers[SoundsListBox.SelectedItem] = new FXSoundPlayer.SoundPlayer(openFileDlg.FileName);
						myStream.Close();
						
					}

				}
				
			

		}


		private void AddSoundSection_Click (object sender, System.EventArgs e)
		{

		}
		/// <summary>
		/// Clears the selected sound's player but keeps its name in the table, so a later save
		/// writes that entry as null.
		/// </summary>
		private void RemoveSound_Click(object sender, System.EventArgs e)
		{
			FXSoundPlayer.SoundPlayer  player = (FXSoundPlayer.SoundPlayer )_SoundManager.SoundPlayers[SoundsListBox.SelectedItem];
			_SoundManager.SoundPlayers[SoundsListBox.SelectedItem] = null;
			SoundFilePathEdit.Text = "";
		}
		private void PlaySound_Click (object sender, System.EventArgs e)
		{
			FXSoundPlayer.SoundPlayer  player = (FXSoundPlayer.SoundPlayer )_SoundManager.SoundPlayers[SoundsListBox.SelectedItem];
			if (player != null)
				player.Play();
		}

		/// <summary>
		/// Writes a scheme file named after the combo text plus .shh, asking first if it exists.
		/// The first line is #Version=0.22, formatted with the current culture. Each table entry
		/// follows as #Name=path, with the path relative to the sounds directory when possible and
		/// absolute otherwise. An empty entry is written as #Name=null.
		/// </summary>
		private void SaveSoundSchemaAs_Click(object sender, System.EventArgs e)
		{
			string sFileName = SchemsComboBox.Text;
			string sName = sFileName;
			sFileName += ".shh";
			bool bExists = File.Exists(DirectoryManager.FilePath(_SoundManager.SoundsSchemasDirKey, sFileName));
			if (bExists ) {
				DialogResult result = MessageBox.Show( CLanguageSupport._G("SameSoundSchemeIsExists"),
					CLanguageSupport._G("Saving"),
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning);
				if (result == DialogResult.Cancel)
					return;
			}	

			// File.Create truncates an existing file, which is why the overwrite prompt has to
			// come first.
			FileStream myStream = File.Create(DirectoryManager.FilePath(_SoundManager.SoundsSchemasDirKey, sFileName));
			  
			
			string str = null;
			using (StreamWriter myStreamWriter = new StreamWriter(myStream)) {
				myStreamWriter.WriteLine("#Version=" + ((double)0.22).ToString());
				foreach(DictionaryEntry pair in _SoundManager.SoundPlayers) {
					if (pair.Value != null) {
						FXSoundPlayer.SoundPlayer sound = (FXSoundPlayer.SoundPlayer )pair.Value;
						///TryMakeRelativePath функция вовзвращает false если она не может сделать относительный 
						///путь от исходного(данной просто возвращает абсолютный) 
						if ( CDirectoryManager.TryToMakeRelativePath(DirectoryManager.Get(_SoundManager.SoundsDirKey), sound.SoundLocation, out str))
							myStreamWriter.WriteLine("#" + (string)pair.Key +"="+ str);
						else
							myStreamWriter.WriteLine("#" + (string)pair.Key +"="+ sound.SoundLocation);
					}
					else 
						myStreamWriter.WriteLine("#" + (string)pair.Key +"="+ "null");
				}
			
			}
			/// Обновляем выпадающий список 
			/// Сравниваем текущую схему с обновленным списком 
			/// если она присутуствует - то выделяем ее, 
			_NeedNoUpdateCombobox = true;
			UpdateSchemasCombobox();
			CurrentSoundSchemaName = sName;
			_NeedNoUpdateCombobox = false;

		}

		/// Обновляет список Схем(только имена файлов)
		protected void UpdateSchemasCombobox() 
		{
			// The list is filled from the *.shh files; each entry is turned relative to the schemes
			// directory and its extension stripped, e.g. "Night.shh" becomes "Night".
			string[] files = Directory.GetFiles(DirectoryManager.Get(_SoundManager.SoundsSchemasDirKey), "*.shh");
			string location = null;
			SchemsComboBox.Items.Clear();
			foreach( string file in files ) 
			{
				CDirectoryManager.TryToMakeRelativePath( DirectoryManager.Get(_SoundManager.SoundsSchemasDirKey),
					file, out location );
				/// избавляемся от расширения
				int i = location.LastIndexOf(".");
				// A name without a dot is skipped rather than listed whole.
				if (i < 0) continue;
				location = location.Substring(0, i);
				SchemsComboBox.Items.Add(location);
			}			
		}

		/// <summary>
		/// When the file is missing no prompt is shown, and File.Delete, which does not throw for a
		/// missing file, runs anyway. The combo box is then refilled and the current name cleared.
		/// </summary>
		private void RemoveSoundSchema_Click(object sender, System.EventArgs e)
		{
			/// удаляем выделенный файл 
			/// обновляем выпадающий список 
			string sFileName = SchemsComboBox.Text;
			string sName = sFileName;
			sFileName += ".shh";
			bool bExists = File.Exists(DirectoryManager.FilePath(_SoundManager.SoundsSchemasDirKey, sFileName));
			if (bExists ) {
				DialogResult result = MessageBox.Show(CLanguageSupport._G("RemoveSoundScheme") +" \" " + sName +"\" ?" ,
					CLanguageSupport._G("Removing"),
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning);
				if (result == DialogResult.Cancel)
					return;
			}	

			File.Delete(DirectoryManager.FilePath(_SoundManager.SoundsSchemasDirKey, sFileName));
			/// Обновляем выпадающий список 
			/// Сравниваем текущую схему с обновленным списком 
			/// если она присутуствует - то выделяем ее, 
			_NeedNoUpdateCombobox = true;
			UpdateSchemasCombobox();
			this.CurrentSoundSchemaName = "";
			_NeedNoUpdateCombobox = false;

		}

		/// <summary>
		/// Shows the selected sound's path, relative to the sounds directory when possible; an
		/// empty slot clears the box. Any exception thrown here is swallowed.
		/// </summary>
		private void SoundsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try{
				FXSoundPlayer.SoundPlayer  player = (FXSoundPlayer.SoundPlayer)_SoundManager.SoundPlayers[SoundsListBox.SelectedItem];
				if (player != null)
				{
					string sLocation = player.SoundLocation;
					if ( CDirectoryManager.TryToMakeRelativePath(DirectoryManager.Get(_SoundManager.SoundsDirKey), player.SoundLocation, out sLocation))
						SoundFilePathEdit.Text = sLocation;
					else
						SoundFilePathEdit.Text = player.SoundLocation;
				}
				else 
				{
					SoundFilePathEdit.Text = "";
				}
			} catch {}

		}
        /// <summary>
        /// Guard raised while code changes the combo box, so SchemsComboBox_SelectedIndexChanged
        /// returns at once instead of loading a scheme.
        /// </summary>
        bool _NeedNoUpdateCombobox = false;

		private void SchemsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			/// Здесь надо загрузить выделеную схему 
			/// Очищаем все плееры 
			/// добавляем все плееры обратно 
			if (_NeedNoUpdateCombobox) return;
			string sFileName = SchemsComboBox.Text;
			string sName = sFileName;
			sFileName += ".shh";	
			bool bExists = File.Exists(DirectoryManager.FilePath(_SoundManager.SoundsSchemasDirKey, sFileName));
			// A scheme whose file has vanished only refreshes the list and clears the combo text;
			// nothing is loaded.
			if (!bExists ) {
				_NeedNoUpdateCombobox = true;
				UpdateSchemasCombobox();
				SchemsComboBox.Text = "";
				_NeedNoUpdateCombobox = false;
			}
			else {
				FileStream myStream = File.OpenRead(DirectoryManager.FilePath(_SoundManager.SoundsSchemasDirKey, sFileName));	  
				using (StreamReader myStreamReader = new StreamReader(myStream)) {
					string str = myStreamReader.ReadLine();
					string sVersion, sVersionValue;
					GetSParams(str, out sVersion, out sVersionValue);
					// The first line has to hold an '=' followed by a number in the current
					// culture's format, or Double.Parse throws.
					double dVersion = Double.Parse(sVersionValue);
					// Every listed player is cleared first, so names absent from the file, or
					// whose sound file is missing, end up empty.
					for(int i=0; i<SoundsListBox.Items.Count;i++)
						_SoundManager.SoundPlayers[SoundsListBox.Items[i]] = null;

					string parName, parValue;
					/// Игнорируем "лишние проппуски типо \n"
					
					while (! myStreamReader.EndOfStream) 
					{
						str = myStreamReader.ReadLine();
						GetSParams(str, out parName, out parValue);
						// Lines without '=' are skipped. The first character, the '#' written on
						// save, is dropped from the name.
						if (parName == null) continue;
						parName = parName.Remove(0,1);
											
						if (parValue == "null") continue;

						if (!CDirectoryManager.IsAbsolutePath(parValue)) {
							// A relative path is joined to the sounds directory with the platform
							// separator through the {0} placeholder, e.g. D:\Snd and alarm.wav
							// give D:\Snd\alarm.wav.
							parValue = String.Format((DirectoryManager.Get(_SoundManager.SoundsDirKey) + "{0}" + parValue), Path.DirectorySeparatorChar);
						}
						// Only sound files that still exist get a player; the others stay null.
						if (File.Exists(parValue)) 
						{
							_SoundManager.SoundPlayers[parName] = new FXSoundPlayer.SoundPlayer (parValue);							
						}
							
					}
					
					
				}
				


				// Refreshes the path box for the selected sound, since its player may have
				// changed.
				SoundsListBox_SelectedIndexChanged(null,null);
				_NeedNoUpdateCombobox = true;
				CurrentSoundSchemaName = SchemsComboBox.Text;
				_NeedNoUpdateCombobox = false;
			}
		}
		/// Разделяет строку на параметр и значение по символу "=", если в строке нет таого символа - возвращается null
		protected void GetSParams( string sIn, out string sParam, out string sName ) 
		{
			// Splits at the first '=', so "#Alarm=a=b.wav" gives "#Alarm" and "a=b.wav".
			sParam = null;
			sName = null;
			int index = sIn.IndexOf("=");
			if (index < 0) return;
			sParam = sIn.Substring(0,index);
			sName = sIn.Remove(0,index+1);

		}


		/// <summary>
		/// Double-clicking a sound plays it, just as the Play button does.
		/// </summary>
		private void OnDblMouseClickOnSoundList(object sender, System.EventArgs e)
		{
			FXSoundPlayer.SoundPlayer  player = (FXSoundPlayer.SoundPlayer )_SoundManager.SoundPlayers[SoundsListBox.SelectedItem];
			if (player != null)
				player.Play();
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
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds the controls. OK and Cancel carry DialogResult values, so they close the form
		/// when it is shown modally. Captions come from CLanguageSupport._G, except the fixed
		/// caption of the scheme-removal button, and the add button starts disabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.SoundFilePathEdit = new System.Windows.Forms.TextBox();
			this.SoundFileBrowse = new System.Windows.Forms.Button();
			this.AddSoundSection = new System.Windows.Forms.Button();
			this.RemoveSound = new System.Windows.Forms.Button();
			this.OnOKBtn = new System.Windows.Forms.Button();
			this.OnCancelBtn = new System.Windows.Forms.Button();
			this.PlaySound = new System.Windows.Forms.Button();
			this.groupe1 = new System.Windows.Forms.GroupBox();
			this.SoundsListBox = new System.Windows.Forms.ListBox();
			this.RemoveSoundSchema = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SaveSoundSchemaAs = new System.Windows.Forms.Button();
			this.SchemsComboBox = new System.Windows.Forms.ComboBox();
			this.groupe1.SuspendLayout();
			this.SuspendLayout();
			// 
			// SoundFilePathEdit
			// 
			this.SoundFilePathEdit.BackColor = System.Drawing.Color.RoyalBlue;
			this.SoundFilePathEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SoundFilePathEdit.ForeColor = System.Drawing.SystemColors.Menu;
			this.SoundFilePathEdit.Location = new System.Drawing.Point(18, 456);
			this.SoundFilePathEdit.Name = "SoundFilePathEdit";
			this.SoundFilePathEdit.Size = new System.Drawing.Size(326, 20);
			this.SoundFilePathEdit.TabIndex = 1;
			// 
			// SoundFileBrowse
			// 
			this.SoundFileBrowse.Location = new System.Drawing.Point(350, 455);
			this.SoundFileBrowse.Name = "SoundFileBrowse";
			this.SoundFileBrowse.Size = new System.Drawing.Size(22, 21);
			this.SoundFileBrowse.TabIndex = 2;
			this.SoundFileBrowse.Text = ">";
			this.SoundFileBrowse.UseVisualStyleBackColor = true;
			this.SoundFileBrowse.Click += new System.EventHandler(this.SoundFileBrowse_Click);
			// 
			// AddSoundSection
			// 
			this.AddSoundSection.Enabled = false;
			this.AddSoundSection.Location = new System.Drawing.Point(384, 38);
			this.AddSoundSection.Name = "AddSoundSection";
			this.AddSoundSection.Size = new System.Drawing.Size(138, 23);
			this.AddSoundSection.TabIndex = 3;
			this.AddSoundSection.Text = CLanguageSupport._G("AddSound");
			this.AddSoundSection.UseVisualStyleBackColor = true;
			this.AddSoundSection.Click += new System.EventHandler(this.AddSoundSection_Click);
			// 
			// RemoveSound
			// 
			this.RemoveSound.Location = new System.Drawing.Point(384, 67);
			this.RemoveSound.Name = "RemoveSound";
			this.RemoveSound.Size = new System.Drawing.Size(138, 23);
			this.RemoveSound.TabIndex = 4;
			this.RemoveSound.Text = CLanguageSupport._G("RemoveSound");
			this.RemoveSound.UseVisualStyleBackColor = true;
			this.RemoveSound.Click += new System.EventHandler(this.RemoveSound_Click);
			// 
			// OnOKBtn
			// 
			this.OnOKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OnOKBtn.Location = new System.Drawing.Point(116, 540);
			this.OnOKBtn.Name = "OnOKBtn";
			this.OnOKBtn.Size = new System.Drawing.Size(98, 23);
			this.OnOKBtn.TabIndex = 6;
			this.OnOKBtn.Text = CLanguageSupport._G("OKText");
			this.OnOKBtn.UseVisualStyleBackColor = true;
			// 
			// OnCancelBtn
			// 
			this.OnCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.OnCancelBtn.Location = new System.Drawing.Point(333, 540);
			this.OnCancelBtn.Name = "OnCancelBtn";
			this.OnCancelBtn.Size = new System.Drawing.Size(98, 23);
			this.OnCancelBtn.TabIndex = 7;
			this.OnCancelBtn.Text = CLanguageSupport._G("CancelText");
			this.OnCancelBtn.UseVisualStyleBackColor = true;
			// 
			// PlaySound
			// 
			this.PlaySound.Location = new System.Drawing.Point(384, 96);
			this.PlaySound.Name = "PlaySound";
			this.PlaySound.Size = new System.Drawing.Size(138, 23);
			this.PlaySound.TabIndex = 8;
			this.PlaySound.Text = CLanguageSupport._G("PlaySound");
			this.PlaySound.UseVisualStyleBackColor = true;
			this.PlaySound.Click += new System.EventHandler(this.PlaySound_Click);
			// 
			// groupe1
			// 
			this.groupe1.Controls.Add(this.SoundsListBox);
			this.groupe1.Location = new System.Drawing.Point(12, 12);
			this.groupe1.Name = "groupe1";
			this.groupe1.Size = new System.Drawing.Size(366, 402);
			this.groupe1.TabIndex = 0;
			this.groupe1.TabStop = false;
			this.groupe1.Text = CLanguageSupport._G("Sounds");
			// 
			// SoundsListBox
			// 
			this.SoundsListBox.BackColor = System.Drawing.Color.RoyalBlue;
			this.SoundsListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.SoundsListBox.ForeColor = System.Drawing.SystemColors.Menu;
			this.SoundsListBox.FormattingEnabled = true;
			this.SoundsListBox.IntegralHeight = false;
			this.SoundsListBox.Location = new System.Drawing.Point(6, 19);
			this.SoundsListBox.Name = "SoundsListBox";
			this.SoundsListBox.Size = new System.Drawing.Size(354, 375);
			this.SoundsListBox.TabIndex = 0;
			this.SoundsListBox.UseTabStops = false;
			this.SoundsListBox.DoubleClick += new System.EventHandler(this.OnDblMouseClickOnSoundList);
			this.SoundsListBox.SelectedIndexChanged += new System.EventHandler(this.SoundsListBox_SelectedIndexChanged);
			// 
			// RemoveSoundSchema
			// 
			this.RemoveSoundSchema.Location = new System.Drawing.Point(384, 385);
			this.RemoveSoundSchema.Name = "RemoveSoundSchema";
			this.RemoveSoundSchema.Size = new System.Drawing.Size(138, 23);
			this.RemoveSoundSchema.TabIndex = 12;
			this.RemoveSoundSchema.Text = "Удалить схему";
			this.RemoveSoundSchema.UseVisualStyleBackColor = true;
			this.RemoveSoundSchema.Click += new System.EventHandler(this.RemoveSoundSchema_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 440);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(172, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = CLanguageSupport._G("SoundFileLocation");
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(15, 479);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(136, 13);
			this.label2.TabIndex = 13;
			this.label2.Text = CLanguageSupport._G("CurrentSoundsScheme");
			// 
			// SaveSoundSchemaAs
			// 
			this.SaveSoundSchemaAs.Location = new System.Drawing.Point(384, 356);
			this.SaveSoundSchemaAs.Name = "SaveSoundSchemeAs";
			this.SaveSoundSchemaAs.Size = new System.Drawing.Size(138, 23);
			this.SaveSoundSchemaAs.TabIndex = 15;
			this.SaveSoundSchemaAs.Text = CLanguageSupport._G("SaveScheme");
			this.SaveSoundSchemaAs.UseVisualStyleBackColor = true;
			this.SaveSoundSchemaAs.Click += new System.EventHandler(this.SaveSoundSchemaAs_Click);
			// 
			// SchemsComboBox
			// 
			this.SchemsComboBox.BackColor = System.Drawing.Color.RoyalBlue;
			this.SchemsComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SchemsComboBox.ForeColor = System.Drawing.SystemColors.Menu;
			this.SchemsComboBox.FormattingEnabled = true;
			this.SchemsComboBox.Location = new System.Drawing.Point(18, 495);
			this.SchemsComboBox.Name = "SchemsComboBox";
			this.SchemsComboBox.Size = new System.Drawing.Size(326, 21);
			this.SchemsComboBox.TabIndex = 16;
			this.SchemsComboBox.SelectedIndexChanged += new System.EventHandler(this.SchemsComboBox_SelectedIndexChanged);
			// 
			// SoundsAdjustmentsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.RoyalBlue;
			this.ClientSize = new System.Drawing.Size(532, 576);
			this.Controls.Add(this.SchemsComboBox);
			this.Controls.Add(this.SaveSoundSchemaAs);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.SoundFileBrowse);
			this.Controls.Add(this.SoundFilePathEdit);
			this.Controls.Add(this.RemoveSoundSchema);
			this.Controls.Add(this.groupe1);
			this.Controls.Add(this.PlaySound);
			this.Controls.Add(this.OnCancelBtn);
			this.Controls.Add(this.OnOKBtn);
			this.Controls.Add(this.RemoveSound);
			this.Controls.Add(this.AddSoundSection);
			this.ForeColor = System.Drawing.SystemColors.Menu;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SoundsAdjustmensForm";
			this.Opacity = 0.95;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = CLanguageSupport._G("SoundSettings");
			this.TopMost = true;
			this.groupe1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

	}
}
