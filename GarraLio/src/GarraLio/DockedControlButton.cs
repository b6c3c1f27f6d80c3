/*
 * Owner-drawn toolbar buttons: the base button draws an icon centered in its bounds and, while the
 * mouse is over it, adds a translucent orange fill with a light border; the subclass also draws
 * its text and opens a context menu below itself on a left click. Mouse enter, leave, down and up
 * each invalidate the control, so OnPaint redraws using the current hover flag. Each constructor
 * runs InitInstance and then sets IconSize, which sizes the control from the icon. The text button
 * then calls UpdateLayout, which replaces that size with one measured from its text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GarraLio
{
	public class DockedControlButton : System.Windows.Forms.UserControl
	{
		private bool _IsVertical = false;
		private ToolTip	_toolTip = new ToolTip();

		private Size _IconSize = new Size(20, 20);
		private Image _img = null;
		private string _ToolTipText;

		/// <summary>
		/// Hover flag read by OnPaint; it is set on mouse enter and cleared on leave, and only a
		/// real change triggers a repaint.
		/// </summary>
		protected bool _bMouseEnter = false;

		public bool IsVertical 
		{
			get
			{
				return _IsVertical;
			}
			set
			{
				_IsVertical = value;
			}
		}

		public Size IconSize
		{
			get
			{
				return _IconSize;
			}
			set
			{
				_IconSize = value;
				// The control is the icon plus 2 pixels in each direction, so a 25x25 icon gives a
				// 27x27 button with one pixel left on each side for the border lines.
				this.Width = _IconSize.Width +2;
				this.Height = _IconSize.Height +2;
				this.Update();
			}
		}

		public Image Image
		{
			get
			{
				return _img;
			}
			set
			{
				_img = value;
			}
		}

		public string ToolTipText
		{
			get
			{
				return _ToolTipText;
			}
			set
			{
				_ToolTipText = value;
				// Only an exact empty string turns ShowAlways off; a null value is not equal to ""
				// and leaves it on.
				if ( _ToolTipText == "")
				{
					_toolTip.ShowAlways = false;
				}
				else
					_toolTip.ShowAlways = true;

				_toolTip.SetToolTip( this, _ToolTipText);
			}
		}

		public DockedControlButton()
		{
			InitInstance("", "", null, 0);
			IconSize = new Size(25, 25);// т.к. больше ни одна кнопка так не рисуется	
		}

		public DockedControlButton(string Text, string ToolTipText, Image img, uint flags)
		{
			InitInstance(Text, ToolTipText, img, flags);
			IconSize = new Size(25, 25);// т.к. больше ни одна кнопка так не рисуется				
		}

        #region overrides

		/// <summary>
		/// Enables owner painting with double buffering and repaint on resize. Tooltip delays are
		/// in milliseconds: the tip appears after 1000 ms and hides after 5000 ms.
		/// </summary>
		protected virtual bool InitInstance(string text, string ToolTipText, Image img, uint flags)
		{
			this.ForeColor = Color.Transparent;
			this.BackColor = Color.Transparent;

			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			_toolTip.AutoPopDelay	= 5000;
			_toolTip.InitialDelay	= 1000;
			_toolTip.ReshowDelay	= 500;
			_toolTip.ShowAlways		= true;

			Image = img;
			this.Text = text;
			_toolTip.SetToolTip( this, ToolTipText);
			return true;
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			if ( !_bMouseEnter)
			{
				_bMouseEnter = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			if (_bMouseEnter)
			{
				_bMouseEnter = false;
				this.Invalidate();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			this.Invalidate();
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			this.Invalidate();
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// Fills the whole client area with orange at alpha 50 of 255, then draws four edge
			// lines. The right and bottom lines sit at Width-1 and Height-1 so they fall inside
			// the client area. Both branches draw the same shapes, only in a different order.
			if ( _bMouseEnter)
			{ 
				if ( !IsVertical)
				{
                    using ( SolidBrush brush = new SolidBrush( Color.FromArgb( 50, Color.Orange))) g.FillRectangle( brush, this.ClientRectangle);
					
                    g.DrawLine( Pens.AliceBlue, new Point(0, 0), new Point(0, Height));
                    g.DrawLine( Pens.AliceBlue, new Point(Width - 1, 0), new Point( Width - 1, Height));

					g.DrawLine( Pens.AliceBlue, new Point(0, 0), new Point( Width, 0));
                    g.DrawLine( Pens.AliceBlue, new Point(0, Height - 1), new Point( Width , Height - 1));
				}
				else  //вертикальная прорисовка// по идее мы здесь быть не должны)//
				{
                    using ( SolidBrush brush = new SolidBrush( Color.FromArgb( 50, Color.Orange))) g.FillRectangle( brush, this.ClientRectangle);

                    g.DrawLine( Pens.AliceBlue, new Point(0, 0), new Point( Width, 0));
                    g.DrawLine( Pens.AliceBlue, new Point(0, Height - 1), new Point( Width , Height - 1));

                    g.DrawLine( Pens.AliceBlue, new Point(0, 0), new Point(0, Height));
                    g.DrawLine( Pens.AliceBlue, new Point(Width - 1, 0), new Point( Width - 1, Height));
				}
			}

			// Centers the image with integer division; a 27x27 control and a 25x25 icon give an
			// offset of (1,1). A control smaller than IconSize gives a negative offset, and the
			// image is clipped at the edges.
			if (Image != null)
				g.DrawImage( Image, new Rectangle( ( Width - IconSize.Width)/2, ( Height - IconSize.Height ) / 2, IconSize.Width, IconSize.Height));

			base.OnPaint (e);
		}

		protected override void OnPaintBackground (PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}
		#endregion
	}

	public class MenuControlButton : DockedControlButton
	{
		private ContextMenu _MenuItem = null;

		public ContextMenu Menu
		{
			get
			{
				return _MenuItem;
			}
			set
			{
				_MenuItem = value;
			}
		}


		/// <summary>
		/// The base parameterless constructor runs before this body, so the base setup is already
		/// done when IconSize and then UpdateLayout set the final size.
		/// </summary>
		public MenuControlButton()
		{
			InitInstance("", "", null, 0);
			IconSize = new Size(25, 25);// т.к. больше ни одна кнопка так не рисуется	
			UpdateLayout();
		}

		public MenuControlButton( string text, string tipText, Image img, ContextMenu menu, uint flags)
		{
			InitInstance( text, tipText, img, menu, flags);
			IconSize = new Size(25, 25);// т.к. больше ни одна кнопка так не рисуется	
			UpdateLayout();
		}

		protected virtual bool InitInstance(string text, string tipText, Image img, ContextMenu menu, uint flags)
		{
			InitInstance( text, tipText, img, flags);
			Menu = menu;
			UpdateLayout();
			return true;
		}

		#region overrides
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A left click opens the menu at (0, Height), just below the button's lower-left
			// corner, before the base handler invalidates.
			if ( e.Button == MouseButtons.Left)
			{
				if ( _MenuItem != null)
					_MenuItem.Show( this, new Point(0, this.Height));
			}
			base.OnMouseDown (e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The base class paints the hover effect and the image first, so the white text is
			// drawn over them. The text is centered both ways, hides & hotkey prefixes, uses the
			// parent's font, and is skipped when there is no parent; any drawing exception is
			// swallowed.
			base.OnPaint (e);
			try
			{
				Graphics g = e.Graphics;
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

				if ( Parent != null)
					g.DrawString(this.Text, this.Parent.Font, new SolidBrush( Color.White), ClientRectangle, sf);
			}
			catch{}
		}
		protected override void OnPaintBackground (PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}

		//в случае изменения текста пересчитываем длину и высоту кнопки
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			UpdateLayout();
		}
		#endregion

		/// <summary>
		/// Measures Text in the parent's font, or in the control's own font when unparented, then
		/// pads it by 10 px in width and 4 px in height. For example, text measuring 40.7x15.2
		/// gives a 50x19 button.
		/// </summary>
		private void UpdateLayout()
		{
			Font font = new Font("Arial Cyr", 14);
			Graphics g = this.CreateGraphics();
			SizeF sizef;
			if ( Parent != null)
				sizef = g.MeasureString( this.Text, Parent.Font);
			else 
				sizef = g.MeasureString( this.Text, this.Font);

			Width = (int)sizef.Width + 10;
			Height = (int)sizef.Height + 4;
		}
	}
}
