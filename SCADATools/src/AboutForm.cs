/*
 * Shows a small fixed dialog with the program's assembly name and version and one OK button, which
 * closes it and also answers Enter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalreVia;

namespace SCADATools
{
    /// <summary>
    /// The About dialog of the main menu: the program's name and version, closed by OK.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = CLanguageSupport._G("AboutMenu");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new Size(320, 120);
            // GetEntryAssembly can return null, for instance when managed code is hosted by an
            // unmanaged process, so this form's own assembly is used instead.
            System.Reflection.AssemblyName name = (System.Reflection.Assembly.GetEntryAssembly() ?? GetType().Assembly).GetName();
            Label info = new Label();
            info.Text = name.Name + " " + name.Version;
            info.TextAlign = ContentAlignment.MiddleCenter;
            info.SetBounds(10, 10, 300, 60);
            Button ok = new Button();
            ok.Text = CLanguageSupport._G("OKText");
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(120, 80, 80, 26);
            Controls.Add(info);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
