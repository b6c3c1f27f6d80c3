/*
 * Shows a small borderless, always-on-top, half-opaque popup that resizes itself to fit its Text.
 * It draws everything itself: a blue background, a one-pixel light-yellow border and white text
 * centred in m_Font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DalreVia
{
	#region CPromptWnd class

	public class CPromptWnd : Form
	{
		private Container components = null;
		protected Font m_Font;
		
		#region Constructor/Initialization

		public CPromptWnd()
		{
			m_Font = new Font("Arial Narrow", 10, FontStyle.Regular); 
			
			InitializeComponent();

			// UserPaint and AllPaintingInWmPaint route all drawing through the overrides below,
			// and ResizeRedraw repaints the whole window after each resize.
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		#endregion
		#region Overrides

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion
		#region Instance Members

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// CPromptWnd
			// 
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.ClientSize = new System.Drawing.Size(139, 37);
			this.ControlBox = false;
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CPromptWnd";
			this.Opacity = .5;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.TransparencyKey = Color.Honeydew;
			this.ResumeLayout(false);
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			// The window size is the measured text plus 10 pixels each way. For example, text
			// measuring 80.4 by 16.2 gives a 90 by 26 window after truncation.
			SizeF dim = CreateGraphics().MeasureString(Text, m_Font);

			Width = (int)(dim.Width+10);
			Height = (int)(dim.Height+10);
		}


		#endregion
		#region Protected Instance Methods

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;

			g.CompositingMode = CompositingMode.SourceOver;

			Color clr;

			clr = new Color();
			clr = Color.FromArgb(64, 64, 255);
			SolidBrush sb = new SolidBrush(clr);
			Pen p1 = new Pen(sb, 1);
			g.FillRectangle(sb, 0, 0, Width , Height);
			p1.Dispose();
			sb.Dispose();

			// Width - 1 and Height - 1 keep the right and bottom edges of the one-pixel border
			// inside the window.
			using (Pen border = new Pen(Color.FromArgb(255, 255, 128), 1))
				g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			g.DrawString(Text, m_Font, new SolidBrush(Color.White), new Rectangle(0, 0, Width, Height), sf);
		}

		#endregion
	}

	#endregion
}
