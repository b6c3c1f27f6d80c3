using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using NormeVia.MemMapMaker;

namespace NormeVia.DoingDiscriber
{
    /// <summary>
    /// Editor of one memory condition of a state: the section (from the manager's memory map) and
    /// its AND mask and result, one hex byte per byte of the section. Edits go straight into the
    /// SECTIONSTRUCT handed in.
    /// </summary>
    public class MaskResultsControl : Panel
    {
        public delegate void RemoveDelegate(object sender);
        public event RemoveDelegate Remove = null;

        private ComboBox SectionCombo = new ComboBox();
        private TextBox MaskEdit = new TextBox();
        private TextBox ResultEdit = new TextBox();
        private Button RemoveBtn = new Button();
        private Label SectionLabel = new Label();
        private Label MaskLabel = new Label();
        private Label ResultLabel = new Label();
        private CGraphObjectsManager _ref2GraphManager = null;
        private SECTIONSTRUCT _Section = null;
        private bool _bFilling = false;

        public MaskResultsControl(CGraphObjectsManager ref2Manager, SECTIONSTRUCT section)
        {
            _ref2GraphManager = ref2Manager;
            _Section = section;
            BackColor = Color.RoyalBlue;
            ForeColor = Color.White;
            Height = 110;
            SectionLabel.Text = CLanguageSupport._G("SectionName");
            SectionLabel.SetBounds(5, 6, 80, 20);
            SectionCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            SectionCombo.SetBounds(90, 3, 160, 21);
            SectionCombo.SelectedIndexChanged += new EventHandler(SectionCombo_SelectedIndexChanged);
            RemoveBtn.Text = "X";
            RemoveBtn.ForeColor = Color.Black;
            RemoveBtn.Size = new Size(22, 22);
            RemoveBtn.Click += new EventHandler(RemoveBtn_Click);
            MaskLabel.Text = CLanguageSupport._G("AndMaskBytes");
            MaskLabel.SetBounds(5, 32, 80, 20);
            ResultLabel.Text = CLanguageSupport._G("ResultBytes");
            ResultLabel.SetBounds(5, 70, 80, 20);
            MaskEdit.Multiline = ResultEdit.Multiline = true;
            MaskEdit.ScrollBars = ResultEdit.ScrollBars = ScrollBars.Vertical;
            MaskEdit.Left = ResultEdit.Left = 90;
            MaskEdit.Top = 30;
            ResultEdit.Top = 68;
            MaskEdit.Height = ResultEdit.Height = 36;
            MaskEdit.TextChanged += new EventHandler(BytesEdit_TextChanged);
            ResultEdit.TextChanged += new EventHandler(BytesEdit_TextChanged);
            MaskEdit.Leave += new EventHandler(BytesEdit_Leave);
            ResultEdit.Leave += new EventHandler(BytesEdit_Leave);
            Controls.AddRange(new Control[] { SectionLabel, SectionCombo, RemoveBtn, MaskLabel, MaskEdit, ResultLabel, ResultEdit });
            // A new condition takes the first section at once, so it is never saved without a
            // section or masks.
            FillValues();
        }

        /// <summary>
        /// Lists the manager's sections and shows the condition; a new condition (no section yet)
        /// gets the first one, and masks are sized to the section's byte length. A condition on a
        /// section the map lacks is shown as it is.
        /// </summary>
        public void FillValues()
        {
            _bFilling = true;
            SectionCombo.Items.Clear();
            int sel = -1;
            for (int i = 0; i < _ref2GraphManager.MemMapSectionsInfo.Count; i++)
            {
                SectionCombo.Items.Add(_ref2GraphManager.MemMapSectionsInfo[i].RegName);
                if (_ref2GraphManager.MemMapSectionsInfo[i].RegName == _Section.RegName) sel = i;
            }
            if (sel < 0 && string.IsNullOrEmpty(_Section.RegName) && SectionCombo.Items.Count > 0) sel = 0;
            _bFilling = false;
            SectionCombo.SelectedIndex = sel;
            if (sel < 0) ShowBytes();
        }

        void SectionCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bFilling || SectionCombo.SelectedIndex < 0) return;
            SECTIONSTRUCT info = _ref2GraphManager.MemMapSectionsInfo[SectionCombo.SelectedIndex];
            _Section.RegName = info.RegName;
            _Section.AndMaskBytes = Resize(_Section.AndMaskBytes, info.BytesQuantity);
            _Section.ResultBytes = Resize(_Section.ResultBytes, info.BytesQuantity);
            ShowBytes();
        }

        private static byte[] Resize(byte[] src, int length)
        {
            byte[] dst = new byte[Math.Max(0, length)];
            if (src != null) Array.Copy(src, dst, Math.Min(src.Length, dst.Length));
            return dst;
        }

        private void ShowBytes()
        {
            _bFilling = true;
            MaskEdit.Text = BytesToText(_Section.AndMaskBytes);
            ResultEdit.Text = BytesToText(_Section.ResultBytes);
            MaskEdit.BackColor = ResultEdit.BackColor = SystemColors.Window;
            _bFilling = false;
        }

        private static string BytesToText(byte[] bytes)
        {
            if (bytes == null) return "";
            string[] s = new string[bytes.Length];
            for (int i = 0; i < bytes.Length; i++) s[i] = bytes[i].ToString("X2");
            return string.Join(" ", s);
        }

        /// <summary>
        /// Hex bytes separated by blanks; null unless there are exactly length of them.
        /// </summary>
        private static byte[] TextToBytes(string text, int length)
        {
            string[] parts = text.Split(new char[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != length) return null;
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
                if (!byte.TryParse(parts[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i])) return null;
            return bytes;
        }

        void BytesEdit_TextChanged(object sender, EventArgs e)
        {
            if (_bFilling || _Section.AndMaskBytes == null) return;
            TextBox edit = sender as TextBox;
            byte[] bytes = TextToBytes(edit.Text, _Section.AndMaskBytes.Length);
            // A text that is not a full set of bytes is shown red and leaves the condition as it was.
            edit.BackColor = bytes == null ? Color.LightCoral : SystemColors.Window;
            if (bytes == null) return;
            if (edit == MaskEdit) _Section.AndMaskBytes = bytes;
            else _Section.ResultBytes = bytes;
        }

        void BytesEdit_Leave(object sender, EventArgs e)
        {
            ShowBytes();
        }

        void RemoveBtn_Click(object sender, EventArgs e)
        {
            if (Remove != null) Remove(this);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (RemoveBtn == null) return;
            RemoveBtn.Location = new Point(ClientSize.Width - RemoveBtn.Width - 3, 3);
            MaskEdit.Width = ResultEdit.Width = Math.Max(20, ClientSize.Width - MaskEdit.Left - 5);
        }
    }
}
