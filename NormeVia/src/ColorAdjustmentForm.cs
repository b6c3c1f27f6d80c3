/*
 * Lets the user pick two colours through ColorDialog and a transparency spinner, keeping them in
 * _ForeColor and _BackColor. The public setters and both swatch handlers go through ShowColors,
 * which paints the swatches opaque and copies the foreground alpha into the spinner; the spinner
 * writes its value back as the foreground alpha. Callers set the colours before ShowDialog and
 * read them once it returns OK; OK and Cancel close the dialog through their DialogResult alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// Picks a foreground and a background colour. ForeColor and BackColor carry the chosen
    /// colours (they hide the form's own, which keeps its look); the alpha of the foreground colour is kept
    /// and can be set apart.
    /// </summary>
    public class ColorAdjustmentForm : Form
    {
        private Button ForeColorButton = new Button();
        private Button BackColorButton = new Button();
        private NumericUpDown AlphaUpDown = new NumericUpDown();
        private Button OkButton = new Button();
        private Button CancelButton_ = new Button();
        private Color _ForeColor = Color.Black;
        private Color _BackColor = Color.White;

        public ColorAdjustmentForm()
        {
            Text = CLanguageSupport._G("ColorAdjustment");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 130);
            Label l = new Label();
            l.Text = CLanguageSupport._G("ForeColor"); l.SetBounds(10, 12, 110, 20);
            ForeColorButton.Name = "ForeColorButton"; ForeColorButton.SetBounds(130, 8, 120, 24);
            ForeColorButton.Click += ForeColorButton_Click;
            Label l2 = new Label();
            l2.Text = CLanguageSupport._G("BackColor"); l2.SetBounds(10, 42, 110, 20);
            BackColorButton.Name = "BackColorButton"; BackColorButton.SetBounds(130, 38, 120, 24);
            BackColorButton.Click += BackColorButton_Click;
            Label l3 = new Label();
            l3.Text = CLanguageSupport._G("Transparency"); l3.SetBounds(10, 72, 110, 20);
            AlphaUpDown.Name = "AlphaUpDown"; AlphaUpDown.SetBounds(130, 68, 120, 24);
            // Must come before the constructor's ShowColors call: the spinner's default Maximum is
            // 100, and the default black foreground has alpha 255, which the spinner would reject.
            AlphaUpDown.Maximum = 255;
            AlphaUpDown.ValueChanged += AlphaUpDown_ValueChanged;
            OkButton.Name = "OkButton"; OkButton.Text = CLanguageSupport._G("ОКText"); OkButton.SetBounds(90, 100, 75, 24);
            OkButton.DialogResult = DialogResult.OK;
            CancelButton_.Name = "CancelButton"; CancelButton_.Text = CLanguageSupport._G("CancelText"); CancelButton_.SetBounds(175, 100, 75, 24);
            CancelButton_.DialogResult = DialogResult.Cancel;
            AcceptButton = OkButton;
            CancelButton = CancelButton_;
            Controls.AddRange(new Control[] { l, ForeColorButton, l2, BackColorButton, l3, AlphaUpDown, OkButton, CancelButton_ });
            ShowColors();
        }

        public new Color ForeColor
        {
            get { return _ForeColor; }
            set { _ForeColor = value; ShowColors(); }
        }

        public new Color BackColor
        {
            get { return _BackColor; }
            set { _BackColor = value; ShowColors(); }
        }

        /// <summary>
        /// Brings the swatches and spinner back in line with the stored colours before repainting.
        /// </summary>
        public override void Refresh()
        {
            ShowColors();
            base.Refresh();
        }

        private void ShowColors()
        {
            // The swatches show the colours without their transparency.
            ForeColorButton.BackColor = Color.FromArgb(255, _ForeColor);
            BackColorButton.BackColor = Color.FromArgb(255, _BackColor);
            // Setting the spinner can raise AlphaUpDown_ValueChanged, which rebuilds _ForeColor
            // with this same alpha, so the round trip leaves the colour as it was.
            AlphaUpDown.Value = _ForeColor.A;
        }

        private void AlphaUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Replaces only the alpha and keeps red, green and blue; e.g. 128 on opaque red gives
            // ARGB(128, 255, 0, 0).
            _ForeColor = Color.FromArgb((int)AlphaUpDown.Value, _ForeColor);
        }

        private void ForeColorButton_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            // The dialog is shown the colour opaque, and the current alpha is put back on its
            // choice; e.g. alpha 128 with blue picked gives ARGB(128, 0, 0, 255).
            cd.Color = Color.FromArgb(255, _ForeColor);
            if (cd.ShowDialog() == DialogResult.OK)
                ForeColor = Color.FromArgb(_ForeColor.A, cd.Color);
        }

        private void BackColorButton_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            // The background alpha has no control here, but it is carried over to the picked
            // colour in the same way.
            cd.Color = Color.FromArgb(255, _BackColor);
            if (cd.ShowDialog() == DialogResult.OK)
                BackColor = Color.FromArgb(_BackColor.A, cd.Color);
        }
    }
}
