/*
 * Lists each indicator of the CDoingDiscriber registry by its Text and selects the active one.
 * Create asks for a name, builds an indicator on the given manager, adds it to the manager and
 * selects it in the rebuilt list. Remove and OK look the indicator up again by the selected text,
 * so that text is the only link between a row and its indicator. Remove first deactivates the
 * indicator if it is the active one, then rebuilds the list and repaints the manager's parent; OK
 * activates the selection and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia.DoingDiscriber
{
    /// <summary>
    /// Picks the indicator the editor works on: an existing one from the list, or a new one named
    /// through AddEditDoingDiscriberNameForm and placed in the manager. OK activates the selected
    /// indicator.
    /// </summary>
    public class DoingDiscriberLockForm : Form
    {
        private ListBox DiscribersList = new ListBox();
        private Button CreateBtn = new Button();
        private Button RemoveBtn = new Button();
        private Button OkBtn = new Button();
        private Button CancelBtn = new Button();
        private CGraphObjectsManager _ref2GraphManager = null;

        public DoingDiscriberLockForm(CGraphObjectsManager ref2Manager)
        {
            _ref2GraphManager = ref2Manager;
            Text = CLanguageSupport._G("DiscriberMainText");
            BackColor = Color.RoyalBlue;
            ForeColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(385, 230);
            DiscribersList.SetBounds(12, 12, 220, 206);
            // Double-clicking a row runs the OK handler, activating that indicator and closing the
            // dialog.
            DiscribersList.DoubleClick += new EventHandler(OkBtn_Click);
            CreateBtn.Text = CLanguageSupport._G("CreateDiscriber");
            CreateBtn.Click += new EventHandler(CreateBtn_Click);
            RemoveBtn.Text = CLanguageSupport._G("RemoveDiscriber");
            RemoveBtn.Click += new EventHandler(RemoveBtn_Click);
            OkBtn.Text = CLanguageSupport._G("ApplyText");
            OkBtn.Click += new EventHandler(OkBtn_Click);
            CancelBtn.Text = CLanguageSupport._G("CancelText");
            CancelBtn.DialogResult = DialogResult.Cancel;
            // Buttons stack from top 12 with a 29-pixel step and a 120-pixel gap after Remove:
            // Create at 12, Remove at 41, OK at 161, Cancel at 190.
            int top = 12;
            foreach (Button b in new Button[] { CreateBtn, RemoveBtn, OkBtn, CancelBtn })
            {
                // The buttons would inherit the form's white ForeColor, so their text is set back
                // to black.
                b.ForeColor = Color.Black;
                b.UseVisualStyleBackColor = true;
                b.SetBounds(242, top, 130, 23);
                top += (b == RemoveBtn) ? 120 : 29;
            }
            AcceptButton = OkBtn;
            CancelButton = CancelBtn;
            Controls.AddRange(new Control[] { DiscribersList, CreateBtn, RemoveBtn, OkBtn, CancelBtn });
            FillList(CDoingDiscriber.ActiveDiscriber);
        }

        private void FillList(CDoingDiscriber selected)
        {
            // Clearing also drops the selection; if selected is null or not listed, no row is
            // selected and Remove and OK do nothing.
            DiscribersList.Items.Clear();
            for (int i = 0; i < CDoingDiscriber.GetDiscribersCount(); i++)
            {
                DiscribersList.Items.Add(CDoingDiscriber.GetDoingDiscriber(i).Text);
                if (CDoingDiscriber.GetDoingDiscriber(i) == selected) DiscribersList.SelectedIndex = i;
            }
        }

        void CreateBtn_Click(object sender, EventArgs e)
        {
            AddEditDoingDiscriberNameForm nameForm = new AddEditDoingDiscriberNameForm();
            if (nameForm.ShowDialog() != DialogResult.OK) return;
            CDoingDiscriber dd = new CDoingDiscriber(_ref2GraphManager);
            dd.Text = nameForm.DiscriberName;
            _ref2GraphManager.AddObject(dd);
            FillList(dd);
        }

        void RemoveBtn_Click(object sender, EventArgs e)
        {
            if (DiscribersList.SelectedIndex < 0) return;
            CDoingDiscriber dd = CDoingDiscriber.GetDoingDiscriber((string)DiscribersList.SelectedItem);
            // Deactivated before removal so the active indicator does not remain the removed one.
            if (dd == CDoingDiscriber.ActiveDiscriber) CDoingDiscriber.Activate(null);
            CDoingDiscriber.RemoveDiscriber(dd);
            FillList(CDoingDiscriber.ActiveDiscriber);
            if (_ref2GraphManager.Parent != null) _ref2GraphManager.Parent.Invalidate();
        }

        void OkBtn_Click(object sender, EventArgs e)
        {
            // OkBtn has no DialogResult, so with no row selected, OK or Enter leaves the dialog
            // open.
            if (DiscribersList.SelectedIndex < 0) return;
            CDoingDiscriber.Activate(CDoingDiscriber.GetDoingDiscriber((string)DiscribersList.SelectedItem));
            DialogResult = DialogResult.OK;
        }
    }
}
