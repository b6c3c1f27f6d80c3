namespace MnemoSchemaEditor
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Chooses the language: the languages are the subfolders of StartDirectory, and the one
    /// chosen has its FileName loaded into NormeVia's language table.
    /// </summary>
    public class LanguageForm : Form
    {
        private ListBox _LanguageListBox = new ListBox();
        private Button _OkBtn = new Button();
        private Button _CancelBtn = new Button();
        private string[] _Dirs = new string[0];
        private string _startDirectory = "";

        /// <summary>
        /// Gets or sets the name of the language file inside a language folder.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the folder whose subfolders are the languages.
        /// </summary>
        public string StartDirectory
        {
            get { return _startDirectory; }
            set
            {
                _startDirectory = value;
                _LanguageListBox.Items.Clear();
                _Dirs = Directory.Exists(value) ? Directory.GetDirectories(value) : new string[0];
                Array.Sort(_Dirs);
                foreach (string d in _Dirs)
                    _LanguageListBox.Items.Add(Path.GetFileName(d));
                if (_Dirs.Length > 0)
                    _LanguageListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageForm"/> class.
        /// </summary>
        public LanguageForm()
        {
            this.Text = "Language";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(260, 220);
            _LanguageListBox.Name = "LanguageListBox";
            _LanguageListBox.SetBounds(10, 10, 240, 165);
            _LanguageListBox.SelectedIndexChanged += OnSelectedIndexChanged;
            _LanguageListBox.DoubleClick += delegate { _OkBtn.PerformClick(); };
            _OkBtn.Name = "OkButton";
            _OkBtn.Text = "OK";
            _OkBtn.SetBounds(10, 185, 90, 25);
            _OkBtn.Click += OnOk;
            _CancelBtn.Name = "CancelButton";
            _CancelBtn.Text = "Cancel";
            _CancelBtn.SetBounds(160, 185, 90, 25);
            _CancelBtn.DialogResult = DialogResult.Cancel;
            this.AcceptButton = _OkBtn;
            this.CancelButton = _CancelBtn;
            this.Controls.AddRange(new Control[] { _LanguageListBox, _OkBtn, _CancelBtn });
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_LanguageListBox.SelectedIndex < 0)
            {
                return;
            }

            string fName = Path.Combine(_Dirs[_LanguageListBox.SelectedIndex], FileName ?? "");
            try
            {
                NormeVia.CLanguageSupport.LoadFromFile(fName);
            }
            catch
            {
                MessageBox.Show("Language file not found: " + fName);
                return;
            }

            this.Text = NormeVia.CLanguageSupport._G("LanguageFormText");
            _OkBtn.Text = NormeVia.CLanguageSupport._G("LanguageFormOkText");
            _CancelBtn.Text = NormeVia.CLanguageSupport._G("LanguageFormCancelText");
        }

        private void OnOk(object sender, EventArgs e)
        {
            // Without a language there is no table to work with.
            if (_LanguageListBox.SelectedIndex < 0)
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
        }
    }
}
