/*
 * A modal dialog for editing one section record. On show, SetDataToEdits copies SectionData into
 * the text boxes. On Apply, DiagnosticEditValues parses the boxes into a new SECTIONSTRUCT and
 * stops at the first bad field, with focus left on it. Only when every check passes does the form
 * set DialogResult.OK and close; Cancel closes it without reading the boxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia.MemMapMaker
{
    /// <summary>
    /// Shown modally; the caller reads SectionData only after DialogResult.OK.
    /// </summary>
    public class EditMemMapDataForm : Form
    {
        /// <summary>
        /// No separate flag backs InsertMode; this box's Enabled state is the flag itself.
        /// </summary>
        private TextBox InsertToEdit;
        private TextBox SectionNameEdit;
        private TextBox BytesQuantityEdit;
        private TextBox BuffersQuantityEdit;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Button OkBtn;
        private Button CancelBtn;
        private TextBox StartValueEdit;
        private Label label5;
        /// <summary>
        /// InitializeComponent never assigns this, so Dispose skips it while it stays null.
        /// </summary>
        private IContainer components = null;

        public EditMemMapDataForm()
        {
            InitializeComponent();
            // Both fields start disabled; InsertToEdit is switched on only through InsertMode, and
            // StartValueEdit is never enabled here.
            InsertToEdit.Enabled = false;
            StartValueEdit.Enabled = false;
            this.Width++;
        }
        /// <summary>
        /// Редактируемые данные секции
        /// </summary>
        public SECTIONSTRUCT SectionData
        {
            get
            {
                return _secStruct;
            }
            set
            { _secStruct = value;
            }
        }
        /// <summary>
        /// Starts as a new instance, so SectionData is never null unless a caller sets it to null.
        /// </summary>
        SECTIONSTRUCT _secStruct = new SECTIONSTRUCT();

        /// <summary>
        /// Заносит текущие значения секции данных в поля редактирования
        /// </summary>
        public bool SetDataToEdits()
        {
            // If SectionData was set to null, the first member access throws, the handler catches
            // it, and the method returns false with the boxes only partly filled.
            try
            {
                // When insert mode is off, the insert field keeps whatever text it had; InsertMode
                // must be set before this call for InsertIndex to be shown.
                if (InsertToEdit.Enabled)
                    InsertToEdit.Text = SectionData.InsertIndex.ToString();

                SectionNameEdit.Text = SectionData.RegName;
                BuffersQuantityEdit.Text = SectionData.BuffQuantity.ToString();
                BytesQuantityEdit.Text = SectionData.BytesQuantity.ToString();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Возвращает true, если ручная вставка данных в ячейку включена
        /// </summary>
        public bool InsertMode
        {
            get
            {
                return InsertToEdit.Enabled;
            }
            set
            {
                InsertToEdit.Enabled = value;
            }
        }
        /// <summary>
        /// Диагностика правильности введенных значений
        /// </summary>
        private bool DiagnosticEditValues()
        {
            // A fresh instance is assigned before any check, so after a failed validation
            // SectionData holds only the fields filled before the failing one, and the values
            // passed in by the caller are lost.
            SectionData = new SECTIONSTRUCT();
            
            try
            {
                // With insert mode off, InsertIndex is left at whatever the new instance starts
                // with.
                if (InsertMode)
                {
                    // int.Parse throws on "" or "1.5" but accepts " 3 " and "-2", because leading
                    // and trailing spaces and a sign are allowed.
                    SectionData.InsertIndex = int.Parse(InsertToEdit.Text);
                    // Zero is rejected as an insert position; negative numbers pass this check.
                    if (SectionData.InsertIndex == 0)
                        throw new ArgumentException();
                }
            }
            catch
            {
                // The checks run insert, name, bytes, buffers in that order, and each returns at
                // its first error. So only one message appears per click, for the earliest bad
                // field.
                MessageBox.Show(CLanguageSupport._G("ErrorAtInsertField"));
                InsertToEdit.Select();
                return false;
            }

            try
            {
                // An empty name is rejected, but a name of only spaces is accepted.
                if (SectionNameEdit.Text == "")
                    throw new ArgumentException();
                // Assigned only after the check; it works because SECTIONSTRUCT is a reference
                // type, so these writes land in the object the getter returns.
                SectionData.RegName = SectionNameEdit.Text;
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorAtNameField"));
                SectionNameEdit.Select();
                return false;
            }

            try
            {
                // Negative or zero byte and buffer counts pass, since only the int parse can fail;
                // an out-of-range number throws OverflowException and lands in the same handler.
                SectionData.BytesQuantity = int.Parse(BytesQuantityEdit.Text);
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorAtBytesQuantityField"));
                BytesQuantityEdit.Select();
                return false;
            }

            try
            {
                // Same parse rules as the byte count; "+4" and " 4" both give 4.
                SectionData.BuffQuantity = int.Parse(BuffersQuantityEdit.Text);
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorAtBuffQuantityField"));
                BuffersQuantityEdit.Select();
                return false;
            }
            return true;
        }
        private void OkBtn_Click(object sender, EventArgs e)
        {
            // On failure DialogResult is left unchanged, so the dialog stays open with focus on
            // the faulty field.
            if (DiagnosticEditValues())
            {
                // Setting DialogResult on a form shown with ShowDialog closes it.
                DialogResult = DialogResult.OK;
            }
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // No validation runs, so SectionData is the caller's object unless an earlier failed
            // Apply had already replaced it.
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The five edit boxes sit at x = 4, 162, 320, 478 and 636, each 152 wide with a 6-pixel
        /// gap. The last ends at 788, inside the 792-wide client area. Captions are set once here,
        /// so they stay fixed for the life of the form.
        /// </summary>
        private void InitializeComponent()
        {
            InsertToEdit = new TextBox();
            SectionNameEdit = new TextBox();
            BytesQuantityEdit = new TextBox();
            BuffersQuantityEdit = new TextBox();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            OkBtn = new Button();
            CancelBtn = new Button();
            StartValueEdit = new TextBox();
            label5 = new Label();
            this.SuspendLayout();
            // 
            // InsertToEdit
            // 
            InsertToEdit.BackColor = Color.RoyalBlue;
            InsertToEdit.BorderStyle = BorderStyle.FixedSingle;
            InsertToEdit.ForeColor = Color.White;
            InsertToEdit.Location = new Point(4, 28);
            InsertToEdit.Name = "InsertToEdit";
            InsertToEdit.Size = new Size(152, 20);
            InsertToEdit.TabIndex = 0;
            InsertToEdit.TextAlign = HorizontalAlignment.Right;
            // 
            // SectionNameEdit
            // 
            SectionNameEdit.BackColor = Color.RoyalBlue;
            SectionNameEdit.BorderStyle = BorderStyle.FixedSingle;
            SectionNameEdit.ForeColor = Color.White;
            SectionNameEdit.Location = new Point(162, 28);
            SectionNameEdit.Name = "SectionNameEdit";
            SectionNameEdit.Size = new Size(152, 20);
            SectionNameEdit.TabIndex = 0;
            SectionNameEdit.TextAlign = HorizontalAlignment.Right;
            // 
            // BytesQuantityEdit
            // 
            BytesQuantityEdit.BackColor = Color.RoyalBlue;
            BytesQuantityEdit.BorderStyle = BorderStyle.FixedSingle;
            BytesQuantityEdit.ForeColor = Color.White;
            BytesQuantityEdit.Location = new Point(320, 28);
            BytesQuantityEdit.Name = "BytesQuantityEdit";
            BytesQuantityEdit.Size = new Size(152, 20);
            BytesQuantityEdit.TabIndex = 0;
            BytesQuantityEdit.TextAlign = HorizontalAlignment.Right;
            // 
            // BuffersQuantityEdit
            // 
            BuffersQuantityEdit.BackColor = Color.RoyalBlue;
            BuffersQuantityEdit.BorderStyle = BorderStyle.FixedSingle;
            BuffersQuantityEdit.ForeColor = Color.White;
            BuffersQuantityEdit.Location = new Point(478, 28);
            BuffersQuantityEdit.Name = "BuffersQuantityEdit";
            BuffersQuantityEdit.Size = new Size(152, 20);
            BuffersQuantityEdit.TabIndex = 0;
            BuffersQuantityEdit.TextAlign = HorizontalAlignment.Right;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(205, 12);
            label1.Name = "label1";
            label1.Size = new Size(68, 13);
            label1.TabIndex = 1;
            label1.Text = CLanguageSupport._G("SectionName");
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(344, 12);
            label2.Name = "label2";
            label2.Size = new Size(92, 13);
            label2.TabIndex = 1;
            label2.Text = CLanguageSupport._G("BytesQuantity");
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(493, 12);
            label3.Name = "label3";
            label3.Size = new Size(112, 13);
            label3.TabIndex = 1;
            label3.Text = CLanguageSupport._G("BuffQuantity");
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(27, 12);
            label4.Name = "label4";
            label4.Size = new Size(94, 13);
            label4.TabIndex = 1;
            label4.Text = CLanguageSupport._G("InsertAt");
            // 
            // OkBtn
            // 
            OkBtn.ForeColor = Color.Black;
            OkBtn.Location = new Point(95, 64);
            OkBtn.Name = "OkBtn";
            OkBtn.Size = new Size(75, 23);
            OkBtn.TabIndex = 2;
            OkBtn.Text = CLanguageSupport._G("ApplyText");
            OkBtn.UseVisualStyleBackColor = true;
            OkBtn.Click += new EventHandler(OkBtn_Click);
            // 
            // CancelBtn
            // 
            CancelBtn.ForeColor = Color.Black;
            CancelBtn.Location = new Point(589, 64);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Size = new Size(75, 23);
            CancelBtn.TabIndex = 2;
            CancelBtn.Text = CLanguageSupport._G("CancelText");
            CancelBtn.UseVisualStyleBackColor = true;
            CancelBtn.Click += new EventHandler(CancelBtn_Click);
            // 
            // StartValueEdit
            // 
            StartValueEdit.BackColor = Color.RoyalBlue;
            StartValueEdit.BorderStyle = BorderStyle.FixedSingle;
            StartValueEdit.ForeColor = Color.White;
            StartValueEdit.Location = new Point(636, 28);
            StartValueEdit.Name = "StartValueEdit";
            StartValueEdit.Size = new Size(152, 20);
            StartValueEdit.TabIndex = 0;
            StartValueEdit.TextAlign = HorizontalAlignment.Right;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(649, 12);
            label5.Name = "label5";
            label5.Size = new Size(112, 13);
            label5.TabIndex = 1;
            label5.Text = CLanguageSupport._G("StartValue");
            // 
            // EditMemMapDataForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.RoyalBlue;
            this.ClientSize = new Size(792, 93);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Controls.Add(CancelBtn);
            this.Controls.Add(OkBtn);
            this.Controls.Add(label5);
            this.Controls.Add(label3);
            this.Controls.Add(label2);
            this.Controls.Add(label4);
            this.Controls.Add(label1);
            this.Controls.Add(StartValueEdit);
            this.Controls.Add(BuffersQuantityEdit);
            this.Controls.Add(BytesQuantityEdit);
            this.Controls.Add(SectionNameEdit);
            this.Controls.Add(InsertToEdit);
            this.ForeColor = Color.White;
            this.Name = "EditMemMapDataForm";
            this.Text = CLanguageSupport._G("SectionDataEdit");
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
