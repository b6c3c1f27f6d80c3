namespace MnemoSchemaEditor
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the name and version of the editor.
    /// </summary>
    public class AboutProgramForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutProgramForm"/> class.
        /// </summary>
        public AboutProgramForm()
        {
            this.Text = NormeVia.CLanguageSupport._G("AboutProgramm");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(300, 120);
            Label l = new Label();
            l.Name = "AboutLabel";
            // The version comes from the editor assembly's metadata. The "\n" puts the localized
            // text on a second line inside the 65 px high label.
            l.Text = "MONOlithEdit " + typeof(AboutProgramForm).Assembly.GetName().Version.ToString()
                + "\n" + NormeVia.CLanguageSupport._G("MainFormText");
            l.SetBounds(10, 10, 280, 65);
            Button ok = new Button();
            ok.Name = "OkButton";
            ok.Text = NormeVia.CLanguageSupport._G("ОКText");
            ok.SetBounds(110, 85, 80, 25);
            ok.DialogResult = DialogResult.OK;
            this.AcceptButton = ok;
            // The single button is both the accept and the cancel button, so Enter and Esc both
            // close the form with OK.
            this.CancelButton = ok;
            this.Controls.AddRange(new Control[] { l, ok });
        }
    }
}
