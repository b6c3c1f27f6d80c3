/*
 * Provides a WinForms user control that holds a row or column of child controls, with a drop-down
 * button at the far end. When docked it paints a gradient with a dotted grip and clips itself to a
 * rounded region. Docking goes through HasBeenDocked, which sets DockSite (swapping Width and
 * Height and raising DockSiteChanged when the orientation flips), then RecalcLayout positions the
 * children from _lstCtrls, and Refresh rebuilds the region and moves the button. Add puts controls
 * into both Controls and _lstCtrls, then runs the same layout and refresh.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Drawing2D = System.Drawing.Drawing2D;

namespace GarraLio
{
	// main class for the Docked Control - Module 
	public class DockedControl : UserControl
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Created in the constructor and kept in Controls. FindMaxControlSize skips it, and
		/// Refresh pins it to the far edge.
		/// </summary>
		protected DockedControlDropDownButton _DDBtn=null;

		protected enmDockSite _DockSite=enmDockSite.Unknown;
		protected bool _bDocked=false;
		/// <summary>
		/// Ordered list that RecalcLayout walks. Controls also holds _DDBtn, so layout follows this
		/// list instead of Controls.
		/// </summary>
		protected List<Control> _lstCtrls = new List<Control>();
		
		private Size _IconSize = new Size(20,20);
		private bool _bAutoLocation = true;
		private bool _bDropDownButton=true;

		public Size IconSize
		{
			get { return _IconSize; }
			// Update only repaints areas already invalidated, so changing this does not rerun
			// RecalcLayout.
			set { _IconSize = value; Update(); }
		}

		public bool AutoLocation
		{
			get { return _bAutoLocation; }
			set { _bAutoLocation = value; Update(); }
		}

		public bool DropDownButton
		{
			get
			{
				return _bDropDownButton;
			}
			set
			{
				_bDropDownButton=value;
				_DDBtn.Visible=_bDropDownButton;
				Update();
			}
		}

		// default constructor
		public DockedControl()
		{
			InitializeComponent();
			Cursor.Current=Cursors.Arrow;

			_DDBtn=new DockedControlDropDownButton();
			_DDBtn.RoundedRadius=6;
			_DDBtn.Visible=true;
			_DDBtn.Top=0;
			_DDBtn.Width=25;
			// Same placement as the horizontal branch of Refresh: with the default 432x40 size,
			// the button sits at Left=407 and is 40 high.
			_DDBtn.Height=Height;
			_DDBtn.Left=Width-_DDBtn.Width;
			_DDBtn.VerticalAlign=false;
			Controls.Add(_DDBtn);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.Color.RoyalBlue;
			this.ForeColor = System.Drawing.Color.RosyBrown;
			this.Name = "DockedControl";
			this.Size = new System.Drawing.Size(432, 40);
		}
		public event EventHandler DockSiteChanged;
		internal void FireDockSiteChanged()
		{
			if(DockSiteChanged!=null)
				DockSiteChanged(this,new EventArgs());
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle rc=new Rectangle(0,0,Width,Height);

			if(_bDocked){
				// i is the grip dot size and the step unit, so a dot is drawn every 5 px. For
				// Height 40, j runs 1, 6, ..., 36, drawing a dark dot at (4, j+2) and a light one
				// at (5, j+3).
				int j=0,i=1;
				// Float paints like a horizontal site here, although IsHorizontalSite counts only
				// Top and Bottom.
				if(_DockSite==enmDockSite.Bottom ||_DockSite==enmDockSite.Top || _DockSite==enmDockSite.Float)
				{
					// The top half fades LightBlue to RoyalBlue downward (90 degrees) and the
					// bottom half fades RoyalBlue to Black. Both fills reach one pixel past Width.
					Drawing2D.LinearGradientBrush lgb=
						new Drawing2D.LinearGradientBrush(
						new Rectangle(rc.Left,0,rc.Width+1,rc.Height/2),
						Color.LightBlue,
						Color.RoyalBlue,90,true);

					Drawing2D.LinearGradientBrush lgb2=
						new Drawing2D.LinearGradientBrush(
						new Rectangle(rc.Left,rc.Height/2,rc.Width+1,rc.Height/2),
						Color.RoyalBlue,Color.Black,90,true);
				

					g.FillRectangle(lgb,rc.Left,0,rc.Width+1,rc.Height/2);
					g.FillRectangle(lgb2,rc.Left,rc.Height/2,rc.Width+1,rc.Height/2);
					for(j=i;j<Height-i;j=j+5*i)
					{
						g.DrawRectangle(new Pen(Color.LightBlue),3+i+i,2+i*j+i,i,i);
						g.DrawRectangle(new Pen(Color.DarkBlue),3+i,2+i*j,i,i);
					}
				}
				else
				{
					// On vertical sites a single left-to-right gradient covers the whole control,
					// and the grip dots run along the top instead.
					Drawing2D.LinearGradientBrush lgb=
						new Drawing2D.LinearGradientBrush(
						rc,
						Color.LightBlue,
						Color.DarkBlue,0,true);
					g.FillRectangle(lgb,rc.Left,0,rc.Width+1,rc.Height);				
					for(j=i;j<Width-i;j=j+5*i)
					{
						g.DrawRectangle(new Pen(Color.LightBlue),2+i*j+i,3+i+i,i,i);
						g.DrawRectangle(new Pen(Color.DarkBlue),2+i*j,3+i,i,i);
					}
				}
			}
			else
			{
				g.FillRectangle(new SolidBrush(Color.RoyalBlue),rc.Left,0,rc.Width+1,rc.Height);
			}

			base.OnPaint (e);

		}
		public bool IsVerticalSite
		{
			get{return(_DockSite==enmDockSite.Left || _DockSite==enmDockSite.Right);}
		}
		public bool IsHorizontalSite
		{
			get{return(_DockSite==enmDockSite.Top || _DockSite==enmDockSite.Bottom);}
		}
		public virtual enmDockSite DockSite
		{
			get{return _DockSite;}
			set
			{
				// Switching between the Top/Bottom family and the Left/Right family swaps Width
				// and Height and fires DockSiteChanged. A change within a family, or from Unknown
				// or Float, only assigns the value. Unknown and Float as new values are ignored.
				if(value==enmDockSite.Bottom || value==enmDockSite.Top )
				{
					if(IsVerticalSite) // set it as Horizontal site
					{
						// Example: a 432x40 control set from Top to Left becomes 40x432.
						int s=Width;
						Width=this.Height;
						Height=s;
						_DockSite =value;
						FireDockSiteChanged();
					}else _DockSite=value;
				}
				else if( value==enmDockSite.Left || value==enmDockSite.Right)
				{
					if(IsHorizontalSite) // set it as Vertical site
					{
						int s=Width;
						Width=this.Height;
						Height=s;
						_DockSite =value;
						FireDockSiteChanged();
					}	else _DockSite=value;
				}
			}
		}
		internal virtual void HasBeenDocked(bool bDocked, enmDockSite docksite)
		{
			DockSite=docksite;
			// Checked after the assignment, so a first dock with Float or Unknown throws before
			// _bDocked changes.
			if(_DockSite==enmDockSite.Unknown) throw new ArgumentException();
			_bDocked=bDocked;
			RecalcLayout();
			Refresh();
		}
		/// <summary>
		/// When docked, builds the region from four radius-4 corner circles (the bottom ones raised
		/// 1 px), a full-height centre band inset by r, and two side strips inset by r vertically.
		/// The result has rounded corners.
		/// </summary>
		protected virtual Region DetermineRegion()
		{
			Region reg=new Region();
			reg.MakeEmpty();

			Drawing2D.GraphicsPath path=new Drawing2D.GraphicsPath();
			Rectangle rect=ClientRectangle;
			if(_bDocked){
				int r=4;
				// add top-left corner
				path.AddEllipse(rect.Left,rect.Top,2*r,2*r);
				reg.Union(path);
				path.Reset();
				// add top-right corner
				path.AddEllipse(rect.Right-2*r,rect.Top,2*r,2*r);
				reg.Union(path);
				path.Reset();
				// add lower-left corner
				path.AddEllipse(rect.Left,rect.Bottom-2*r-1,2*r,2*r);
				reg.Union(path);
				path.Reset();
				// add lower-right corner
				path.AddEllipse(rect.Right-2*r,rect.Bottom-2*r-1,2*r,2*r);
				reg.Union(path);
				path.Reset();

				// fill the one regions
				path.AddRectangle(new Rectangle(rect.Left+r,rect.Top,rect.Width-2*r+1,rect.Height));
				reg.Union(path);
				path.Reset();
				path.AddRectangle(new Rectangle(rect.Left,rect.Top+r,2*r,rect.Height-2*r));
				reg.Union(path);
				path.Reset();
				path.AddRectangle(new Rectangle(rect.Right-2*r,rect.Top+r,2*r,rect.Height-2*r));
				reg.Union(path);
				path.Reset();
			}
			else // Fill the whole region, because no BORDER
			{
				path.AddRectangle(rect);
				reg.Union(path);
			}
			return reg;
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
		}
		public override void Refresh()
		{
			// The region is recomputed on every Refresh, so it follows any size change made by
			// RecalcLayout just before.
			Region=DetermineRegion();
			// When DropDownButton is false the button keeps its last position; the setter has
			// already hidden it.
			if(_DDBtn!=null && DropDownButton)
			{
				if(IsVerticalSite)
				{
					// RecalcLayout leaves 25+1 px after the last child for this 25 px button.
					_DDBtn.Height=25;
					_DDBtn.Left=0;
					_DDBtn.Top=Height-_DDBtn.Height;
					_DDBtn.Width=Width;
					_DDBtn.VerticalAlign=true;
				}
				else
				{
					_DDBtn.Width=25;
					_DDBtn.Top=0;
					_DDBtn.Left=Width-_DDBtn.Width;
					_DDBtn.Height=Height;
					_DDBtn.VerticalAlign=false;
				}
			}
			base.Refresh();
		}
		/// <summary>
		/// Returns (0,0) when only the drop-down button is present. It scans all of Controls, not
		/// just _lstCtrls.
		/// </summary>
		protected Size FindMaxControlSize()
		{
			int w=0;
			int h=0;
			for(int i=0;i<Controls.Count;i++)
			{
				Control ctrl=Controls[i];
				if(ctrl is DockedControlDropDownButton) continue;
				if(ctrl.Width>w) w=ctrl.Width;
				if(ctrl.Height>h) h=ctrl.Height;
			}
			return new Size(w,h);
		}
		/// <summary>
		/// The array order becomes the layout order.
		/// </summary>
		public virtual void Add(params Control[] Array)
		{
			for(int i=0;i<Array.Length;i++)
			{
				Controls.Add(Array[i]);
				_lstCtrls.Add(Array[i]);
			}
			RecalcLayout();
			Refresh();
		}
		public virtual void Add(Control btn)
		{
			Control[] ctrls={btn};
			Add(ctrls);
		}
		/// <summary>
		/// Horizontal example: two children of 30x22 and 40x30 give Height=35. The first is placed
		/// at Left 10, Top 6; the second at Left 41, Top 2, ending at Right 81, so Width=81+26=107.
		/// Vertical sites mirror this along the other axis.
		/// </summary>
		public virtual void RecalcLayout()
		{
			SuspendLayout();

			// Float and Unknown match neither branch, and AutoLocation false also leaves
			// everything in place.
			if(IsHorizontalSite)
			{
				if(AutoLocation)
				{
					Size s=FindMaxControlSize();
					Height=s.Height+5;
					for(int i=0;i<_lstCtrls.Count;i++)
					{
						if(_lstCtrls[i] is DockedControlButton)
							(_lstCtrls[i] as DockedControlButton).IsVertical=false;
						_lstCtrls[i].Top=(Height-_lstCtrls[i].Height)/2;
						if(i==0) _lstCtrls[i].Left=10;
						else
							_lstCtrls[i].Left=_lstCtrls[i-1].Right+1;
						_lstCtrls[i].Visible=true;
					}
					if(_lstCtrls.Count > 0)
					{
						Width=_lstCtrls[_lstCtrls.Count-1].Right+25+1;
					}
				}
			}
			else if(IsVerticalSite)
			{
				if(AutoLocation)
				{
					Size s=FindMaxControlSize();
					Width=s.Width+5;
					for(int i=0;i<_lstCtrls.Count;i++)
					{
						if(_lstCtrls[i] is DockedControlButton)
							(_lstCtrls[i] as DockedControlButton).IsVertical=true;
						_lstCtrls[i].Left=(Width-_lstCtrls[i].Width)/2;
						if(i==0) _lstCtrls[i].Top=10;
						else
							_lstCtrls[i].Top=_lstCtrls[i-1].Bottom+1;
						_lstCtrls[i].Visible=true;
					}
					if(_lstCtrls.Count > 0)
					{
						Height=_lstCtrls[_lstCtrls.Count-1].Bottom+25+1;
					}
				}
			}
			ResumeLayout();
		}
	} // end of main class
} // end of namespace GarraLio
