/*
 * Draws a hand-cursor button whose window region is the client rectangle with one edge cut away by
 * two circles and two rectangles, over a two-color gradient. VerticalAlign picks the cut edge
 * (left when false, top when true) and the gradient direction, and RoundedRadius sets the cut
 * size. DetermineRegion rebuilds the region on each resize or VerticalAlign change, while mouse
 * enter and leave flip a hover flag and repaint so OnPaint uses the hover colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
namespace GarraLio
{
    public class DockedControlDropDownButton : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
		/// <summary>
		/// Read only by DetermineRegion, so a new radius shows after the next resize or
		/// VerticalAlign change; zero gives zero-sized shapes and leaves the region a full
		/// rectangle.
		/// </summary>
		private int _RoundedRadius = 0; public int RoundedRadius {get{return _RoundedRadius;}set{_RoundedRadius = value;}}
		private bool _bVerticalAlign = false;
		public bool VerticalAlign { get{return _bVerticalAlign;}set
									 {
										 if(_bVerticalAlign != value)
										 {
											 _bVerticalAlign = value; 
											 // The cut moves between the left and top edges, so
											 // the region must be rebuilt before repainting.
											 this.Region = DetermineRegion();
											 this.Refresh();
										 }
									 }
								  }

		/// <summary>
		/// Set on mouse enter and cleared on leave; OnPaint reads it to pick the hover gradient.
		/// </summary>
		private bool bActive = false; 
		  
		  public DockedControlDropDownButton()
		  {
			  // This call is required by the Windows.Forms Designer.
			  InitializeComponent();
		  }

		  protected override void Dispose( bool disposing )
		  {
			  if( disposing )
			  {
				  if(components != null)
				  {
					  components.Dispose();
				  }
			  }
			  base.Dispose( disposing );
		  }

		  private void InitializeComponent()
		  {
				this.Cursor = Cursors.Hand;
				this.Name = "DockedControlDropDownButton";
				this.Size = new System.Drawing.Size(80, 56);
		  }
		/// <summary>
		/// Adds the full client rectangle to an emptied region, then subtracts shapes through one
		/// GraphicsPath that is reset after each use so shapes don't pile up. Example, horizontal,
		/// RoundedRadius 5: column x 0–4 goes entirely and x 0–9 goes between y 5 and Height − 5,
		/// so of column x 5–9 only the corner bits outside the two circles remain.
		/// </summary>
		protected virtual System.Drawing.Region DetermineRegion()
		{
			System.Drawing.Region RegionToDisplay = new System.Drawing.Region();
			RegionToDisplay.MakeEmpty();
			System.Drawing.Drawing2D.GraphicsPath gPath = new System.Drawing.Drawing2D.GraphicsPath();
			System.Drawing.Rectangle rect = this.ClientRectangle;
			if(!VerticalAlign)
			{
				gPath.AddRectangle(new System.Drawing.Rectangle(rect.Left,rect.Top,rect.Width,rect.Height));
				RegionToDisplay.Union(gPath);
				gPath.Reset();
				// Horizontal layout: circles at the top-left (shifted up one pixel) and
				// bottom-left corners, then a 2R-wide band between them and an R-wide strip down
				// the full height.
				gPath.AddEllipse(rect.Left, rect.Top - 1,2*RoundedRadius, 2*RoundedRadius);
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
				gPath.AddEllipse(rect.Left, rect.Bottom - 2*RoundedRadius,2*RoundedRadius, 2*RoundedRadius);
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
				
				gPath.AddRectangle(new System.Drawing.Rectangle(rect.Left, rect.Top + RoundedRadius, 2*RoundedRadius,rect.Height - 2*RoundedRadius));
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
				gPath.AddRectangle(new System.Drawing.Rectangle(rect.Left,rect.Top,RoundedRadius,rect.Height));
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
			}
			else
			{
				gPath.AddRectangle(new System.Drawing.Rectangle(rect.Left,rect.Top,rect.Width,rect.Height));
				RegionToDisplay.Union(gPath);
				gPath.Reset();
				// Vertical layout cuts the top edge the same way: circles at the top-left and
				// top-right corners, a 2R-high band between them and an R-high strip across the
				// full width.
				gPath.AddEllipse(rect.Left, rect.Top - 1,2*RoundedRadius, 2*RoundedRadius);
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
				gPath.AddEllipse(rect.Right - 2*RoundedRadius, rect.Top,2*RoundedRadius, 2*RoundedRadius);
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
				
				gPath.AddRectangle(new System.Drawing.Rectangle(rect.Left + RoundedRadius, rect.Top, rect.Width - 2*RoundedRadius,2*RoundedRadius));
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
				gPath.AddRectangle(new System.Drawing.Rectangle(rect.Left, rect.Top,rect.Width,RoundedRadius));
				RegionToDisplay.Exclude(gPath);
				gPath.Reset();
			}
			return RegionToDisplay;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Every shape is placed from the current ClientRectangle, so the region must follow
			// each resize.
			this.Region = DetermineRegion();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			bActive = true;
			Refresh();
			base.OnMouseEnter (e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			bActive = false;
			Refresh();
			base.OnMouseLeave (e);
		}

		/// <summary>
		/// Angle 90 blends top to bottom in the horizontal layout and angle 0 left to right in the
		/// vertical one; hovering blends light gray into dark orange or lavender blush, and idle is
		/// white into dim gray. The window region clips the fill to the cut shape.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics g = e.Graphics;
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0,0,this.Width,this.Height);
			System.Drawing.Drawing2D.LinearGradientBrush myBrush;
			System.Drawing.StringFormat myStringFormat = new System.Drawing.StringFormat();
			if(bActive)
			{
				if(!VerticalAlign)
				{
					myStringFormat.Alignment = System.Drawing.StringAlignment.Far;
					myStringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
					myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,System.Drawing.Color.LightGray, System.Drawing.Color.DarkOrange,90f,true);
					g.FillRectangle(myBrush,rect.Left,0,rect.Width + 1, rect.Height);
				}
				else
				{
					myStringFormat.Alignment = System.Drawing.StringAlignment.Center;
					myStringFormat.LineAlignment = System.Drawing.StringAlignment.Far;
					myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,System.Drawing.Color.LightGray, System.Drawing.Color.LavenderBlush,0f,true);
					g.FillRectangle(myBrush,rect.Left,0,rect.Width + 1, rect.Height);
				}
			}
			else 
			{
				if(!VerticalAlign)
				{
					myStringFormat.Alignment = System.Drawing.StringAlignment.Far;
					myStringFormat.LineAlignment = System.Drawing.StringAlignment.Center;
					myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,System.Drawing.Color.White, System.Drawing.Color.DimGray,90f,true);
					g.FillRectangle(myBrush,rect.Left,0,rect.Width + 1, rect.Height);
				}
				else
				{
					myStringFormat.Alignment = System.Drawing.StringAlignment.Center;
					myStringFormat.LineAlignment = System.Drawing.StringAlignment.Far;
					myBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect,System.Drawing.Color.White, System.Drawing.Color.DimGray,0f,true);
					g.FillRectangle(myBrush,rect.Left,0,rect.Width + 1, rect.Height);
				}
			}
			// Runs after the fill, so Paint subscribers draw over the gradient.
			base.OnPaint (e);
		}
    }
}
