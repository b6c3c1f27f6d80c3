namespace MnemoSchemaEditor
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using NormeVia;

    /// <summary>
    /// Edits a text label: its text, font, colours, alignment and object number.
    /// </summary>
    public class TextEditorAdjustmentsForm : Form
    {
        private CGraphObjectsManager _Manager;
        private TextBox TextEdit = new TextBox();
        private Button FontButton = new Button();
        private Button ForeColorButton = new Button();
        private Button BackColorButton = new Button();
        private ComboBox HAlignBox = new ComboBox();
        private ComboBox VAlignBox = new ComboBox();
        private NumericUpDown NumberUpDown = new NumericUpDown();
        private Font _TextFont = new Font("Arial", 20, FontStyle.Bold);
        private Color _ForeColor = Color.White;
        private Color _BackColor = Color.Black;
        /// <summary>
        /// The order here is the order of the combo box items, so a selected index is also an index
        /// into this array.
        /// </summary>
        private static readonly enmHorizAlign[] HAligns = { enmHorizAlign.haLeft, enmHorizAlign.haCenter, enmHorizAlign.haRight };
        /// <summary>
        /// The order here is the order of the combo box items, so a selected index is also an index
        /// into this array.
        /// </summary>
        private static readonly enmVertAlign[] VAligns = { enmVertAlign.vaTop, enmVertAlign.vaCenter, enmVertAlign.vaBottom };

        /// <summary>
        /// Initializes a new instance of the <see cref="TextEditorAdjustmentsForm"/> class.
        /// </summary>
        public TextEditorAdjustmentsForm(CGraphObjectsManager manager)
        {
            _Manager = manager;
            this.Text = CLanguageSupport._G("TextProperties");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(360, 320);
            TextEdit.Name = "TextEdit";
            TextEdit.Multiline = true;
            TextEdit.SetBounds(10, 10, 340, 80);
            AddRow("Font", 100, FontButton, "FontButton");
            FontButton.Click += FontButton_Click;
            AddRow("ForeColor", 130, ForeColorButton, "ForeColorButton");
            ForeColorButton.Click += delegate { ObjectForeColor = PickColor(_ForeColor); };
            AddRow("BackColor", 160, BackColorButton, "BackColorButton");
            BackColorButton.Click += delegate { ObjectBackColor = PickColor(_BackColor); };
            AddRow("HorizAlign", 190, HAlignBox, "HAlignBox");
            AddRow("VertAlign", 220, VAlignBox, "VAlignBox");
            foreach (enmHorizAlign a in HAligns) HAlignBox.Items.Add(a.ToString());
            foreach (enmVertAlign a in VAligns) VAlignBox.Items.Add(a.ToString());
            HAlignBox.DropDownStyle = VAlignBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Starting at index 0 means the HAlign and VAlign getters never index the arrays with
            // -1.
            HAlignBox.SelectedIndex = VAlignBox.SelectedIndex = 0;
            AddRow("ObjectNumber", 250, NumberUpDown, "NumberUpDown");
            // Raising Maximum to uint.MaxValue lets every uint ObjectNumber be assigned. The
            // minimum stays at its default of 0.
            NumberUpDown.Maximum = uint.MaxValue;
            Button ok = new Button();
            ok.Name = "OkButton";
            ok.Text = CLanguageSupport._G("ОКText");
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(190, 285, 75, 25);
            Button cancel = new Button();
            cancel.Name = "CancelButton";
            cancel.Text = CLanguageSupport._G("CancelText");
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(275, 285, 75, 25);
            // This runs after AddRow, so it overrides the 230-pixel width that AddRow gave the
            // control.
            NumberUpDown.Width = 160;
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Controls.AddRange(new Control[] { TextEdit, ok, cancel });
            // Going through the setter fills in the font button caption for the default font.
            TextFont = _TextFont;
        }

        private void AddRow(string key, int y, Control c, string name)
        {
            Label l = new Label();
            l.Text = CLanguageSupport._G(key);
            l.SetBounds(10, y + 3, 110, 20);
            c.Name = name;
            c.SetBounds(120, y, 230, 24);
            this.Controls.Add(l);
            this.Controls.Add(c);
        }

        /// <summary>
        /// On cancel the colour passed in comes back unchanged. The result keeps whatever alpha the
        /// colour form gives it.
        /// </summary>
        private static Color PickColor(Color c)
        {
            ColorAdjustmentForm cf = new ColorAdjustmentForm();
            cf.ForeColor = c;
            return cf.ShowDialog() == DialogResult.OK ? cf.ForeColor : c;
        }

        private void FontButton_Click(object sender, EventArgs e)
        {
            FontDialog fd = new FontDialog();
            fd.Font = _TextFont;
            if (fd.ShowDialog() == DialogResult.OK)
            {
                TextFont = fd.Font;
            }
        }

        public string StringText
        {
            // Line breaks are returned as "\n". For example, "a\r\nb" in the box becomes "a\nb".
            get { return TextEdit.Text.Replace("\r\n", "\n"); }
            // Collapsing "\r\n" first means "\r\n" and "\n" both end up as "\r\n" rather than
            // "\r\r\n". A null value gives an empty box.
            set { TextEdit.Text = (value ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        public Font TextFont
        {
            get { return _TextFont; }
            set
            {
                // A null font is ignored, so the previous font and caption stay.
                if (value == null) return;
                _TextFont = value;
                FontButton.Text = value.Name + ", " + value.SizeInPoints.ToString() + ", " + value.Style.ToString();
            }
        }

        public Color ObjectForeColor
        {
            get { return _ForeColor; }
            // The swatch is drawn opaque, but the stored colour keeps its alpha.
            set { _ForeColor = value; ForeColorButton.BackColor = Color.FromArgb(255, value); }
        }

        public Color ObjectBackColor
        {
            get { return _BackColor; }
            set { _BackColor = value; BackColorButton.BackColor = Color.FromArgb(255, value); }
        }

        public enmHorizAlign HAlign
        {
            get { return HAligns[HAlignBox.SelectedIndex]; }
            // A value missing from HAligns makes IndexOf return -1, which falls back to the first
            // entry.
            set { HAlignBox.SelectedIndex = Math.Max(0, Array.IndexOf(HAligns, value)); }
        }

        public enmVertAlign VAlign
        {
            get { return VAligns[VAlignBox.SelectedIndex]; }
            // A value missing from VAligns makes IndexOf return -1, which falls back to the first
            // entry.
            set { VAlignBox.SelectedIndex = Math.Max(0, Array.IndexOf(VAligns, value)); }
        }

        public uint ObjectNumber
        {
            // Minimum 0 and Maximum uint.MaxValue keep the value within the uint range.
            get { return (uint)NumberUpDown.Value; }
            set { NumberUpDown.Value = value; }
        }
    }
}
