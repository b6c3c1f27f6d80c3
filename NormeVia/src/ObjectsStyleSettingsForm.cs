/*
 * Edits a graphic object's fill mode, colours, pen width and brushes, holding the values in its
 * controls and fields until OK. AttachToObjectsParameters loads an object and enables the
 * controls, or, given null, disables all but OK and Cancel; the constructor starts in that state.
 * The colour buttons open a ColorAdjustmentForm, and each brush tab pairs a type combo with a
 * BrushEditorCtrl bound to the object's brush. OK writes mode, colours and pen width to the
 * object, rebuilds both brushes and repaints the manager's parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// Edits the style of one graphic object: fill mode, colours, pen width and the gradient
    /// stops of its fill and shape brushes. Without an attached object it only shows itself.
    /// </summary>
    public class ObjectsStyleSettingsForm : Form
    {
        private CGraphicObject _Object = null;
        private CheckBox[] FillModeBoxes = new CheckBox[4];
        /// <summary>
        /// Index i in FillModeBoxes, FillModes and the constructor's names array refers to the same
        /// mode, so all three must keep the same order.
        /// </summary>
        private static readonly enmFillMode[] FillModes = { enmFillMode.fmPoint, enmFillMode.fmWire, enmFillMode.fmSolid, enmFillMode.fmTexture };
        private Button ForeColorButton = new Button();
        private Button BackColorButton = new Button();
        private NumericUpDown PenWidthUpDown = new NumericUpDown();
        private ComboBox FillBrushTypeBox = new ComboBox();
        private ComboBox ShapeBrushTypeBox = new ComboBox();
        private BrushEditorCtrl FillBrushEditor = new BrushEditorCtrl();
        private BrushEditorCtrl ShapeBrushEditor = new BrushEditorCtrl();
        private Button OkButton = new Button();
        private Button CancelButton_ = new Button();
        private Color _ForeColor;
        private Color _BackColor;
        /// <summary>
        /// The combo items are added in this order, so a combo index is an index into this array.
        /// </summary>
        private static readonly CBrush.BrushTypeEnumeration[] BrushTypes = { CBrush.BrushTypeEnumeration.Monotone, CBrush.BrushTypeEnumeration.Bilinear, CBrush.BrushTypeEnumeration.Multilinear };

        public ObjectsStyleSettingsForm()
        {
            Text = CLanguageSupport._G("ObjectStyle");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 470);
            string[] names = { "fmPoint", "fmWire", "fmSolid", "fmTexture" };
            for (int i = 0; i < 4; i++)
            {
                FillModeBoxes[i] = new CheckBox();
                FillModeBoxes[i].Name = names[i];
                FillModeBoxes[i].Text = CLanguageSupport._G(names[i]);
                // Four boxes side by side at x = 10, 135, 260 and 385.
                FillModeBoxes[i].SetBounds(10 + i * 125, 8, 120, 20);
                Controls.Add(FillModeBoxes[i]);
            }
            AddLabel("ForeColor", 10, 40, 105);
            ForeColorButton.Name = "ForeColorButton"; ForeColorButton.SetBounds(120, 36, 60, 24);
            ForeColorButton.Click += ForeColorButton_Click;
            AddLabel("BackColor", 190, 40, 105);
            BackColorButton.Name = "BackColorButton"; BackColorButton.SetBounds(300, 36, 60, 24);
            BackColorButton.Click += BackColorButton_Click;
            AddLabel("PenWidth", 370, 40, 68);
            PenWidthUpDown.Name = "PenWidthUpDown"; PenWidthUpDown.SetBounds(440, 36, 70, 24);
            PenWidthUpDown.DecimalPlaces = 1; PenWidthUpDown.Minimum = 0; PenWidthUpDown.Maximum = 100;
            TabControl tabs = new TabControl();
            tabs.SetBounds(10, 70, 500, 360);
            tabs.TabPages.Add(BrushPage("FillBrush", FillBrushTypeBox, FillBrushEditor));
            tabs.TabPages.Add(BrushPage("ShapeBrush", ShapeBrushTypeBox, ShapeBrushEditor));
            OkButton.Name = "OkButton"; OkButton.Text = CLanguageSupport._G("ОКText"); OkButton.SetBounds(350, 438, 75, 24);
            OkButton.Click += OkButton_Click;
            CancelButton_.Name = "CancelButton"; CancelButton_.Text = CLanguageSupport._G("CancelText"); CancelButton_.SetBounds(435, 438, 75, 24);
            CancelButton_.DialogResult = DialogResult.Cancel;
            AcceptButton = OkButton;
            CancelButton = CancelButton_;
            Controls.AddRange(new Control[] { ForeColorButton, BackColorButton, PenWidthUpDown, tabs, OkButton, CancelButton_ });
            AttachToObjectsParameters(null);
        }

        private void AddLabel(string key, int x, int y, int w)
        {
            Label l = new Label();
            l.Text = CLanguageSupport._G(key);
            l.SetBounds(x, y, w, 20);
            Controls.Add(l);
        }

        private TabPage BrushPage(string key, ComboBox typeBox, BrushEditorCtrl editor)
        {
            TabPage page = new TabPage(CLanguageSupport._G(key));
            page.Name = key;
            typeBox.Name = key + "Type";
            typeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (CBrush.BrushTypeEnumeration bt in BrushTypes)
                typeBox.Items.Add(bt.ToString());
            typeBox.SetBounds(5, 5, 150, 24);
            // Each page's handler captures its own combo and editor; it does nothing until the
            // editor has a brush, and AttachBrush sets Ref2Brush before SelectedIndex so the
            // selection it makes reaches the editor.
            typeBox.SelectedIndexChanged += delegate
            {
                if (typeBox.SelectedIndex >= 0 && editor.Ref2Brush != null)
                    editor.BrushType = BrushTypes[typeBox.SelectedIndex];
            };
            editor.Name = key + "Editor";
            editor.SetBounds(5, 35, 480, 290);
            page.Controls.Add(typeBox);
            page.Controls.Add(editor);
            return page;
        }

        /// <summary>
        /// Shows the parameters of go; null leaves the dialog with nothing to edit.
        /// </summary>
        public void AttachToObjectsParameters(CGraphicObject go)
        {
            _Object = go;
            bool b = go != null;
            // Only top-level controls are walked; disabling the TabControl also disables the brush
            // tabs inside it.
            foreach (Control c in Controls)
                if (c != CancelButton_ && c != OkButton)
                    c.Enabled = b;
            if (!b)
                return;
            for (int i = 0; i < 4; i++)
                FillModeBoxes[i].Checked = (go.FillMode & FillModes[i]) == FillModes[i];
            _ForeColor = go.ForeColor;
            _BackColor = go.BackColor;
            ForeColorButton.BackColor = Color.FromArgb(255, _ForeColor);
            BackColorButton.BackColor = Color.FromArgb(255, _BackColor);
            // The width is loaded only for objects with a shape brush and clamped into the
            // spinner's 0 to 100 range, e.g. 150 shows as 100.
            if (go.ShapeBrush != null)
                PenWidthUpDown.Value = (decimal)Math.Min(100f, Math.Max(0f, go.PenThickness));
            AttachBrush(go.FillBrush, FillBrushTypeBox, FillBrushEditor);
            AttachBrush(go.ShapeBrush, ShapeBrushTypeBox, ShapeBrushEditor);
        }

        private static void AttachBrush(CBrush br, ComboBox typeBox, BrushEditorCtrl editor)
        {
            // Runs after the blanket enabling above, so a missing brush leaves its combo and
            // editor disabled.
            typeBox.Enabled = editor.Enabled = br != null;
            if (br == null)
                return;
            editor.Ref2Brush = br;
            // A brush type not in BrushTypes gives -1, which leaves the combo empty and its change
            // handler idle.
            typeBox.SelectedIndex = Array.IndexOf(BrushTypes, br.BrushType);
        }

        private void ForeColorButton_Click(object sender, EventArgs e)
        {
            ColorAdjustmentForm cf = new ColorAdjustmentForm();
            // Both colours are passed in, but only the foreground, alpha included, is read back.
            cf.ForeColor = _ForeColor;
            cf.BackColor = _BackColor;
            if (cf.ShowDialog() == DialogResult.OK)
            {
                _ForeColor = cf.ForeColor;
                ForeColorButton.BackColor = Color.FromArgb(255, _ForeColor);
            }
        }

        private void BackColorButton_Click(object sender, EventArgs e)
        {
            ColorAdjustmentForm cf = new ColorAdjustmentForm();
            // The background goes in as the dialog's foreground so its alpha can be set with the
            // transparency spinner, and comes back the same way.
            cf.ForeColor = _BackColor;
            if (cf.ShowDialog() == DialogResult.OK)
            {
                _BackColor = cf.ForeColor;
                BackColorButton.BackColor = Color.FromArgb(255, _BackColor);
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (_Object != null)
            {
                // Rebuilt by OR-ing the flags of the checked boxes; with none checked the mode is
                // 0.
                enmFillMode fm = 0;
                for (int i = 0; i < 4; i++)
                    if (FillModeBoxes[i].Checked)
                        fm |= FillModes[i];
                _Object.FillMode = fm;
                _Object.ForeColor = _ForeColor;
                _Object.BackColor = _BackColor;
                // Written back only under the same condition it was loaded under.
                if (_Object.ShapeBrush != null)
                    _Object.PenThickness = (float)PenWidthUpDown.Value;
                // The brush editors change the stops of the object's brushes in place; the
                // brushes in use are rebuilt from them here.
                foreach (CBrush br in new CBrush[] { _Object.FillBrush, _Object.ShapeBrush })
                    if (br != null)
                        CBrush.UpdateColorParametersOfBrush(br.UsingBrush, br.BrushPoints, br.BrushType);
                // The object may have no manager, or its manager no parent control.
                if (_Object.Manager != null && _Object.Manager.Parent != null)
                    _Object.Manager.Parent.Invalidate();
            }
            // Set even without an object, so the dialog always closes with OK here.
            DialogResult = DialogResult.OK;
        }
    }
}
