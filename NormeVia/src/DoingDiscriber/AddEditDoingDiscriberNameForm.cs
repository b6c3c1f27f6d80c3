/*
 * A dialog for entering a discriber name, optionally prefilled by the constructor, that checks the
 * name when the apply button is pressed. An empty name, or one equal to an existing discriber's
 * Text, brings up a message box. The caller reads DiscriberName once the dialog returns OK.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia.DoingDiscriber {
  public class AddEditDoingDiscriberNameForm : Form {
    private Button OkBtn;
    private TextBox DiscriberNameEdit;
    private Button CancelBtn;
    private Label label1;

    private System.ComponentModel.IContainer components = null;

    private string _DiscriberName = "";
    public string DiscriberName {
      get {
        return _DiscriberName;
      }
      set {
        _DiscriberName = value;
      }
    }

    public AddEditDoingDiscriberNameForm(string DiscrName) {
      InitializeComponent();
      DiscriberNameEdit.Text = DiscrName;
      DiscriberNameEdit.Select();
    }

    public AddEditDoingDiscriberNameForm() {
      InitializeComponent();

      DiscriberNameEdit.Select();
    }

    /// <summary>
    /// DialogResult becomes OK only for a non-empty name that is not already in use. For an empty
    /// name, OK in the message box closes with Cancel and Cancel returns focus to the edit box. For
    /// a duplicate the buttons swap roles: OK keeps editing and Cancel closes.
    /// </summary>
    private void OkBtn_Click(object sender, EventArgs e) {
      _DiscriberName = DiscriberNameEdit.Text;
      if (_DiscriberName == "") {
        if (MessageBox.Show(CLanguageSupport._G("DiscriberNameError"), CLanguageSupport._G("ErrorText"), MessageBoxButtons.OKCancel) == DialogResult.OK) {
          DialogResult = DialogResult.Cancel;
        }
        else {
          DiscriberNameEdit.Select();
          return;
        }
      }
      else {
        if (!IsThisNameAlreadyPresents()) {
          DialogResult = DialogResult.OK;
          return;
        }
        if (MessageBox.Show(CLanguageSupport._G("DiscriberNameExists"), CLanguageSupport._G("ErrorText"), MessageBoxButtons.OKCancel) == DialogResult.OK) {
          DiscriberNameEdit.Select();
          return;
        }
        else {
          DialogResult = DialogResult.Cancel;
        }
      }
      // Reached from the empty-name OK branch and the duplicate Cancel branch, both of which
      // already chose Cancel.
      DialogResult = DialogResult.Cancel;
    }

    private void CancelBtn_Click(object sender, EventArgs e) {
      DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Compares exactly and case-sensitively against each registered discriber's Text, so "Name"
    /// and "name" count as different names.
    /// </summary>
    private bool IsThisNameAlreadyPresents() {
      for (int i = 0; i < CDoingDiscriber.GetDiscribersCount(); i++) {
        if (CDoingDiscriber.GetDoingDiscriber(i).Text == _DiscriberName) {
          return true;
        }
      }
      return false;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.OkBtn = new System.Windows.Forms.Button();
      this.DiscriberNameEdit = new System.Windows.Forms.TextBox();
      this.CancelBtn = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // OkBtn
      // 
      this.OkBtn.Location = new System.Drawing.Point(12, 76);
      this.OkBtn.Name = "OkBtn";
      this.OkBtn.Size = new System.Drawing.Size(138, 23);
      this.OkBtn.TabIndex = 0;
      this.OkBtn.Text = CLanguageSupport._G("ApplyText");
      this.OkBtn.UseVisualStyleBackColor = true;
      this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
      // 
      // DiscriberNameEdit
      // 
      this.DiscriberNameEdit.Location = new System.Drawing.Point(12, 35);
      this.DiscriberNameEdit.Name = "DiscriberNameEdit";
      this.DiscriberNameEdit.Size = new System.Drawing.Size(352, 20);
      this.DiscriberNameEdit.TabIndex = 1;
      // 
      // CancelBtn
      // 
      this.CancelBtn.Location = new System.Drawing.Point(226, 76);
      this.CancelBtn.Name = "CancelBtn";
      this.CancelBtn.Size = new System.Drawing.Size(138, 23);
      this.CancelBtn.TabIndex = 0;
      this.CancelBtn.Text = CLanguageSupport._G("CancelText");
      this.CancelBtn.UseVisualStyleBackColor = true;
      this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.ForeColor = System.Drawing.Color.White;
      this.label1.Location = new System.Drawing.Point(12, 13);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(138, 13);
      this.label1.TabIndex = 2;
      this.label1.Text = CLanguageSupport._G("DiscriberName");
      // 
      // AddEditDoingDiscriberNameForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.RoyalBlue;
      this.ClientSize = new System.Drawing.Size(385, 117);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.DiscriberNameEdit);
      this.Controls.Add(this.CancelBtn);
      this.Controls.Add(this.OkBtn);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "AddEditDoingDiscriberNameForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = CLanguageSupport._G("DiscriberMainText");
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
