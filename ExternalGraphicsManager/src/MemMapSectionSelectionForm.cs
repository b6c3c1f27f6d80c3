using System;
using System.IO;
using System.Windows.Forms;
using DalreVia;
using SCADATools;

namespace ExternalGraphicsManager
{
    /// <summary>
    /// One row of the trends table: the memory-map section recorded and the trend's name, axis
    /// names and scale. The section is chosen among the sections of the loaded map, whose names are
    /// read from the MemoryMap.dat it was loaded from (FXMemoryMap keeps no list of names).
    /// </summary>
    public class MemMapSectionSelectionForm : Form
    {
        private Label SectionLabel;
        private Label GraphicLabel;
        private Label XAxisLabel;
        private Label YAxisLabel;
        private Label ScaleLabel;
        private ComboBox SectionsCombo;
        private TextBox GraphicNameBox;
        private TextBox XAxisNameBox;
        private TextBox YAxisNameBox;
        private TextBox ScaleValueBox;
        private Button OKButton;
        private Button CancelDialogButton;

        /// <summary>
        /// Label, key and field with the same index form one row, 30 px below the previous one, so
        /// the three arrays must stay the same length. The fields take TabIndex 0 to 4, which is
        /// why the buttons use 5 and 6.
        /// </summary>
        private void InitializeComponent()
        {
            this.SectionLabel = new System.Windows.Forms.Label();
            this.GraphicLabel = new System.Windows.Forms.Label();
            this.XAxisLabel = new System.Windows.Forms.Label();
            this.YAxisLabel = new System.Windows.Forms.Label();
            this.ScaleLabel = new System.Windows.Forms.Label();
            this.SectionsCombo = new System.Windows.Forms.ComboBox();
            this.GraphicNameBox = new System.Windows.Forms.TextBox();
            this.XAxisNameBox = new System.Windows.Forms.TextBox();
            this.YAxisNameBox = new System.Windows.Forms.TextBox();
            this.ScaleValueBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelDialogButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            Label[] labels = { SectionLabel, GraphicLabel, XAxisLabel, YAxisLabel, ScaleLabel };
            string[] keys = { "SectionName", "TrendName", "Absciss", "Ordinate", "ScaleCoefficient" };
            Control[] fields = { SectionsCombo, GraphicNameBox, XAxisNameBox, YAxisNameBox, ScaleValueBox };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].AutoSize = true;
                labels[i].Location = new System.Drawing.Point(12, 15 + i * 30);
                labels[i].Text = CLanguageSupport._G(keys[i]);
                fields[i].BackColor = System.Drawing.Color.RoyalBlue;
                fields[i].ForeColor = System.Drawing.Color.White;
                fields[i].Location = new System.Drawing.Point(150, 12 + i * 30);
                fields[i].Size = new System.Drawing.Size(220, 20);
                fields[i].TabIndex = i;
                this.Controls.Add(labels[i]);
                this.Controls.Add(fields[i]);
            }
            this.SectionsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ScaleValueBox.Text = "1";
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(150, 165);
            this.OKButton.Size = new System.Drawing.Size(107, 23);
            this.OKButton.TabIndex = 5;
            this.OKButton.Text = CLanguageSupport._G("OKText");
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelDialogButton
            // 
            this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDialogButton.Location = new System.Drawing.Point(263, 165);
            this.CancelDialogButton.Size = new System.Drawing.Size(107, 23);
            this.CancelDialogButton.TabIndex = 6;
            this.CancelDialogButton.Text = CLanguageSupport._G("CancelText");
            // 
            // MemMapSectionSelectionForm
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelDialogButton;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(384, 200);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelDialogButton);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MemMapSectionSelectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = CLanguageSupport._G("MemMapAndTrendsConformitySettings");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CSCADAApp App { get { return (CSCADAApp)CWinApp.App; } }

        public MemMapSectionSelectionForm()
        {
            InitializeComponent();
            // The path is resolved under the RootDir directory. A missing file throws here, after
            // InitializeComponent has already run.
            using (StreamReader sr = new StreamReader(App.DirectoryManager.FilePath("RootDir", "MemoryMap.dat")))
            {
                // The first two lines are the header and the version, as FXMemoryMap.Load reads them;
                // each further line is "name=length[,buffers]".
                sr.ReadLine();
                sr.ReadLine();
                string line, name, value;
                while ((line = sr.ReadLine()) != null)
                {
                    CSCADAApp.GetSParams(line, out name, out value);
                    // Only names that the loaded map resolves are offered, and they are trimmed. A
                    // name listed twice in the file is offered twice.
                    if (name != null && App.MemoryMap.GetSectionIndex(name.Trim()) >= 0)
                        SectionsCombo.Items.Add(name.Trim());
                }
            }
        }

        /// <summary>
        /// Empty while no section is chosen; a name the map does not hold selects nothing.
        /// </summary>
        public string SectionName
        {
            get { return SectionsCombo.SelectedIndex < 0 ? "" : (string)SectionsCombo.SelectedItem; }
            set { SectionsCombo.SelectedIndex = SectionsCombo.Items.IndexOf(value); }
        }

        public string GraphicName
        {
            get { return GraphicNameBox.Text; }
            set { GraphicNameBox.Text = value; }
        }

        public string XAxisName
        {
            get { return XAxisNameBox.Text; }
            set { XAxisNameBox.Text = value; }
        }

        public string YAxisName
        {
            get { return YAxisNameBox.Text; }
            set { YAxisNameBox.Text = value; }
        }

        /// <summary>
        /// Read and written under the current culture, like the settings table's scale column.
        /// </summary>
        public double ScaleValue
        {
            // Throws FormatException on text that is not a number. OKButton_Click closes with OK
            // only once the text parses.
            get { return double.Parse(ScaleValueBox.Text); }
            set { ScaleValueBox.Text = value.ToString(); }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // A scale that is not a number keeps the dialog open.
            double d;
            if (double.TryParse(ScaleValueBox.Text, out d))
                DialogResult = DialogResult.OK;
        }
    }
}
