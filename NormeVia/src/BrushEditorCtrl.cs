/*
 * Edits the stops of the CBrush assigned through Ref2Brush on a checkerboard panel, using a
 * CBrushPointsManager to draw, hit-test and convert between panel pixels and logical positions.
 * The constructor hands DrawBrushPanel to the manager and routes the panel's paint and mouse
 * events to it. A borderless hint window follows the cursor and shows the logical position under
 * it. The zoom buttons change the manager's Scale and reset the scroll bar range from
 * GetPhysicalRange, and the scroll bar feeds TranslatePoint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NormeVia
{
public partial class BrushEditorCtrl : UserControl
{
    /// <summary>
    /// Pushes the brush's type, its gradient brush (null if it is not a LinearGradientBrush) and
    /// its stop list into the manager, then repaints. Assigning null stores the null but leaves the
    /// manager showing the previous brush.
    /// </summary>
    public CBrush Ref2Brush
    {
        get { return _ref2Brush;}
        set
        {
            _ref2Brush = value;
            if(_ref2Brush!=null)
            {
                BrushType = _ref2Brush.BrushType;
                _BrushManager.UsingBrush = _ref2Brush.UsingBrush as LinearGradientBrush;
                _BrushManager.BrushPoints = _ref2Brush.BrushPoints;
                _BrushManager.Refresh();
            }
        }
    }

	/// <summary>
	/// Write-only and ignored while no CBrush is assigned; the manager's setter recomputes the
	/// gradient colors and repaints.
	/// </summary>
	public CBrush.BrushTypeEnumeration BrushType
	{
	    set
	    {
			if(_ref2Brush != null)
			{
				_ref2Brush.BrushType = value;
				_BrushManager.BrushType = value;
			}
		}
	}
	private CBrush _ref2Brush = null;
    private CBrushPointsManager _BrushManager = new CBrushPointsManager();
    private PictureForm _HintForm = new PictureForm();
	public BrushEditorCtrl()
	{
		InitializeComponent();
		// Gives the manager its panel and default stops; the manager's scalers and Draw read this
		// panel's size.
		_BrushManager.Initialize(DrawBrushPanel);
		DrawBrushPanel.Paint += DrawBrushPanel_Paint;
		DrawBrushPanel.MouseMove += DrawBrushPanel_MouseMove;
	    DrawBrushPanel.MouseDown += DrawBrushPanel_MouseDown;
	    DrawBrushPanel.MouseUp += DrawBrushPanel_MouseUp;
		DrawBrushPanel.BackColor = Color.Black;
        DrawBrushPanel.MouseEnter +=DrawBrushPanel_MouseEnter;
        DrawBrushPanel.MouseLeave +=DrawBrushPanel_MouseLeave;
        DrawBrushPanel.MouseDoubleClick +=DrawBrushPanel_MouseDoubleClick;
        DrawBrushPanel.DoSetStyle(ControlStyles.UserPaint, true);
        DrawBrushPanel.DoSetStyle(ControlStyles.AllPaintingInWmPaint,true);
        DrawBrushPanel.DoSetStyle(ControlStyles.DoubleBuffer, true);
        DrawBrushPanel.DoSetStyle(ControlStyles.ResizeRedraw, true);
		EditorHScrollBar.Scroll += EditorHScrollBar_Scroll;
		EditorHScrollBar.Minimum = 0;
		EditorHScrollBar.Maximum = 100;
        _HintForm.BackColor = Color.DarkOrange;
        _HintForm.ForeColor = Color.Black;
        Label picture = new Label();
        // The hint window is shown once but kept fully transparent, so MouseEnter and MouseLeave
        // only switch its opacity instead of showing and hiding it.
        _HintForm.Opacity = 0.0;
        _HintForm.Visible = true;
        picture.Visible = true;
        picture.Dock = DockStyle.Fill;
        _HintForm.Controls.Add(picture);
        _HintForm.TopMost = true;
        _HintForm.FormBorderStyle = FormBorderStyle.None;
        _HintForm.ShowInTaskbar = false;
        _HintForm.DoSetStyle(ControlStyles.UserPaint, true);
        _HintForm.DoSetStyle(ControlStyles.AllPaintingInWmPaint, true);
        _HintForm.DoSetStyle(ControlStyles.DoubleBuffer, true);
        _HintForm.DoSetStyle(ControlStyles.ResizeRedraw, true);
	}

    private void DrawBrushPanel_MouseLeave(object sender, EventArgs e)
    {
       _HintForm.Opacity = 0;
    }

    private void DrawBrushPanel_MouseEnter(object sender, EventArgs e)
    {
        _HintForm.Opacity =0.9;
    }

    private void DrawBrushPanel_MouseUp(object sender, MouseEventArgs e)
    {
        _BrushManager.OnMouseUp(sender, e);
    }

    private void DrawBrushPanel_MouseDown(object sender, MouseEventArgs e)
    {
        _BrushManager.OnMouseDown(sender, e);
    }

    private void DrawBrushPanel_MouseMove(object sender, MouseEventArgs e)
    {
        Point p = e.Location;
        p.Offset(20, 20);
        // e.Location is relative to the panel but is converted with the editor's PointToScreen, so
        // the hint lands 20 pixels past the cursor, less the panel's offset inside the editor.
        _HintForm.Location = PointToScreen(p);
        Graphics hintGraphics = Graphics.FromHwnd(_HintForm.Handle);
        SizeF size = hintGraphics.MeasureString(_BrushManager.Wnd2LP(e.Location.X).ToString(), _HintForm.Font);
        hintGraphics.Dispose();
        _HintForm.Width = (int) size.Width;
        _HintForm.Height = (int) size.Height;
        _HintForm.Controls[0].Text = _BrushManager.Wnd2LP(e.Location.X).ToString() + "%";
        _BrushManager.OnMouseMove(sender, e);
    }

    private void DrawBrushPanel_MouseDoubleClick(object sender, MouseEventArgs e)
    {
        _BrushManager.OnMouseDoubleClick(sender, e);
    }

    private void DrawBrushPanel_Paint(object sender, PaintEventArgs e)
    {
        Graphics g = e.Graphics;

        int num = 40;
        // Width / num is integer division of the editor's width, e.g. 671 / 40 = 16, so cells are
        // whole pixels and the grid can overrun the panel.
        double x_factor = Width/num;
        double y_factor = x_factor;

        SolidBrush brushwhite = new SolidBrush(Color.White);
        SolidBrush brushblack = new SolidBrush(Color.Black);

        for (int x = 0; x < num; x++)
        {
            for (int y = 0; y < num; y++)
            {
                // 40*y is even, so cellIndex has the parity of x, flipped on even rows: a cell is
                // black exactly when x + y is odd, e.g. (1,0) is black and (0,0) is white.
                int cellIndex = num*y + x;
                if (y%2 == 0) cellIndex++;

                if(cellIndex%2==0)
                e.Graphics.FillRectangle(brushblack, new Rectangle((int) (x*x_factor), (int) (y*y_factor),
                    (int) ((x + 1)*x_factor), (int) ((y + 1)*y_factor)));
                else
                    e.Graphics.FillRectangle(brushwhite, new Rectangle((int)(x * x_factor), (int)(y * y_factor),
                    (int)((x + 1) * x_factor), (int)((y + 1) * y_factor)));
            }
        }

        _BrushManager.Draw(g);

    }

	private void EditorHScrollBar_Scroll(object sender, ScrollEventArgs e)
	{
		_BrushManager.TranslatePoint = e.NewValue;
		_BrushManager.Refresh();
	}

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        // Lays out from the right edge: the scale group stays 10 pixels in from the right, and the
        // panel and scroll bar take what remains, e.g. width 671 with the 72-pixel group gives
        // group Left 589 and panel width 569.
        ScaleGroup.Left = Width - ScaleGroup.Width - 10;
        ScaleGroup.Top = 10;
        ShowPointsCheckBox.Left = ScaleGroup.Left;
        ShowPointsCheckBox.Top = ScaleGroup.Bottom + 10;
        DrawBrushPanel.Left = 10;
		DrawBrushPanel.Width = ScaleGroup.Left - DrawBrushPanel.Left - 10;
		DrawBrushPanel.Top = 10;
		DrawBrushPanel.Height = Height - 30;
		EditorHScrollBar.Top = Height - 20;
		EditorHScrollBar.Height = 10;
		EditorHScrollBar.Left = DrawBrushPanel.Left;
		EditorHScrollBar.Width = DrawBrushPanel.Width;
    }

    private void IncreaseScaleButton_Click(object sender, EventArgs e)
    {
        EditorHScrollBar.Enabled = true;
        // Through these buttons Scale steps by 2 from the manager's initial 1, so it runs 1, 3, 5
        // and so on.
        _BrushManager.Scale += 2;
        _BrushManager.Refresh();
        double PhMin, PhMax;
        _BrushManager.GetPhysicalRange(out PhMin,out PhMax);
        // The scroll range follows the physical range, e.g. a 569-pixel panel at Scale 3 gives -56
        // to 1194.
        EditorHScrollBar.Minimum = (int) PhMin;
        EditorHScrollBar.Maximum = (int) PhMax;
    }

private void DecreaseScaleButton_Click(object sender, EventArgs e)
    {
        if(_BrushManager.Scale>=2)
        {
            _BrushManager.Scale -= 2;
            _BrushManager.Refresh();
            double PhMin, PhMax;
            _BrushManager.GetPhysicalRange(out PhMin,out PhMax);
            EditorHScrollBar.Minimum = (int) PhMin;
            EditorHScrollBar.Maximum = (int) PhMax;

            // Reached when Scale drops from 3 to 1: scrolling is switched off and the view is
            // re-anchored at 0, which lies inside the new range, e.g. -56 to 56 for a 569-pixel
            // panel.
            if (_BrushManager.Scale < 2)
            {
                EditorHScrollBar.Enabled = false;
                _BrushManager.TranslatePoint = 0;
                EditorHScrollBar.Value = 0;
                _BrushManager.Refresh();
            }
        }


    }

}
}
