/*
 * Draws a caption button as idle, pressed or hovered, using the matching image when set and
 * otherwise a see-through colored box with a white outline and an "X". Mouse enter and leave
 * toggle the hover flag, left-button down and up toggle the pressed flag, and each change
 * invalidates to repaint. Pressing also activates the parent when it is a CustomChildFrame.
 */
using System;
using GarraLio;

namespace ZenroRel
{
	public sealed class SOLTELIXCaptionButton : System.Windows.Forms.UserControl
	{
		#region Private fields and Properties
		private System.Windows.Forms.ToolTip _toolTip;
		private string   _ToolTipText;
		public System.Drawing.Image UsualImage { get{return _ButtonUsualImage;}set{_ButtonUsualImage = value;} }
		public System.Drawing.Image ClickedImage { get{return _ButtonClickedImage;}set{_ButtonClickedImage = value;} }
		public System.Drawing.Image UnderMouseImage { get{return _ButtonUnderMouseImage;}set{_ButtonUnderMouseImage = value;} }
		/// <summary>
		/// An empty string removes the tip; a non-empty string replaces the tip text.
		/// </summary>
		public string ToolTipText { get{return _ToolTipText;} set 
									 { 
										_ToolTipText = value; 
										// ShowAlways lets the tip show even when the owning form
										// is inactive.
										if(_ToolTipText == "") _toolTip.ShowAlways = false;
										else _toolTip.ShowAlways = true; 
										_toolTip.SetToolTip(this, _ToolTipText); 
									 } }
		private System.Drawing.Image _ButtonUsualImage = null;
		private System.Drawing.Image _ButtonClickedImage = null;
		private System.Drawing.Image _ButtonUnderMouseImage = null;
		private System.EventHandler _ClickEvent = null;
		protected bool _bPressed = false;
		protected bool _bMouseOver = false;
		#endregion

		#region Constructors & Destructors
		public SOLTELIXCaptionButton()
		{
			// Double-buffered user painting avoids flicker when the image swaps on each state
			// change.
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint | System.Windows.Forms.ControlStyles.ResizeRedraw | 
				System.Windows.Forms.ControlStyles.AllPaintingInWmPaint |System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer,true);
			DoubleBuffered = true;
			ForeColor = System.Drawing.Color.Transparent;
			BackColor = System.Drawing.Color.Transparent;
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);

			_toolTip = new System.Windows.Forms.ToolTip();
			// In milliseconds: the tip appears after 1 s, stays 5 s, and reappears after 0.5 s
			// when the pointer moves between tools.
			_toolTip.AutoPopDelay = 5000;
			_toolTip.InitialDelay = 1000;
			_toolTip.ReshowDelay = 500;
			_toolTip.ShowAlways = true;  
			_toolTip.SetToolTip(this, "");
		}
		#endregion

		#region Override methods
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			System.Drawing.Rectangle rect = ClientRectangle;
			// DrawRectangle with a 1-pixel pen covers Width + 1 by Height + 1 pixels, so without
			// this the outline would fall outside at the right and bottom.
			rect.Width = rect.Width - 1;
			rect.Height = rect.Height - 1;
			// Pressed is tested before hover, so a held button keeps the clicked look while the
			// pointer is over it.
			if(!_bMouseOver && !_bPressed)
			{
				if(UsualImage != null) e.Graphics.DrawImage(UsualImage,rect);
				else
				{
					// Alpha 200 leaves the fill partly see-through; only the fill color differs
					// between the three fallback states.
					using(System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200,0,100, 200))) e.Graphics.FillRectangle(brush,rect);
					e.Graphics.DrawRectangle(System.Drawing.Pens.White,rect);
					using(System.Drawing.Font font = new System.Drawing.Font("Arial",12F)) e.Graphics.DrawString("X",font,System.Drawing.Brushes.White,rect);
				}
			}
			else if(_bPressed)
			{
				if(ClickedImage != null) e.Graphics.DrawImage(ClickedImage,rect);
				else
				{
					using(System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200,128,64, 0))) e.Graphics.FillRectangle(brush,rect);
					e.Graphics.DrawRectangle(System.Drawing.Pens.White,rect);
					using(System.Drawing.Font font = new System.Drawing.Font("Arial",12F)) e.Graphics.DrawString("X",font,System.Drawing.Brushes.White,rect);
				}
			}
			else
			{
				if(UnderMouseImage != null) e.Graphics.DrawImage(UnderMouseImage, rect);
				else
				{
					using(System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200,255,128,0))) e.Graphics.FillRectangle(brush,rect);
					e.Graphics.DrawRectangle(System.Drawing.Pens.White,rect);
					using(System.Drawing.Font font = new System.Drawing.Font("Arial",12F)) e.Graphics.DrawString("X",font,System.Drawing.Brushes.White,rect);
				}
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			
			_bMouseOver = true;
			this.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			_bMouseOver = false;
			this.Invalidate();
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove (e);
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// Runs before the base handler raises MouseDown, so subscribers see the frame already
			// active.
			if(Parent is CustomChildFrame) 
			{
				(Parent as CustomChildFrame).Activate(true);
			}
			base.OnMouseDown (e);
			// Only the left button sets the pressed look, and only its release in OnMouseUp clears
			// it.
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				_bPressed = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				_bPressed = false;
				this.Invalidate();
			}
		}

		
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion
	}
}
