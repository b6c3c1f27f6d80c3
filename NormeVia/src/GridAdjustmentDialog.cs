/*
 * Edits the grid step and grid visibility of a CGraphObjectsManager. The controls are filled only
 * when Ref2GraphManager is assigned, so it must be set before the dialog is shown; OK writes both
 * values back to the manager and repaints its parent control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// Sets the grid step and whether the grid is drawn, for the manager in Ref2GraphManager.
    /// </summary>
    public class GridAdjustmentDialog : Form
    {
        private NumericUpDown StepUpDown = new NumericUpDown();
        private CheckBox ShowGridCheckBox = new CheckBox();
        private Button OkButton = new Button();
        private Button CancelButton_ = new Button();
        private CGraphObjectsManager _Ref2GraphManager = null;

        public GridAdjustmentDialog()
        {
            Text = CLanguageSupport._G("GridAdjustment");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(240, 100);
            Label l = new Label();
            l.Text = CLanguageSupport._G("GridStep"); l.SetBounds(10, 12, 110, 20);
            StepUpDown.Name = "StepUpDown"; StepUpDown.SetBounds(130, 8, 100, 24);
            // The step spinner accepts 1 to 1000.
            StepUpDown.Minimum = 1; StepUpDown.Maximum = 1000;
            ShowGridCheckBox.Name = "ShowGridCheckBox"; ShowGridCheckBox.Text = CLanguageSupport._G("ShowGrid");
            ShowGridCheckBox.SetBounds(10, 40, 220, 20);
            OkButton.Name = "OkButton"; OkButton.Text = CLanguageSupport._G("ОКText"); OkButton.SetBounds(70, 70, 75, 24);
            // OK has no DialogResult of its own; its handler closes the dialog once the values are
            // written.
            OkButton.Click += OkButton_Click;
            CancelButton_.Name = "CancelButton"; CancelButton_.Text = CLanguageSupport._G("CancelText"); CancelButton_.SetBounds(155, 70, 75, 24);
            CancelButton_.DialogResult = DialogResult.Cancel;
            AcceptButton = OkButton;
            CancelButton = CancelButton_;
            Controls.AddRange(new Control[] { l, StepUpDown, ShowGridCheckBox, OkButton, CancelButton_ });
        }

        public CGraphObjectsManager Ref2GraphManager
        {
            get { return _Ref2GraphManager; }
            set
            {
                _Ref2GraphManager = value;
                if (_Ref2GraphManager != null)
                {
                    // Raised to the spinner's Minimum first, so a stored GridStep of 0 shows as 1
                    // and is saved as 1 on OK.
                    StepUpDown.Value = Math.Max(1, _Ref2GraphManager.GridStep);
                    ShowGridCheckBox.Checked = _Ref2GraphManager.ShowGrid;
                }
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (_Ref2GraphManager != null)
            {
                _Ref2GraphManager.GridStep = (int)StepUpDown.Value;
                _Ref2GraphManager.ShowGrid = ShowGridCheckBox.Checked;
                // The manager may have no parent control to repaint.
                if (_Ref2GraphManager.Parent != null)
                    _Ref2GraphManager.Parent.Invalidate();
            }
            // Set even with no manager attached, so the dialog then closes with OK having changed
            // nothing.
            DialogResult = DialogResult.OK;
        }
    }
}
